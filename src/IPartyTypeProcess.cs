using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Saga
{
	/// <summary>
	/// What a kind of party (quest, arena, crusade, co-op) does on the party formation screen:
	/// where the chosen party goes, its timer and which characters may be picked.
	/// </summary>
	public interface IPartyTypeProcess
	{
		/// <summary>
		/// Hands the party on and starts the next scene; _callback gets 1 once that is done.
		/// </summary>
		IEnumerator StorePartyData(Action<int> _callback);

		/// <summary>Called when the player leaves the screen with the back button.</summary>
		void BackScene();

		/// <summary>Called when the player leaves the screen for home.</summary>
		void ReturnHome();

		/// <summary>Sets up the screen under _root for this kind of party.</summary>
		void Start(Transform _root);

		/// <summary>Runs each frame; 1 means the time to form the party is over.</summary>
		int Update();

		void SetCharacterList(List<Character> _characters);

		void SetMercenary(OtherPlayer _otherPlayer, int _sort);

		/// <summary>Gets the replies that the party scene forwards.</summary>
		void ReceivePacket(IMessage _msg);

		/// <summary>False when the character of _icon may not be picked.</summary>
		bool IsActiveIcon(PartyListUIView.CharacterListSimpleIcon _icon);

		/// <summary>Lets the kind of party change how a picked character's icon looks.</summary>
		void IconUpdate(CharacterIcon _icon);
	}
}
