/*
 * Runs the blacksmith scene, where owned equipment is sold for tokens, enhanced with material
 * equipment, or evolved to a higher star. The state field decides which panels are shown, what a
 * list click does and how list icons are drawn. selectIds holds the chosen ids in click order, and
 * the sell, enhance-material and evolution-material flows all share it. Initialize loads text,
 * token data, background sprites and the equipment holder before the list is built. Server calls
 * go through one EquipmentRequester: coroutines poll its waiting flag and then compare its state
 * with ResultCode.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using uTools;
using MiniJSON;

namespace Saga
{
	public class BlacksmithMain : SceneMainBase
	{
		/// <summary>
		/// Start value of equipmentListRowNum, the row count passed to the list generator's
		/// Generate and SortWithGenerate.
		/// </summary>
		protected const int EQUIPMENT_LIST_ROW = 6;
		/// <summary>
		/// Material icons are first sized to this square and then scaled by slot width divided by
		/// this value. For example, a 90-wide slot gives a scale of 90 / 135 ≈ 0.667.
		/// </summary>
		protected const float EQUIPMENT_PANEL_WIDTH = 135.0f;
		/// <summary>
		/// A selected material whose star is at least 3, or whose skill level is at least 2 (next
		/// constant), makes enhancement or evolution show a WarningEnhancePopup before the request
		/// is sent.
		/// </summary>
		protected const int WARNING_STAR = 3;
		protected const int WARNING_SKILL_LEVEL = 2;

		/// <summary>
		/// Passed to Character.CreateStandingMaterial to build the standing picture shown in
		/// imageChara.
		/// </summary>
		protected const string ASSISTANT_NAME = "smith_1";


		/// <summary>
		/// The three main panels: topMenus is the mode menu, equipmentList is the icon list, and
		/// confirm holds the enhance and evolution detail views. The Show/Hide methods and
		/// PressBackButton switch between them.
		/// </summary>
		[SerializeField] protected GameObject		topMenus;
		[SerializeField] protected GameObject		equipmentList;
		[SerializeField] protected GameObject		confirm;

		[SerializeField] protected Text				textHeaderCapacity;
		[SerializeField] protected Text				textHeaderSort;
		[SerializeField] protected Text				textTitle;
		[SerializeField] protected GameObject		goSortAsc;
		[SerializeField] protected GameObject		goSortDesc;

		[SerializeField] protected Image			imageChara;
		[SerializeField] protected uTweener			imageCharaTweener;

		[SerializeField] protected GameObject		typeMenu;
		[SerializeField] protected Animator			topMenuAnimator;
		[SerializeField] protected GameObject		buttonGearOff;
		[SerializeField] protected GameObject		buttonAccessoryOff;
		/// <summary>
		/// Set in DisplayEquipmentIconsWithType. Each is active only while the category is not
		/// locked and the other category is current.
		/// </summary>
		[SerializeField] protected ToggleDisableButton	tdGearOff;
		[SerializeField] protected ToggleDisableButton	tdAccessoryOff;

		[SerializeField] protected RectTransform	rectScrollView;
		[SerializeField] protected RectTransform	rectHeader;
		[SerializeField] protected EquipmentsListGenerator	listGenerator;

		[SerializeField] protected GameObject		goButtonContainer;

		[SerializeField] protected GameObject		footerMenuSell;
		[SerializeField] protected GameObject		footerMenuEnhance;
		[SerializeField] protected ToggleDisableButton		tdReleaseButton;
		[SerializeField] protected ToggleDisableButton		tdSellButton;
		[SerializeField] protected Text				textTotalPrice;
		[SerializeField] protected Transform		trnToken;

		/// <summary>
		/// Slot transforms for material icons. Initialize reads the Image and Button on each slot's
		/// parent into imageMaterialBgList and buttonMaterialList. The loops that use
		/// goMateriaBlocklList index buttonMaterialList with the same indices, so these lists go
		/// slot for slot.
		/// </summary>
		[SerializeField] protected List<Transform>	transformMaterialList;
		[SerializeField] protected List<GameObject>	goMateriaBlocklList;
		[SerializeField] protected Text							textMaterialHeader;
		[SerializeField] protected Text							textTotalCostAtSelect;
		[SerializeField] protected Text							textTotalCostAtDetail;
		[SerializeField] protected Text							textNotEnhance;
		[SerializeField] protected ToggleDisableButton			tdDecideButton;
		[SerializeField] protected ToggleDisableButton			tdEnhanceButton;
		[SerializeField] protected GameObject					goParamForLevel;
		[SerializeField] protected GameObject					goCautionMaxLevel;
		[SerializeField] protected GameObject					goCautionLimitLevel;
		[SerializeField] protected GameObject					goCautionMaxSkillLevel;
		[SerializeField] protected GameObject					goCautionLimitSkillLevel;
		[SerializeField] protected EquipmentDetailUIView	enhanceDetail;
		[SerializeField] protected ToggleDisableButton			tdEvolutionButton;
		[SerializeField] protected EquipmentDetailUIView		evolutionDetail;
		[SerializeField] protected BlacksmithEffectUIView		effect;

		[SerializeField] protected Image									imageBg;
		[SerializeField] protected Image									imageTable;
		[SerializeField] protected Image									imageBgEnhance;
		[SerializeField] protected Image									imageBgEvolution;

		/// <summary>
		/// A single requester serves every server call. After waiting clears, its state,
		/// tempEquipment, evolutionCost, skillLevelUpRate, bonusResult and capacityExtendInfo hold
		/// the result of the last call. ShowEquipmentDetailPopup also replaces its
		/// favoriteCallback.
		/// </summary>
		private EquipmentRequester	requester;


		/// <summary>
		/// The sum of convertTokenAmount over the selected ids, written only in SELL_CHOOSE_TARGET
		/// and handed to the sell popup.
		/// </summary>
		protected int					totalPrice;
		/// <summary>
		/// The "TotalCost" child of footerMenuEnhance, looked up once in Awake.
		/// </summary>
		protected GameObject			goTotalCost;

		/// <summary>
		/// The equipment being enhanced or evolved. The choose-target and sell entry points set it
		/// to null, and the detail and material states dereference it.
		/// </summary>
		protected Equipment				targetEquipment;
		public int						equipmentListRowNum;
		protected STATE					state		= STATE.NONE;
		protected STATE					prevState	= STATE.NONE;
		/// <summary>
		/// List order matters: the badge drawn on an icon is its index plus one.
		/// ReleaseSelectedEquipments replaces the list with a new instance instead of clearing it.
		/// </summary>
		public List<long>				selectIds	{ get; protected set; }
		protected List<Image>			imageMaterialBgList;
		protected List<Button>			buttonMaterialList;

		/// <summary>
		/// Stays true until the background asset bundle callback clears it. Initialize waits on
		/// this flag together with the equipment holder.
		/// </summary>
		public bool			isLoading		= true;
		protected int		enhanceType		= 1;	//	強化対象の初期設定。強化対象が置き換わったら値を更新する。戦歩　=> 1  アクセ　=> 2
		/// <summary>
		/// Initialized in Initialize, refreshed after a sale, and passed to the sell popup.
		/// </summary>
		Token				token;
		/// <summary>
		/// True while the list is narrowed to evolution materials. The gear and accessory buttons
		/// then refuse to switch category.
		/// </summary>
		bool				disableChangeType;

		public override string GetTutorialName()
		{
			return "blacksmith";
		}



		/// <summary>
		/// Puts the panels into their start layout, creates the requester and selection list, and
		/// starts the Initialize coroutine. If footerMenuEnhance has no child named "TotalCost",
		/// Find returns null and reading gameObject throws.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();

			confirm.SetActive( false );
			topMenus.SetActive( true );
			rectHeader.gameObject.SetActive( false );
			effect.Reset();

			requester			= new EquipmentRequester();
			selectIds			= new List<long>();
			equipmentListRowNum	= EQUIPMENT_LIST_ROW;

			goTotalCost			= footerMenuEnhance.transform.Find( "TotalCost" ).gameObject;

			token				= new Token();
			StartCoroutine( Initialize() );
		}

		/// <summary>
		/// Setup proceeds in order. It loads text and token data, loads the assistant picture and
		/// backgrounds, waits for the equipment holder, builds the list once, fades in, and then
		/// reveals the assistant after the top menu animation finishes.
		/// </summary>
		private IEnumerator Initialize()
		{
			isLoading = true;

			// Loads each localization table that is not already loaded. Only "blacksmith" is
			// waited on below.
			if( I18n.Instance.IsLoaded( "blacksmith" ) == false )			I18n.Instance.Load( "blacksmith" );
			if( I18n.Instance.IsLoaded( "equipment" ) == false )			I18n.Instance.Load( "equipment" );
			if( I18n.Instance.IsLoaded( "characters" ) == false )			I18n.Instance.Load( "characters" );

			//	トークン情報取得
			token.Initialize();



			// readyForStart comes from the base class. The loop also waits until the token request
			// is no longer waiting.
			while( readyForStart == false || I18n.Instance.IsLoaded( "blacksmith" ) == false
				|| token.waiting )		yield return null;

			// The CreateStandingMaterial callback sets this flag once the assistant material is
			// ready, and the last wait loop checks it. The callback returns early if imageChara
			// has already been destroyed.
			bool		isImageCharaLoaded	= false;
			imageChara.gameObject.SetActive( false );
			imageChara.material		= Character.CreateStandingMaterial( ASSISTANT_NAME, () => {
				if( imageChara == null )	return;
				imageChara.sprite	= null;
				isImageCharaLoaded	= true;
			} );


			//	ここから背景関連
			Action		loadedAction		= null;
			// Both sprites are requested in one bundle load. loadedAction collects one closure per
			// image: the background goes to three images and the table sprite to one.
			string		pathBgSprite		= "Additional/Images/Scenes/Blacksmith/bg_blacksmith";
			string		pathTableSprite		= "Additional/Images/Scenes/Blacksmith/bg_blacksmith_sub";
			Dictionary<string, AssetType>	loadResourceList	= new Dictionary<string, AssetType>();
			loadResourceList.Add( pathBgSprite, AssetType.SPRITE );
			loadedAction					+= SetImage( pathBgSprite, imageBg );
			loadedAction					+= SetImage( pathBgSprite, imageBgEnhance );
			loadedAction					+= SetImage( pathBgSprite, imageBgEvolution );
			loadResourceList.Add( pathTableSprite, AssetType.SPRITE );
			loadedAction					+= SetImage( pathTableSprite, imageTable );

			// When the bundle arrives, the sprites are assigned and isLoading is cleared, which
			// releases the wait loop below.
			Singleton<ResourceManager>.Instance.GetAssetBundle
			(
				loadResourceList,
				false,
				(string[] _pathes) => {
					loadedAction();
					isLoading = false;
				});


			// The top menus stay hidden until the fade-in has finished.
			topMenus.SetActive( false );

			GameManager.Instance.equipmentHolder.Initialize();
			while( GameManager.Instance.equipmentHolder.IsInitialized() == false || isLoading == true )		yield return null;

			footerMenuSell.SetActive( false );

			// The list events are subscribed only here, so every list click, long press and redraw
			// goes through the handlers below.
			listGenerator.onClick			+= OnListItemClick;
			listGenerator.onLongPress		+= OnListItemLongPress;
			listGenerator.onPostUpdateItem	+= OnListItemPostUpdate;


			// The list object is active only while the generator is initialized and first
			// generated with gear selected. It is then hidden again.
			equipmentList.SetActive( true );
			listGenerator.Initialize( null, textHeaderSort, goSortAsc.gameObject, goSortDesc.gameObject );
			listGenerator.SelectGear();
			listGenerator.Generate( equipmentListRowNum );
			equipmentList.SetActive( false );


			// A slot parent without an Image or a Button is skipped. This shifts later entries of
			// these lists relative to transformMaterialList.
			imageMaterialBgList	= new List<Image>();
			buttonMaterialList	= new List<Button>();
			for( int i = 0; i < transformMaterialList.Count; i++ )
			{
				Image image				= transformMaterialList[i].parent.GetComponent<Image>();
				if( image != null )		imageMaterialBgList.Add( image );

				Button button			= transformMaterialList[i].parent.GetComponent<Button>();
				if( button != null )	buttonMaterialList.Add( button );
			}


			HideEquipmentList();


			// Token icon at half scale, placed under trnToken next to the sale total.
			ItemIcon		icon		= ItemHelper.CreateIcon( ItemIcon.CATEGORY.TOKEN, Token.ID, 0, ItemIcon.DefineParts.NONE, false );
			icon.ChangeScale( 0.5f );
			icon.transform.SetParent( trnToken, false );



			SoundPlayer.Instance.SetBGM( SoundPlayer.BGM.HOME );

			// Fades in from the loading screen and waits until the fade ends.
			LoadingManager.Instance.FadeIn( 0.2f );
			while( LoadingManager.Instance.isFadeing == true )		yield return null;


			// The yield lets the animator start the top-menu state. The next loop then waits until
			// layer 0 has reached normalizedTime 1 and the assistant material is ready.
			topMenus.SetActive( true );

			yield return null;

			while( topMenuAnimator.GetCurrentAnimatorStateInfo( 0 ).normalizedTime < 1.0f || isImageCharaLoaded == false )	yield return null;

			imageChara.gameObject.SetActive( true );
			imageCharaTweener.PlayForward();
		}


		/// <summary>
		/// Returns a closure, so the sprite is fetched only after the bundle callback runs. A null
		/// fetch leaves the image unchanged.
		/// </summary>
		private Action SetImage(string _path, Image _image)
		{
			return () => {
				Sprite		sprite		= Singleton<ResourceManager>.Instance.Fetch<Sprite>( _path );
				if( sprite != null )	_image.sprite	= sprite;
			};
		}


		/// <summary>
		/// Slot background colors: opaque white while a slot is empty (DestroyMaterials) and fully
		/// transparent once SetMaterials has put an icon in it.
		/// </summary>
		private static Color	COLOR_ON	= new Color( 1f, 1f, 1f, 1.0f );
		private static Color	COLOR_OFF	= new Color( 1f, 1f, 1f, 0.0f );


		/// <summary>
		/// List tap; the action depends on the state (see OnClickEquipment).
		/// </summary>
		public void OnListItemClick( EquipmentIcon _icon, Equipment _equipment )
		{
			OnClickEquipment( _icon, _equipment.id );
		}

		/// <summary>
		/// A long press opens the detail popup in any state.
		/// </summary>
		public void OnListItemLongPress( EquipmentIcon _icon, Equipment _equipment )
		{
			ShowEquipmentDetailPopup( _equipment );
		}

		/// <summary>
		/// Reapplies selection, target marks, material-type marks, disabling and the sell price to
		/// an icon each time the list redraws it. For example, with selectIds [40, 17, 93], the
		/// icon for 93 gets badge 3.
		/// </summary>
		public void OnListItemPostUpdate( EquipmentIcon _icon, Equipment _equipment )
		{
			if( selectIds.Contains( _equipment.id ) == true )
			{
				var count	= 1;
				foreach( var id in selectIds )
				{
					if( id == _equipment.id )
					{
						_icon.ShowSelectIcon( count );
					}
					++count;
				}
			}
			else
			{
				_icon.HideSelectIcon();
			}

			// The target gets a highlight only while its own materials are being chosen.
			if( targetEquipment != null && targetEquipment.id == _equipment.id )
			{
				if( state == STATE.ENHANCE_CHOOSE_MATERIALS )				_icon.SetStateEnhanceTarget( true );
				else if( state == STATE.EVOLUTION_CHOOSE_MATERIALS )		_icon.SetStateEvolutionTarget( true );
			}

			// Marks material-only items: evolution materials while enhance materials are chosen,
			// and all three material types in both target states.
			switch( state )
			{
				case STATE.ENHANCE_CHOOSE_MATERIALS:
					if( _equipment.materialType == EquipmentConst.MATERIAL_TYPE_EVOLUTION )
					{
						_icon.SetStateEvolutionOnly( true );
					}
					break;
				case STATE.ENHANCE_CHOOSE_TARGET:
				case STATE.EVOLUTION_CHOOSE_TARGET:
				switch( _equipment.materialType )
				{
					case EquipmentConst.MATERIAL_TYPE_ENHANCE:
					{
						_icon.SetStateEnhanceOnly( true );
						break;
					}
					case EquipmentConst.MATERIAL_TYPE_EVOLUTION:
					{
						_icon.SetStateEvolutionOnly( true );
						break;
					}
					case EquipmentConst.MATERIAL_TYPE_SKILL_UP:
					{
						_icon.SetStateSkillOnly( true );
						break;
					}
				}
				break;
			}

			// Sell and material states disable equipped or favorite items. The enhance-target
			// state disables items with level, skill level and experience all maxed. The
			// evolution-target state disables items already at max star. Any other state clears
			// the target and disabled marks.
			switch( state )
			{
				case STATE.SELL_CHOOSE_TARGET:
				case STATE.ENHANCE_CHOOSE_MATERIALS:
				case STATE.EVOLUTION_CHOOSE_MATERIALS:
					_icon.SetStateDisable( _icon.isEquiped == true || _equipment.favorite == true );						break;
				case STATE.ENHANCE_CHOOSE_TARGET:
					_icon.SetStateDisable( _equipment.maxLevel == _equipment.level && _equipment.maxSkillLevel == _equipment.skillLevel && _equipment.remainExpToNextLevel == 0 );		break;
				case STATE.EVOLUTION_CHOOSE_TARGET:
					_icon.SetStateEnhanceTarget( false );
					_icon.SetStateDisable( _equipment.maxStar == _equipment.star );					break;
				default:
					_icon.SetStateEnhanceTarget( false );
					_icon.SetStateDisable( false );
					break;
			}

			// Sell prices appear only in the sell state.
			_icon.EnableSellPrice( state == STATE.SELL_CHOOSE_TARGET );
		}


		/// <summary>
		/// Fills the header with the owned count and the player's equipmentMax.
		/// </summary>
		protected void UpdateCapacityText()
		{
			textHeaderCapacity.text	= String.Format( I18n.Instance.t( "posession_number_with_num", "blacksmith" ), GameManager.Instance.equipmentHolder.Gets().Count, GameManager.GetPlayer().equipmentMax );
		}


		/// <summary>
		/// The capacity header is shown in the three target states and hidden in the two material
		/// states. In any other state it keeps its last visibility.
		/// </summary>
		protected void ShowEquipmentList()
		{
			equipmentList.SetActive( true );
			topMenus.SetActive( false );
			confirm.SetActive( false );
			rectHeader.gameObject.SetActive( true );

			if( state == STATE.SELL_CHOOSE_TARGET )					textHeaderCapacity.transform.parent.gameObject.SetActive( true );
			else if( state == STATE.EVOLUTION_CHOOSE_TARGET )		textHeaderCapacity.transform.parent.gameObject.SetActive( true );
			else if( state == STATE.ENHANCE_CHOOSE_TARGET )			textHeaderCapacity.transform.parent.gameObject.SetActive( true );
			else if( state == STATE.EVOLUTION_CHOOSE_MATERIALS )	textHeaderCapacity.transform.parent.gameObject.SetActive( false );
			else if( state == STATE.ENHANCE_CHOOSE_MATERIALS )		textHeaderCapacity.transform.parent.gameObject.SetActive( false );

			UpdateCapacityText();

			// Stores the ids of all owned equipment as JSON under "equipment_ids". When nothing is
			// owned, the stored value is left as it was.
			if( GameManager.Instance.equipmentHolder.Gets().Count > 0 )
			{
				List<long>		equipmentIds	= new List<long>();
				foreach( var id in GameManager.Instance.equipmentHolder.Gets().Values )
				{
					equipmentIds.Add( id.id );
				}
				EncryptedPlayerPrefs.SetString( "equipment_ids", Json.Serialize( equipmentIds ) );
			}

			ChangeButtonContainerStatus( state );
		}


		protected void HideEquipmentList()
		{
			equipmentList.SetActive( false );
			rectHeader.gameObject.SetActive( false );
		}


		/// <summary>
		/// The state is set first because SetActiveFooterMenus, ShowEquipmentList and
		/// ChangeButtonContainerStatus all branch on it. Clearing targetEquipment and the selection
		/// starts the flow fresh.
		/// </summary>
		public void PressEnhanceButton()
		{
			state		= STATE.ENHANCE_CHOOSE_TARGET;
			textTitle.text	= I18n.Instance.t( "equipment_enhance", "blacksmith" );
			targetEquipment	= null;

			DisplayEquipmentIconsWithType( enhanceType );
			ReleaseSelectedEquipments();
			SetActiveFooterMenus( false );
			EnableFooterButtons( false );
			ShowEquipmentList();

			SoundPlayer.Instance.PlayButtonOK();
		}


		/// <summary>
		/// Same sequence as PressEnhanceButton, ending in the evolution target list.
		/// </summary>
		public void PressEvolutionButton()
		{
			state		= STATE.EVOLUTION_CHOOSE_TARGET;
			textTitle.text	= I18n.Instance.t( "equipment_evolution", "blacksmith" );
			targetEquipment	= null;

			DisplayEquipmentIconsWithType( enhanceType );
			ReleaseSelectedEquipments();
			SetActiveFooterMenus( false );
			EnableFooterButtons( false );
			ShowEquipmentList();

			SoundPlayer.Instance.PlayButtonOK();
		}


		/// <summary>
		/// Same sequence, but the footer is turned on so the sell menu and release button appear,
		/// still with their buttons disabled.
		/// </summary>
		public void PressSellButton()
		{
			state		= STATE.SELL_CHOOSE_TARGET;
			textTitle.text	= I18n.Instance.t( "sell", "blacksmith" );
			targetEquipment	= null;

			DisplayEquipmentIconsWithType( enhanceType );
			ReleaseSelectedEquipments();
			SetActiveFooterMenus( true );
			EnableFooterButtons( false );
			ShowEquipmentList();

			SoundPlayer.Instance.PlayButtonOK();
		}


		/// <summary>
		/// Leaves the scene for the shop's blacksmith tab.
		/// </summary>
		public void PressShopButton()
		{
			SoundPlayer.Instance.PlayButtonOK();
			SceneManager.Instance.LoadScene( SceneManager.SceneId.SHOP, (int)ShopMain.TAB.BLACK_SMITH );
		}

		
		/// <summary>
		/// Material and sell states toggle selection, and target states pick a target. Taps in any
		/// other state are ignored.
		/// </summary>
		public void OnClickEquipment( EquipmentIcon _view, long _id )
		{
			switch( state )
			{
				case STATE.SELL_CHOOSE_TARGET:
				case STATE.ENHANCE_CHOOSE_MATERIALS:
				case STATE.EVOLUTION_CHOOSE_MATERIALS:
					SelectEquipment( _id, _view );
					break;
				case STATE.ENHANCE_CHOOSE_TARGET:
					ChooseEnhanceTarget( _id );
					SoundPlayer.Instance.PlayButtonOK();				
					break;
				case STATE.EVOLUTION_CHOOSE_TARGET:
					ChooseEvolutionTarget( _id, false, true );
					SoundPlayer.Instance.PlayButtonOK();
					break;
			}
		}


		/// <summary>
		/// Checks run in order. An enhance target cannot be its own material, favorites are
		/// silently ignored, and equipped items give a message. A second tap deselects.
		/// </summary>
		protected void SelectEquipment( long _id, EquipmentIcon _view )
		{
			if( state == STATE.ENHANCE_CHOOSE_MATERIALS && _id == targetEquipment.id )		return;

			if( _view.data.favorite )		return;

			if( _view.isEquiped )
			{
				if( state == STATE.SELL_CHOOSE_TARGET ||
					state == STATE.ENHANCE_CHOOSE_MATERIALS ||
					state == STATE.EVOLUTION_CHOOSE_MATERIALS)
				{
					MessageBox.Show( I18n.Instance.t( "cannot_chose_wearing_equipment", "blacksmith" ) );
					return;
				}
			}

			if( selectIds.Contains( _id ) == true )
			{
				DeselectEquipment( _id, _view );
				SoundPlayer.Instance.PlayButtonCancel();
			}
			else
			{
				// Per-state caps. For example, with a materialAmount of 2 and two ids already
				// chosen, a third tap shows CHOOSE_LIMIT with limit_num 2 and nothing is added.
				if( (state == STATE.SELL_CHOOSE_TARGET		&& selectIds.Count >= EquipmentConst.MAX_COUNT_MASS_SELL)
				 || (state == STATE.ENHANCE_CHOOSE_MATERIALS	&& selectIds.Count >= EquipmentConst.MAX_COUNT_MASS_ENHANCE)
				 || (state == STATE.EVOLUTION_CHOOSE_MATERIALS	&& selectIds.Count >= targetEquipment.materialAmount) )
				{
					BlacksmithAlertPopup	popup	= null;

					switch( state )
					{
						case STATE.SELL_CHOOSE_TARGET:
							popup	= BlacksmithAlertPopup.Show( BlacksmithAlertPopup.AlertType.CHOOSE_LIMIT, new Dictionary<string, object>{ { "limit_num", EquipmentConst.MAX_COUNT_MASS_SELL } } );
							popup.transform.SetParent( transform, false );
							break;
						case STATE.ENHANCE_CHOOSE_MATERIALS:
							popup	= BlacksmithAlertPopup.Show( BlacksmithAlertPopup.AlertType.CHOOSE_LIMIT, new Dictionary<string, object>{ { "limit_num", EquipmentConst.MAX_COUNT_MASS_ENHANCE } } );
							popup.transform.SetParent( transform, false );
							break;
						case STATE.EVOLUTION_CHOOSE_MATERIALS:
							popup	= BlacksmithAlertPopup.Show( BlacksmithAlertPopup.AlertType.CHOOSE_LIMIT, new Dictionary<string, object>{ { "limit_num", targetEquipment.materialAmount } } );
							popup.transform.SetParent( transform, false );
							break;
					}

					SoundPlayer.Instance.PlayButtonCancel();
					return;
				}

				// The new id goes last, so its badge equals the new count.
				selectIds.Add( _id );
				_view.ShowSelectIcon( selectIds.Count );

				SoundPlayer.Instance.PlayButtonOK();
			}

			// Recomputes totals and enables the footer buttons when at least one id is selected.
			CheckSelectedEquipmentsAndCalculate();
		}


		/// <summary>
		/// Removes the id and then renumbers the remaining visible icons. For example, removing 17
		/// from [40, 17, 93] moves 93's badge from 3 to 2. Only icons whose data still carries that
		/// id are renumbered.
		/// </summary>
		protected void DeselectEquipment( long _id, EquipmentIcon _view )
		{
			selectIds.Remove( _id );

			if( _view != null )		_view.HideSelectIcon();

			for( var i = 0; i < selectIds.Count; i++ )
			{
				EquipmentIcon icon	= listGenerator.GetListItemByUniqueId( selectIds[i] );
				if( icon != null && icon.data.id == selectIds[i] )
				{
					icon.ShowSelectIcon( i + 1 );
				}
			}
		}


		/// <summary>
		/// Sell adds up token values; for example, items worth 30 and 45 show 75. Enhancement shows
		/// count times manaForEnhancement; for example, 3 × 200 shows 600. Evolution only updates
		/// the buttons.
		/// </summary>
		protected void CheckSelectedEquipmentsAndCalculate()
		{
			switch( state )
			{
				case STATE.SELL_CHOOSE_TARGET:
					if( selectIds.Count > 0 )
					{
						totalPrice	= 0;
						foreach( var id in selectIds )
						{
							totalPrice	+= GameManager.Instance.equipmentHolder.Get( id ).convertTokenAmount;
						}
						textTotalPrice.text	= totalPrice.ToString();
					}
					else
					{
						textTotalPrice.text	= "0";
					}
					break;
				case STATE.ENHANCE_CHOOSE_MATERIALS:
					textTotalCostAtSelect.text	= ( selectIds.Count * targetEquipment.manaForEnhancement ).ToString();
					break;
			}


			EnableFooterButtons( selectIds.Count > 0 );
		}


		/// <summary>
		/// Hides the badges on visible icons, empties the slots, starts a new selection list and
		/// resets the totals. The select-screen cost is kept in the evolution material state
		/// because it then holds the evolution cost.
		/// </summary>
		protected void ReleaseSelectedEquipments()
		{
			for( var i = 0; i < selectIds.Count; i++ )
			{
				EquipmentIcon icon	= listGenerator.GetListItemByUniqueId( selectIds[i] );

				if( icon != null && icon.data.id == selectIds[i] )
				{
					icon.HideSelectIcon();
				}
			}

			DestroyMaterials();

			selectIds				= new List<long>();
			EnableFooterButtons( false );
			textTotalPrice.text		= "0";
			if( state != STATE.EVOLUTION_CHOOSE_MATERIALS )		textTotalCostAtSelect.text	= "0";
		}


		/// <summary>
		/// Hides every footer part and shows the button container. Then, when _bool is true, it
		/// turns on only the parts that belong to the current state. Callers that want the
		/// container hidden run ChangeButtonContainerStatus afterwards.
		/// </summary>
		protected void SetActiveFooterMenus( bool _bool )
		{
			footerMenuSell.SetActive( false );
			footerMenuEnhance.SetActive( false );
			goTotalCost.SetActive( false );
			tdReleaseButton.gameObject.SetActive( false );
			goButtonContainer.SetActive( true );

			switch( state )
			{
				case STATE.SELL_CHOOSE_TARGET:
					footerMenuSell.SetActive( _bool );
					tdReleaseButton.gameObject.SetActive( _bool );
					break;
				case STATE.ENHANCE_CHOOSE_MATERIALS:
					footerMenuEnhance.SetActive( _bool );
					goTotalCost.SetActive( _bool );
					tdReleaseButton.gameObject.SetActive( _bool );
					break;
				case STATE.EVOLUTION_CHOOSE_MATERIALS:
					footerMenuEnhance.SetActive( _bool );
					goTotalCost.SetActive( _bool );
					tdReleaseButton.gameObject.SetActive( _bool );
					break;
			}
		}


		/// <summary>
		/// Toggles the release, sell and decide buttons together.
		/// </summary>
		protected void EnableFooterButtons( bool _bool )
		{
			tdReleaseButton.SetActive( _bool );
			tdSellButton.SetActive( _bool );
			tdDecideButton.SetActive( _bool );
		}


		/// <summary>
		/// The favorite callback is set on the shared requester, so each popup replaces the one
		/// before. When an item becomes a favorite, it is deselected and the totals are recomputed.
		/// The list icon is then redrawn.
		/// </summary>
		public void ShowEquipmentDetailPopup( Equipment _equipment )
		{
			EquipmentDetailPopup		popup		= EquipmentDetailPopup.Show();
			EquipmentIcon				icon		= listGenerator.GetListItemByUniqueId( _equipment.id );

			popup.SetContents( _equipment, requester, false );

			requester.favoriteCallback	= () =>
			{
				if( _equipment.favorite == true )
				{
					DeselectEquipment( _equipment.id, icon );
					CheckSelectedEquipmentsAndCalculate();
				}

				if( icon != null )
				{
					icon.Initialize( _equipment, EquipmentIcon.DefineParts.BASIC_ICON, true );
					OnListItemPostUpdate( icon, _equipment );
				}
			};

			// The popup's enhance and evolution actions jump straight to that item's detail, with
			// evolution auto-selecting its materials.
			popup.SetEnhanceAction( new UnityEngine.Events.UnityAction( () => {
				ChooseEnhanceTarget( _equipment.id );
				popup.Close();
			}));

			popup.SetEvolutionAction( new UnityEngine.Events.UnityAction( () => {
				ChooseEvolutionTarget( _equipment.id, true, true );
				popup.Close();
			}));


			popup.transform.SetParent( transform, false );

			SoundPlayer.Instance.PlayButtonOK();
		}


		/// <summary>
		/// Hides the footer parts and the list header.
		/// </summary>
		protected void HideMenus()
		{
			SetActiveFooterMenus( false );
			rectHeader.gameObject.SetActive( false );
		}


		/// <summary>
		/// Clears the whole selection, but only if something is selected.
		/// </summary>
		public void OnReleaseButton()
		{
			if( selectIds.Count > 0 )
			{
				ReleaseSelectedEquipments();
				SoundPlayer.Instance.PlayButtonCancel();
			}
		}


		/// <summary>
		/// A tap on the current category, or before the generator is ready, only plays a sound. A
		/// locked category plays the cancel sound.
		/// </summary>
		public void OnWeaponButton()
		{
			if( enhanceType == EquipmentConst.EQUIPMENT_CATEGORY_GEAR ||
			   listGenerator.isDoneInitializeCoroutine() == false )
			{
				SoundPlayer.Instance.PlayButtonOK();
				return;
			}

			if( disableChangeType == true )
			{
				SoundPlayer.Instance.PlayButtonCancel();
				return;
			}

			enhanceType	= EquipmentConst.EQUIPMENT_CATEGORY_GEAR;
			DisplayEquipmentIconsWithType( enhanceType );
			SoundPlayer.Instance.PlayButtonOK();
		}


		/// <summary>
		/// Accessory counterpart of OnWeaponButton.
		/// </summary>
		public void OnAccessoryButton()
		{
			if( enhanceType == EquipmentConst.EQUIPMENT_CATEGORY_ACCESSORY ||
				listGenerator.isDoneInitializeCoroutine() == false )
			{
				SoundPlayer.Instance.PlayButtonOK();
				return;
			}

			if( disableChangeType == true )
			{
				SoundPlayer.Instance.PlayButtonCancel();
				return;
			}

			enhanceType	= EquipmentConst.EQUIPMENT_CATEGORY_ACCESSORY;
			DisplayEquipmentIconsWithType( enhanceType );
			SoundPlayer.Instance.PlayButtonOK();
		}


		/// <summary>
		/// Type 0 hides the category menu. Other values show it and pick gear or accessory. A
		/// non-null evolution target narrows the list to its materials and locks the category.
		/// </summary>
		protected void DisplayEquipmentIconsWithType( int _type, Equipment _evolutionTarget = null )
		{
			switch( _type )
			{
				case 0:
					typeMenu.SetActive( false );
					listGenerator.Initialize();
					break;
				default:
					typeMenu.SetActive( true );
					listGenerator.Initialize();
					if( _type == EquipmentConst.EQUIPMENT_CATEGORY_GEAR )			listGenerator.SelectGear();
					else if( _type == EquipmentConst.EQUIPMENT_CATEGORY_ACCESSORY )	listGenerator.SelectAccessory();
					break;
			}

			disableChangeType	= _evolutionTarget != null;
			if( _evolutionTarget != null )	listGenerator.SelectMaterialsForEvolution( _evolutionTarget );

			equipmentList.SetActive( true );
			listGenerator.SortWithGenerate( equipmentListRowNum );

			// Each "off" button is shown for the category that is not current, so the one that can
			// be tapped to switch is visible.
			buttonGearOff.SetActive( _type == EquipmentConst.EQUIPMENT_CATEGORY_ACCESSORY );
			buttonAccessoryOff.SetActive( _type == EquipmentConst.EQUIPMENT_CATEGORY_GEAR );
			tdGearOff.SetActive( disableChangeType == false && _type == EquipmentConst.EQUIPMENT_CATEGORY_ACCESSORY );
			tdAccessoryOff.SetActive( disableChangeType == false && _type == EquipmentConst.EQUIPMENT_CATEGORY_GEAR );
		}

		protected void DisplayEvolutionMaterialsWithEquipment( Equipment _equipment )
		{
			typeMenu.SetActive( false );
			equipmentListRowNum	= EQUIPMENT_LIST_ROW;
			listGenerator.Initialize();
			listGenerator.SelectMaterialsForEvolution( _equipment );
			equipmentList.SetActive( true );
			listGenerator.Generate( equipmentListRowNum );
		}


		/// <summary>
		/// Opens the sale confirmation only when something is selected.
		/// </summary>
		public void OnSellButton()
		{
			if( selectIds.Count > 0 )
			{
				ShowConfirmSellPopup();
				SoundPlayer.Instance.PlayButtonOK();
			}
		}

		/// <summary>
		/// Builds one icon per selected id. It clones the visible list icon if there is one;
		/// otherwise it makes a new icon from the holder. Each icon is then reset so it carries no
		/// badge, target or disabled mark. The total comes from the last
		/// CheckSelectedEquipmentsAndCalculate.
		/// </summary>
		public void ShowConfirmSellPopup()
		{
			var			iconList	= new List<GameObject>();

			foreach( var id in selectIds )
			{
				EquipmentIcon		icon		= listGenerator.GetListItemByUniqueId( id );
				GameObject			soldIcon	= null;

				if( icon != null )
				{
					soldIcon	= Instantiate( icon.gameObject );
				}
				else
				{
					Equipment		equipment	= GameManager.Instance.equipmentHolder.Get( id );
					icon		= EquipmentHelper.CreateIcon( equipment, EquipmentIcon.DefineParts.BASIC_ICON, true );
					OnListItemPostUpdate( icon, equipment );
					soldIcon	= icon.gameObject;
				}

				soldIcon.SetActive( true );
				EquipmentIcon		soldEquipmentIcon		= soldIcon.GetComponent<EquipmentIcon>();
				soldEquipmentIcon.Initialize( GameManager.Instance.equipmentHolder.Get( id ), EquipmentIcon.DefineParts.BASIC_ICON, true );
				soldEquipmentIcon.HideSelectIcon();
				soldEquipmentIcon.SetStateEnhanceTarget( false );
				soldEquipmentIcon.SetStateDisable( false );

				iconList.Add( soldIcon );
			}


			var			popup		= EquipmentSellPopup.Show();
			popup.SetContents( token, totalPrice, iconList, new UnityEngine.Events.UnityAction( () => {
				Sell( popup );
			} ) );
			popup.transform.SetParent( transform, false );
		}


		public void Sell( EquipmentSellPopup _popup )
		{
			StartCoroutine( SellCoroutine( _popup ) );
		}

		/// <summary>
		/// The loading overlay covers the whole request. On success, the selection is cleared, the
		/// list and capacity are refreshed, and the token balance is fetched again before the sell
		/// popup hides. On failure, the code is shown and the popup stays open.
		/// </summary>
		IEnumerator SellCoroutine( EquipmentSellPopup _popup )
		{
			LoadingManager.Instance.ShowLoading();

			requester.SellEquipments( selectIds );
			while( requester.waiting == true )		yield return null;


			if( requester.state == (int)ResultCode.SUCCESS )
			{
				RecommendPopup popup = RecommendPopup.Show( 600f, 350f );
				popup.SetContents( RecommendPopup.Type.SOLD_BLACKSMITH, null );
				popup.SetTransformParent( transform );

				ReleaseSelectedEquipments();
				DisplayEquipmentIconsWithType( enhanceType );
				UpdateCapacityText();

				token.GetTokenDataRequest( Token.ID );
				while( token.IsInitializedWithId( Token.ID ) == false )
				{
					yield return null;
				}

				_popup.Hide();
			}
			else
			{
				MessageBox.Show( "Erro Code : " + requester.state );
			}

			LoadingManager.Instance.HideLoading();
		}


		/// <summary>
		/// Sets the target, marks its list icon, and empties both the slots and the selection
		/// before showing the enhance detail with no preview cost.
		/// </summary>
		protected void ChooseEnhanceTarget( long _id )
		{
			textTotalCostAtDetail.text	= "0";
			targetEquipment	= GameManager.Instance.equipmentHolder.Get( _id );
			listGenerator.GetListItemByUniqueId( targetEquipment.id ).SetStateEnhanceTarget( true );
			DestroyMaterials();
			ReleaseSelectedEquipments();
			InitializeEnhanceDetail();
			ShowEnhanceDetail();
		}

		/// <summary>
		/// The detail shows a copy of the target icon with its marks reset. During the tutorial it
		/// uses a simple icon instead. For example, with level at max and star below max,
		/// goCautionLimitLevel shows. goCautionMaxLevel shows only when star is also at max. Skill
		/// level follows the same rule.
		/// </summary>
		protected void InitializeEnhanceDetail()
		{
			enhanceDetail.Initilize( targetEquipment );

			EquipmentIcon		icon		= listGenerator.GetListItemByUniqueId( targetEquipment.id );
			if( icon != null )		icon.Initialize( GameManager.Instance.equipmentHolder.Get( targetEquipment.id ), EquipmentIcon.DefineParts.BASIC_ICON, true );
			else					icon		= EquipmentHelper.CreateIcon( targetEquipment, EquipmentIcon.DefineParts.BASIC_ICON, true );

			if( Tutorials.Tutorial.isAvailable == true )		enhanceDetail.SetIcon( TutorialsCreateEquipIcon( targetEquipment.id ).gameObject );
			else
			{
				GameObject				soldIcon				= Instantiate( icon.gameObject );
				EquipmentIcon			soldEquipmentIcon		= soldIcon.GetComponent<EquipmentIcon>();
				soldEquipmentIcon.Initialize( GameManager.Instance.equipmentHolder.Get( targetEquipment.id ), EquipmentIcon.DefineParts.BASIC_ICON, true );
				soldEquipmentIcon.HideSelectIcon();
				soldEquipmentIcon.SetStateEnhanceTarget( false );
				soldEquipmentIcon.SetStateDisable( false );
				enhanceDetail.SetIcon( soldIcon );
			}

			textTotalCostAtDetail.text	= "0";

			var			isMaxLevel		= targetEquipment.level == targetEquipment.maxLevel;
			var			isMaxSklLevel	= targetEquipment.skillLevel == targetEquipment.maxSkillLevel;
			var			isMaxStar		= targetEquipment.star == targetEquipment.maxStar;

			goParamForLevel.SetActive( isMaxLevel == false );
			goCautionMaxLevel.transform.parent.parent.gameObject.SetActive( isMaxLevel == true || isMaxSklLevel == true );
			goCautionMaxLevel.transform.parent.gameObject.SetActive( isMaxLevel == true );
			goCautionMaxSkillLevel.transform.parent.gameObject.SetActive( isMaxSklLevel == true );
			goCautionMaxLevel.SetActive( isMaxLevel == true && isMaxStar == true );
			goCautionLimitLevel.SetActive( isMaxLevel == true && isMaxStar == false );
			goCautionMaxSkillLevel.SetActive( isMaxSklLevel == true && isMaxStar == true );
			goCautionLimitSkillLevel.SetActive( isMaxSklLevel == true && isMaxStar == false );
		}

		/// <summary>
		/// Moves from a detail state to choosing materials. Evolution passes the target so the list
		/// is narrowed and locked. In other states this only plays a sound.
		/// </summary>
		public void OnMaterial()
		{
			switch( state )
			{
				case STATE.ENHANCE_DETAIL:
					state	= STATE.ENHANCE_CHOOSE_MATERIALS;
					textTotalCostAtSelect.text	= ( selectIds.Count * targetEquipment.manaForEnhancement ).ToString();
					DisplayEquipmentIconsWithType( enhanceType );
					SetActiveFooterMenus( true );
					ShowEquipmentList();
					break;
				case STATE.EVOLUTION_DETAIL:
					state	= STATE.EVOLUTION_CHOOSE_MATERIALS;
					DisplayEquipmentIconsWithType( enhanceType, targetEquipment );
					SetActiveFooterMenus( true );
					EnableFooterButtons( selectIds.Count > 0 );
					ShowEquipmentList();
					break;
			}

			SoundPlayer.Instance.PlayButtonOK();
		}

		/// <summary>
		/// Enhancement needs at least one material and asks the server for a preview. Evolution
		/// rebuilds its detail for the same target without auto-selecting, so the current choice is
		/// kept.
		/// </summary>
		public void OnDecideButtonForMaterials( bool _isPlaySound )
		{
			switch( state )
			{
				case STATE.ENHANCE_CHOOSE_MATERIALS:
					if( selectIds.Count == 0 )	return;
					StartCoroutine( GetEnhancementInfoCoroutine() );
					break;
				case STATE.EVOLUTION_CHOOSE_MATERIALS:
					ChooseEvolutionTarget( targetEquipment.id, false, true );
					break;
			}

			if( _isPlaySound == true )
			{
				SoundPlayer.Instance.PlayButtonOK();
			}
		}

		/// <summary>
		/// enableEvolution is true when GetEvolutionEnableIds finds no candidates. Slots are filled
		/// from selectIds in order. In EVOLUTION_DETAIL, the slots up to materialAmount that remain
		/// empty get a copy of the target marked "not enough" when there are no candidates, and
		/// stay empty otherwise. In any other state, filling stops at the first unselected slot.
		/// </summary>
		protected void SetMaterials()
		{
			DestroyMaterials();
			bool		enableEvolution	= GetEvolutionEnableIds().Count == 0;

			for( var i = 0; i < transformMaterialList.Count; i++ )
			{
				long		materialId			= 0;
				bool		isNotMaterialEnough	= false;

				if( i < selectIds.Count )
				{
					materialId			= selectIds[i];
				}
				else if( state == STATE.EVOLUTION_DETAIL )
				{
					// For example, with a materialAmount of 3, one selected id and no candidates:
					// slot 0 gets that item, slots 1–2 get target copies marked "not enough", and
					// the loop ends at slot 3.
					if( i >= targetEquipment.materialAmount )				break;
					else if( enableEvolution == true )
					{
						materialId			= targetEquipment.id;
						isNotMaterialEnough	= true;
					}
					else 													continue;	
				}
				else														break;

				

				Equipment	equipment		= GameManager.Instance.equipmentHolder.Get( materialId );
				EquipmentIcon		icon				= EquipmentHelper.CreateIcon( equipment, EquipmentIcon.DefineParts.BASIC_ICON, true );

				GameObject			materialIcon		= icon.gameObject;
				icon.HideSelectIcon();
				icon.SetStateMaterialNotEnough( isNotMaterialEnough );

				// The icon lets raycasts through, so taps reach the button on the slot's parent.
				materialIcon.AddComponent<CanvasGroup>().blocksRaycasts	= false;
				materialIcon.transform.SetParent( transformMaterialList[i], false );
				materialIcon.transform.localPosition	= new Vector2( 0.0f, 0.0f );
				materialIcon.GetComponent<RectTransform>().sizeDelta	= new Vector2( EQUIPMENT_PANEL_WIDTH, EQUIPMENT_PANEL_WIDTH );
				// The 135-square icon is scaled to the slot's width.
				float		scale			= transformMaterialList[i].GetComponent<RectTransform>().sizeDelta.x / EQUIPMENT_PANEL_WIDTH;
				materialIcon.GetComponent<RectTransform>().localScale	= new Vector2( scale, scale );

				imageMaterialBgList[i].color	= COLOR_OFF;
			}
		}


		/// <summary>
		/// Waits one frame before showing loading. On success, it fills the preview and slots and
		/// copies the select-screen cost to the detail. A failure shows the code and stays in
		/// material selection.
		/// </summary>
		IEnumerator GetEnhancementInfoCoroutine()
		{
			yield return null;

			LoadingManager.Instance.ShowLoading();
			requester.GetEnhancementInfo( targetEquipment.id, selectIds );
			while( requester.waiting == true )		yield return null;


			if( requester.state == (int)ResultCode.SUCCESS )
			{
				enhanceDetail.SetDataAfter( requester.tempEquipment, requester.skillLevelUpRate );

				SetMaterials();

				textTotalCostAtDetail.text	= textTotalCostAtSelect.text;
				HideEquipmentList();
				ShowEnhanceDetail();
				state	= STATE.ENHANCE_DETAIL;
			}
			else
			{
				MessageBox.Show( "Erro Code : " + requester.state );
			}

			LoadingManager.Instance.HideLoading();
		}

		/// <summary>
		/// Unblocks every slot, since an evolution detail may have blocked some. The enhance button
		/// is enabled only when materials are selected.
		/// </summary>
		protected void ShowEnhanceDetail()
		{
			state	= STATE.ENHANCE_DETAIL;
			ChangeButtonContainerStatus( state );
			textMaterialHeader.text			= I18n.Instance.t( "enhance_material", "blacksmith" );
			tdEnhanceButton.SetActive( selectIds.Count > 0 );

			HideEquipmentList();

			for( int i = 0; i < goMateriaBlocklList.Count; i++ )
			{
				goMateriaBlocklList[i].SetActive( false );
				buttonMaterialList[i].enabled	= true;
			}

			enhanceDetail.gameObject.SetActive( true );
			tdEnhanceButton.gameObject.SetActive( true );

			evolutionDetail.gameObject.SetActive( false );
			tdEvolutionButton.gameObject.SetActive( false );

			confirm.SetActive( true );

			CheckEnableEnhanceAndDisplayMask();
		}

		/// <summary>
		/// Returns from a detail state to the target list of the same mode. In any other state, the
		/// selection is still released and the list shown.
		/// </summary>
		public void OnChangeBaseButton( bool _isPlaySound = true )
		{
			switch( state )
			{
			case STATE.ENHANCE_DETAIL:
				state	= STATE.ENHANCE_CHOOSE_TARGET;
				DisplayEquipmentIconsWithType( enhanceType );
				break;
			case STATE.EVOLUTION_DETAIL:
				state	= STATE.EVOLUTION_CHOOSE_TARGET;
				DisplayEquipmentIconsWithType( enhanceType );
				break;
			}

			SetActiveFooterMenus( false );
			ReleaseSelectedEquipments();
			ShowEquipmentList();

			if( _isPlaySound == true )
			{
				SoundPlayer.Instance.PlayButtonOK();
			}
		}


		/// <summary>
		/// Checks mana against count × cost first; for example, 3 × 200 = 600 against 550 mana
		/// opens the mana popup. When a material crosses a warning threshold, the loading overlay
		/// is hidden while the warning waits for OK, and OK shows it again before starting the
		/// request.
		/// </summary>
		public void OnEnhanceButton()
		{
			if( selectIds.Count == 0 )		return;

			LoadingManager.Instance.ShowLoading();
			if( GameManager.GetPlayer().mana >= selectIds.Count * targetEquipment.manaForEnhancement )
			{
				var finishAction	= new Action( () => {
					LoadingManager.Instance.ShowLoading();
					StartCoroutine( EnhanceCoroutine() );
				});

				bool	hasHighSkillLevel	= false;
				bool	hasHighStar			= false;
				foreach( var selectId in selectIds )
				{
					Equipment		equipment	= GameManager.Instance.equipmentHolder.Get( selectId );
					if( equipment.skillLevel >= WARNING_SKILL_LEVEL )	hasHighSkillLevel	= true;
					if( equipment.star >= WARNING_STAR )				hasHighStar			= true;
				}
				if( hasHighSkillLevel == true || hasHighStar == true )
				{
					var popup	= WarningEnhancePopup.Show();
					popup.SetContents( WarningEnhancePopup.TYPE.ENHANCE );
					popup.SetOKAction( new UnityEngine.Events.UnityAction(() => {
						finishAction();
					}));

					if( hasHighSkillLevel == true )
					{
						popup.ShowWarningSkillLevel( WARNING_SKILL_LEVEL );
					}

					if( hasHighStar == true )
					{
						popup.ShowWarningStar( WARNING_STAR );
					}

					popup.transform.SetParent( transform, false );

					LoadingManager.Instance.HideLoading();
				}
				else
				{
					StartCoroutine( EnhanceCoroutine() );
				}
			}
			else
			{
				var popup = RecommendPopup.Show( 600f, 350f );
				popup.SetContents( RecommendPopup.Type.MANA, null );
				popup.SetTransformParent( transform );

				LoadingManager.Instance.HideLoading();
			}
			SoundPlayer.Instance.PlayButtonOK();
		}


		/// <summary>
		/// The pre-request clone and the list of material equipmentIds are captured before the
		/// request and passed to the effect as the before-state.
		/// </summary>
		IEnumerator EnhanceCoroutine()
		{
			Equipment					beforeEquipment	= targetEquipment.GetClone();
			List<int>					materialEquipmentIds = new List<int>();

			foreach( var trueId in selectIds)
			{
				Equipment		materialEquipment	= GameManager.Instance.equipmentHolder.Get( trueId );
				materialEquipmentIds.Add( materialEquipment.equipmentId );
			}

			requester.EnhanceEquipment( targetEquipment.id, selectIds );
			while( requester.waiting == true )		yield return null;

			if( requester.state == (int)ResultCode.SUCCESS )
			{
				var		type		= BlacksmithEffectUIView.TYPE.ENHANCE_SUCCESS;
				// NORMAL maps to success and HYPER to great success. Any other bonus value maps to
				// ultra success.
				switch( requester.bonusResult )
				{
					case BlacksmithConst.BonusRate.NORMAL:
						type	= BlacksmithEffectUIView.TYPE.ENHANCE_SUCCESS;
						break;
					case BlacksmithConst.BonusRate.HYPER:
						type	= BlacksmithEffectUIView.TYPE.ENHANCE_GREAT_SUCCESS;
						break;
					default:
						type	= BlacksmithEffectUIView.TYPE.ENHANCE_ULTRA_SUCCESS;
						break;
				}
				effect.Show( beforeEquipment, targetEquipment, materialEquipmentIds, type, FinishEnhance, requester.successRate, 1 );
			}
			else if( requester.state == (int)ResultCode.INSUFFICIENT_MANA )
			{
				var popup = RecommendPopup.Show( 600f, 350f );
				popup.SetContents( RecommendPopup.Type.MANA, null );
				popup.SetTransformParent( transform );

				LoadingManager.Instance.HideLoading();
			}
			else
			{
				MessageBox.Show( "Erro Code : " + requester.state );
				LoadingManager.Instance.HideLoading();
			}
		}

		/// <summary>
		/// Runs when the enhance effect ends. It redraws the detail from the updated holder entry,
		/// with no materials.
		/// </summary>
		void FinishEnhance()
		{
			ReleaseSelectedEquipments();
			InitializeEnhanceDetail();
			ShowEnhanceDetail();
			CheckEnableEnhanceAndDisplayMask();
		}


		protected void ChooseEvolutionTarget( long _id, bool _autoSelect = true, bool _isSetMaterial = true )
		{
			targetEquipment	= GameManager.Instance.equipmentHolder.Get( _id );
			StartCoroutine( GetEvolutionInfoCoroutine( _autoSelect, _isSetMaterial ));
		}

		/// <summary>
		/// Items already at max star skip the request and show the detail without a preview. A
		/// failed request shows nothing.
		/// </summary>
		IEnumerator GetEvolutionInfoCoroutine( bool _autoSelect, bool _isSetMaterial )
		{
			var			enableEvolution	= targetEquipment.star < targetEquipment.maxStar;
			if( enableEvolution == true )
			{
				requester.GetEvolutionInfo( targetEquipment.id );
				while( requester.waiting == true )	yield return null;
			}

			if( requester.state == (int)ResultCode.SUCCESS || enableEvolution == false )
			{
				listGenerator.GetListItemByUniqueId( targetEquipment.id ).SetStateEnhanceTarget( true );
				// Auto-select replaces the selection with the first materialAmount eligible ids.
				if( _autoSelect == true && enableEvolution == true )
				{
					ReleaseSelectedEquipments();
					selectIds			= GetEvolutionSelectEnableIds();
				}
				for( int i = 0; i < goMateriaBlocklList.Count; i++ )
				{
					// Slots at or beyond materialAmount are blocked when the item can still
					// evolve. For example, a materialAmount of 2 with 4 slots blocks slots 2 and
					// 3.
					bool	isBlock	= ( i < targetEquipment.materialAmount ) == false && enableEvolution;
					goMateriaBlocklList[i].SetActive( isBlock );
					buttonMaterialList[i].enabled	= !isBlock;
				}
				InitializeEvolutionDetail( enableEvolution );
				evolutionDetail.SetDataAfter( enableEvolution ? requester.tempEquipment : null );
				ShowEvolutionDetail();
				if( _isSetMaterial == true )		SetMaterials();
				else								selectIds.Clear();
			}
		}

		/// <summary>
		/// Eligible materials are not favorites, share the target's equipmentId or are
		/// evolution-type materials, and are not the target. They also match its star and
		/// equipmentType and are not equipped. Collection stops at materialAmount, in the holder's
		/// enumeration order. The local list shadows the field.
		/// </summary>
		List<long> GetEvolutionSelectEnableIds()
		{
			var selectIds		= new List<long>();
			foreach( Equipment equipment in GameManager.Instance.equipmentHolder.Gets().Values )
			{
				if( selectIds.Count >= targetEquipment.materialAmount )
				{
					break;
				}

				if( equipment.favorite == false )
				{
					if( targetEquipment.equipmentId == equipment.equipmentId ||
						equipment.materialType == EquipmentConst.MATERIAL_TYPE_EVOLUTION )
					{
						if( targetEquipment.id != equipment.id && 
							targetEquipment.star == equipment.star &&
							targetEquipment.equipmentType == equipment.equipmentType &&
							equipment.equippedCharacterId == 0 )
						{
							selectIds.Add( equipment.id );
						}
					}
				}
			}
			return selectIds;
		}


		/// <summary>
		/// Same filter as GetEvolutionSelectEnableIds, without the cap, so the count means "any
		/// candidate exists".
		/// </summary>
		List<long> GetEvolutionEnableIds()
		{
			var enableIds		= new List<long>();
			foreach( Equipment equipment in GameManager.Instance.equipmentHolder.Gets().Values )
			{
				if( equipment.favorite == false )
				{
					if( targetEquipment.equipmentId == equipment.equipmentId ||
						equipment.materialType == EquipmentConst.MATERIAL_TYPE_EVOLUTION )
					{
						if( targetEquipment.id != equipment.id && 
							targetEquipment.star == equipment.star &&
							targetEquipment.equipmentType == equipment.equipmentType &&
							equipment.equippedCharacterId == 0 )
						{
							enableIds.Add( equipment.id );
						}
					}
				}
			}
			
			return enableIds;
		}


		/// <summary>
		/// The "before" icon is a reset copy of the list icon or a new one. The "after" icon clones
		/// that copy and is redrawn with the server preview. When the item cannot evolve, there is
		/// no after icon and the cost texts are empty.
		/// </summary>
		protected void InitializeEvolutionDetail( bool _enableEvolution = true )
		{
			evolutionDetail.Initilize( targetEquipment, false, true );

			EquipmentIcon		icon		= listGenerator.GetListItemByUniqueId( targetEquipment.id );
			if( icon == null )		icon		= EquipmentHelper.CreateIcon( targetEquipment, EquipmentIcon.DefineParts.BASIC_ICON, true );

			GameObject				soldIcon				= Instantiate( icon.gameObject );
			EquipmentIcon			soldEquipmentIcon		= soldIcon.GetComponent<EquipmentIcon>();
			soldEquipmentIcon.Initialize( GameManager.Instance.equipmentHolder.Get( targetEquipment.id ), EquipmentIcon.DefineParts.BASIC_ICON, true );
			soldEquipmentIcon.HideSelectIcon();
			soldEquipmentIcon.SetStateEnhanceTarget( false );
			soldEquipmentIcon.SetStateDisable( false );
			evolutionDetail.SetIcon( soldIcon );

			if( _enableEvolution == true )
			{
				soldIcon				= Instantiate( soldIcon );
				soldEquipmentIcon		= soldIcon.GetComponent<EquipmentIcon>();
				soldEquipmentIcon.Initialize( requester.tempEquipment, EquipmentIcon.DefineParts.BASIC_ICON, true );
				soldEquipmentIcon.HideSelectIcon();
				soldEquipmentIcon.SetStateEnhanceTarget( false );
				soldEquipmentIcon.SetStateDisable( false );
			}
			else
			{
				soldIcon				= null;
			}

			evolutionDetail.SetIconAfter( soldIcon );

			textTotalCostAtSelect.text	= _enableEvolution ? requester.evolutionCost.ToString() : string.Empty;
			textTotalCostAtDetail.text	= _enableEvolution ? requester.evolutionCost.ToString() : string.Empty;
		}

		/// <summary>
		/// Shows the evolution detail in place of the enhance detail. The evolution button is
		/// enabled only while materials are selected.
		/// </summary>
		protected void ShowEvolutionDetail()
		{
			state	= STATE.EVOLUTION_DETAIL;
			ChangeButtonContainerStatus( state );
			textMaterialHeader.text			= I18n.Instance.t( "evolution_material", "blacksmith" );
			tdEvolutionButton.SetActive( selectIds.Count > 0 );

			HideEquipmentList();

			enhanceDetail.gameObject.SetActive( false );
			tdEnhanceButton.gameObject.SetActive( false );

			evolutionDetail.gameObject.SetActive( true );
			tdEvolutionButton.gameObject.SetActive( true );

			confirm.SetActive( true );

			CheckEnableEnhanceAndDisplayMask();
		}


		/// <summary>
		/// Requires exactly materialAmount materials and a nonzero amount, then checks mana against
		/// the previewed evolutionCost. The warning flow matches enhancement, except that OK also
		/// hides the popup.
		/// </summary>
		public void OnEvolutionButton()
		{
			if( targetEquipment.materialAmount == 0 || selectIds.Count != targetEquipment.materialAmount )		return;

			LoadingManager.Instance.ShowLoading();
			if( GameManager.GetPlayer().mana >= requester.evolutionCost )
			{
				var finishAction	= new Action( () => {
					LoadingManager.Instance.ShowLoading();
					StartCoroutine( EvolutionCoroutine() );
				});


				bool	hasHighSkillLevel	= false;
				bool	hasHighStar			= false;
				foreach( var selectId in selectIds )
				{
					Equipment		equipment	= GameManager.Instance.equipmentHolder.Get( selectId );
					if( equipment.skillLevel >= WARNING_SKILL_LEVEL )	hasHighSkillLevel	= true;
					if( equipment.star >= WARNING_STAR )				hasHighStar			= true;
				}
				if( hasHighSkillLevel == true || hasHighStar == true )
				{
					var popup	= WarningEnhancePopup.Show();
					popup.SetContents( WarningEnhancePopup.TYPE.EVOLUTION );
					popup.SetOKAction( new UnityEngine.Events.UnityAction(() => {
						finishAction();
						popup.Hide();
					}));

					if( hasHighSkillLevel == true )
					{
						popup.ShowWarningSkillLevel( WARNING_SKILL_LEVEL );
					}

					if( hasHighStar == true )
					{
						popup.ShowWarningStar( WARNING_STAR );
					}

					popup.transform.SetParent( transform, false );

					LoadingManager.Instance.HideLoading();
				}
				else
				{
					StartCoroutine( EvolutionCoroutine() );
				}
			}
			else
			{
				var popup = RecommendPopup.Show( 600f, 350f );
				popup.SetContents( RecommendPopup.Type.MANA, null );
				popup.SetTransformParent( transform );

				LoadingManager.Instance.HideLoading();
			}
			SoundPlayer.Instance.PlayButtonOK();
		}


		/// <summary>
		/// On success, the effect's background action clears the slots and selection. If the item
		/// is still below max star, the action reopens the same target without auto-selecting. The
		/// new star is passed to the effect.
		/// </summary>
		IEnumerator EvolutionCoroutine()
		{
			Equipment					beforeEquipment	= targetEquipment.GetClone();
			List<int>					materialEquipmentIds = new List<int>();
			
			foreach( var trueId in selectIds)
			{
				Equipment		materialEquipment	= GameManager.Instance.equipmentHolder.Get( trueId );
				materialEquipmentIds.Add( materialEquipment.equipmentId );
			}

			requester.EvolutionEquipment( targetEquipment.id, selectIds );
			while( requester.waiting == true )					yield return null;

			
			if( requester.state == (int)ResultCode.SUCCESS )
			{
				Equipment				equipment		= GameManager.Instance.equipmentHolder.Get( targetEquipment.id );
				effect.SetBackgroundAction( () => {
					DestroyMaterials();
					ReleaseSelectedEquipments();
					if( equipment.star < equipment.maxStar )	ChooseEvolutionTarget( targetEquipment.id, false, true );
				});
				effect.Show( beforeEquipment, targetEquipment, materialEquipmentIds, BlacksmithEffectUIView.TYPE.EVOLUTION, FinishEvolution, 0, equipment.star );
			}
			else if( requester.state == (int)ResultCode.INSUFFICIENT_MANA )
			{
				var popup = RecommendPopup.Show( 600f, 350f );
				popup.SetContents( RecommendPopup.Type.MANA, null );
				popup.SetTransformParent( transform );

				LoadingManager.Instance.HideLoading();
			}
			else
			{
				MessageBox.Show( "Erro Code : " + requester.state );
				LoadingManager.Instance.HideLoading();
			}
		}

		/// <summary>
		/// Runs when the evolution effect ends. At max star it calls PressBackButton, which acts on
		/// the current state; from EVOLUTION_DETAIL that returns to target selection.
		/// </summary>
		void FinishEvolution()
		{
			Equipment				equipment		= GameManager.Instance.equipmentHolder.Get( targetEquipment.id );
			if( equipment.star == equipment.maxStar )
			{
				PressBackButton();
			}
		}


		public void PressChooseMaterialsForEvolution()
		{
			OnMaterial();
		}


		/// <summary>
		/// The enhance mask shows when level, skill level and experience are all maxed. Its text
		/// depends on whether star is also maxed. The evolution mask shows at max star or when no
		/// eligible material exists. Other states hide it.
		/// </summary>
		protected void CheckEnableEnhanceAndDisplayMask()
		{
			var		isChangeNotEnhance	= false;
			var		isMaxLevel			= targetEquipment.level == targetEquipment.maxLevel;
			var 	isMaxSklLevel		= targetEquipment.skillLevel == targetEquipment.maxSkillLevel;
			var		isMaxStar			= targetEquipment.star == targetEquipment.maxStar;
			var		isMaxExp			= targetEquipment.remainExpToNextLevel == 0;

			switch( state )
			{
				case STATE.ENHANCE_DETAIL:
					if( isMaxLevel == true && isMaxSklLevel == true && isMaxExp == true )
					{
						 isChangeNotEnhance = true;
						if( isMaxStar == true )
						{
							textNotEnhance.text	= I18n.Instance.t( "cannot_more_enhance", "blacksmith" );
						}
						else
						{
							textNotEnhance.text	= I18n.Instance.t( "you_can_enhance_after_evolution", "blacksmith" );
						}
					}
					break;
				case STATE.EVOLUTION_DETAIL:
					if( isMaxStar == true )
					{
						textNotEnhance.text	= I18n.Instance.t( "cannot_more_evolution", "blacksmith" );
						isChangeNotEnhance = true;
					}
					else if( GetEvolutionEnableIds().Count <= 0 )
					{
						textNotEnhance.text	= I18n.Instance.t( "evolution_no_material", "blacksmith" );
						isChangeNotEnhance = true;
					}
					break;
			}

			textNotEnhance.transform.parent.gameObject.SetActive( isChangeNotEnhance );
		}


		public void PressCapacityExpandButton()
		{
			StartCoroutine( ShowCapacityExpandPopupCoroutine() );

			SoundPlayer.Instance.PlayButtonOK();
		}

		/// <summary>
		/// A positive "num" in the extension info offers the expansion at the given token cost.
		/// Otherwise it only shows a message.
		/// </summary>
		IEnumerator ShowCapacityExpandPopupCoroutine()
		{
			requester.GetCapacityExtendInfo();
			while( requester.waiting == true )		yield return null;

			if( requester.capacityExtendInfo[ "num" ] > 0 )
			{
				var popup = ConfirmUseResourcePopup.Show( ConfirmUseResourcePopup.CATEGORY_TOKEN, requester.capacityExtendInfo[ "cost" ].ToInt(),
					String.Format( I18n.Instance.t( "confirm_capacity_expand", "blacksmith" ), requester.capacityExtendInfo[ "num" ].ToString() ) + "\n\n" +
					String.Format( I18n.Instance.t( "capacity_equipment_num", "blacksmith" ), GameManager.GetPlayer().equipmentMax ), transform, () => {
					StartCoroutine( CapacityExpandCoroutine() );
				});
			}
			else
			{
				MessageBox.Show( I18n.Instance.t( "confirm_cannot_expand", "blacksmith" ) );
			}
		}

		/// <summary>
		/// Success refreshes the capacity header. Insufficient mana and other errors each show
		/// their own popup.
		/// </summary>
		IEnumerator CapacityExpandCoroutine()
		{
			requester.CapacityExtend();
			while( requester.waiting == true )		yield return null;

			if( requester.state == (int)ResultCode.SUCCESS )
			{
				MessageBox.Show( I18n.Instance.t( "expanded_equipment_posession", "blacksmith" ) );
				UpdateCapacityText();
			}
			else if( requester.state == (int)ResultCode.INSUFFICIENT_MANA )
			{
				var popup = RecommendPopup.Show( 600f, 350f );
				popup.SetContents( RecommendPopup.Type.MANA, null );
				popup.SetTransformParent( transform );
			}
			else
			{
				MessageBox.Show( I18n.Instance.t( "error_expand_posession", "error" ) );
			}
		}


		/// <summary>
		/// Removes the icons from every slot and restores the opaque backgrounds. Unity's Destroy
		/// takes effect at the end of the frame, so the children can be enumerated while they are
		/// being destroyed.
		/// </summary>
		public void DestroyMaterials()
		{
			for( var i = 0; i < transformMaterialList.Count; i++ )
			{
				Transform		parentIcon		= transformMaterialList[i];

				foreach( Transform child in parentIcon )
				{
					Destroy( child.gameObject );
				}

				imageMaterialBgList[i].color	= COLOR_ON;
			}
		}

		public void PressSortSetting()
		{
			listGenerator.ShowSortPopup( transform, textHeaderSort );
			SoundPlayer.Instance.PlayButtonOK();
		}

		/// <summary>
		/// Ascending and descending sorts also swap which order indicator is visible.
		/// </summary>
		public void PressChangeAsc()
		{
			listGenerator.SortAsc();

			goSortAsc.gameObject.SetActive( true );
			goSortDesc.gameObject.SetActive( false );
		}

		public void PressChangeDesc()
		{
			listGenerator.SortDesc();

			goSortAsc.gameObject.SetActive( false );
			goSortDesc.gameObject.SetActive( true );
		}


		public void PressHelpButton()
		{
			SoundPlayer.Instance.PlayButtonOK();
			var		popup		= InformationPopup.Show( 980f, 660f );
			popup.LoadRequestHelp( "blacksmith" );
		}


		/// <summary>
		/// In the target states it returns to the top menu. From detail states it goes back to
		/// target selection. From enhance materials it returns to detail, either directly when
		/// nothing is selected or through the preview request. From evolution materials it confirms
		/// the choice. The state NONE goes to the base class.
		/// </summary>
		public override void PressBackButton()
		{
			switch( state )
			{
				case STATE.SELL_CHOOSE_TARGET:
				case STATE.ENHANCE_CHOOSE_TARGET:
				case STATE.EVOLUTION_CHOOSE_TARGET:
					state		= STATE.NONE;
					HideMenus();
					HideEquipmentList();
					topMenus.SetActive( true );
					break;
				case STATE.ENHANCE_DETAIL:
				case STATE.EVOLUTION_DETAIL:
					OnChangeBaseButton( false );
					break;
				case STATE.ENHANCE_CHOOSE_MATERIALS:
					if( selectIds.Count == 0 )
					{
						DestroyMaterials();
						InitializeEnhanceDetail();
						ShowEnhanceDetail();
					}
					else
					{
						OnDecideButtonForMaterials( false );
					}
					break;
				case STATE.EVOLUTION_CHOOSE_MATERIALS:
					OnDecideButtonForMaterials( false );
					break;
				default:
					base.PressBackButton();
					break;
			}

			SoundPlayer.Instance.PlayButtonCancel();
		}


		/// <summary>
		/// The main button container is hidden in the detail and material states and shown in all
		/// others.
		/// </summary>
		private void ChangeButtonContainerStatus( STATE _state )
		{
			var		isShow		= true;
			switch( _state )
			{
				case STATE.ENHANCE_DETAIL:
				case STATE.ENHANCE_CHOOSE_MATERIALS:
				case STATE.EVOLUTION_DETAIL:
				case STATE.EVOLUTION_CHOOSE_MATERIALS:
					isShow		= false;
					break;
			}

			goButtonContainer.SetActive( isShow );
		}

		
		public override void Dispose()
		{
			base.Dispose();
		}

		/// <summary>
		/// Simple-style icon used for the enhance detail while a tutorial is running.
		/// </summary>
		private EquipmentIcon TutorialsCreateEquipIcon( long id ) 
		{
			return EquipmentHelper.CreateIcon( GameManager.Instance.equipmentHolder.Get( id ), EquipmentIcon.DefineParts.SIMPLE_ICON, true );
		}



		/// <summary>
		/// The usual paths run from NONE to one of the three target states. Enhancement then goes
		/// from target to detail and back and forth with its materials. Evolution follows the same
		/// shape, and back presses retrace these steps.
		/// </summary>
		protected enum STATE
		{
			NONE,

			SELL_CHOOSE_TARGET,         // 売却対象選択
			ENHANCE_CHOOSE_TARGET,
			ENHANCE_DETAIL,
			ENHANCE_CHOOSE_MATERIALS,
			EVOLUTION_CHOOSE_TARGET,    // 進化

			EVOLUTION_DETAIL,           // 進化詳細
			EVOLUTION_CHOOSE_MATERIALS, // 材料選択
		}
	}
}
