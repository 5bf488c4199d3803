/*
 * Runs the shop scene. It picks the shop to open from stored scene data, waits until the localized
 * texts, the item holder, the shop data and the token data are ready, then builds item rows for
 * the current shop, the scrollable list of shops and the assistant's picture and lines. Switching
 * shops, the timed refresh, a paid refresh, a purchase and a redeem all end in SetCurrentShopData.
 * The coroutine that starts it then polls isSettedCurrentShopData. Server calls go through Shop
 * and Token; callers spin on their waiting flags and then read the state code. Update polls a
 * countdown that triggers automatic refresh and toggles the scroll arrows.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Saga.Tutorials;

namespace Saga
{
public class ShopMain : SceneMainBase, IDisposable
{
	/// <summary>
	/// Localization file for all shop texts; it is also returned as the tutorial name and passed to
	/// the help popup.
	/// </summary>
	const string TEXT_FILE_NAME        = "shop";
	/// <summary>
	/// Each serif type selects one assistant word list and also forms the middle part of the text
	/// keys that UpdateSerifWord reads, as in "&lt;serifId&gt;_welcome_&lt;n&gt;".
	/// </summary>
	const string SERIF_TYPE_WELCOME    = "welcome";
	const string SERIF_TYPE_TAP        = "tap";
	const string SERIF_TYPE_REFRESH    = "refresh";
	const string SERIF_TYPE_BOUGHT     = "bought";
	const string SERIF_TYPE_REDEEM     = "redeem";

    /// <summary>
    /// Distance in UI units that the list content must scroll before Update shows an arrow.
    /// </summary>
    private static float ACTIVE_ARROW_THRESHOLD = 50f;

    /// <summary>
    /// Shop ids that other scenes open this scene on (the scene data of SHOP).
    /// </summary>
    public enum TAB
    {
        BLACK_SMITH = CommonConst.SHOP_ID_BLACKSMITH,
    }

	/// <summary>
	/// Parent for every popup this scene opens, so they are placed under the scene's own UI.
	/// </summary>
	[SerializeField] Transform           transformUIRoot;
    [SerializeField] GameObject          buttonRefresh;
    [SerializeField] Transform           transformItemList;
    [SerializeField] Image               imageAssistant;
    [SerializeField] uTools.uTweener     assistantTweener;
    [SerializeField] I18nText            textShopTitle;
    [SerializeField] Text                labelNextUpdate;
    [SerializeField] Text                textNextUpdate;
    [SerializeField] Animator            animatorAssistantBalloon;
    [SerializeField] Text                textAssistant;
    [SerializeField] ShopListGenerator   generator;
    [SerializeField] RectTransform       rectScroll;
    [SerializeField] RectTransform       rectScrollContent;
    [SerializeField] GameObject          goArrowLeft;
    [SerializeField] GameObject          goArrowRight;
    [SerializeField] Image               background;
    

	/// <summary>
	/// Holds shop data and sends the shop's buy, reset, sell and data requests; callers poll its
	/// waiting flag and then read its state code.
	/// </summary>
	public Shop shop { get; private set; }
    /// <summary>
    /// Defaults to 1, is replaced by stored scene data in Start, and is forced back to 1 in
    /// Initialize while the tutorial is available.
    /// </summary>
    public int shopId { get; private set; }

    private ShopItemPopup shopPopup;
    private ShopRefreshPopup refreshPopup;
    private ShopRedeemPopup redeemPopup;
    private ShopMedalPopup shopMedalPopup;
    private ShopSoldoutPopup shopSoldoutPopup;
    /// <summary>
    /// Token balances; Start hands the same instance to shop, and it is passed to the refresh and
    /// medal popups.
    /// </summary>
    private Token token;
    /// <summary>
    /// Assigned only by SetCurrentShopData; item rows, refresh costs and redeem checks read from
    /// it.
    /// </summary>
    private ShopData currentShopData;
    /// <summary>
    /// Item whose purchase popup is open; OnBuy and OnBuyProgress read it, and HidePopup clears it.
    /// </summary>
    private ShopItem popupShopItem;
    /// <summary>
    /// Handshake flag: SetCurrentShopData sets it false on entry and true when done, and the
    /// coroutines that start it wait for true.
    /// </summary>
    private bool isSettedCurrentShopData = false;
    /// <summary>
    /// True when the shop list is wider than its viewport; only then does Update recompute arrow
    /// visibility.
    /// </summary>
    private bool isActiveArrow = false;
    /// <summary>
    /// Set by StartAutoRefreshShopProgress so that, even in the tutorial, the next update time is
    /// shown and the countdown is started.
    /// </summary>
    private bool isTutorialTimerActive = false;
    /// <summary>
    /// Countdown to the shop's next automatic update; Update starts a refresh when it finishes.
    /// </summary>
    private CountDownTimer timer;

    private static Dictionary<string, int> bic;

    /// <summary>
    /// Cache from item content id to the characters that have an unequipped orb slot for that id.
    /// SetEquipable fills it for each row, and ShowPopup reads it, so a popup needs its row to have
    /// been built first.
    /// </summary>
    private Dictionary<int, List<Character>> equipmentableCharacters = new Dictionary<int, List<Character>>();
    /// <summary>
    /// Items last shown in the redeem popup; OnRedeemProgress sells exactly this list.
    /// </summary>
    private List<Item> redeemItems = new List<Item>();
    private List<ShopTabUIView> countDown = new List<ShopTabUIView>();
    /// <summary>
    /// Lines for the current shop's assistant, rebuilt by UpdateSerifWord on every shop load.
    /// </summary>
    private List<string> welcomeWordList  = new List<string>();
    private List<string> tapWordList      = new List<string>();
    private List<string> refreshWordList  = new List<string>();
    private List<string> boughtWordList   = new List<string>();
    private List<string> redeemWordList   = new List<string>(); 

    /// <summary>
    /// Result of GetShopItemInfo: the player's balance in the item's price currency, clamped at 0,
    /// and whether it covers the price.
    /// </summary>
    private class ShopItemInfo
    {
        public int considerationHaveAmount;
        public bool isBuy = true;
    }
    

	/// <summary>
	/// The tutorial system identifies this scene by the shop text file name.
	/// </summary>
	public override string GetTutorialName()
	{
		return TEXT_FILE_NAME;
	}


	/// <summary>
	/// Creates shop and token and links them before Initialize runs, since Initialize calls
	/// shop.Initialize and token.Initialize.
	/// </summary>
	protected override void Start ()
	{
		base.Start ();
		this.shop      = new Shop();
        this.token = new Token();
        this.shop.SetTokenClass(token);

        shopId = 1;

        // A fresh event is assigned so the later RemoveAllListeners and AddListener calls have an
        // event to work on.
        assistantTweener.onFinished = new UnityEngine.Events.UnityEvent();
        
		if ( SceneManager.Instance.IsStoredSceneData( SceneManager.SceneId.SHOP ) )
		{
			shopId    = SceneManager.Instance.LoadSceneData( SceneManager.SceneId.SHOP ).ToInt();
		}

        string bgPath = "Additional/Images/Backgrounds/bg_shop";
        // The background loads asynchronously; the callback checks background because the scene
        // may be gone before the bundle arrives.
        Singleton<ResourceManager>.Instance.GetAssetBundle(bgPath, AssetType.SPRITE, false, (_res) =>
        {
            if (background != null)
            {
                background.sprite = Singleton<ResourceManager>.Instance.Fetch<Sprite>(bgPath);
                background.color = new Color(1f, 1f, 1f, 1f);
            }
        });

        // The assistant image stays hidden until its standing material is created in Initialize.
        imageAssistant.enabled = false;

		StartCoroutine( Initialize() );

        // Registers the scene as a player listener; Dispose removes it.
        GameManager.Instance.AddPlayerListener(this);
        I18n.Instance.Load(TEXT_FILE_NAME);
	}

	protected override void Update()
	{
		base.Update();

        // The field is cleared before the coroutine starts, so one finished timer triggers exactly
        // one refresh.
        if ( timer != null && timer.IsFinished() )
        {
            timer = null;
            StartCoroutine( AutoRefreshShopProgress() );
        }

        if ( isActiveArrow && goArrowLeft != null && goArrowRight != null )
        {
            // Left arrow shows once the content has scrolled at least 50 left, e.g. x = -60. Right
            // arrow shows while x is at least rectScroll.rect.xMin + 50; with an xMin of -400,
            // that is while x ≥ -350.
            float rectContentPositionX = Mathf.Floor( rectScrollContent.anchoredPosition.x );
            goArrowLeft.gameObject.SetActive( rectContentPositionX <= -ACTIVE_ARROW_THRESHOLD );
            goArrowRight.gameObject.SetActive( rectContentPositionX >= rectScroll.rect.xMin + ACTIVE_ARROW_THRESHOLD );
        }
	}

    /// <summary>
    /// Waits for the base scene, loads data, shows the first shop, then animates the assistant in
    /// and checks for redeemable items.
    /// </summary>
    IEnumerator Initialize()
	{
		while ( !readyForStart ) yield return null;
        if (Tutorial.isAvailable) shopId = 1; //始まりの町の商店
        if ( !I18n.Instance.IsLoaded( TEXT_FILE_NAME ) ) I18n.Instance.Load( TEXT_FILE_NAME );
        if ( !I18n.Instance.IsLoaded( "item" ) ) I18n.Instance.Load( "item" );
        if ( !I18n.Instance.IsLoaded( "equipment" ) ) I18n.Instance.Load( "equipment" );
        if ( !I18n.Instance.IsLoaded( "blacksmith" ) ) I18n.Instance.Load( "blacksmith" );
        

        this.shop.Initialize( shopId );
        token.Initialize();
        if ( !GameManager.Instance.itemHolder.IsInitialized() ) GameManager.Instance.itemHolder.Initialize();

        // The tween first plays forward while data loads. This local flag records when that pass
        // is done, so the picture is swapped only after it.
        bool _tweenFinished = false;
        assistantTweener.onFinished.RemoveAllListeners();
        assistantTweener.onFinished.AddListener(() =>
        {
            _tweenFinished = true;
        });
        assistantTweener.PlayForward();

        HideAssistansMessage();

        // Spins until every text file, the item holder and the shop are ready and no token request
        // is pending.
        while ( !I18n.Instance.IsLoaded(TEXT_FILE_NAME) || !I18n.Instance.IsLoaded("main") || !I18n.Instance.IsLoaded("item") || !I18n.Instance.IsLoaded("equipment") || !I18n.Instance.IsLoaded("blacksmith") || !GameManager.Instance.itemHolder.IsInitialized() || !shop.IsInitialized() || token.waiting )
        {
            // Shop state 900026 or 2 aborts loading: an error box appears, and closing it leaves
            // the scene through PressBackButton.
            if ( shop.state == 900026 || shop.state == 2 )
            {
                MessageBox.Show( I18n.Instance.t( "error_connection", "error" ), (o, r) =>
                {
                    PressBackButton();
                });

                yield break;
            }

            yield return null;
        }

        // SetCurrentShopData runs as its own coroutine; this one resumes only after the handshake
        // flag turns true.
        var shopData = shop.Get( shopId );
        StartCoroutine( SetCurrentShopData( shopData, true ) );

        while ( !isSettedCurrentShopData ) yield return null;

        // The word lists depend on currentShopData.serifId, so they are rebuilt only after the
        // data is set.
        UpdateSerifWord();

		// With a standing picture, the loading overlay is not hidden here. It is force-hidden in
		// the tween callback, after the assistant slides back in and greets.
		if ( Character.IsExistStandingMaterial( currentShopData.characterName ) )
		{
			LoadingManager.Instance.FadeIn( 0.2f, true );
            while ( !_tweenFinished ) yield return null;

			imageAssistant.material = Character.CreateStandingMaterial( currentShopData.characterName, () => 
			{
                // The material callback can fire after the scene objects are destroyed, so it does
                // nothing in that case.
                if ( imageAssistant == null || assistantTweener == null ) return;
				imageAssistant.enabled = true;
				imageAssistant.SetMaterialDirty();

                // Replaces the "tween finished" listener so the reverse pass triggers the welcome
                // line instead.
                assistantTweener.onFinished.RemoveAllListeners();
                assistantTweener.onFinished.AddListener(() =>
                {
                    ShowAssistansMessage( SERIF_TYPE_WELCOME );
                    LoadingManager.Instance.ForceHideLoading();
                });
                assistantTweener.PlayReverse();
			});
		}
		else
		{
		    LoadingManager.Instance.FadeIn( 0.2f, false );
        }

        SoundPlayer.Instance.SetBGM(SoundPlayer.BGM.SHOP);

        // Runs after the first data load, because it reads currentShopData.sellContentType.
        CheckRedeem();

		yield return null;
	}

	/// <summary>
	/// Rebuilds the item rows and header from currentShopData; earlier rows are destroyed first so
	/// items never appear twice.
	/// </summary>
	void SetShopData()
	{
        foreach ( Transform child in transformItemList )
		{
			Destroy( child.gameObject );
		}

        textShopTitle.SetText( "shop_name_" + shopId, TEXT_FILE_NAME );

        //商店情報セット
        buttonRefresh.SetActive( currentShopData.resetContentType != 0 );
        // During the tutorial, the next update time stays hidden unless the tutorial has started
        // the refresh timer.
        if ( Tutorial.isAvailable && !isTutorialTimerActive )
        {
            textNextUpdate.gameObject.SetActive( false );
            labelNextUpdate.gameObject.SetActive( false );
        }
        else
        {
            textNextUpdate.gameObject.SetActive( currentShopData.isNextUpdate );
            labelNextUpdate.gameObject.SetActive( currentShopData.isNextUpdate );
            // Zero-pads hour and minute, e.g. 9:05 becomes "09:05".
            textNextUpdate.text = string.Format( "{0:D2}", currentShopData.nextUpdateTime.Hour ) + ":" + string.Format("{0:D2}", currentShopData.nextUpdateTime.Minute );
        }
       
        for ( int i = 0; i < currentShopData.GetAllItems().Count; i++ )
		{
			var shopItem            = currentShopData.GetAllItems()[i];
			var uiShopItemPrefab    = (GameObject)Instantiate( Resources.Load( "UI/Shop/UIShopItem" ) );
			uiShopItemPrefab.transform.SetParent( transformItemList, false );

            var uiShopItem  = uiShopItemPrefab.GetComponent<UIShopItem>();
            // isBuy decides whether the row is drawn as affordable.
            var info        = GetShopItemInfo( shopItem );
            uiShopItem.Initialize( shopItem, info.isBuy, this );

            var tmpShopItem = shopItem;

            // Rows for bought items open the sold-out popup when their sold-out button is tapped.
            if ( shopItem.isBought ) uiShopItem.GetButtonSoldOut().onClick.AddListener(() => { OnSoldOutPopup(); }); 

            // Also fills the equipability cache that ShowPopup depends on.
            SetEquipable( uiShopItem, tmpShopItem );
		}
	}

    /// <summary>
    /// Fills the shop tab list. On the first call it builds the list, toggles the arrows and
    /// scrolls to the current shop; later calls only push fresh data into the generated items.
    /// </summary>
    IEnumerator GenerateShopList( bool _initialize )
    {
        var shopList = new List<ShopData>();
        foreach ( var shop in this.shop.Gets().Values ) shopList.Add( shop );
        
        if ( ! _initialize )
        {
            generator.SetMaster( shopList );
            generator.InitializeList();
            generator.UpdateItems();
            yield break;
        }

        generator.Initialize( shopList );
        generator.Generate();
        while ( !generator.isGenerateFinished ) yield return null;

        // Arrows are needed only when the content is wider than the visible scroll area.
        isActiveArrow = rectScroll.rect.width < rectScrollContent.rect.width;
        goArrowLeft.SetActive( isActiveArrow );
        goArrowRight.SetActive( isActiveArrow );

        if ( _initialize )
        {
            // Scrolls so the current shop's tab is in view. With index 3 and an offset of 200, the
            // content moves 600 to the left; IndexOf gives -1 when the data is not in the list.
            var crrentShopIndex = shopList.IndexOf( currentShopData );
            var scrollX         = -generator.OffsetScrollParam * crrentShopIndex;
            rectScrollContent.anchoredPosition = new Vector2(rectScrollContent.anchoredPosition.x + scrollX, rectScrollContent.anchoredPosition.y);
        }

        yield return null;
    }

	/// <summary>
	/// Looks up, or computes once and caches, the characters that could use this item, and marks
	/// the row when at least one exists.
	/// </summary>
	void SetEquipable( UIShopItem _uiShopItem, ShopItem _shopItem )
	{
		if ( !equipmentableCharacters.ContainsKey( _shopItem.contentId ) ) equipmentableCharacters.Add( _shopItem.contentId, ExploreEquipmentableCharacters( _shopItem.contentId ) );

		if ( equipmentableCharacters[_shopItem.contentId].Count() > 0 ) _uiShopItem.EnableEquipmentable();
	}
	
	/// <summary>
	/// Checks six orb slots per character. A character qualifies when some slot needs this item id
	/// and is not yet EQUIPED, and it is added at most once because of the break.
	/// </summary>
	List<Character> ExploreEquipmentableCharacters( int _itemId )
	{
		var equipmentableCharacters = new List<Character>();
        foreach ( var character in GameManager.Instance.charactersHolder.Gets().Values )
		{
            for (int i = 0; i < 6; i++)
            {
                if (character.GetOrbId(i) == _itemId && character.GetOrbState(i) != Character.OrbState.EQUIPED)
                {
                    equipmentableCharacters.Add(character);
                    break;
                }
            }
        }

		return equipmentableCharacters;
	}
	
	/// <summary>
	/// A locked shop shows why it is locked instead of loading.
	/// </summary>
	public void ChangeShop( int _shopId )
	{
        if ( shop.Get( _shopId ).isLock )
        {
            ShowLockMessage( _shopId );
            return;
        }

        StartCoroutine( ChangeShopProgress( _shopId ) );
	}

	/// <summary>
	/// Switches to another shop: clears the rows, hides the assistant, fetches the shop's data,
	/// rebuilds it, and slides the new assistant in.
	/// </summary>
	IEnumerator ChangeShopProgress( int _shopId )
	{
		LoadingManager.Instance.ShowLoading( 1f );

        shopId = _shopId;

		foreach ( Transform child in transformItemList )
		{
			Destroy( child.gameObject );
		}

        bool _tweenFinished = false;

        assistantTweener.onFinished.RemoveAllListeners();
        assistantTweener.onFinished.AddListener(() =>
        {
            _tweenFinished = true;
        });
        assistantTweener.PlayForward();

        HideAssistansMessage();

        // Fetches fresh data for the new shop before reading it with shop.Get.
        shop.GetShopDataRequest(shopId);
        while ( shop.waiting ) yield return null;

        var newShopData = shop.Get( shopId );
        StartCoroutine( SetCurrentShopData( newShopData, false ) );
        while ( !isSettedCurrentShopData ) yield return null;

        UpdateSerifWord();

        // As in Initialize, the loading overlay is hidden in the tween callback only when a
        // standing picture exists.
        if ( Character.IsExistStandingMaterial( newShopData.characterName ) )
		{
            while ( !_tweenFinished ) yield return null;

			imageAssistant.material = Character.CreateStandingMaterial( newShopData.characterName, () =>
			{
                if ( imageAssistant == null || assistantTweener == null ) return;
                imageAssistant.enabled = true;
                imageAssistant.SetMaterialDirty();

                assistantTweener.onFinished.RemoveAllListeners();
                assistantTweener.onFinished.AddListener(() =>
                {
                    ShowAssistansMessage( SERIF_TYPE_WELCOME );
                    LoadingManager.Instance.HideLoading();
                });
                assistantTweener.PlayReverse();
			});
		}
		else
		{
            LoadingManager.Instance.HideLoading();
		}

        // ChangeShop is also the medal popup's shop-selection callback, so an open medal popup is
        // closed after the switch.
        if (shopMedalPopup != null) shopMedalPopup.Hide();

        CheckRedeem();

        yield return null;
	}

    /// <summary>
    /// Shows the locked-shop popup with the key and parameters built by SetLockMessage.
    /// </summary>
    void ShowLockMessage( int _shopId )
    {
        var popup = RecommendPopup.Show( 600f, 350f );
        popup.SetContents( RecommendPopup.Type.SHOP_LOCKED, SetLockMessage( shop.Get( _shopId ) ) );
        popup.SetTransformParent( transformUIRoot );
    }

    /// <summary>
    /// Builds a dictionary with "lock_message_key" and "textParams". Shop 2 has its own key, with
    /// the shop name as the parameter. Other shops use the level key when permanentPlayerLevel, or
    /// else playerLevelLimitations, is above 0. For example, 0 and 15 give the shop name and "15".
    /// With both at 0, the other-merchant key is used with no parameters.
    /// </summary>
    public Dictionary<string, object> SetLockMessage( ShopData _shopData )
    {
        var returnObject = new Dictionary<string, object>();

        var textParams = new List<object>();
        var lockMessageKey = "";
        switch ( _shopData.shopId )
        {
            case 2:
                returnObject.Add( "lock_message_key", "message_locked_random_merchant_with_stamina" );
                textParams.Add( I18n.Instance.t( "shop_name_" + _shopData.shopId, TEXT_FILE_NAME ) );
                break;
            default:
                lockMessageKey = "message_locked_other_merchant";
                if ( _shopData.permanentPlayerLevel > 0 )
                {
                    lockMessageKey = "message_locked_merchant_with_level";
                    textParams.Add( I18n.Instance.t( "shop_name_" + _shopData.shopId, TEXT_FILE_NAME ) );
                    textParams.Add( _shopData.permanentPlayerLevel.ToString() );
                }
                else if ( _shopData.playerLevelLimitations > 0 )
                {
                    lockMessageKey = "message_locked_merchant_with_level";
                    textParams.Add( I18n.Instance.t( "shop_name_" + _shopData.shopId, TEXT_FILE_NAME ) );
                    textParams.Add( _shopData.playerLevelLimitations.ToString() );
                }
                returnObject.Add( "lock_message_key", lockMessageKey );
                break;
        }

        returnObject.Add( "textParams", textParams );
        return returnObject;
    }

    /// <summary>
    /// Triggered when the countdown finishes: fetches and shows the shop's new stock, then plays a
    /// refresh line.
    /// </summary>
    IEnumerator AutoRefreshShopProgress()
    {
        LoadingManager.Instance.ShowLoading( 1f );
        
        shop.GetShopDataRequest( shopId );
        while ( shop.waiting ) yield return null;

        StartCoroutine( SetCurrentShopData( shop.Get( shopId ), false ) );
        while ( !isSettedCurrentShopData ) yield return null;

        LoadingManager.Instance.HideLoading();

        ShowAssistansMessage( SERIF_TYPE_REFRESH );

        yield return null;
    }

    /// <summary>
    /// Marks the tutorial timer active before the refresh, so the reloaded data shows the next
    /// update time and starts a countdown.
    /// </summary>
    public void StartAutoRefreshShopProgress()
    {
        isTutorialTimerActive = true;
        StartCoroutine( AutoRefreshShopProgress() );
    }

    /// <summary>
    /// Central path for showing shop data: stores it, loads token balances if needed, rebuilds rows
    /// and the tab list, and restarts the countdown.
    /// </summary>
    IEnumerator SetCurrentShopData( ShopData _shopData, bool _initialize )
    {
        // Cleared first, so a caller polling right after StartCoroutine cannot see the true left
        // from an earlier load.
        isSettedCurrentShopData = false;

        currentShopData = _shopData;

        // For shops with sell content type 5, the token named by sellContentId is fetched before
        // rows are built, because GetShopItemInfo reads token balances.
        if ( currentShopData.sellContentType == 5 ) // token
        {
            var tokenId = currentShopData.sellContentId;
            token.GetTokenDataRequest( tokenId );
            while ( !token.IsInitializedWithId( tokenId ) ) yield return null;
        }


        SetShopData();

        // Started without waiting, so the handshake flag becomes true before the tab list has
        // finished generating.
        StartCoroutine( GenerateShopList( _initialize ) );

        if ( Tutorial.isAvailable && !isTutorialTimerActive )
        {
            
        }
        else if ( currentShopData.nextUpdateRemainTime > 0 )
        { 
            // Replaces any running countdown; a remaining time of 0 or less leaves the current
            // timer unchanged.
            timer = new CountDownTimer( currentShopData.nextUpdateRemainTime );
        }

        isSettedCurrentShopData = true;

        yield return null;
    }

	/// <summary>
	/// Opens the purchase popup for one row. OnBuy is the confirm callback, and it reads
	/// popupShopItem set here.
	/// </summary>
	public void ShowPopup( ShopItem _shopItem )
	{
        popupShopItem   = _shopItem;

        var info = GetShopItemInfo( _shopItem );

        shopPopup = ShopItemPopup.Show( 500f, 600f );
        shopPopup.SetContents( _shopItem, equipmentableCharacters[_shopItem.contentId], OnBuy, info.considerationHaveAmount, info.isBuy );
        shopPopup.transform.SetParent( transformUIRoot, false );
	}

	/// <summary>
	/// Clearing popupShopItem marks that no purchase is pending.
	/// </summary>
	public void HidePopup()
	{
		shopPopup.Hide();
        popupShopItem = null;
	}

	/// <summary>
	/// OnRefresh is the popup's confirm callback; the token instance is passed along with the shop
	/// data.
	/// </summary>
	public void ShowRefreshPopup()
	{
		refreshPopup = ShopRefreshPopup.Show( 720f, 450f );
        refreshPopup.SetContents( currentShopData, OnRefresh, token );
        refreshPopup.transform.SetParent( transformUIRoot, false );

        SoundPlayer.Instance.PlayButtonOK();
	}

	public void HideRefreshPopup()
	{
		refreshPopup.Hide();
	}

    /// <summary>
    /// Offers to redeem items when the player holds any, except in the tutorial. Sell types 0 to 2
    /// check regular redeem items. Type 5 checks soul items, and only in shop 5.
    /// </summary>
    void CheckRedeem()
    {
        if ( Tutorial.isAvailable ) return;

        List<Item> redeemItems = null;
        switch ( currentShopData.sellContentType )
        {
            case 0: //item
            case 1:
            case 2:
                redeemItems = GameManager.Instance.itemHolder.GetRedeemItems();
                if (redeemItems.Count > 0)
                {
                    ShowRedeemPopup(redeemItems);
                }
                break;
            case 5: //token
                if (currentShopData.shopId == 5)//メダルセールスの場合,裏メダルがあったら
                {
                    redeemItems = GameManager.Instance.itemHolder.GetRedeemSoulItems();
                    if (redeemItems.Count > 0)
                    {
                        ShowRedeemPopup(redeemItems);
                    }
                }
                break;
        }
    }

	/// <summary>
	/// Stores the list so OnRedeemProgress later sells the same items that were shown.
	/// </summary>
	public void ShowRedeemPopup( List<Item> _items )
	{
        redeemItems = _items;

		redeemPopup = ShopRedeemPopup.Show( 740f, 625f );
		redeemPopup.SetContents( currentShopData, _items, OnRedeem );
		redeemPopup.transform.SetParent( transformUIRoot, false );
	}

	public void HideRedeemPopup()
	{
		redeemPopup.Hide();
	}

	/// <summary>
	/// Plays the cancel sound before the base class handles leaving the scene.
	/// </summary>
	public override void PressBackButton()
	{
        SoundPlayer.Instance.PlayButtonCancel();
		base.PressBackButton();
	}

    /// <summary>
    /// Checks locally that the player can pay for a refresh before asking the server. Types 1, 2
    /// and 5 compare mana, gem or the reset token's balance with resetContentAmount; any other type
    /// goes straight to the request. Returns early while a shop request is pending, which prevents
    /// double submissions.
    /// </summary>
    public void OnRefresh()
    {
        if (shop.waiting) return;
        LoadingManager.Instance.ShowLoading(1f);
		var flag = true;
		switch ( currentShopData.resetContentType )
        {
            case 1: //mana
                if ( GameManager.GetPlayer().mana < currentShopData.resetContentAmount )
                {
                    flag = false;
                    LoadingManager.Instance.HideLoading();
                    var popup = RecommendPopup.Show( 600f, 350f );
                    popup.SetContents( RecommendPopup.Type.MANA );
                    popup.SetTransformParent( transformUIRoot );
                }
                break;
            case 2: //gem
                if ( GameManager.GetPlayer().gem < currentShopData.resetContentAmount )
                {
                    flag = false;
                    LoadingManager.Instance.HideLoading();
                    var popup = RecommendPopup.Show( 600f, 350f );
                    popup.SetContents( RecommendPopup.Type.GEM );
                    popup.SetTransformParent( transformUIRoot );
                }
                break;
            case 5: //token
                if ( token.Get(currentShopData.resetContentId) < currentShopData.resetContentAmount )
                {
                    flag = false;
                    LoadingManager.Instance.HideLoading();
                    var popup = RecommendPopup.Show( 600f, 350f );
                    popup.SetContents( RecommendPopup.Type.TOKEN );
                    popup.SetTransformParent( transformUIRoot );
                }
                break;
        }

        if ( flag ) StartCoroutine( OnRefreshProgress() );
    }

    /// <summary>
    /// Closes the popup and clears the rows, then resets the shop on the server and reacts to the
    /// returned state.
    /// </summary>
    IEnumerator OnRefreshProgress()
	{
		HideRefreshPopup();

		foreach ( Transform child in transformItemList )
		{
			Destroy( child.gameObject );
		}

        // Start time for keeping the loading overlay on screen at least 0.5 s when the reset
        // succeeds.
        var startTime = Time.timeSinceLevelLoad;
		shop.Reset(shopId);
		while ( shop.waiting ) yield return null;

		RecommendPopup popup = null;

		// States 208 and 903 show the gem and token recommendation popups. State 1 reloads the
		// data. Any other state reports a failed list update.
		switch ( shop.state )
        {
            case 208:
                LoadingManager.Instance.HideLoading();
                popup = RecommendPopup.Show( 600f, 350f );
                popup.SetContents( RecommendPopup.Type.GEM );
                popup.SetTransformParent( transformUIRoot );
                break;
            case 903:
                LoadingManager.Instance.HideLoading();
                popup = RecommendPopup.Show( 600f, 350f );
                popup.SetContents( RecommendPopup.Type.TOKEN );
                popup.SetTransformParent( transformUIRoot );
                break;
            case 1:
                while ( (Time.timeSinceLevelLoad - startTime) < 0.5f ) yield return null;
                StartCoroutine( SetCurrentShopData( shop.Get(shopId), false ) );
                while ( !isSettedCurrentShopData ) yield return null;
                LoadingManager.Instance.HideLoading();
                ShowAssistansMessage( SERIF_TYPE_REFRESH );
                yield return null;
                break;
            default:
                LoadingManager.Instance.HideLoading();
                MessageBox.Show( I18n.Instance.t( "fail_list_update", TEXT_FILE_NAME ) );
                break;
        }
	}

	/// <summary>
	/// Validates a purchase of popupShopItem and then starts it. A shortage of mana, gem or the
	/// price token returns at once with a recommendation popup. Next, content type 8 is checked
	/// against the equipment limit and other types against the shop item limit; the tutorial skips
	/// the limit check. Returns early while a shop request is pending.
	/// </summary>
	public void OnBuy()
	{
        if (shop.waiting) return;

        LoadingManager.Instance.ShowLoading(1f);
		var item   = GameManager.Instance.itemHolder.Get(popupShopItem.contentId);
		var amount = item != null ? item.amount : 0;
		//アイテム上限/武器アイテム上限
		var flag1 = true;
		var flag2 = true;
        switch ( popupShopItem.sellContentType )
        {
            case 1: //mana
				if ( GameManager.GetPlayer().mana < popupShopItem.sellContentAmount )
				{
					flag1 = false;
                    LoadingManager.Instance.HideLoading();
					var popup = RecommendPopup.Show( 600f, 350f );
					popup.SetContents(RecommendPopup.Type.MANA);
					popup.SetTransformParent( transformUIRoot );
					return;
				}
                break;
            case 2: //gem
                if ( GameManager.GetPlayer().gem < popupShopItem.sellContentAmount )
                {
                    flag1 = false;
                    LoadingManager.Instance.HideLoading();
					var popup = RecommendPopup.Show( 600f, 350f );
					popup.SetContents(RecommendPopup.Type.GEM);
					popup.SetTransformParent( transformUIRoot );
					return;
                }
                break;
            case 5: //token
				if ( token.Get(popupShopItem.sellContentId) < popupShopItem.sellContentAmount )
                {
                    flag1 = false;
                    LoadingManager.Instance.HideLoading();
					var popup = RecommendPopup.Show( 600f, 350f );
                    popup.SetContents( RecommendPopup.Type.TOKEN );
                    popup.SetTransformParent( transformUIRoot );
					return;
                }
                break;
        }

        var ngAmount = false;
        switch (popupShopItem.contentType)
        {
            case 8: //武器ガチャ
                if ( LimitChecker.IsEquipmentLimit() ) ngAmount = true;
                break;
            default:
                if (LimitChecker.IsShopItemLimit(popupShopItem)) ngAmount = true;
                break;
		}
        if ( Tutorial.isAvailable ) ngAmount = false;
        if ( ngAmount )
        {
			flag2 = false;
            LoadingManager.Instance.HideLoading();
			var popup = RecommendPopup.Show( 600f, 350f );
			popup.SetContents(RecommendPopup.Type.AMOUNT);
			popup.SetTransformParent( transformUIRoot );
        }

		if ( flag1 && flag2 ) StartCoroutine( OnBuyProgress() );
	}

	/// <summary>
	/// Sends the purchase and maps the returned state to a popup. On state 1 it refetches and
	/// rebuilds the shop before closing the popup.
	/// </summary>
	IEnumerator OnBuyProgress()
	{
		shop.Buy( popupShopItem );
		while ( shop.waiting ) yield return null;

		RecommendPopup popup = null;

		switch ( shop.state )
        {
            case 205:
                LoadingManager.Instance.HideLoading();
                popup = RecommendPopup.Show( 600f, 350f );
                popup.SetContents( RecommendPopup.Type.MANA );
                popup.SetTransformParent( transformUIRoot );
                break;
            case 903:
                LoadingManager.Instance.HideLoading();
                popup = RecommendPopup.Show( 600f, 350f );
                popup.SetContents( RecommendPopup.Type.TOKEN );
                popup.SetTransformParent( transformUIRoot );
                break;
            case 208:
                LoadingManager.Instance.HideLoading();
                popup = RecommendPopup.Show( 600f, 350f );
                popup.SetContents( RecommendPopup.Type.GEM );
                popup.SetTransformParent( transformUIRoot );
                break;
			case 1:
				// The shop data is requested again after a purchase, so the rows show the new
				// bought state and balances.
				shop.GetShopDataRequest(shopId);
                while ( shop.waiting ) yield return null;
                StartCoroutine( SetCurrentShopData( shop.Get(shopId), false ) );
                while ( !isSettedCurrentShopData ) yield return null;
				HidePopup();
                LoadingManager.Instance.HideLoading();
                ShowAssistansMessage(SERIF_TYPE_BOUGHT);
				yield return null;
				break;
            // States 805 and 806 show the same amount-limit popup that OnBuy shows.
            case 805: 
            case 806:
				popup = RecommendPopup.Show( 600f, 350f );
				popup.SetContents(RecommendPopup.Type.AMOUNT);
				popup.SetTransformParent( transformUIRoot );
                LoadingManager.Instance.HideLoading();
                break;
			default:
                LoadingManager.Instance.HideLoading();
				MessageBox.Show( I18n.Instance.t( "fail_buy_content", TEXT_FILE_NAME ) );
				break;
		}
	}

    /// <summary>
    /// Starts the redeem sale unless a shop request is pending.
    /// </summary>
    public void OnRedeem()
    {
        if (shop.waiting) return;

        StartCoroutine( OnRedeemProgress() );
    }

    /// <summary>
    /// Sells the stored redeem items, waits, refetches and rebuilds the shop data, then closes the
    /// popup and plays a redeem line.
    /// </summary>
    IEnumerator OnRedeemProgress()
    {
        LoadingManager.Instance.ShowLoading( 1f );
    
        shop.SellItems(redeemItems);
        while ( shop.waiting ) yield return null;

        shop.GetShopDataRequest(shopId);
        while ( shop.waiting ) yield return null;

        StartCoroutine(SetCurrentShopData(shop.Get(shopId), false));
        while ( !isSettedCurrentShopData ) yield return null;

        HideRedeemPopup();
        LoadingManager.Instance.HideLoading();
        ShowAssistansMessage(SERIF_TYPE_REDEEM);
    }

    /// <summary>
    /// Shows one random line of the given type. An unknown type or an empty list leaves the balloon
    /// untouched.
    /// </summary>
    private void ShowAssistansMessage( string type )
    {
        var wordList = new List<string>();
        switch ( type )
        {
            case SERIF_TYPE_WELCOME:   wordList = welcomeWordList; break;
            case SERIF_TYPE_TAP:       wordList = tapWordList;     break;
            case SERIF_TYPE_REFRESH:   wordList = refreshWordList; break;
            case SERIF_TYPE_BOUGHT:    wordList = boughtWordList;  break;
            case SERIF_TYPE_REDEEM:    wordList = redeemWordList;  break;
        }

        if ( wordList.Count > 0 )
        {
            // Shuffling and taking the first entry picks one line at random.
            textAssistant.text = wordList.Shuffle().FirstOrDefault();
            animatorAssistantBalloon.SetTrigger( "Show" );
        }
    }

    void HideAssistansMessage()
    {
        animatorAssistantBalloon.SetTrigger( "Hide" );
    }

    /// <summary>
    /// Shows the sold-out popup for the current shop; wired to the sold-out button of bought rows.
    /// </summary>
    public void OnSoldOutPopup()
    {
        shopSoldoutPopup = ShopSoldoutPopup.Show(720f, 450f);
        shopSoldoutPopup.SetContents(currentShopData);
        shopSoldoutPopup.transform.SetParent(transformUIRoot, false);

        SoundPlayer.Instance.PlayButtonOK();
    }

    public void OnAssistant()
    {
        ShowAssistansMessage( SERIF_TYPE_TAP );
    }

	/// <summary>
	/// While shopMedalPopup holds a popup, further taps do nothing. The popup can switch shops
	/// through ChangeShop and open details through ShowMedalDetail.
	/// </summary>
	public void OnPossessionMedal() 
	{
        if ( shopMedalPopup != null ) return;

        shopMedalPopup = ShopMedalPopup.Show(1000f, 650f);
        shopMedalPopup.SetContents(token, shop, ChangeShop, ShowMedalDetail);
        shopMedalPopup.transform.SetParent(transformUIRoot, false);

        SoundPlayer.Instance.PlayButtonOK();
	}

    /// <summary>
    /// Detail popup for one token, opened from the medal popup.
    /// </summary>
    public void ShowMedalDetail(int _tokenId)
    {
        var popup = ShopMedalDetailPopup.Show(600f, 450f);
		popup.SetContents( _tokenId );
		popup.transform.SetParent( transformUIRoot, false );

        SoundPlayer.Instance.PlayButtonOK();
    }

    /// <summary>
    /// Lets other UI parent their popups under the same root.
    /// </summary>
    public Transform GetTransformUIRoot()
    {
        return transformUIRoot;
    }

	/// <summary>
	/// Help content is requested with the shop text file name.
	/// </summary>
	public void PressHelpButton()
	{
        SoundPlayer.Instance.PlayButtonOK();
		var popup = InformationPopup.Show( 980f, 660f );
		popup.LoadRequestHelp( TEXT_FILE_NAME );
	}

	/// <summary>
	/// Disposes the shop and removes the player listener added in Start.
	/// </summary>
	public override void Dispose()
	{
		base.Dispose();
		this.shop.Dispose();
        GameManager.Instance.RemovePlayerListener(this);
	}

	/// <summary>
	/// Re-initializes the shop for the current id and keeps the loading overlay until it reports
	/// ready.
	/// </summary>
	IEnumerator RefreshShopList()
	{
		LoadingManager.Instance.ShowLoading( 1f );

		this.shop.Initialize( shopId );
		while ( !this.shop.IsInitialized() ) yield return null;

		LoadingManager.Instance.HideLoading();
	}

	/// <summary>
	/// Compares the player's balance in the item's price currency with the price. With 30 gems and
	/// a price of 50, isBuy is false and the amount is 30. A negative balance is reported as 0.
	/// Sell types other than 1, 2 and 5 keep isBuy true and the amount 0.
	/// </summary>
	private ShopItemInfo GetShopItemInfo( ShopItem _shopItem )
	{
        var returnObject = new ShopItemInfo();

		var setConsiderationNum = 0;
        switch ( _shopItem.sellContentType )
        {
            case 1: 
                setConsiderationNum = GameManager.GetPlayer().mana;
                if ( setConsiderationNum < _shopItem.sellContentAmount )
                {
                    returnObject.isBuy = false;
                }
                break;
            case 2:
                setConsiderationNum = GameManager.GetPlayer().gem;
                if ( setConsiderationNum < _shopItem.sellContentAmount )
                {
                    returnObject.isBuy = false;
                }
                break;
            case 5:
                setConsiderationNum = token.Get(_shopItem.sellContentId);
                if ( setConsiderationNum < _shopItem.sellContentAmount )
                {
                    returnObject.isBuy = false;
                }
                break;
        }

		returnObject.considerationHaveAmount = setConsiderationNum <= 0 ? 0 : setConsiderationNum;
        return returnObject;
	}

    /// <summary>
    /// Rebuilds all five word lists from keys "&lt;serifId&gt;_&lt;type&gt;_&lt;i&gt;" for i = 1, 2
    /// and so on, stopping at the first missing key. With serifId 3, "3_tap_1" and "3_tap_2"
    /// present and "3_tap_3" absent, the tap list holds two lines.
    /// </summary>
    private void UpdateSerifWord()
    {
        welcomeWordList.Clear();
        tapWordList.Clear();
        refreshWordList.Clear();
        boughtWordList.Clear();
        redeemWordList.Clear();
        
        // The entry count of the shop text file caps each loop, so every list is shorter than that
        // count.
        var repeatNum = I18n.Instance.Count( TEXT_FILE_NAME );
        //welcome
        var textId = currentShopData.serifId.ToString() + "_" + SERIF_TYPE_WELCOME + "_";
        for ( int i = 1; i < repeatNum; i++ )
        {
            if ( I18n.Instance.ContainsKey( textId + i, TEXT_FILE_NAME ) )
            {
                welcomeWordList.Add( I18n.Instance.t( textId + i, TEXT_FILE_NAME ) );
            }
            else
            {
                break;
            }
        }
        //tap
        textId = currentShopData.serifId.ToString() + "_" + SERIF_TYPE_TAP + "_";
        for ( int i = 1; i < repeatNum; i++ )
        {
            if ( I18n.Instance.ContainsKey( textId + i, TEXT_FILE_NAME ) )
            {
                tapWordList.Add( I18n.Instance.t( textId + i, TEXT_FILE_NAME ) );
            }
            else
            {
                break;
            }
        }
        //refresh
        textId = currentShopData.serifId.ToString() + "_" + SERIF_TYPE_REFRESH + "_";
        for ( int i = 1; i < repeatNum; i++ )
        {
            if ( I18n.Instance.ContainsKey( textId + i, TEXT_FILE_NAME ) )
            {
                refreshWordList.Add( I18n.Instance.t( textId + i, TEXT_FILE_NAME ) );
            }
            else
            {
                break;
            }
        }
        //bought
        textId = currentShopData.serifId.ToString() + "_" + SERIF_TYPE_BOUGHT + "_";
        for ( int i = 1; i < repeatNum; i++ )
        {
            if ( I18n.Instance.ContainsKey( textId + i, TEXT_FILE_NAME ) )
            {
                boughtWordList.Add( I18n.Instance.t( textId + i, TEXT_FILE_NAME ) );
            }
            else
            {
                break;
            }
        }
        //redeem
        textId = currentShopData.serifId.ToString() + "_" + SERIF_TYPE_REDEEM + "_";
        for ( int i = 1; i < repeatNum; i++ )
        {
            if ( I18n.Instance.ContainsKey( textId + i, TEXT_FILE_NAME ) )
            {
                redeemWordList.Add( I18n.Instance.t( textId + i, TEXT_FILE_NAME ) );
            }
            else
            {
                break;
            }
        }
    }
}
}
