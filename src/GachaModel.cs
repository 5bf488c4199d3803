using SimpleJSON;
using System;
using System.Collections.Generic;

namespace Saga
{
	/// <summary>
	/// One gacha category (a banner of the gacha menu) built from one child of the "gacha_info"
	/// JSON that reply 702 carries, keyed by its category id. A category holds its gachas by button
	/// id, the characters and equipment it appeals with, and the line-up shown in the display
	/// popup. Later replies are merged into the same object by UpdateByParameters, so views that
	/// hold a Gacha keep seeing its current counter.
	/// </summary>
	/// <remarks>
	/// Category keys: gacha_category_id, layout_number, sort, button_image_name,
	/// banner_object_name, balloon_type, remain_time (seconds until the category closes),
	/// full_time_flag, appeals [{content_type, content_id}], characters_master and
	/// equipments_master (lists or maps of master nodes carrying character_id / equipment_id),
	/// display_contents [{content_type, content_id, is_new, is_limited_time, is_rate_up}],
	/// gachas (list or map of {button_id, gacha_id, master {content_type, content_id,
	/// content_amount, free_count, rolling_count, is_limited_free_count}, counter {free_count,
	/// next_free_remain_time}}).
	/// </remarks>
	public class GachaModel
	{
		/// <summary>
		/// Thrown by Create and UpdateByParameters when a category node lacks the values a
		/// category needs (see CheckData); callers drop such a category.
		/// </summary>
		public class InvalidGachaParameterException : Exception
		{
			public InvalidGachaParameterException(string _message) : base(_message)
			{
			}
		}

		/// <summary>
		/// Kind of an appeal; the values are the content types the server uses for characters
		/// and equipment (CommonConst.CONTENT_TYPE_CHARACTER / CONTENT_TYPE_EQUIPMENT).
		/// </summary>
		public enum AppealType
		{
			CHARACTER = CommonConst.CONTENT_TYPE_CHARACTER,
			EQUIPMENT = CommonConst.CONTENT_TYPE_EQUIPMENT,
		}

		/// <summary>
		/// One featured character or equipment on the gacha top. A value type: a content that has
		/// not picked an appeal yet reads id 0, and the list finds an appeal by its values.
		/// </summary>
		public struct Appeal
		{
			public AppealType type;
			public int id;

			public Appeal(AppealType _type, int _id)
			{
				this.type = _type;
				this.id = _id;
			}
		}

		/// <summary>
		/// One entry of the line-up list with its badges.
		/// </summary>
		public class DisplayContent
		{
			public int contentType { get; protected set; }
			public int contentId { get; protected set; }
			public bool isNew { get; protected set; }
			public bool isLimitedTime { get; protected set; }
			public bool isRateUp { get; protected set; }

			public DisplayContent(JSONNode _node)
			{
				this.contentType = _node["content_type"].AsInt;
				this.contentId = _node["content_id"].AsInt;
				this.isNew = _node["is_new"].AsBool;
				this.isLimitedTime = _node["is_limited_time"].AsBool;
				this.isRateUp = _node["is_rate_up"].AsBool;
			}

			/// <summary>
			/// True when at least one badge (new, limited, rate up) goes over the icon.
			/// </summary>
			public bool IsAddIcon()
			{
				return this.isNew || this.isLimitedTime || this.isRateUp;
			}
		}

		/// <summary>
		/// Fixed settings of a gacha: what one roll costs, how many it draws and how many free
		/// rolls it offers.
		/// </summary>
		public class GachaMaster
		{
			public int contentType { get; protected set; }
			public int contentId { get; protected set; }
			public int contentAmount { get; protected set; }
			public int freeCount { get; protected set; }
			public int rollingCount { get; protected set; }
			internal bool isLimitedFreeCount { get; private set; }

			public GachaMaster(JSONNode _node)
			{
				this.contentType = _node["content_type"].AsInt;
				this.contentId = _node["content_id"].AsInt;
				this.contentAmount = _node["content_amount"].AsInt;
				this.freeCount = _node["free_count"].AsInt;
				this.rollingCount = _node["rolling_count"].AsInt;
				this.isLimitedFreeCount = _node["is_limited_free_count"].AsBool;
			}
		}

		/// <summary>
		/// The player's use of a gacha: free rolls used so far and the time until the next free
		/// roll. The remaining time counts down from the moment the reply was read.
		/// </summary>
		public class GachaCounter
		{
			public int freeCount { get; protected set; }

			private DateTime nextFreeTime;

			public GachaCounter(JSONNode _node)
			{
				this.freeCount = _node["free_count"].AsInt;
				this.nextFreeTime = TimeUtil.UtcNow.AddSeconds(_node["next_free_remain_time"].AsInt);
			}

			/// <summary>
			/// Whole seconds until the next free roll, 0 once it is due.
			/// </summary>
			public int nextFreeRemainTime
			{
				get { return GachaModel.RemainSeconds(this.nextFreeTime); }
			}
		}

		/// <summary>
		/// One gacha behind one button of the category.
		/// </summary>
		public class Gacha
		{
			public int gachaId { get; protected set; }
			public int buttonId { get; protected set; }
			public GachaMaster master { get; protected set; }
			public GachaCounter counter { get; protected set; }

			public Gacha(JSONNode _node)
			{
				this.gachaId = _node["gacha_id"].AsInt;
				this.buttonId = _node["button_id"].AsInt;
				this.Update(_node);
			}

			/// <summary>
			/// Takes the master and counter of a newer reply for the same gacha.
			/// </summary>
			internal void Update(JSONNode _node)
			{
				this.master = new GachaMaster(_node["master"]);
				this.counter = new GachaCounter(_node["counter"]);
			}

			/// <summary>
			/// The gacha offers free rolls at all.
			/// </summary>
			public bool IsFree()
			{
				return 0 < this.master.freeCount;
			}

			/// <summary>
			/// The free rolls are a fixed number, not a per-period counter to show.
			/// </summary>
			public bool IsLimitedFreeCount()
			{
				return this.master.isLimitedFreeCount;
			}

			/// <summary>
			/// A free roll is left and due now.
			/// </summary>
			public bool IsRollableFree()
			{
				return this.HasFreeLeft() && this.counter.nextFreeRemainTime <= 0;
			}

			/// <summary>
			/// A free roll is left but its time has not come yet.
			/// </summary>
			public bool IsWaitFree()
			{
				return this.HasFreeLeft() && 0 < this.counter.nextFreeRemainTime;
			}

			private bool HasFreeLeft()
			{
				return this.IsFree() && this.counter.freeCount < this.master.freeCount;
			}
		}

		public int categoryId { get; protected set; }
		public int layoutNumber { get; protected set; }
		public int sort { get; protected set; }
		public string buttonImageName { get; protected set; }
		public string bannerObjectName { get; protected set; }
		public int balloonType { get; protected set; }
		public bool fullTimeFlag { get; protected set; }
		public List<Appeal> appeals { get; protected set; }
		public List<DisplayContent> displayContents { get; protected set; }
		/// <summary>Master nodes of the characters this category shows, by character id.</summary>
		public Dictionary<int, JSONNode> charactersMaster { get; protected set; }
		/// <summary>Master nodes of the equipment this category shows, by equipment id.</summary>
		public Dictionary<int, JSONNode> equipmentsMaster { get; protected set; }
		/// <summary>Gachas by button id.</summary>
		public Dictionary<int, Gacha> gachas { get; protected set; }

		private DateTime closeTime;

		/// <summary>
		/// Whole seconds until the category closes, 0 when it has no end or has closed.
		/// </summary>
		public int remainTime
		{
			get { return RemainSeconds(this.closeTime); }
		}

		protected GachaModel()
		{
			this.gachas = new Dictionary<int, Gacha>();
		}

		/// <summary>
		/// Builds a category from its node; throws InvalidGachaParameterException when the node
		/// does not pass CheckData.
		/// </summary>
		public static GachaModel Create(JSONNode _node)
		{
			if (!CheckData(_node))
			{
				throw new InvalidGachaParameterException("invalid gacha category");
			}

			GachaModel model = new GachaModel();
			model.categoryId = _node["gacha_category_id"].AsInt;
			model.SetParameters(_node);
			foreach (JSONNode gachaNode in _node["gachas"].Childs)
			{
				Gacha gacha = new Gacha(gachaNode);
				model.gachas[gacha.buttonId] = gacha;
			}
			return model;
		}

		/// <summary>
		/// A category node is usable when it names its category and has at least one gacha.
		/// </summary>
		public static bool CheckData(JSONNode _node)
		{
			if (_node == null)
			{
				return false;
			}
			if (!_node.ContainsKey("gacha_category_id") || _node["gacha_category_id"].AsInt == 0)
			{
				return false;
			}
			return 0 < _node["gachas"].Count;
		}

		/// <summary>
		/// Merges a newer node of this category. A gacha that stays behind its button keeps its
		/// object and takes the new master and counter; a gacha that is new, replaced or gone
		/// is reported to _changedCallback with its button id and gacha id, so the screen can
		/// rebuild its buttons.
		/// </summary>
		public void UpdateByParameters(JSONNode _node, Action<int, int> _changedCallback = null)
		{
			if (!CheckData(_node) || _node["gacha_category_id"].AsInt != this.categoryId)
			{
				throw new InvalidGachaParameterException("invalid gacha category");
			}

			this.SetParameters(_node);

			List<int> changedButtons = new List<int>();
			Dictionary<int, Gacha> newGachas = new Dictionary<int, Gacha>();
			foreach (JSONNode gachaNode in _node["gachas"].Childs)
			{
				int buttonId = gachaNode["button_id"].AsInt;
				Gacha gacha;
				if (this.gachas.TryGetValue(buttonId, out gacha) && gacha.gachaId == gachaNode["gacha_id"].AsInt)
				{
					gacha.Update(gachaNode);
				}
				else
				{
					gacha = new Gacha(gachaNode);
					changedButtons.Add(buttonId);
				}
				newGachas[buttonId] = gacha;
			}

			List<Gacha> removed = new List<Gacha>();
			foreach (var pair in this.gachas)
			{
				if (!newGachas.ContainsKey(pair.Key))
				{
					removed.Add(pair.Value);
				}
			}
			this.gachas = newGachas;

			if (_changedCallback == null)
			{
				return;
			}
			foreach (int buttonId in changedButtons)
			{
				_changedCallback(buttonId, this.gachas[buttonId].gachaId);
			}
			foreach (Gacha gacha in removed)
			{
				_changedCallback(gacha.buttonId, gacha.gachaId);
			}
		}

		/// <summary>
		/// Reads the category settings, appeals, masters and line-up of a node.
		/// </summary>
		private void SetParameters(JSONNode _node)
		{
			this.layoutNumber = _node["layout_number"].AsInt;
			this.sort = _node["sort"].AsInt;
			this.buttonImageName = _node["button_image_name"].Value;
			this.bannerObjectName = _node["banner_object_name"].Value;
			this.balloonType = _node["balloon_type"].AsInt;
			this.fullTimeFlag = _node["full_time_flag"].AsBool;
			this.closeTime = TimeUtil.UtcNow.AddSeconds(_node["remain_time"].AsInt);

			this.charactersMaster = new Dictionary<int, JSONNode>();
			foreach (JSONNode master in _node["characters_master"].Childs)
			{
				this.charactersMaster[master["character_id"].AsInt] = master;
			}

			this.equipmentsMaster = new Dictionary<int, JSONNode>();
			foreach (JSONNode master in _node["equipments_master"].Childs)
			{
				this.equipmentsMaster[master["equipment_id"].AsInt] = master;
			}

			// Only appeals whose master is present can be shown.
			this.appeals = new List<Appeal>();
			foreach (JSONNode appeal in _node["appeals"].Childs)
			{
				int id = appeal["content_id"].AsInt;
				switch (appeal["content_type"].AsInt)
				{
					case (int)AppealType.CHARACTER:
						if (this.charactersMaster.ContainsKey(id))
						{
							this.appeals.Add(new Appeal(AppealType.CHARACTER, id));
						}
						break;
					case (int)AppealType.EQUIPMENT:
						if (this.equipmentsMaster.ContainsKey(id))
						{
							this.appeals.Add(new Appeal(AppealType.EQUIPMENT, id));
						}
						break;
				}
			}

			this.displayContents = new List<DisplayContent>();
			foreach (JSONNode content in _node["display_contents"].Childs)
			{
				this.displayContents.Add(new DisplayContent(content));
			}
		}

		private static int RemainSeconds(DateTime _time)
		{
			double seconds = (_time - TimeUtil.UtcNow).TotalSeconds;
			return seconds <= 0 ? 0 : (int)Math.Ceiling(seconds);
		}
	}
}
