/*
 * Wraps a rival's JSON as an OtherPlayer and reads that player's arena ranking.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Saga
{
	public class ArenaRival  {
		public OtherPlayer player;
		public int          ranking { get; private set; }
		public AvatarIcon   icon;
		
		public ArenaRival(SimpleJSON.JSONNode  _jsonRival ) {
			// A null node leaves player and icon null and ranking 0.
			if (_jsonRival == null) {
				return;
			}
			this.player = new OtherPlayer (_jsonRival);
			this.ranking = 0;
			if (this.player.parties.Count > 0) {
				if ( this.player.parties.ContainsKey((int)CommonUIOutgameParty.PartyType.ARENA) ){
					Dictionary<string, object> partyData = this.player.parties [(int)CommonUIOutgameParty.PartyType.ARENA] as Dictionary<string, object>;
					if( partyData != null ) {
						// Ranking stays 0 unless the player has an ARENA party entry that is a
						// string-keyed dictionary.
						this.ranking = partyData ["arena_ranking"].ToInt ();
					}
				}
			}
			this.icon = null;
		}
	}
}
