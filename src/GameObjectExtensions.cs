using UnityEngine;

namespace Saga
{
	/// <summary>
	/// GameObject extensions.
	/// </summary>
	public static class GameObjectExtensions
	{
		/// <summary>
		/// Sets the layer recursively.
		/// 設定したレイヤーの子供を再帰的にセットする.
		/// </summary>
		/// <param name="self">Self.</param>
		/// <param name="layer">Layer.</param>
		public static void SetLayerRecursively (this GameObject self, int layer)
		{
			// Sets the parent before its children. Inactive children are included because
			// Transform enumeration returns them too.
			self.layer = layer;
			foreach (Transform childTrans in self.transform) {
				SetLayerRecursively (childTrans.gameObject, layer);
			}
		}
	}
}
