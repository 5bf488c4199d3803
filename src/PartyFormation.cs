using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Saga
{
	/// <summary>
	/// Party formation: the player's characters (and, for quests, the helpers of other players)
	/// in a filtered list, up to five of them in the party slots, saved with packet 401 when the
	/// battle starts. The kind of party (quest, crusade, arena, co-op) comes from the party id and
	/// the data the party scene was loaded with, and decides where the party goes.
	/// </summary>
	public class PartyFormation : MonoBehaviour, IReceivePacketHandler
	{
		/// <summary>
		/// Most characters of the player in one party.
		/// </summary>
		public const int MAX_PARTY_MEMBER = 5;

		[SerializeField] private Text titleText;
		[SerializeField] private UIScrollUnitContainer scrollUnitContainer;

		/// <summary>
		/// Party id to form (CommonConst.PARTY_ID_*). 0 takes it from the party scene's data, or
		/// the quest party.
		/// </summary>
		public int PartyId
		{
			get { return this.partyId; }
			set
			{
				if (this.partyId == value)
				{
					return;
				}
				this.partyId = value;
				// A party id set after the start forms the new party from scratch.
				if (this.isStarted)
				{
					this.Restart();
				}
			}
		}

		/// <summary>
		/// True once the lists and the party are built.
		/// </summary>
		public bool IsInitialized { get; private set; }

		private int partyId;
		private bool isStarted;
		private bool isLeft;
		private bool isStoring;
		private Action closeAction;
		private IPartyTypeProcess process;
		private Dictionary<string, object> sceneData;

		private PartyListUIView.CharacterListContent<PartyListUIView.CharacterListSimpleIcon> ownContent;
		private PartyListUIView.CharacterListContent<PartyListUIView.CharacterListMercenaryIcon> mercenaryContent;

		/// <summary>
		/// Characters of the player in the party, in slot order.
		/// </summary>
		private List<Character> members = new List<Character>();

		/// <summary>
		/// Helper of another player in the party, or null.
		/// </summary>
		private Character mercenary;

		private List<GameObject> slotIcons = new List<GameObject>();

		#region life cycle

		private void Start()
		{
			this.isStarted = true;
			this.StartCoroutine(this.InitializeCoroutine());
		}

		/// <summary>
		/// The party scene switches the object off and on once the lists exist, so the slots are
		/// drawn again here.
		/// </summary>
		private void OnEnable()
		{
			if (this.IsInitialized)
			{
				this.UpdatePartyView();
			}
		}

		private void Update()
		{
			if (!this.IsInitialized || this.process == null || this.isLeft)
			{
				return;
			}

			if (this.process.Update() == 1)
			{
				this.OnTimeOver();
			}
		}

		#endregion

		#region public

		public void SetTitleText(string _title)
		{
			this.titleText.text = _title;
		}

		/// <summary>
		/// _action closes the formation when it is shown inside another screen.
		/// </summary>
		public void SetCloseAction(Action _action)
		{
			this.closeAction = _action;
		}

		/// <summary>
		/// Close button of the formation shown inside another screen.
		/// </summary>
		public void OnCloseButton()
		{
			SoundPlayer.Instance.PlayButtonCancel();
			if (this.closeAction != null)
			{
				this.closeAction();
			}
		}

		/// <summary>
		/// The player leaves with the back button.
		/// </summary>
		public void PressBackButton()
		{
			if (this.process != null && !this.isLeft)
			{
				this.isLeft = true;
				this.process.BackScene();
			}
		}

		/// <summary>
		/// The scene changes; a party that was not sent on is given up.
		/// </summary>
		public void ChangeSceneAction()
		{
			if (this.process != null && !this.isLeft)
			{
				this.isLeft = true;
				this.process.ReturnHome();
			}
		}

		/// <summary>
		/// Replies that the party scene forwards go to the kind of party.
		/// </summary>
		public void NotifyReceivePacket(IMessage _msg)
		{
			if (this.process != null)
			{
				this.process.ReceivePacket(_msg);
			}
		}

		/// <summary>
		/// Start button: saves the party and sends it on to the battle.
		/// </summary>
		public void OnStartButton()
		{
			if (!this.IsInitialized || this.isStoring || this.isLeft)
			{
				return;
			}
			if (this.members.Count == 0)
			{
				SoundPlayer.Instance.PlayButtonCancel();
				MessageBox.Show(I18n.Instance.t("error_party_empty", "error"));
				return;
			}
			SoundPlayer.Instance.PlayButtonOK();
			this.StartCoroutine(this.StartBattleCoroutine());
		}

		#endregion

		#region initialize

		private void Restart()
		{
			this.StopAllCoroutines();
			this.IsInitialized = false;
			this.StartCoroutine(this.InitializeCoroutine());
		}

		private IEnumerator InitializeCoroutine()
		{
			this.IsInitialized = false;
			this.isLeft = false;
			this.isStoring = false;

			this.sceneData = SceneManager.Instance.LoadSceneData(SceneManager.SceneId.PARTY) as Dictionary<string, object>;
			if (SceneManager.Instance.CurrentScene != SceneManager.SceneId.PARTY)
			{
				// Shown inside another screen, the formation forms the party it is given.
				this.sceneData = null;
			}
			if (this.partyId == CommonConst.PARTY_ID_NONE)
			{
				this.partyId = this.GetPartyIdFromSceneData();
			}
			this.process = this.CreateProcess();

			PartyHolder partyHolder = GameManager.Instance.partyHolder;
			if (!partyHolder.IsInitializedWithType(this.partyId))
			{
				partyHolder.InitializeWithType(this.partyId);
				while (!partyHolder.ready)
				{
					yield return null;
				}
			}

			bool useMercenary = this.process is QuestBattleParty;
			if (useMercenary)
			{
				partyHolder.InitializeMercenary();
				while (!partyHolder.mercenaryReady)
				{
					yield return null;
				}
			}

			this.CreateLists(useMercenary);
			this.SetMembersFromParty(partyHolder.Get(this.partyId));

			this.process.Start(this.transform);
			this.UpdatePartyView();

			this.IsInitialized = true;
		}

		/// <summary>
		/// Party id of the data the party scene was loaded with: its "party_id", else a co-op
		/// party of the battle "type", else the quest party.
		/// </summary>
		private int GetPartyIdFromSceneData()
		{
			if (this.sceneData != null)
			{
				if (this.sceneData.ContainsKey("party_id"))
				{
					return this.sceneData["party_id"].ToInt();
				}
				if (this.sceneData.ContainsKey("type"))
				{
					int connectPartyId = CommonConst.PARTY_ID_RANGE_MIN + this.sceneData["type"].ToInt();
					return Math.Min(connectPartyId, CommonConst.PARTY_ID_RANGE_CONNECT_MAX - 1);
				}
			}
			return CommonConst.PARTY_ID_QUEST;
		}

		/// <summary>
		/// The kind of party that the party id asks for.
		/// </summary>
		private IPartyTypeProcess CreateProcess()
		{
			if (CommonConst.PARTY_ID_RANGE_MIN <= this.partyId && this.partyId < CommonConst.PARTY_ID_RANGE_CONNECT_MAX)
			{
				// A reservation to join another player's room has a reserve time to keep.
				if (this.sceneData != null && this.sceneData.ContainsKey("is_join"))
				{
					return new ConnectBattleJoinParty(this.sceneData, this);
				}
				return new ConnectBattleParty(this.sceneData, this);
			}

			switch (this.partyId)
			{
				case CommonConst.PARTY_ID_CRUSADE:
					return new CrusadeParty();
				case CommonConst.PARTY_ID_ARENA:
				case CommonConst.PARTY_ID_ARENA_DEFENCE:
					// Data without a rival (a link that names the party id alone) is no match: the
					// arena party takes it as none.
					return new ArenaParty(this.sceneData != null && this.sceneData.ContainsKey("playerId") ? this.sceneData : null);
				default:
					return new QuestBattleParty();
			}
		}

		private void CreateLists(bool _useMercenary)
		{
			if (this.ownContent != null)
			{
				this.DestroyIcons(this.ownContent.GetIcons());
			}
			if (this.mercenaryContent != null)
			{
				this.mercenaryContent.ClearMercenaryList();
				this.mercenaryContent = null;
			}

			List<Character> owns = new List<Character>(GameManager.Instance.charactersHolder.Gets(true).Values);
			this.ownContent = new PartyListUIView.CharacterListContent<PartyListUIView.CharacterListSimpleIcon>(owns);
			this.ownContent.CreateList();
			foreach (PartyListUIView.CharacterListSimpleIcon icon in this.ownContent.GetIcons())
			{
				icon.Bind(this.OnTapIcon);
				icon.BindLongPressAction(this.OnLongPressIcon);
			}
			this.scrollUnitContainer.AddFilter(new UIUnitsListStandardFilter<PartyListUIView.CharacterListSimpleIcon>(this.ownContent, null));

			if (_useMercenary)
			{
				this.mercenaryContent = new PartyListUIView.CharacterListContent<PartyListUIView.CharacterListMercenaryIcon>(GameManager.Instance.partyHolder.GetMercenary());
				this.mercenaryContent.CreateList();
				foreach (PartyListUIView.CharacterListMercenaryIcon icon in this.mercenaryContent.GetIcons())
				{
					icon.Bind(this.OnTapIcon);
					icon.BindLongPressAction(this.OnLongPressIcon);
				}
			}

			this.scrollUnitContainer.ShowAllUnits();
		}

		/// <summary>
		/// Puts the saved members that the player still holds into the slots.
		/// </summary>
		private void SetMembersFromParty(Party _party)
		{
			this.members.Clear();
			this.mercenary = null;
			foreach (int characterId in _party.units)
			{
				PartyListUIView.CharacterListSimpleIcon icon = this.ownContent.GetIcon(characterId);
				if (icon != null && this.members.Count < MAX_PARTY_MEMBER && this.process.IsActiveIcon(icon))
				{
					this.members.Add(icon.GetCharacterData());
				}
			}
		}

		#endregion

		#region selection

		private void OnTapIcon(UnitIconBase _icon)
		{
			if (!this.IsInitialized || this.isStoring)
			{
				return;
			}

			Character character = _icon.GetCharacterData();
			if (_icon is PartyListUIView.CharacterListMercenaryIcon)
			{
				// One helper at most; another one replaces it.
				this.mercenary = this.IsMercenary(character) ? null : character;
			}
			else
			{
				PartyListUIView.CharacterListSimpleIcon simpleIcon = _icon as PartyListUIView.CharacterListSimpleIcon;
				int index = this.members.FindIndex(_member => _member.characterId == character.characterId);
				if (index != -1)
				{
					this.members.RemoveAt(index);
				}
				else if (!this.process.IsActiveIcon(simpleIcon) || this.members.Count >= MAX_PARTY_MEMBER)
				{
					SoundPlayer.Instance.PlayButtonCancel();
					return;
				}
				else
				{
					this.members.Add(character);
				}
			}
			SoundPlayer.Instance.PlayButtonOK();
			this.UpdatePartyView();
		}

		private void OnLongPressIcon(UnitIconBase _icon)
		{
			GameObject uiRoot = GameObject.Find("UIRoot");
			CharacterDetailPopup.Show(_icon.GetCharacterData(), (uiRoot != null) ? uiRoot.transform : this.transform);
			SoundPlayer.Instance.PlayButtonOK();
		}

		private bool IsMercenary(Character _character)
		{
			return this.mercenary != null && this.mercenary.characterId == _character.characterId && this.mercenary.ownerPlayerId == _character.ownerPlayerId;
		}

		/// <summary>
		/// Draws the slots and the check marks of the lists from the members.
		/// </summary>
		private void UpdatePartyView()
		{
			foreach (PartyListUIView.CharacterListSimpleIcon icon in this.ownContent.GetIcons())
			{
				Character character = icon.GetCharacterData();
				icon.Select(this.members.Exists(_member => _member.characterId == character.characterId));
			}
			if (this.mercenaryContent != null)
			{
				foreach (PartyListUIView.CharacterListMercenaryIcon icon in this.mercenaryContent.GetIcons())
				{
					icon.Select(this.IsMercenary(icon.GetCharacterData()));
				}
			}

			for (int i = 0; i < this.slotIcons.Count; i++)
			{
				if (this.slotIcons[i] != null)
				{
					Destroy(this.slotIcons[i]);
				}
			}
			this.slotIcons.Clear();

			for (int i = 0; i < this.members.Count; i++)
			{
				this.CreateSlotIcon(this.members[i], this.transform.Find("PartyUnitArea/Units/Unit" + (i + 1)));
			}
			if (this.mercenary != null)
			{
				this.CreateSlotIcon(this.mercenary, this.transform.Find("PartyUnitArea/Units/Mercenary"));
			}
		}

		/// <summary>
		/// Icon of a member in its slot; tapping it takes the member out.
		/// </summary>
		private void CreateSlotIcon(Character _character, Transform _slot)
		{
			CharacterIcon icon = CharacterHelper.CreateIcon(_character, CharacterRawIcon.DefineParts.PARTY_ICON, (Character _chara) => {
				if (this.IsMercenary(_chara))
				{
					this.mercenary = null;
				}
				else
				{
					this.members.RemoveAll(_member => _member.characterId == _chara.characterId);
				}
				SoundPlayer.Instance.PlayButtonCancel();
				this.UpdatePartyView();
			}, false);
			icon.SetActives(false, CharacterRawIcon.DefineParts.CHECK_MARK);
			this.process.IconUpdate(icon);
			icon.transform.SetParent(_slot, false);
			this.slotIcons.Add(icon.gameObject);
		}

		private void DestroyIcons<T>(List<T> _icons) where T : UnitIconBase
		{
			foreach (T icon in _icons)
			{
				if (icon.GetIconObject() != null)
				{
					Destroy(icon.GetIconObject());
				}
			}
		}

		#endregion

		#region start

		private IEnumerator StartBattleCoroutine()
		{
			this.isStoring = true;
			LoadingManager.Instance.ShowLoading();

			// The party is saved with its slots numbered from 1.
			PartyHolder partyHolder = GameManager.Instance.partyHolder;
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			List<int> unitIds = new List<int>();
			for (int i = 0; i < this.members.Count; i++)
			{
				parameters.Add("character_id_" + (i + 1), this.members[i].characterId);
				unitIds.Add(this.members[i].characterId);
			}
			partyHolder.SaveParty(this.partyId, parameters);
			while (!partyHolder.ready)
			{
				yield return null;
			}

			List<Character> characters = new List<Character>(this.members);
			if (this.mercenary != null)
			{
				characters.Add(this.mercenary);
				OtherPlayer owner = partyHolder.GetMercenaryOwnerPlayer(this.mercenary.ownerPlayerId);
				this.process.SetMercenary(owner, partyHolder.GetMercenarySort(this.mercenary.ownerPlayerId, this.mercenary.characterId));
			}
			this.process.SetCharacterList(characters);

			if (this.process is QuestBattleParty)
			{
				Quest.Instance.SetPartyUnitIds(unitIds,
					(this.mercenary != null) ? this.mercenary.ownerPlayerId : 0,
					(this.mercenary != null) ? this.mercenary.characterId : 0);
			}

			bool isStored = false;
			yield return this.StartCoroutine(this.process.StorePartyData((int _result) => {
				isStored = (_result == 1);
			}));

			LoadingManager.Instance.HideLoading();
			if (isStored)
			{
				// The party went on; leaving the screen now gives nothing up.
				this.isLeft = true;
			}
			this.isStoring = false;
		}

		/// <summary>
		/// The time to form the party ran out: the player goes home.
		/// </summary>
		private void OnTimeOver()
		{
			this.isLeft = true;
			MessageBox.Show(I18n.Instance.t("error_time_over", "error"), (object _sender, MessageBoxConst.MsgBoxResult _result) => {
				SceneManager.Instance.LoadScene(SceneManager.SceneId.HOME);
			});
		}

		#endregion
	}
}
