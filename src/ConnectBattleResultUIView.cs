/*
 * Builds the result screen of a connect battle and steps through it. SetParamater,
 * SetCurrentPlayerExp and SetServerInformation store the rewards, exp and room details in fields
 * that SetUpWin and SetUpFailed read later, so they need to be called first. The setup methods
 * fill the winning or failed panel and create a unit card for each of the local player's actor
 * models, plus the reward icons. Show then starts GoToNextStep, a step machine that reveals player
 * exp, characters and items in turn, until the step returns to NONE, which StepComplete reports.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using System.Linq;

namespace Saga
{
	public class ConnectBattleResultUIView : BattleResultUIView
	{
		private string mvpActorId = string.Empty;
		private int playerExp = 0;
		private int currentPlayerExp = 0;
		/// <summary>
		/// Raw reward entries, each expected to be a string-keyed dictionary; null when the rewards
		/// carry no list, which leaves the item list empty.
		/// </summary>
		private List<object> items;
		
		private int serverId = 0;
		private int roomId = 0;
		private string roomCreatedAt;

		GameObject unitUIView;
		GameObject resultHolyBox;
		GameObject rewardTypeUIView;
		public List<Sprite> rewardTypeSprites;

		/// <summary>
		/// Loads the prefabs up front; SetResultCharacters still loads the unit prefab itself if
		/// this one came back null.
		/// </summary>
		public override void Init (BattleModel _model)
		{
			base.Init (_model);
			unitUIView = Resources.Load<GameObject>("UI/ResultUnitUIView");
			resultHolyBox =	Resources.Load<GameObject>("UI/Battle/ResultHolybox");
			rewardTypeUIView = Resources.Load<GameObject>("ConnectBattle/RewardTypeUIView");
		}

		/// <summary>
		/// Sets the paramater.
		/// </summary>
		/// <param name="_rewards">Rewards.</param>
		public void SetParamater(Dictionary<string, object> _rewards)
		{
			// Each key is optional, so a missing key leaves the previous value; a reward_items
			// value that is not a List<object> sets items to null.
			if(_rewards == null)	return;

			if(_rewards.ContainsKey("level"))						playerLevel = _rewards["level"].ToInt();
			if(_rewards.ContainsKey("reward_exp"))					playerExp	= _rewards["reward_exp"].ToInt();
			if(_rewards.ContainsKey("mvp_actor_id"))				mvpActorId	= _rewards["mvp_actor_id"].ToString();
			
			if(_rewards.ContainsKey("reward_items"))				items = _rewards["reward_items"] as List<object>;
		}

		/// <summary>
		/// Sets the current player exp.
		/// </summary>
		/// <param name="_currentExp">Current exp.</param>
		public void SetCurrentPlayerExp(int _currentExp)
		{
			currentPlayerExp = _currentExp;
		}
		
		/// <summary>
		/// Sets the server information.
		/// </summary>
		/// <param name="_serverId">_server identifier.</param>
		/// <param name="_roomId">_room identifier.</param>
		/// <param name="_createdAt">_created time.</param>
		public void SetServerInformation(int _serverId, int _roomId, string _createdAt)
		{
			serverId		= _serverId;
			roomId			= _roomId;
			roomCreatedAt	= _createdAt;
		}

		/// <summary>
		/// Sets up win.
		/// </summary>
		protected override void SetUpWin()
		{
			winMenu.SetActive(true);

			// A level of zero or below falls back to the local player's level.
			if(playerLevel <= 0){
				SetPlayerLevel(GameManager.GetPlayer().level);
			}else{
				SetPlayerLevel(playerLevel);
			}
			SetExpPlayer(playerExp);
			SetExpPlayerGuage(currentPlayerExp, playerExp);

			SetExpCharacter(0);
			SetMana(0);
			
			SetAcquisitionItemsList();

			stars.SetActive(false);
			victory.SetActive(true);

			shakeAnimatorTrigger = "win";

			playerStatus.SetActive(false);
			resultUnitList.gameObject.SetActive(false);

			btnNext = transform.Find("Win/ButtnNext").gameObject;
			btnNext.gameObject.SetActive(false);
			btnData.gameObject.SetActive(false);

			resultItemList.parent.gameObject.SetActive(false);
			resultItemLine.SetActive(false);

			rewardScrollRect = transform.Find("Win/ItemList").gameObject.GetComponent<UnityEngine.UI.ScrollRect>();
			rewardScrollRect.enabled = false;
			
			List<CharacterBaseModel> resultCharacters = new List<CharacterBaseModel>();
			
			//result character
			ConnectBattlePlayer player = (model as ConnectBattleModel).localPlayer;
			// Actors whose model is not a CharacterBaseModel are skipped, so there can be fewer
			// cards than actors.
			for(int i = 0; i < player.Actors.Length; i++)
			{
				CharacterBaseModel m = player.Actors[i].model as CharacterBaseModel;
				if(m != null)
				{
					resultCharacters.Add(m);
				}
			}
			SetResultCharacters(resultCharacters, true);
		}

		/// <summary>
		/// Sets up failed.
		/// </summary>
		protected override void SetUpFailed(BattleConst.Judge _judge)
		{
			failedMenu.SetActive(true);

			if(_judge == BattleConst.Judge.TIMEOUT)
			{
				timeOver.SetActive(true);
			}
			else
			{
				failed.SetActive(true);
			}
			
			shakeAnimatorTrigger = "failed";
			
			if(playerLevel <= 0){
				SetPlayerLevel(GameManager.GetPlayer().level);
			}else{
				SetPlayerLevel(playerLevel);
			}
			SetExpPlayer(playerExp);
			SetExpPlayerGuage(currentPlayerExp, playerExp);
			SetMana(0);

			playerStatus.SetActive(false);
			resultUnitList.gameObject.SetActive(false);

			btnNext = transform.Find("Failed/ButtnNext").gameObject;
			btnNext.gameObject.SetActive(false);
			
			btnData.gameObject.SetActive(false);

			// The failed panel has its own item list, so resultItemList is repointed before
			// SetAcquisitionItemsList adds icons to it.
			resultItemList      = transform.Find("Failed/ItemList/Scroll");
				resultItemList.parent.gameObject.SetActive(false);
				resultItemLine.SetActive(false);

			rewardScrollRect = transform.Find("Failed/ItemList").gameObject.GetComponent<UnityEngine.UI.ScrollRect>();
			rewardScrollRect.enabled = false;

			SetAcquisitionItemsList();
			
			List<CharacterBaseModel> resultCharacters = new List<CharacterBaseModel>();
			
			//result character
			ConnectBattlePlayer player = (model as ConnectBattleModel).localPlayer;
			for(int i = 0; i < player.Actors.Length; i++)
			{
				CharacterBaseModel m = player.Actors[i].model as CharacterBaseModel;
				if(m != null)
				{
					resultCharacters.Add(m);
				}
			}
			
			// Starting at SHOW_PLAYER_EXP skips the NONE stage, so the first GoToNextStep after
			// Show already starts the exp animation; the win path does not set the step here.
			step = BattleResultUIView.STEP.SHOW_PLAYER_EXP;//ホントはSHOW_RESULTを挟みたかったぜ.
			SetResultCharacters(resultCharacters, false);
		}


		/// <summary>
		/// Sets the result characters.
		/// </summary>
		/// <param name="_models">Models.</param>
		/// <param name="_isResultWin">If set to <c>true</c> is result win.</param>
		private void SetResultCharacters(List<CharacterBaseModel> _models, bool _isResultWin)
		{
			foreach(CharacterBaseModel model in _models)
			{
				GameObject unit = null;

				if(unitUIView != null){
					unit = GameObject.Instantiate(unitUIView);
				}else{
					unit = GameObject.Instantiate(Resources.Load<GameObject>("UI/ResultUnitUIView"));				
				}
				if(unit == null)										continue;
				
				ResultUnitUIView ui = unit.GetComponent<ResultUnitUIView>();
				ui.transform.SetParent(resultUnitList.transform, false);
				
				// 次のレベルに行くために必要な経験値.
				int toNextLevelExp  = Character.GetToNextLevelExp(model.info.level);
				float gage = 0.0f;
				// もっとレベルに行くために必要な経験値が0よりも大きいとき（=レベルが最大じゃないとき）.
				if(toNextLevelExp > 0){
					// ゲージはlast/limit.
					gage = Mathf.Min((float)model.info.GetCurrentExp(model.info.exp, model.info.level) / (float)toNextLevelExp, 1.0f);
				}
				ui.SetExpBar(gage);


				CharacterRawIcon.DefineParts parts = CharacterRawIcon.DefineParts.BASIC_ICON;
				if(model.IsDefeat())	parts |= CharacterRawIcon.DefineParts.DEFEAT;


				CharacterRawIcon icon = CharacterHelper.CreateIcon(model.info, parts);
				icon.ChangeScale(1.4f);
				icon.gameObject.transform.SetParent(ui.iconArea, false);
				
				ui.Icon = icon;
				
				ui.SetExp(0);
				// The MVP mark is only set on a win; on a failure it is left untouched.
				if(_isResultWin)	ui.EnableMvp(mvpActorId.Equals(model.info.connectParameters.actorId));
				ui.EnableGaugeEffect(false);
			}
		}

		/// <summary>
		/// Sets the acquisition items list.
		/// </summary>
		private void SetAcquisitionItemsList()
		{
			if(items == null)	return;
			
			// The loop index counts every raw entry, skipped ones included, so the i <= 6 check
			// below limits holy boxes by list position, not by the number of icons shown.
			for(int i = 0; i < items.Count; ++i)
			{
				Dictionary<string, object> dic = items[i] as Dictionary<string, object>;
				if(dic == null)		continue;
				
				// A missing amount, reward_flag, content_type or item_id key throws from the
				// dictionary indexer; only star is optional, and it defaults to 1.
				int amount = dic["amount"].ToInt();
				if(amount <= 0)		continue;

				int rewardFlag = dic["reward_flag"].ToInt();
				// ０か１か２
				if(rewardFlag > 2)	continue;// 規定外だったら表示しません.

				int contentType = dic["content_type"].ToInt();
				int itemId = dic["item_id"].ToInt();
				int star = 1;

				if(dic.ContainsKey("star")){
					star = dic["star"].ToInt();
				}

				Item item = null;
				ItemIcon icon = null;
				EquipmentIcon equipIcon = null;

				// Content type picks the icon: plain items and equipment use their own helpers,
				// and every other type is built as a token icon from its raw type and id.
				if(contentType == (int)REWARD_TYPE.ITEM)
				{
					item = Item.Create(itemId, amount);
					
					icon = ItemHelper.CreateIcon(item, ItemIcon.DefineParts.AMOUNT_FRAME, NotifyClickedItemIcon, false);
					icon.name = "ItemIcon";
					icon.transform.SetParent(resultItemList, false);
				}
				else if(contentType == (int)REWARD_TYPE.EQUIPMENT)
				{
					Dictionary<string, object> param = new Dictionary<string, object>()
					{
						{"equipment_id", itemId},
						{"star", star},
					};
					Equipment equipment = Equipment.Create(param);
					
					equipIcon = EquipmentHelper.CreateIcon(equipment, EquipmentIcon.DefineParts.SIMPLE_ICON, false);
					equipIcon.notifyClicked = NotifyClickedEquipmentIcon;
					equipIcon.EnableChangeScale(false);
					equipIcon.ChangeScale(0.7f);

					equipIcon.transform.SetParent(resultItemList, false);

				}else{

					icon = ItemHelper.CreateIcon(contentType, itemId, amount, ItemIcon.DefineParts.AMOUNT_FRAME, false, NotifyClickedTokenIcon);
					icon.name = "ItemIcon";
					icon.transform.SetParent(resultItemList, false);
				}
				
				GameObject uiImage = GameObject.Instantiate(rewardTypeUIView);
				if(uiImage!=null)
				{
					RewardTypeUIView child = uiImage.GetComponent<RewardTypeUIView>();
					// Flags above 2 were already skipped, so only negative values reach this
					// reset, and they fall back to sprite 0.
					if(rewardFlag < 0 || rewardFlag > 2){
						rewardFlag = 0;
					}
					child.SetRewardTypeImage(rewardTypeSprites[rewardFlag]);
				
					// Each entry sets exactly one of icon and equipIcon, so the badge attaches to
					// whichever exists, with a larger scale and a higher offset on equipment.
					if(icon != null){
						uiImage.transform.SetParent(icon.transform, false);
						uiImage.transform.localPosition = new Vector3(0f, 40f, 0f);
					}else{
						uiImage.transform.SetParent(equipIcon.transform, false);
						uiImage.transform.localScale = new Vector3(1.4f, 1.4f, 1.4f);
						uiImage.transform.localPosition = new Vector3(0f, 56f, 0f);
					}
				}
				
				// List positions 0 to 6 get a holy box. The icon moves into the box's Item child,
				// the box takes the icon's place in the list, and the box's Animator is kept in
				// resultHolyboxAnimators; later entries stay as bare icons.
				if(i <= 6)
				{
					GameObject resultHolyboxObj = GameObject.Instantiate(resultHolyBox);
					if(icon != null){
						icon.transform.SetParent(resultHolyboxObj.transform.Find("Item").transform, false);
					}else{
						equipIcon.transform.SetParent(resultHolyboxObj.transform.Find("Item").transform, false);
					}
					resultHolyboxAnimators.Add(resultHolyboxObj.GetComponent<Animator>());

					// 親をセットして描画させる.
					resultHolyboxObj.transform.SetParent(resultItemList, false);
				}
			}
		}

		public void NotifyClickedEquipmentIcon(Equipment _equipment)
		{
			// The loading indicator stays up until GetInformation calls back; the popup is then
			// queued through PopupManager, whose factory parents it under the popup root found
			// before the request.
			LoadingManager.Instance.ShowLoading(1f);
			Transform UIRoot = GameObject.Find("UIRoot/UIPopupRoot").transform;
			_equipment.GetInformation(_equipment.equipmentId,
				_equip =>{
					LoadingManager.Instance.HideLoading();
					PopupManager.Instance.AddImmediately( () =>
					{
						EquipmentDetailPopup popup = EquipmentDetailPopup.Show();
						popup.transform.SetParent(UIRoot, false);
						popup.SetContents(_equip);
						
						SoundPlayer.Instance.PlayButtonOK();
						return popup.gameObject;
					});
				}
			);
		}

		private void NotifyClickedTokenIcon(ItemIcon _icon)
		{
			// 敵トークンはitemInfomationここでOKだよね.
			Transform UIRoot = GameObject.Find("UIRoot/UIPopupRoot").transform;

			PopupManager.Instance.AddImmediately(() => {

				ItemInformationPopup popup = ItemInformationPopup.Show(570f, 620f);
				popup.transform.SetParent(UIRoot, false);
				
				popup.SetContents(_icon.item, _icon.contents);
				
				SoundPlayer.Instance.PlayButtonOK();
				
				return popup.gameObject;
			});
		}

		/// <summary>
		/// Show this instance.
		/// </summary>		
		public override void Show(){
			// Uses the shake trigger chosen by SetUpWin or SetUpFailed, so one of them must run
			// first, then advances the step machine once.
			gameObject.SetActive(true);
			shakeAnimator.SetTrigger(shakeAnimatorTrigger);
			GoToNextStep();
		}


		/// <summary>
		/// Shows the battle data.
		/// </summary>
		protected override void ShowBattleData()
		{
			SoundPlayer.Instance.PlayButtonOK();
			ConnectBattlePlayerPopup.Show(serverId, roomId, roomCreatedAt, 5506, GameObject.Find("UIRoot/UIPopupRoot").transform, () => { });
		}

		/// <summary>
		/// Shows the character.
		/// </summary>
		public IEnumerator ShowCharacter(){
			// Calls GoToNextStep again after a short pause, which moves SHOW_CHARACTERS_LEVELUP on
			// to showing the item list.
			yield return new WaitForSeconds(0.3f);
				GoToNextStep();
		}
		
		
		/// <summary>
		/// Goes to next step.
		/// </summary>
		protected override void GoToNextStep(){


			// Each call advances one stage. NONE goes to SHOW_PLAYER_EXP. SHOW_PLAYER_EXP shows
			// the status and starts the exp animation. SHOW_RESULT goes to SHOW_CHARACTERS.
			// SHOW_CHARACTERS starts ShowCharacter, which calls back here. SHOW_CHARACTERS_LEVELUP
			// reveals the item list and opens the holy boxes. Any other step, SHOW_ITEMS included,
			// resets to NONE.
			switch(step){
				case STEP.NONE:
					step = STEP.SHOW_PLAYER_EXP;
					break;
				case STEP.SHOW_PLAYER_EXP:
					playerStatus.SetActive(true);
					step = STEP.SHOW_RESULT;
					base.StartCoroutine(PlayerExpAnimation());
					break;
				case STEP.SHOW_RESULT:
					step = STEP.SHOW_CHARACTERS;
					break;
				case STEP.SHOW_CHARACTERS:
					step = STEP.SHOW_CHARACTERS_LEVELUP;
						base.StartCoroutine(ShowCharacter());

					break;
				case STEP.SHOW_CHARACTERS_LEVELUP:
					resultItemList.parent.gameObject.SetActive(true);
					resultItemLine.SetActive(true);
					step = STEP.SHOW_ITEMS;
					base.StartCoroutine(OpenHolyboxes());


					break;
				default:
					step = STEP.NONE;
					break;
			}
		}

		/// <summary>
		/// True whenever the step is NONE, which the default branch of GoToNextStep sets after the
		/// item stage.
		/// </summary>
		public bool StepComplete(){
			return step == STEP.NONE;
		}
	}
}
