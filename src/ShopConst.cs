using UnityEngine;

namespace Saga
{
	/// <summary>
	/// Shared values of the shop screens.
	/// </summary>
	public static class ShopConst
	{
		/// <summary>Size the equipment icons of the shop are scaled to (the common icon size).</summary>
		public static readonly Vector2 ICON_SIZE = new Vector2(100f, 100f);
	}
}
