/*
 * Caches one list of partner players per tab. SetList sorts the given list in place by
 * lastLoginTime before storing it and replaces any earlier list. GetList returns a new empty list,
 * which is not stored, for a tab that has none.
 */
using System;
using System.Collections.Generic;

namespace Saga
{
	public class ChatPartnerDictionary
	{
		public enum TabCategory
		{
			FRIEND,
			GUILD,
			HISTORY
		}

		private Dictionary<TabCategory, List<OtherPlayer>> tabList = new Dictionary<TabCategory, List<OtherPlayer>>();

		public bool IsExistList(TabCategory _tab)
		{
			return this.tabList.ContainsKey(_tab);
		}

		public List<OtherPlayer> GetList(TabCategory _tab)
		{
			List<OtherPlayer> players = null;
			if (!this.tabList.TryGetValue(_tab, out players))
			{
				players = new List<OtherPlayer>();
			}
			return players;
		}

		public void SetList(TabCategory _tab, List<OtherPlayer> _players)
		{
			// The comparer subtracts, so smaller lastLoginTime values come first.
			_players.Sort((a, b) => a.lastLoginTime - b.lastLoginTime);
			if (this.IsExistList(_tab))
			{
				this.tabList[_tab] = _players;
			}
			else
			{
				this.tabList.Add(_tab, _players);
			}
		}
	}
}
