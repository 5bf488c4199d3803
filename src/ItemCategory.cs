namespace Saga
{
	/// <summary>
	/// Content types of generic icon contents (ItemIcon.Contents.type).
	/// </summary>
	public enum ItemCategory
	{
		/// <summary>An item held in the item holder.</summary>
		ITEM = CommonConst.CONTENT_TYPE_ITEM,
	}
}
