namespace Saga
{
	/// <summary>
	/// Effect ids set on character prefabs.
	/// </summary>
	public class EffectConst
	{
		/// <summary>
		/// Id of the effect thrown by a ranged attack; it is the number in
		/// "EF_Battle_{id:0000}". 0 means the character throws none.
		/// </summary>
		public enum THROW_ATTACK
		{
			NONE = 0,
		}
	}
}
