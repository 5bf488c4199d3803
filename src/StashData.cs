using System.Collections.Generic;

namespace Saga
{
	/// <summary>
	/// One present in the present box (stash). Keys: inbox_id, content_type
	/// (DefineData.STASH_CONTENT_TYPE), content_id, content_amount, equipment_type, star,
	/// comment_id (0 = use comment_text), comment_text, expired_at (unix time; 0 = no limit).
	/// </summary>
	public class StashData
	{
		public StashData(Dictionary<string, object> _data)
		{
			this.id = GetLong(_data, "inbox_id");
			this.contentType = GetInt(_data, "content_type");
			this.contentId = GetInt(_data, "content_id");
			this.contentAmount = GetInt(_data, "content_amount");
			this.equipmentType = GetInt(_data, "equipment_type");
			this.star = GetInt(_data, "star");
			this.commentId = GetInt(_data, "comment_id");
			this.commentText = (_data.ContainsKey("comment_text") && _data["comment_text"] != null) ? _data["comment_text"].ToString() : string.Empty;
			this.expiredUnixTime = GetLong(_data, "expired_at");
		}

		public long id { get; private set; }
		public int contentType { get; private set; }
		public int contentId { get; private set; }
		public int contentAmount { get; private set; }
		public int equipmentType { get; private set; }
		public int star { get; private set; }
		public int commentId { get; private set; }
		public string commentText { get; private set; }
		private long expiredUnixTime;

		/// <summary>Seconds left until the present expires (0 when it has no limit or is past it).</summary>
		public int expiredAt
		{
			get
			{
				if (this.expiredUnixTime <= 0)
				{
					return 0;
				}
				long remain = this.expiredUnixTime - TimeUtil.GetUnixTime(TimeUtil.UtcNow);
				return remain > 0 ? (int)remain : 0;
			}
		}

		private static int GetInt(Dictionary<string, object> _data, string _key)
		{
			return _data.ContainsKey(_key) ? _data[_key].ToInt() : 0;
		}

		private static long GetLong(Dictionary<string, object> _data, string _key)
		{
			return _data.ContainsKey(_key) ? _data[_key].ToLong() : 0L;
		}
	}
}
