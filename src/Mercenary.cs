/*
 * Holds characters lent by another player, with a sort value and a reward amount kept per
 * character id. Create builds the owner from other_player and adds the first character.
 * UpdateParameters parses the character JSON with MiniJSON and reuses an existing character with
 * the same id. It stamps the owner's name on the character and overwrites its sort and reward
 * entries.
 */
using System.Collections.Generic;
using MiniJSON;

namespace Saga
{
	public class Mercenary
	{
		public List<Character> characters { get; private set; }
		public Dictionary<int, int> charactersSort { get; private set; }
		public Dictionary<int, int> charactersReward { get; private set; }
		public OtherPlayer ownerPlayer { get; private set; }

		private Mercenary ()
		{
			this.characters = new List<Character>();
			this.charactersSort = new Dictionary<int, int>();
			this.charactersReward = new Dictionary<int, int>();
			this.ownerPlayer = null;
		}

		public static Mercenary Create( SimpleJSON.JSONNode _node )
		{
			Mercenary mercenary = new Mercenary();
			mercenary.ownerPlayer = new OtherPlayer( _node["other_player"] );
			// The character node is turned back into JSON text, because UpdateParameters parses it
			// with MiniJSON.
			mercenary.UpdateParameters( _node["character"].ToString(), _node["sort"].AsInt, _node["reward_amount"].AsInt );

			return mercenary;
		}

		public void UpdateParameters( string _jsonNode, int _sort, int _medal )
		{
			Dictionary<string, object> parameters = ( Dictionary<string, object> )Json.Deserialize( _jsonNode );

			// An existing character is reused, and its sort and reward are replaced.
			Character character = this.characters.Find( x => x.characterId == parameters["character_id"].ToInt() );
			if( character == null )
			{
				character = Character.Create( parameters );
				this.characters.Add( character );
			}
			// This reads ownerPlayer, so ownerPlayer has to be set before UpdateParameters is
			// called, as Create does.
			character.UpdateByServerParameters( new Dictionary<string, object>() { { "user_name", this.ownerPlayer.name } } );
			this.charactersSort[character.characterId] = _sort;
			this.charactersReward[character.characterId] = _medal;
		}

		/// <summary>
		/// Returns 0 for a character id with no entry; GetReward does the same.
		/// </summary>
		public int GetSort( int characterId )
		{
			if( this.charactersSort.ContainsKey( characterId ) )
			{
				return this.charactersSort[characterId];
			}
			return 0;
		}

		public int GetReward( int characterId )
		{
			if( this.charactersReward.ContainsKey( characterId ) )
			{
				return this.charactersReward[characterId];
			}
			return 0;
		}
	}
}
