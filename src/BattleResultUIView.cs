/*
 * Runs the battle result screen as a step-driven sequence. Init looks up child objects by path and
 * hides them, and SetUp then fills the win or failed layout from the BattleModel and queues one
 * gauge animation per owned character. Show (or SetUpFailed, on a loss) starts GoToNextStep, which
 * moves through player exp, character gauges, character level-ups and reward boxes. Each stage
 * calls GoToNextStep again when it finishes: a coroutine, an animation event, or Update once the
 * gauge list empties. Init must run before SetUp, and SetUp before Show.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine.UI;
using System.IO;
using System.Xml.Linq;
using Saga.Tutorials;

namespace Saga {
public class BattleResultUIView : MonoBehaviour, IDisposable {

	/// <summary>
	/// Declared order is not the run order: GoToNextStep goes NONE, SHOW_PLAYER_EXP, SHOW_RESULT,
	/// SHOW_CHARACTERS, SHOW_CHARACTERS_LEVELUP, SHOW_ITEMS, then back to NONE.
	/// </summary>
	public enum STEP : int {
		NONE,
		SHOW_RESULT,
		SHOW_PLAYER_EXP,
		SHOW_CHARACTERS,
		SHOW_CHARACTERS_LEVELUP,
		SHOW_ITEMS
	}

	/// <summary>
	/// Fills one character's exp bar across level boundaries, one update call per frame. rate is
	/// the fill within the level on display, upLevelNum is how many boundaries are still to cross,
	/// and toRate is the fill to stop at on the last level.
	/// </summary>
	private class ResultExpGaugeAnimation
	{
		public int upLevelNum;
		public int currentLevel;
		public float toRate;
		public float rate = 0;
		public bool isMax = false;
		public ResultUnitUIView uiView;
		public CharacterRawIcon icon;
		/// <summary>
		/// Zero means not yet computed, so the speed is fixed on the first read and stays the same
		/// while rate moves.
		/// </summary>
		private float _gaugeSpeed = 0;
		public ResultExpGaugeAnimation()
		{
			this.end = false;
		}
		public bool end { get; private set; }
		private float gaugeSpeed {
			get {
				if( _gaugeSpeed == 0 )
				{
					// The total distance is spread over 0.75 seconds; e.g. upLevelNum 2, toRate
					// 0.5 and rate 0.2 give (2 + 0.5 - 0.2) / 0.75 ≈ 3.07 fills per second.
					_gaugeSpeed = ( this.upLevelNum + this.toRate - this.rate ) / 0.75f;
				}
				return _gaugeSpeed;
			}
		}
		public void update() {
			this.uiView.EnableGaugeEffect(true);
			this.rate += Time.deltaTime * this.gaugeSpeed;
			// A character already at the cap ends on its first frame, with the icon jumped
			// straight to the final level and no level-up effect.
			if( this.isMax )
			{
				this.icon.dummyLevel = this.currentLevel + this.upLevelNum;
				this.icon.SetImages(CharacterRawIcon.DefineParts.LEVEL);
				this.upLevelNum = 0;
				this.end = true;
			}
			else if( this.upLevelNum == 0 && this.rate >= this.toRate ) {
				// Snaps to the target so the bar does not stop past toRate.
				this.rate = this.toRate;
				this.end = true;
			}
			else if( this.rate >= 1 )
			{
				// toRate is the fill on the final level, and the end check above only runs
				// after upLevelNum reaches 0.
				// The overshoot past 1 is kept, so a large frame delta is not lost.
				this.rate = this.rate % 1;
				this.uiView.ShowLevelUp();
				this.icon.dummyLevel = ++this.currentLevel;
				this.icon.SetImages(CharacterRawIcon.DefineParts.LEVEL);
				this.upLevelNum--;
				SoundPlayer.Instance.PlaySE(SoundPlayer.SE.LEVELUP_SE01, null);
			}
			// Runs on every branch, so the bar also shows the clamped or wrapped value on the
			// frame the animation ends.
			this.uiView.SetExpBar(this.rate);
		}
	}
	
	/// <summary>
	/// One line of the tips table: a text id and an image id used for lookups, plus a scheme that
	/// the tips button opens.
	/// </summary>
	private class ResultTips
	{
		public ResultTips(int _textId, int _resourceId, string _schema)
		{
			this.textId = _textId;
			this.resourceId = _resourceId;
			this.urlSchema = _schema;
		}
		public int textId { get; private set; }
		public int resourceId { get; private set; }
		public string urlSchema { get; private set; }
	}

	protected SceneMainBase sceneMain;
	protected GameObject winMenu;
	protected GameObject failedMenu;
	protected GameObject resultStatus;
	protected GameObject failed;
	protected GameObject timeOver;
	protected GameObject resultUnitList;
	protected GameObject playerStatus;
	protected Text resultPlayerLevel;
	protected Text resultPlayerExp;
	protected Slider resultPlayerExpGuage;
	protected Text resultMana;
	protected Transform resultItemList;
	protected GameObject resultItemLine;
	protected GameObject stars;
	protected GameObject victory;
	protected GameObject btnData;
	protected GameObject btnNext;
	protected GameObject tips;
	protected Image tipsImage;
	protected StyledText tipsText;
	protected GameObject tipsButton;
	protected StyledText tipsButtonText;
	protected List<GameObject> star = new List<GameObject>();
	protected Animator shakeAnimator;
	/// <summary>
	/// Set by SetUpWin or SetUpFailed and fired by Show, so it is empty until SetUp has run.
	/// </summary>
	protected string shakeAnimatorTrigger = string.Empty;
	protected BattleModel model;
	/// <summary>
	/// Star count from the model; CheckStarNumFromAnimation compares the animation's star index
	/// against it.
	/// </summary>
	private int resultStar;
	protected GameObject levelUpCharacter;
	[SerializeField]
	private LevelUpCharacterUIView levelUpCharacterUIView;
	protected GameObject blockingUI;
	protected ScrollRect rewardScrollRect;
	protected int playerLevel = 1;
	/// <summary>
	/// Both gauge values are in units of levels: Current is the fill within the level on display
	/// and Next is the total still to fill.
	/// </summary>
	protected float resultPlayerExpCurrent;
	protected float resultPlayerExpNext;
	private const string RESULT_FILE_TIPS = "Additional/Masters/result_tips";
	/// <summary>
	/// Animations still running; UpdateResultExpGauge removes each one once it reports end.
	/// </summary>
	private List<ResultExpGaugeAnimation> resultExpGaugeAnimations = new List<ResultExpGaugeAnimation>();
	/// <summary>
	/// Only boxed rewards add here, so OpenHolyboxes opens at most seven boxes.
	/// </summary>
	protected List<Animator> resultHolyboxAnimators = new List<Animator>();
	protected TotalAttackValuesPopup totalAttackValuesPopup;
	
	public bool isLevelUp { get; protected set; }

	private STEP _step;
	public STEP step { 
		get { return _step; }
		set { _step = value; }
	}

	/// <summary>
	/// 初期化処理.
	/// </summary>
	public virtual void Init (BattleModel _model)
	{
		// Find returns null for a missing path, so every lookup here that is not null-checked
		// expects that child to exist in the prefab.
		this.winMenu = this.transform.Find ("Win").gameObject;
		this.failedMenu = this.transform.Find ("Failed").gameObject;
		this.resultStatus      = this.transform.Find ("Status").gameObject;
		this.failed            = this.transform.Find ("Failed/Failed").gameObject;
		this.timeOver          = this.transform.Find ("Failed/Timeover").gameObject;
		this.resultUnitList    = this.transform.Find ("UnitList").gameObject;

		this.playerStatus      = this.transform.Find ("Status").gameObject;
		this.resultPlayerLevel = this.transform.Find ("Status/Lv").gameObject.GetComponent<Text>();
		this.resultPlayerExp   = this.transform.Find ("Status/Exp").gameObject.GetComponent<Text>();		
		this.resultPlayerExpGuage = this.transform.Find ("Status/ExpGuage").gameObject.GetComponent<Slider>();
		this.resultMana        = this.transform.Find ("Status/Mana").gameObject.GetComponent<Text>();

		this.resultItemList     = this.transform.Find("Win/ItemList/Scroll");
		this.resultItemLine		= this.transform.Find("Win/LineReward").gameObject;

		// The tips block is optional; every later use of tips, tipsText, tipsButton and
		// tipsButtonText checks for null.
		Transform tipsTransform = this.transform.Find("Failed/Tips");
		if (tipsTransform != null)
		{
			this.tips = tipsTransform.gameObject as GameObject;
			this.tipsImage = this.transform.Find("Failed/Tips/ImgTips").gameObject.GetComponent<Image>() as Image;
			Transform tipsTextTransform = this.transform.Find("Failed/Tips/TxtTips");
			if (tipsTextTransform != null)
			{
				this.tipsText = tipsTextTransform.gameObject.GetComponent<StyledText>() as StyledText;
			}
			this.tipsButton = this.transform.Find("Failed/Tips/BtnTips").gameObject as GameObject;
			Transform textTransform = this.transform.Find("Failed/Tips/BtnTips/Text");
			if (textTransform != null)
			{
				this.tipsButtonText = textTransform.gameObject.GetComponent<StyledText>() as StyledText;
			}
		}

		this.btnData = this.transform.Find ("BtnData").gameObject;

		// Collects star0 to star2, indexed so SetUpWin can switch on the first resultStar of them.
		for (int i = 0; i <= 2; ++i) {
			this.star.Add(transform.Find ( "Win/Stars/star"+i ).gameObject);
		}
		this.stars = this.transform.Find ("Win/Stars").gameObject;
		this.victory = this.transform.Find ("Win/Victory").gameObject;
		this.shakeAnimator = this.transform.GetComponent<Animator>();

		this.transform.Find ("BtnData").GetComponent<Button> ().onClick.AddListener (() => {
			this.ShowBattleData ();
		});

		Transform totalAttackValuesTransform = this.transform.Find("TotalAttackValuesPopup");
		if (totalAttackValuesTransform != null)
		{
			this.totalAttackValuesPopup = totalAttackValuesTransform.gameObject.GetComponent<TotalAttackValuesPopup>();
		}
		
		// Assigned in the Inspector rather than found by path, so it must be set on the component.
		this.levelUpCharacter = levelUpCharacterUIView.gameObject;
		this.levelUpCharacterUIView.Initialize();

		this.blockingUI = transform.Find ("BlockingUI").gameObject;

		// Everything starts hidden; SetUp and the steps switch parts back on in order.
		this.winMenu.SetActive(false);
		this.failedMenu.SetActive(false);
		this.failed.SetActive(false);
		this.timeOver.SetActive(false);
		this.stars.SetActive(false);
		this.victory.SetActive(false);
		this.blockingUI.SetActive (false);
		if (this.tips != null)
		{
			this.tips.SetActive(false);
			if (this.tipsButton != null)
			{
				this.tipsButton.SetActive(false);
			}
		}
		// The model is stored last, so it is only read after Init has finished.
		this.model = _model;
		isLevelUp = false;
	}

	/// <summary>
	/// 解放.
	/// </summary>
	public void Dispose()
	{
	}

	/// <summary>
	/// 更新.
	/// </summary>
	public void Update()
	{
		// Advances the per-character gauges each frame; that method does nothing outside
		// SHOW_CHARACTERS.
		UpdateResultExpGauge ();
	}

	/// <summary>
	/// 表示.
	/// </summary>
	public virtual void Show()
	{
		// In the win layout this moves NONE to SHOW_PLAYER_EXP, and the star animation event takes
		// the next step. In the failed layout SetUpFailed has already moved past NONE, so this
		// call starts the player exp animation directly.
		this.gameObject.SetActive (true);

		// アニメーション再生.
		this.GoToNextStep ();
		// Fires whichever trigger SetUp chose: "star", "win" or "failed".
		this.shakeAnimator.SetTrigger (this.shakeAnimatorTrigger);
	}

	/// <summary>
	/// ブロッキング UI のアクティブ状態を切り替える。
	/// </summary>
	/// <param name="_flag">フラグ</param>
	public virtual void SetActiveBlockingUI( bool _flag )
	{
		this.blockingUI.SetActive (_flag);
	}

	/// <summary>
	/// Any judge other than WIN takes the failed layout, which tells TIMEOUT apart from the rest.
	/// </summary>
	public void SetUp (BattleConst.Judge _judge, SceneMainBase _scene=null)
	{
		if (_judge == BattleConst.Judge.WIN) {
			this.SetUpWin ();
		} else {
			this.SetUpFailed (_judge);
		}
		// The scene is stored after the layout setup; SetUpFailed's own step change does not read
		// it.
		this.sceneMain = _scene;
	}

	/// <summary>
	/// Fills the win layout, keeps the player, unit and item areas hidden for later steps, and
	/// builds the ranking and character rows.
	/// </summary>
	protected virtual void SetUpWin ()
	{
		Player player = GameManager.GetPlayer ();

		winMenu.SetActive (true);

		this.resultStar = this.model.GetResultStar ();

		this.SetExpPlayer(this.model.RewardExpPlayer);

		this.SetExpPlayerGuage(this.model.CurrentExpPlayer, this.model.RewardExpPlayer);

		// リザルト時のレベル表示は、プレイヤーが LEVELUP していたら、その前の値とする.
		if( player.isLevelup )
		{
			playerLevel = player.prevLevel;
		}
		else
		{
			playerLevel = player.level;
		}
		this.SetPlayerLevel(playerLevel);

		this.SetExpCharacter(this.model.RewardExpCharacter);

		this.SetMana (this.model.RewardMana);

		if( this.model.RewardItems != null) {
			this.SetGetItems( this.model.RewardItems);
		}

		// With resultStar 2, star0 and star1 are shown and star2 is hidden.
		if (this.model.IsResultStar) {
			this.stars.SetActive (true);
			this.victory.SetActive (false);
			for (int i = 0; i <= 2; ++i) {
				this.star[i].SetActive (i < this.resultStar);				
			}
			this.shakeAnimatorTrigger = "star";
		} else {
			this.stars.SetActive (false);
			this.victory.SetActive (true);
			this.shakeAnimatorTrigger = "win";
		}
		
		// These parts stay hidden until their steps turn them on.
		playerStatus.SetActive(false);
		resultUnitList.gameObject.SetActive (false);
		btnNext = this.transform.Find ("Win/ButtnNext").gameObject as GameObject;
		btnNext.gameObject.SetActive (false);
		this.btnData.gameObject.SetActive (false);
		
		resultItemList.parent.gameObject.SetActive (false);
		resultItemLine.SetActive (false);

		this.rewardScrollRect = transform.Find ("Win/ItemList").gameObject.GetComponent<ScrollRect> ();
		// Scrolling stays off until OpenHolyboxes has finished opening the boxes.
		this.rewardScrollRect.enabled = false;

		// The ranking is built now so the data button can open it later; true marks a win for both
		// calls.
		this.totalAttackValuesPopup.CreateRanking(this.model, this.model.GetAttackValues(), true);
		this.SetResultCharacters (this.model.PartyUnits, this.model.GetAttackValues(), true);
	}

	/// <summary>
	/// Same player fields as a win, but mana is shown as 0, there are no reward items, and the step
	/// advances here.
	/// </summary>
	protected virtual void SetUpFailed (BattleConst.Judge _judge)
	{
		failedMenu.SetActive (true);

		// Unlike the win path, the current level is shown rather than prevLevel.
		this.playerLevel = GameManager.GetPlayer().level;
		this.SetPlayerLevel(playerLevel);
		
		this.SetExpPlayer(this.model.RewardExpPlayer);
		
		this.SetExpPlayerGuage(this.model.CurrentExpPlayer, this.model.RewardExpPlayer);
		
		SetMana (0);
		
		if (_judge == BattleConst.Judge.TIMEOUT) {
			this.timeOver.SetActive( true );
		}
		else {
			this.failed.SetActive( true );
		}
		this.shakeAnimatorTrigger = "failed";
		
		// 次へボタン.
		this.btnNext = this.transform.Find ("Failed/ButtnNext").gameObject as GameObject;
		
		playerStatus.SetActive(false);
		resultUnitList.gameObject.SetActive (false);
		btnNext.gameObject.SetActive (false);
		this.btnData.gameObject.SetActive (false);

		resultItemList.parent.gameObject.SetActive (false);
		resultItemLine.SetActive (false);

		// Tips are not loaded while a tutorial is available.
		if (!(Tutorial.isAvailable))
		{
			this.ShowResultTips();
		}

		// Moves NONE to SHOW_PLAYER_EXP here, so Show's call starts the player exp animation
		// without waiting for a star animation.
		GoToNextStep();

		this.totalAttackValuesPopup.CreateRanking(this.model, this.model.GetAttackValues(), false);
		this.SetResultCharacters(this.model.PartyUnits, this.model.GetAttackValues(), false );

	}

	/// <summary>
	/// 表示用テキスト生成.
	/// </summary>
	/// <param name="_level">Level.</param>
	protected void SetPlayerLevel ( int _level )
	{
		this.resultPlayerLevel.text = _level.ToString ();
	}

	/// <summary>
	/// 表示用テキスト生成.
	/// </summary>
	/// <param name="_exp">Exp.</param>
	protected void SetExpPlayer ( int _exp )
	{
		this.resultPlayerExp.text = "+"+_exp.ToString ();
	}

	/// <summary>
	/// プレイヤー経験値ゲージ.
	/// </summary>
	/// <param name="_current"></param>
	/// <param name="_reward"></param>
	protected void SetExpPlayerGuage( int _current, int _reward)
	{
		// Works out how many levels the gauge must fill, starting from prevLevel. Example: current
		// 30, reward 100, 80 needed at prevLevel and 120 at the next level. 130 ≥ 80 adds 1, then
		// 50 / 120 adds about 0.42, so the target is about 1.42 and the start is 30 / 80 = 0.375.
		Player player = GameManager.GetPlayer ();
		
		// 現在の経験値から計算して次のレベルに達するためにどのくらい埋まっていないといけないか。
		float ratio = 0;
		int next = _current + _reward;
		int tonext = 0;
		int lv = player.prevLevel;
		while( next > 0 )
		{
			tonext = player.toNextExp(lv);
			// A requirement of zero or less ends the count, so a capped level adds nothing more.
			if( tonext <= 0 )
			{
				break;
			}
			if( next >= tonext )
			{
				ratio++;
			}
			else
			{
				ratio +=  (float)next / (float)tonext;
			}
			next -= tonext;
			lv++;
		}

		// The starting fill uses the requirement for prevLevel. A result below zero
		// is clamped.
		float current = player.toNextExp (player.prevLevel);
		this.resultPlayerExpCurrent = current > 0 ? _current / (float)current : 0;
		if( this.resultPlayerExpCurrent < 0 )
		{
			this.resultPlayerExpCurrent = 0;
		}
		this.resultPlayerExpNext = ratio;

		this.resultPlayerExpGuage.value = this.resultPlayerExpCurrent;
	}

	protected void SetMana( int _mana )
	{
		this.resultMana.text = "+"+ _mana.ToString ();
	}

	protected void SetExpCharacter( int _exp )
	{
	}

	#region Get Reward Item
	/// <summary>
	/// Groups the reward ids by id and calls Add(1) on the item for each repeat; e.g. [5, 5, 9]
	/// gives two entries, the first one added to once.
	/// </summary>
	protected void SetGetItems ( List<int> _itemIds)
	{
		Dictionary<int, Item> dic = new Dictionary<int, Item>();
		foreach(int itemid in _itemIds)
		{
			if(!dic.ContainsKey(itemid))
			{
				Item item = Item.Create(itemid, 1);
				dic.Add(itemid, item);
			}
			else
			{
				dic[itemid].Add(1);
			}
		}

		int cnt = 0;

		GameObject holyBoxPrefab = Resources.Load<GameObject>("UI/Battle/ResultHolybox");

		foreach(KeyValuePair<int, Item> item in dic)
		{
			Item key = item.Value;
			GameObject holyBox = GameObject.Instantiate(holyBoxPrefab) as GameObject;
			ItemIcon holyIcon = ItemHelper.CreateIcon(key, ItemIcon.DefineParts.AMOUNT_FRAME, NotifyClickedItemIcon, false);
			holyIcon.name = "ItemIcon";
			
			// cnt 0 to 6 gets a box with the icon inside and its animator saved for opening; from
			// the eighth distinct item on, the bare icon goes straight into the list.
			if(cnt <= 6)
			{
				holyIcon.transform.SetParent(holyBox.transform.Find("Item").transform, false);

				this.resultHolyboxAnimators.Add(holyBox.GetComponent<Animator>());
				holyBox.transform.SetParent(resultItemList, false);
			}
			else
			{
				holyIcon.transform.SetParent(resultItemList, false);
			}

			cnt = cnt + 1;
		}

	}
	#endregion

	/// <summary>
	/// リザルトキャラクタ表示
	/// </summary>
	/// <param name="_characters"></param>
	/// <param name="_rankingData"></param>
	/// <param name="_isResultWin"></param>
	private void SetResultCharacters (List<Character> _characters, Dictionary<CharacterConst.PartyType, AttackValuesTotalize> _rankingData, bool _isResultWin)
	{
		// +++ MVP CHARACTER ID を取る +++
		int mvpCharacterId = 0;
		// The MVP is the first entry of the player side's ranking; with no player entry or an
		// empty list it stays 0 and no row is marked.
		if (_rankingData.ContainsKey(CharacterConst.PartyType.PLAYER))
		{
			List<AttackValuesTotalize.AttackValueParams> list =  _rankingData[CharacterConst.PartyType.PLAYER].GetForRanking(true, false);
			if( list.Count > 0)
			{
				AttackValuesTotalize.AttackValueParams mvp = list[0];
				Actor actor = this.model.FindActor( mvp.actorId );
				CharacterBaseModel modelForget = actor.model as CharacterBaseModel;
				mvpCharacterId = modelForget.id;
			}
		}

		// 戦闘に出撃したが行動不能になったキャラのIDリスト
		List<int> defeatedAllyCharacterIds = new List<int>();
		// Collects ids of sortied allies whose controller reports not enabled, so their icons get
		// the DEFEAT part.
		for ( int idx=0; idx < this.model.partyManager.playerParty.Count; idx++ )
		{
			Actor actor = this.model.partyManager.playerParty[ idx ];
			CharacterBaseController controller = actor.controller as CharacterBaseController;
			if ( controller != null && !controller.IsEnable() )
			{
				defeatedAllyCharacterIds.Add( controller.model.id );
			}
		}
		int myPlayerId = GameManager.GetPlayer().playerId;

		foreach(Character character in _characters) {
			GameObject resultUnit = Instantiate( Resources.Load<GameObject>("UI/ResultUnitUIView") );
			ResultUnitUIView view = resultUnit.GetComponent<ResultUnitUIView>() as ResultUnitUIView;

			view.transform.SetParent (this.resultUnitList.transform, false);
			// Icon parts are bit flags: DEFEAT and RENTAL are OR-ed onto the base icon.
			CharacterRawIcon.DefineParts parts = CharacterRawIcon.DefineParts.BASIC_ICON;
			if ( defeatedAllyCharacterIds.Contains( character.characterId) )
			{
				parts |= CharacterRawIcon.DefineParts.DEFEAT;
			}
			if( character.ownerPlayerId != myPlayerId)
			{
				parts |= CharacterRawIcon.DefineParts.RENTAL;
			}
			CharacterRawIcon icon = CharacterHelper.CreateIcon(character, parts);

			icon.ChangeScale(1.4f);
			icon.gameObject.transform.SetParent (view.iconArea, false);
			view.Icon = icon;

			// Characters owned by another player show no exp and get no gauge animation.
			if( character.ownerPlayerId != myPlayerId)
			{
				// レンタルキャラ
				view.EnableExp(false);
			}
			else
			{
				CharacterParameterBeforeLevelUp charBeforeResult = LevelUpCharacterUIView.GetCharacterBeforeResult(character.characterId);

				// チュートリアル時はSPの経験値が取れていないコマンドが試されているため、ゲージ表示は不要とする
				if( Tutorial.isTutorialQuesting && charBeforeResult.exp == character.exp)
				{
					view.EnableExp(false);
				}
				else
				{
					// 戦闘前のキャラのレベルから計算して次のレベルに達するためにどのくらい埋まっていないといけないか。
					int tonext = Character.GetToNextLevelExp (charBeforeResult.level);

					// 初期表示の現在の埋まっているパーセント
					float current = 0;
					if (tonext > 0) {
						// Starting fill is the exp held within the pre-battle level over that
						// level's requirement, capped at 1.
						current = System.Math.Min ((float)character.GetCurrentExp (charBeforeResult.exp, charBeforeResult.level) / (float)tonext, 1.0f);
					}
					
					view.SetExpBar (current);
					icon.SetLevel (charBeforeResult.level);

					// 獲得経験値まとめ
					int exp = this.model.RewardExpCharacter;
					// A loss still shows the row but displays 0 gained exp and no MVP mark.
					if (_isResultWin) {
						view.SetExp (exp);
					} else {
						view.SetExp (0);
					}
					if(_isResultWin) { view.EnableMvp (mvpCharacterId == character.characterId); }
					view.EnableGaugeEffect(false);

					// Levels gained in battle; this becomes the number of wraps in the gauge
					// animation.
					int up = character.level - charBeforeResult.level;

					//現在のキャラの戦闘経験値で、戦闘前のキャラのレベルから何回レベルアップするか
					float toUp = 0;					
					// Measures the final fill from the post-battle level and exp, with the same
					// counting as the player gauge.
					int currentExp = character.GetCurrentExp();
					int level = character.level;
					while(currentExp > 0)
					{
						tonext = Character.GetToNextLevelExp (level);
						if( tonext <= 0 )
						{
							break;
						}
						if( currentExp >= tonext )
						{
							toUp++;
						}
						else
						{
							toUp +=  (float)currentExp / (float)tonext;
						}
						currentExp -= tonext;
						level++;
					}

					// If the count reaches a full level that up does not account for, the bar
					// stops just short; e.g. up 0 and toUp 1.0 become 0.99.
					if( toUp >= 1 && up < toUp)
					{
						toUp = 0.99f;
					}

					// isMax uses the last tonext looked up: the loop's last value, or the
					// pre-battle requirement if current exp was zero.
					ResultExpGaugeAnimation anim = new ResultExpGaugeAnimation() {
						icon = icon,
						upLevelNum = up, /*level up シた回数 */
						currentLevel = charBeforeResult.level, 
						uiView = view, 
						rate = current,
						toRate = toUp,
						isMax = ( tonext <= 0),
					};
					resultExpGaugeAnimations.Add( anim );

					// Only characters that gained a level are queued for the later level-up
					// sequence.
					if( up > 0 )
					{
						this.levelUpCharacterUIView.AddLevelUpCharacterId(character.characterId);
					}
				}
			}
		}
	}

	/// <summary>
	/// Held while any popup is showing, so gauges pause and the step cannot advance.
	/// </summary>
	public void UpdateResultExpGauge()
	{
		if (PopupManager.Instance.isShowing)
			return;

		// The unit list is shown on the first SHOW_CHARACTERS frame; once every animation has
		// ended, the next frame advances to the level-up step.
		if (step == STEP.SHOW_CHARACTERS) {
			this.resultUnitList.gameObject.SetActive (true);
			if (resultExpGaugeAnimations.Count > 0) {
				for (int i = 0; i < resultExpGaugeAnimations.Count; ++i) {
					resultExpGaugeAnimations [i].update ();
					if (resultExpGaugeAnimations [i].end) {
						resultExpGaugeAnimations [i].uiView.EnableGaugeEffect(false);
						resultExpGaugeAnimations.RemoveAt (i);
					}
				}
			} else {
				GoToNextStep ();
			}
		}
	}

	/// <summary>
	/// バトルログ.
	/// </summary>
	protected virtual void ShowBattleData ()
	{
		// Opens the ranking built in SetUp.
		this.totalAttackValuesPopup.Open();
		SoundPlayer.Instance.PlayButtonOK();
	}

	/// <summary>
	/// プレイヤー経験値ゲージ.
	/// </summary>
	/// <returns>The animation.</returns>
	public IEnumerator PlayerExpAnimation ()
	{
		// Raises the player gauge toward resultPlayerExpNext, wrapping to 0 and adding a level
		// each time it fills. Speed is set once, so the whole target takes about 0.75 seconds of
		// filling.
		yield return new WaitForSeconds (0.1f);
		float speed = this.resultPlayerExpNext / 0.75f;
		int level = GameManager.GetPlayer ().prevLevel;
		while (this.resultPlayerExpCurrent < this.resultPlayerExpNext) {
			if( this.resultPlayerExpCurrent >= 1 )
			{
				this.resultPlayerExpNext-=1;
				this.resultPlayerExpCurrent = 0;
				level++;
				this.SetPlayerLevel (level);
			}
			this.resultPlayerExpCurrent += Time.deltaTime * speed;
			this.resultPlayerExpCurrent = Mathf.Min (this.resultPlayerExpCurrent, this.resultPlayerExpNext);
			// With a target of exactly 1.0 the fill is clamped to 1, wraps to 0 with the target at
			// 0, and the loop then ends with the bar empty on the new level.
			if( this.resultPlayerExpCurrent >= 1 )
			{
				this.resultPlayerExpCurrent = 0;
				this.resultPlayerExpNext -= 1;
				this.playerLevel++;
				this.SetPlayerLevel (this.playerLevel);
			}
			else if( this.resultPlayerExpCurrent > this.resultPlayerExpNext)
			{
				this.resultPlayerExpCurrent = this.resultPlayerExpNext;
			}
			this.resultPlayerExpGuage.value = this.resultPlayerExpCurrent;
			yield return null;
		}

		yield return new WaitForSeconds (0.3f);

		// From SHOW_RESULT this moves on to SHOW_CHARACTERS and may show the player level-up.
		GoToNextStep ();
	}
	
	/// <summary>
	/// 報酬ホーリーボックス開封
	/// </summary>
	public IEnumerator OpenHolyboxes()
	{
		// Opens each boxed reward 0.3 seconds apart, then turns on the buttons that were held
		// back, and finally moves the step from SHOW_ITEMS back to NONE.
		yield return new WaitForSeconds(0.3f);
		foreach(Animator animator in this.resultHolyboxAnimators)
		{
			animator.SetTrigger("Open");
			SoundPlayer.Instance.PlaySE(SoundPlayer.SE.BATTLE_RESULT_GET, null);
			yield return new WaitForSeconds(0.3f);
		}

		yield return new WaitForSeconds(0.3f);

		// Tells a quest battle scene that the result has ended; other scenes skip this.
		GameManager.GetConvertResourceInfo ().ShowConvertList();
		QuestBattleScene scene = this.sceneMain as QuestBattleScene;
		if( scene != null )
		{
			scene.process.BattleResultEnd(null);
		}

		btnNext.gameObject.SetActive(true);

		// Without a ConnectBattleModel the data button, scrolling and the tips button are enabled.
		// With one, the data button appears only when not offline, and the tips button stays
		// hidden.
		ConnectBattleModel connectModel = this.model as ConnectBattleModel;
		if( connectModel == null )
		{
			btnData.gameObject.SetActive(true);
			if( this.rewardScrollRect != null )
			{
				this.rewardScrollRect.enabled = true;
			}
			if( this.tips != null && this.tips.activeSelf && this.tipsButton != null )
			{
				this.tipsButton.SetActive(true);
			}
		}
		else
		{
			if( !connectModel.IsOffline )
			{
				btnData.gameObject.SetActive(true);
			}

			if( this.rewardScrollRect != null )
			{
				this.rewardScrollRect.enabled = true;
			}
		}

		GoToNextStep();
	}

	/// <summary>
	/// Shows the level-up view for the queued characters and waits each frame until it reports
	/// finished before clearing it and advancing.
	/// </summary>
	private IEnumerator ShowCharactersLevelup ()
	{
		// 獲得経験値③　　戦闘報酬のキャラクター経験値
		this.levelUpCharacter.SetActive(true);
		this.levelUpCharacterUIView.StartAnimation();
		while (!this.levelUpCharacterUIView.IsFinished()) {
			yield return null;
		}
		LevelUpCharacterUIView.Finalized();

		this.levelUpCharacter.SetActive(false);
		GoToNextStep();
	}

	/// <summary>
	/// 星アニメーションから呼ばれる.
	/// </summary>
	/// <param name="_num">Number.</param>
	private void CheckStarNumFromAnimation(int _num)
	{
		// Only the star that matches the result count stops the shake and advances, so earlier
		// stars pass through.
		if (this.resultStar == _num) {
			this.shakeAnimator.enabled = false;		// シェイクアニメーション停止.
			GoToNextStep ();
		}
	}

	private void PlayStarSE()
	{
		SoundPlayer.Instance.PlaySE(SoundPlayer.SE.BATTLE_GET, null);
	}

	/// <summary>
	/// 演出次ステップへ.
	/// </summary>
	protected virtual void GoToNextStep( )
	{
		// Each case sets the next step and, for most stages, starts the work whose end calls this
		// method again.
		switch( step )
		{
		case STEP.NONE:
			step = STEP.SHOW_PLAYER_EXP;
			break;
		case STEP.SHOW_PLAYER_EXP:
			this.playerStatus.SetActive(true);
			// step is set to SHOW_RESULT before the coroutine starts, so the coroutine's closing
			// call runs the SHOW_RESULT case.
			step = STEP.SHOW_RESULT;
			this.StartCoroutine( this.PlayerExpAnimation() );
			break;

		case STEP.SHOW_RESULT:
			step = STEP.SHOW_CHARACTERS;
			// The gained exp is read back from its "+N" text; player level-up is checked only when
			// it is above zero and a scene was given.
			if( Extensions.ToInt( this.resultPlayerExp.text ) > 0 && this.sceneMain != null )
			{
				this.isLevelUp = sceneMain.CheckAndShowPlayerLevelup();
			}
			break;

		case STEP.SHOW_CHARACTERS:
			this.step = STEP.SHOW_CHARACTERS_LEVELUP;
			this.StartCoroutine( this.ShowCharactersLevelup() );
			break;

		case STEP.SHOW_CHARACTERS_LEVELUP:
			
			// Reveals the reward list and its line; for one battle id the line is hidden again.
			this.resultItemList.parent.gameObject.SetActive (true);
			this.resultItemLine.SetActive (true);
			QuestBattleScene nextScene = this.sceneMain as QuestBattleScene;
			if(nextScene != null && nextScene.process.battleId == 5){
				this.resultItemLine.SetActive (false);
			}
			step = STEP.SHOW_ITEMS;
			this.StartCoroutine(this.OpenHolyboxes());
			break;
		// SHOW_ITEMS and any other value return to NONE.
		default:
			step = STEP.NONE;
			break;
		}
	}

	public void NotifyClickedItemIcon(Item _item)
	{
		// Orb and core items open through a loading coroutine; every other item opens an item
		// information popup through PopupManager.
		Transform UIRoot = GameObject.Find("UIRoot/UIPopupRoot").transform;

		if (_item.category.Equals(ItemConst.Category.ORB_AND_CORE))
		{
			this.StartCoroutine(this.ShowOrbPopupCoroutine(_item));
		}
		else
		{
			PopupManager.Instance.AddImmediately(() =>
			{
				ItemInformationPopup popup = ItemInformationPopup.Show(570.0f, 620.0f);
				popup.transform.SetParent(UIRoot.transform, false);
				popup.SetContents(_item, null);
				SoundPlayer.Instance.PlayButtonOK();
				return popup.gameObject;
			} );				
		}
	}

	private IEnumerator ShowOrbPopupCoroutine(Item _item)
	{
		// The loading overlay stays up until the popup reports it is initialized; only then is the
		// popup handed to PopupManager.
		LoadingManager.Instance.ShowLoading(1.0f);

		Transform UIRoot = GameObject.Find("UIRoot/UIPopupRoot").transform;

		OrbInformationPopup popup = OrbInformationPopup.Show(570.0f, 620.0f);
		popup.SetContents(_item);
		popup.transform.SetParent(UIRoot.transform, false);
		SoundPlayer.Instance.PlayButtonOK();

		while (!popup.isInitialized)
		{
			yield return null;
		}

		PopupManager.Instance.AddImmediately(() =>
		{
			return popup.gameObject;
		} );

		LoadingManager.Instance.HideLoading();
	}

	/// <summary>
	/// Hides the tips, loads the tips table, and shows one random tip once its image has loaded.
	/// </summary>
	private void ShowResultTips()
	{
		TextAsset file = null;
		if (this.tips == null)
		{
			return;
		}
		this.tips.SetActive(false);
		Singleton<ResourceManager>.Instance.GetAssetBundle(RESULT_FILE_TIPS, AssetType.COMMON, true, (_ab) =>
		{
			file = _ab as TextAsset;
			List<ResultTips> tips = new List<ResultTips>();
			StringReader reader = new StringReader(file.text);
			while (reader.Peek() > -1)
			{
				string line = reader.ReadLine();
				string[] arr = line.Split('\t');
				// Each line is tab-separated: column 0 is the scheme, 1 the text id and 2 the
				// image id.
				ResultTips tip = new ResultTips(arr[1].ToInt(), arr[2].ToInt(), arr[0]);
				tips.Add(tip);
			}

			if (tips.Count > 0)
			{
				ResultTips t = tips[UnityEngine.Random.Range(0, tips.Count)];
				if (t != null && this.tips != null)
				{
					if (this.tipsText != null)
					{
						this.tipsText.text = I18n.Instance.t(t.textId.ToString(), "resulttips");
					}
					if (this.tipsButton != null)
					{
						// An empty scheme hides the button; otherwise the button gets a listener
						// here, but OpenHolyboxes is what shows it.
						if (string.IsNullOrEmpty(t.urlSchema))
						{
							this.tipsButton.SetActive(false);
						}
						else
						{
							if (this.tipsButtonText != null)
							{
								this.tipsButtonText.text = I18n.Instance.t(t.textId.ToString(), "resulttipsbutton");
							}
							this.tipsButton.GetComponent<Button>().onClick.AddListener(() => {
								SoundPlayer.Instance.PlayButtonOK();
								SceneManager.Instance.LoadSceneByScheme(t.urlSchema);
							});
						}
					}

					// The image id is zero-padded to three digits, so 7 becomes
					// "img_result_tips_007".
					string imagePath = "Additional/Images/ResultTips/img_result_tips_" + string.Format("{0:D3}", t.resourceId.ToInt());
					Singleton<ResourceManager>.Instance.GetAssetBundle(imagePath, AssetType.SPRITE, false, (_res) =>
					{
						if (this.tipsImage != null)
						{
							this.tipsImage.sprite = Singleton<ResourceManager>.Instance.Fetch<Sprite>(imagePath);
							this.tipsImage.color = new Color(1, 1, 1, 1);
						}
						// The tips panel appears only after the sprite load callback runs.
						this.tips.SetActive(true);
					});
				}
			}
		});
	}
}
}
