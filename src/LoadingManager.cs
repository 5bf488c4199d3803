/*
 * Runs a persistent loading overlay that fades a full-screen mask, shows a reading panel
 * (character, tips or event) and shows download progress. FadeOut and FadeOutWithDownloading reset
 * the overlay state and start FadeOutCoroutine. That coroutine waits until DrawDisplayItems has
 * picked a type by weighted random and filled displayItems from tab-separated master assets, then
 * fades the mask in; the fade's end callback builds the first panel and fades it in. FadeIn fades
 * the mask away, and its callback deactivates the overlay and destroys the panels. The from, to,
 * time and fadeEndCallback fields are set just before each StartSequence call and are read by
 * FadeCoroutine. Update polls ResourceManager every frame to drive the download bar and the small
 * loading indicator.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using SLua;
namespace Saga
{
	[CustomLuaClass]
	public class LoadingManager : MonoBehaviour
	{
		
		/// <summary>
		/// I18n text set loaded in Initialize; every status string looked up there is read from
		/// this set.
		/// </summary>
		private const string TEXT_FILE_START = "start";
		
		/// <summary>
		/// Asset paths requested through ResourceManager.GetAssetBundle: the base file holds type
		/// weights that each have a time window, and each of the other three lists items of one
		/// type.
		/// </summary>
		public static string WEIGHT_FILE_BASE = "Additional/Masters/loading_weight";
		public static string WEIGHT_FILE_CHARACTER = "Additional/Masters/loading_character";
		public static string WEIGHT_FILE_TIPS = "Additional/Masters/loading_tips";
		public static string WEIGHT_FILE_EVENT = "Additional/Masters/loading_event";
		
		/// <summary>
		/// Column separator for every row of the master files.
		/// </summary>
		private const char SEPARATOR = (char)'\t';
		
		/// <summary>
		/// Subtracted from the progress bar parent's width; for example, a 500-wide parent gives a
		/// full bar of 480.
		/// </summary>
		private const int DIFF_WIDTH_BETWEEN_PARENT = 20;
		
		/// <summary>
		/// These ids are stored as Weight.id and readingMaterialType; a value of 0 means no type
		/// was chosen.
		/// </summary>
		private const int WEIGHT_TYPE_CHARACTER = 1;
		private const int WEIGHT_TYPE_TIPS = 2;
		private const int WEIGHT_TYPE_EVENT = 3;
		
		/// <summary>
		/// Upper bound on how many items DrawDisplayItemsWithType puts into displayItems.
		/// </summary>
		private const int PAGE_MAX = 99;
		
		/// <summary>
		/// ChangePage computes 10 * 1780 / 10 = 1780 local units as the horizontal slide distance
		/// from this.
		/// </summary>
		private const int OFFSET_CHARACTER_IMAGE_COROUTINE = 10;
		
		/// <summary>
		/// Set by FadeIn and _FadeOut and cleared only by FinishFading; ChangePage refuses to page
		/// while it is true.
		/// </summary>
		public bool isFadeing {
			get;
			private set;
		}
		
		#region Variables
		#region Instance Variables
		[SerializeField]
		private Transform transformSlider;
		
		[SerializeField]
		private Transform transformSliderCharacterImage;
		
		[SerializeField]
		private GameObject prefabCharacter;
		
		[SerializeField]
		private GameObject prefabCharacterImage;
		
		[SerializeField]
		private GameObject prefabTips;
		
		[SerializeField]
		private GameObject prefabEvent;
		
		[SerializeField]
		private GameObject arrowLeft;
		
		[SerializeField]
		private GameObject arrowRight;
		
		[SerializeField]
		private GameObject buttonLeft;
		
		[SerializeField]
		private GameObject buttonRight;
		
		[SerializeField]
		private GameObject goReadingMaterial;
		
		[SerializeField]
		private GameObject goProgressBar;
		
		[SerializeField]
		private UnityEngine.UI.Text textStatus;
		
		[SerializeField]
		private GameObject loadingStatus;
		
		[SerializeField]
		private UnityEngine.UI.Text textDownloading;
		
		[SerializeField]
		private RectTransform rectProgress;
		
		[SerializeField]
		private GameObject loadingSmall;
		
		[SerializeField]
		private GameObject dataDownload;
		
		[SerializeField]
		private RectTransform dataDownloadProgress;
		
		[SerializeField]
		private GameObject loading;
		
		/// <summary>
		/// Loading label whose trailing dots Update animates while no download progress is
		/// reported.
		/// </summary>
		private StyledText loadingText;
		
		private string i18nLoadingText;
		
		/// <summary>
		/// Starts true, so Update drives the small indicator before any fade-out call has set it.
		/// </summary>
		private bool isShowSmallDownloading = true;
		
		/// <summary>
		/// Items for the current reading material; an index into this list is a slider position.
		/// </summary>
		private List<DisplayItem> displayItems = new List<DisplayItem>();
		
		private float loadingProgress;
		
		/// <summary>
		/// One slide coroutine per panel position, so SetMovePanelCoroutine can stop a panel's
		/// earlier slide.
		/// </summary>
		private Dictionary<int, IEnumerator> panelCoroutines = new Dictionary<int, IEnumerator>();
		
		/// <summary>
		/// Only the dictionary that matches readingMaterialType is filled or read at a time.
		/// </summary>
		private Dictionary<int, UILoadingPanelCharacter> panelCharacters = new Dictionary<int, UILoadingPanelCharacter>();
		
		private Dictionary<int, UILoadingPanelEvent> panelEvents = new Dictionary<int, UILoadingPanelEvent>();
		
		private Dictionary<int, UILoadingPanelTips> panelTips = new Dictionary<int, UILoadingPanelTips>();
		
		public Color maskColor = Color.black;
		
		private IEnumerator currentCoroutine;
		
		/// <summary>
		/// from, to and time are written just before a fade starts, so a new fade overwrites the
		/// values of the one running.
		/// </summary>
		private float from;
		
		private float to;
		
		private float time;
		
		private Action fadeEndCallback;
		
		private GameObject loadingAnimation;
		
		/// <summary>
		/// Time counted by LoadingCoroutine before the spinner appears.
		/// </summary>
		private float passageTime;
		
		private CanvasGroup cgReadingMaterial;
		
		private CanvasGroup cgFadeMask;
		
		/// <summary>
		/// While true, Update keeps the bar visible but stops writing values, so the caller must
		/// supply them through SetDownloadingProgress.
		/// </summary>
		private bool isProgressOverride;
		
		/// <summary>
		/// Blocks repeated _FadeOut calls and ShowLoading/HideLoading until the FadeIn callback or
		/// FadeOutWithDownloading clears it.
		/// </summary>
		private bool isFadeOut;
		
		private GameObject news;
		
		/// <summary>
		/// Enables the arrows, the buttons and paging; _FadeOut sets it equal to isShowDownloading.
		/// </summary>
		private bool isMultiReadingMaterial;
		
		/// <summary>
		/// Stays false until SetNewPanel has created a panel, and ChangePage does nothing before
		/// that.
		/// </summary>
		private bool isInitializeLoading;
		
		private bool isShowDownloading;
		
		/// <summary>
		/// Filled asynchronously by LoadWeight; when it is empty, DrawDisplayItems loads it first.
		/// </summary>
		private List<Weight> weightList = new List<Weight>();
		
		/// <summary>
		/// Makes DrawDisplayItems skip the weighted draw and use the character type.
		/// </summary>
		private bool isShowOnlyCharacter;
		
		private float progressWidth;
		
		/// <summary>
		/// True while items are being chosen; FadeOutCoroutine holds the mask fade until it clears.
		/// </summary>
		private bool isDrawing;
		
		private static LoadingManager instance;
		
		/// <summary>
		/// Lazily creates the overlay from the Resources prefab and keeps it across scene loads.
		/// </summary>
		public static LoadingManager Instance {
			get {
				if (instance == null) {
					GameObject obj = (GameObject)GameObject.Instantiate(Resources.Load<GameObject>("UI/LoadingManager/LoadingCanvas"));
					obj.name = "LoadingCanvas";
					DontDestroyOnLoad(obj);
                    instance = obj.GetComponent<LoadingManager>();
				}
                return instance;
			}
			private set {
				instance = value;
			}
		}
		
		/// <summary>
		/// Seconds since download progress was last reported; StartSequence and any reported
		/// progress reset it to 0.
		/// </summary>
		private float loadingNoActionTime;
		
		/// <summary>
		/// Chosen type for the current fade-out; 0 when no type was drawn.
		/// </summary>
		private int readingMaterialType;
		
		private int sliderPosition;
		#endregion
		#endregion
		
		void Awake()
		{
			// A second instance leaves the existing singleton in place but still runs Initialize
			// on its own children.
			if (instance == null) {
				instance = this;
				DontDestroyOnLoad(gameObject);
			}
			
			Initialize();
		}
		
		void Update()
		{
			// The large download bar is enabled only through FadeOutWithDownloading, and it waits
			// until ResourceManager reports it is ready.
			if (isShowDownloading) {
				if (ResourceManager.ready == false)
					return;
				var info = Singleton<ResourceManager>.Instance.GetUpdateState();
				// The bar stays visible while the update runs or an override is active; the
				// override stops automatic values.
				if(info.state == Frog.AssetBundles.AssetBundleManager.UpdateState.UPDATING || isProgressOverride){
					if(goProgressBar.activeSelf == false){
						goProgressBar.SetActive(true);
					}
					if(isProgressOverride == false){
						SetDownloadingProgress(info.cachedCount,info.updateCount);
					}
				}else{
					if(goProgressBar.activeSelf == true){
						goProgressBar.SetActive(false);
					}
					if(textStatus.gameObject.activeSelf == true){
						textStatus.gameObject.SetActive(false);
					}
				}
			}
			
			if (isShowSmallDownloading) {
				bool progressing = false;
				float progress = 0f;
				loadingNoActionTime += Time.deltaTime;
				if (Singleton<ResourceManager>.Instance.GetWWWProgress(out progress)) {
					progressing = true;
					dataDownloadProgress.localScale = new Vector2(progress, 1f);
					loadingNoActionTime = 0f;
				}
				else {
					progressing = false;
				}
				// After one idle second, step counts half-seconds: at 1.7 s, 1700/500 = 3 gives
				// "...", and at 2.1 s, 4 % 4 = 0 gives no dots, so the cycle repeats every 2 s.
				if (!progressing && 1f < loadingNoActionTime) {
					int step = ((int)(loadingNoActionTime * 1000f)) / 500;
					string[] points = new string[]{string.Empty, ".", "..", "..."};
					loadingText.text = i18nLoadingText + points[step % points.Length];
				}
				else {
					// Also runs while progress is reported, writing whatever value GetWWWProgress
					// gave.
					dataDownloadProgress.localScale = new Vector2(progress, 1f);
				}
				// The progress bar and the loading text are shown alternately, never together.
				dataDownload.SetActive(progressing);
				loading.SetActive(!progressing);
			}
		}
		
		/// <summary>
		/// Expects the prefab to contain every child path used here. It also fixes progressWidth
		/// once from the bar parent's width, so later size changes of the parent are not picked up.
		/// </summary>
		void Initialize()
		{
			
			//テキスト情報セット
			
			I18n.Instance.LoadFromResourcesFolder(TEXT_FILE_START);
			
			var statusText =  transform.Find("FadeMask/LoadingStatus/Status").GetComponent<StyledText>();
			if(statusText != null){
				statusText.text = I18n.Instance.t("loading_tutorial_downloading",TEXT_FILE_START);
			}
			var loadingSmallText =  transform.Find("FadeMask/LoadingSmall/Download/StyledText").GetComponent<StyledText>();
			if(loadingSmallText != null){
				loadingSmallText.text = I18n.Instance.t("loading_data_download",TEXT_FILE_START);
			}
			loadingText = transform.Find("FadeMask/LoadingSmall/Loading").GetComponent<StyledText>();
			i18nLoadingText = I18n.Instance.t("loading_now_loading", TEXT_FILE_START);
			
			
			
			// 細かい部品初期化
			
			loadingAnimation = transform.Find("PosLoading/loading_grm").gameObject;
			cgReadingMaterial = transform.Find("FadeMask/ReadingMaterial").GetComponent<CanvasGroup>();
			cgFadeMask = transform.Find("FadeMask").GetComponent<CanvasGroup>();
			
			//progressbarの幅
			progressWidth = rectProgress.parent.GetComponent<RectTransform>().sizeDelta.x - DIFF_WIDTH_BETWEEN_PARENT;
			
			// 初期状態非表示
			arrowLeft.SetActive(false);
			arrowRight.SetActive(false);
			buttonLeft.SetActive(false);
			buttonRight.SetActive(false);
			loadingStatus.SetActive(false);
			dataDownload.SetActive(false);
			
			// Reading material stays invisible until ShowReadingMaterial fades it in.
			cgReadingMaterial.alpha = 0f;
		}
		
		/// <summary>シーケンスを開始する</summary>
		void StartSequence(IEnumerator _sequence)
		{
			// Resetting the idle timer restarts the dot animation from its start.
			loadingNoActionTime = 0f;
			// 高速連打対策として、前のシーケンスを強制停止して直ちに次のシーケンスを開始する
			if (currentCoroutine != null) {
				// Only the coroutine tracked here is stopped; coroutines started with
				// StartCoroutine directly keep running.
				StopCoroutine(currentCoroutine);
				currentCoroutine = null;
			}
			// Coroutines cannot start on an inactive object, so the sequence is dropped and
			// currentCoroutine stays null.
			if (gameObject.activeSelf == true) {
				currentCoroutine = _sequence;
				StartCoroutine(currentCoroutine);
			}
		}
		
		/// <summary>シーケンスを強制停止する</summary>
		void StopSequence()
		{
			// 終了時コールバック
			if (currentCoroutine != null) {
				StopCoroutine(currentCoroutine);
				currentCoroutine = null;
			}
			// The pending fade callback still runs, so the clean-up of a cut-off fade still takes
			// place.
			if (fadeEndCallback != null) {
				fadeEndCallback();
				fadeEndCallback = null;
			}
		}
		
		/// <summary>
		/// Moves _cg.alpha linearly from the from value to the to value; for example, 0 to 1 over
		/// 0.2 s gives 0.5 after 0.1 s. When time is 0 or less, alpha is left unchanged and the
		/// callback runs at once.
		/// </summary>
		IEnumerator FadeCoroutine(CanvasGroup _cg)
		{
			float deltaTime = 0f;
			
			// 一定時間でto値まで変化
			while (0f < time && deltaTime < time) {
				deltaTime += Time.deltaTime;
				_cg.alpha = from + ((to - from) * (deltaTime / time));
				yield return null;
			}
			// 終了時コールバック
			if (fadeEndCallback != null) {
				// If the callback starts another sequence through StartSequence, this coroutine is
				// stopped and the lines below may never run.
				fadeEndCallback();
				fadeEndCallback = null;
			}
			
			// isFadeing stays true for 2 s after the fade, so paging stays blocked that long.
			yield return new WaitForSeconds(2f);
			FinishFading();
		}
		
		///ローディングアニメーション表示/非表示切り替え
		public void SetLoadingAnimation(bool _isShow)
		{
			loadingAnimation.SetActive(_isShow);
		}
		
		/// <param name="_time"> フェード時間</param>
		public void FadeIn(float _time = .2f, bool _showLoadingAnim = false)
		{
			// For a tutorial with a non-playing user, the fade is skipped entirely and only the
			// tutorial is notified.
			if (Saga.Tutorials.Tutorial.isAvailable == true && Saga.Tutorials.Tutorial.isPlayingUser == false) {
                Tutorials.Tutorial.InitializedScene();
                return;
            }
			if (this.gameObject.activeSelf == false) {
				this.gameObject.SetActive(true);
			}
            // After the mask is clear, this deactivates the overlay unless the spinner should
            // stay, destroys the panels and the news box, and clears isFadeOut so the next
            // fade-out can run.
            fadeEndCallback = delegate() {
				gameObject.SetActive(_showLoadingAnim);
                goReadingMaterial.SetActive(false);
                goProgressBar.SetActive(false);
                textStatus.gameObject.SetActive(false);
                ReleaseReadingMaterials();
				FinishFading();
				isFadeOut = false;
				GameObject.Destroy(news);
				news = null;
            };
			SetLoadingAnimation(_showLoadingAnim);
            // Mask alpha goes from 1 to 0.
            from = 1f;
            to = 0f;// マスクをだんだん薄くする
            time = _time;
			isFadeing = true;
			StartSequence(FadeCoroutine(cgFadeMask));
		}
		
		/// <summary>
		/// Normal fade-out: reading material of any weighted type, with the small indicator shown.
		/// </summary>
		public void FadeOut(float _time = .2f, bool _showLoadingAnim = true)
		{
			isShowOnlyCharacter = false;
			_FadeOut(_time,_showLoadingAnim,false,true);
		}
		
		/// <summary>
		/// Clears isFadeOut first, so this call passes the _FadeOut guard even while a fade-out is
		/// active. It always uses 0.1 s, shows the spinner and the large download bar, and forces
		/// the character type.
		/// </summary>
		public void FadeOutWithDownloading(bool _showSmallDownloading = false){
			isFadeOut = false;
			isShowOnlyCharacter = true;
			_FadeOut(.1f,true,true,_showSmallDownloading);
		}
		public void SetTextStatus(string _text){
			textStatus.text = _text;
			textStatus.gameObject.SetActive(true);
		}
		/// <summary>
		/// Turning the override on hides the small indicator, so the two bars are not shown
		/// together.
		/// </summary>
		public void SetProgressOverride(bool _isOverride){
			goProgressBar.SetActive(_isOverride);
			isProgressOverride = _isOverride;
			if(isShowSmallDownloading){
				loadingSmall.SetActive(!_isOverride);
			}
		}
		/// <summary>
		/// For 30 of 120: progress 0.25, text "25% (30/120)", bar 0.25 * progressWidth. A _total of
		/// 0 gives infinity, or NaN for 0/0.
		/// </summary>
		public void SetDownloadingProgress(int _prog,int _total){
			float progress = ((float)_prog) / ((float)_total);
			string prog = Mathf.Floor(progress * 100).ToString();
			SetDownloadingText("{progress}% ({u}/{d})".Replace("{progress}",prog).Replace("{u}",_prog.ToString()).Replace("{d}",_total.ToString()));
			
			float _progress = progress;
			// Only the bar width is capped at 1; the text can still exceed 100%.
			if(_progress > 1f){
				_progress = 1f;
			}
			rectProgress.sizeDelta = new Vector2(progressWidth * _progress,rectProgress.sizeDelta.y);
		}
		private void SetDownloadingText(string _text){
			textDownloading.text = _text;
		}
		
		/// <summary>
		/// Resets every per-fade field and starts a fresh set of panel dictionaries. The panel
		/// objects from the previous fade are destroyed only in FadeIn's callback.
		/// </summary>
		private void _FadeOut (float _time, bool _showLoadingAnim ,bool _showDownloading, bool _showSmallDownloading)
		{
			if (isFadeOut) {
				return;
			}
			if (gameObject.activeSelf == false) {
				gameObject.SetActive(true);
			}
			SetLoadingAnimation(_showLoadingAnim);
			goReadingMaterial.SetActive(true);
			goProgressBar.SetActive(true);
			from = 0f;
			to = 1f;// マスクをだんだん明るくする
			time = _time;
			isFadeing = true;
			isFadeOut = true;
			isInitializeLoading = false;
			isDrawing = false;
			cgReadingMaterial.alpha = 0f;
			isShowDownloading = _showDownloading;
			isShowSmallDownloading = _showSmallDownloading;
			// Paging is possible only in downloading mode.
			isMultiReadingMaterial = isShowDownloading;
			arrowLeft.SetActive(isMultiReadingMaterial);
			arrowRight.SetActive(isMultiReadingMaterial);
			buttonLeft.SetActive(isMultiReadingMaterial);
			buttonRight.SetActive(isMultiReadingMaterial);
			loadingStatus.SetActive(isShowDownloading);
			loadingSmall.SetActive(isShowSmallDownloading);
			sliderPosition = 0;
			panelCharacters = new Dictionary<int, UILoadingPanelCharacter>();
			panelEvents = new Dictionary<int, UILoadingPanelEvent>();
			panelTips = new Dictionary<int, UILoadingPanelTips>();
			displayItems = new List<DisplayItem>();
			rectProgress.sizeDelta = new Vector2(0f, rectProgress.sizeDelta.y);
			SetDownloadingText(string.Empty);
			
			// Started outside StartSequence, so StartSequence and StopSequence cannot cancel it.
			StartCoroutine (FadeOutCoroutine ());
		}
		
		IEnumerator FadeOutCoroutine ()
		{
			// 言語取得
			if (!I18n.Instance.IsLoaded("characters")) {
				// Requests any of the three text sets not yet loaded; the loop below waits until
				// all three report loaded.
				I18n.Instance.Load("characters");
			}
			if (!I18n.Instance.IsLoaded("tips")) {
				I18n.Instance.Load("tips");
			}
			if (!I18n.Instance.IsLoaded("loading")) {
				I18n.Instance.Load("loading");
			}

			// Set before drawing begins, so the end of the mask fade shows the first panel.
			fadeEndCallback = new Action(ShowReadingMaterial);
			StartCoroutine (DrawDisplayItems ());
			// Waits each frame while isDrawing is true or any text set is missing.
			while (isDrawing || !I18n.Instance.IsLoaded("characters") || !I18n.Instance.IsLoaded("tips") || !I18n.Instance.IsLoaded("loading")) {
				yield return null;
			}
			// Mask alpha goes from 0 to 1, using the values set in _FadeOut.
			StartSequence (FadeCoroutine (cgFadeMask)); // これで最初のリーディングマテリアルが表示される。
		}
		
		/// <summary>
		/// Runs as the mask fade's end callback. The reading group fade reuses the same from, to
		/// and time, so it also goes from 0 to 1.
		/// </summary>
		void ShowReadingMaterial()
		{
			if(displayItems.Count > 0){
				// FinishFading is handed to the panel as its fade callback, so paging is unblocked
				// when the panel's own fade ends.
				SetNewPanel(sliderPosition,()=>{
					FinishFading();
				});
			}
            StartSequence(FadeCoroutine(cgReadingMaterial));
		}
		
		/// <summary>
		/// Creates at most one panel per position; a duplicate position returns before
		/// isInitializeLoading is touched.
		/// </summary>
		private void SetNewPanel(int _position, UnityEngine.Events.UnityAction _action = null)
		{
			GameObject instancePanel;
			switch (readingMaterialType) {
			case WEIGHT_TYPE_CHARACTER: 
			// Type 0 or any unknown type falls through to a character panel.
			default:
				if (panelCharacters.ContainsKey(_position)) {
					return;
				}
				instancePanel =
					GameObject.Instantiate(prefabCharacter);
				// _position must be a valid index into displayItems.
				var findCharacterInfo = displayItems[_position].id;
				UILoadingPanelCharacter n = instancePanel.GetComponent<UILoadingPanelCharacter>();
				n.InitializeWithId(findCharacterInfo);
				panelCharacters.Add(_position, n);
				if (_action != null) {
					n.SetFadeCallback(_action);
				}
				break;
				case WEIGHT_TYPE_TIPS:
				if (panelTips.ContainsKey(_position)) {
					return;
				}
				instancePanel =
					GameObject.Instantiate(prefabTips);
				UILoadingPanelTips tips = instancePanel.GetComponent<UILoadingPanelTips>();
				tips.InitializeWithId(displayItems[_position].id,displayItems[_position].isImage);
				if (_action != null) {
					tips.SetFadeCallback(_action);
				}
				panelTips.Add(_position, tips);
				break;
				case WEIGHT_TYPE_EVENT:
				if (panelEvents.ContainsKey(_position)) {
					return;
				}
				instancePanel =
					GameObject.Instantiate(prefabEvent);
				UILoadingPanelEvent ev = instancePanel.GetComponent<UILoadingPanelEvent>();
				ev.InitializeWithId(displayItems[_position].id);
				if (_action != null) {
					ev.SetFadeCallback(_action);
				}
				panelEvents.Add(_position, ev);
				break;
			}
			// worldPositionStays false keeps the prefab's local layout under the slider.
			instancePanel.transform.SetParent(transformSlider, false);
			isInitializeLoading = true;
		}
		
		public void ChangeNext()
		{
			ChangePage(1);
		}
		
		public void ChangePrev()
		{
			ChangePage(-1);
		}
		
		/// <summary>
		/// With 3 items at position 2, ChangePage(1) wraps to 0; the old panel slides to -1780
		/// while the new one starts at +1780 and moves to 0. Moving backward reverses both signs.
		/// </summary>
		void ChangePage(int _diff)
		{
			// 情報が一件以下の場合、或いはフェード中或いは複数リーディングマテリアル表示不可能な場合はスライドしない
			if (displayItems.Count <= 1 || isFadeing || isMultiReadingMaterial == false) {
				return;
			}
			// 前のパネルのポジションを取得
			int prevPosition = sliderPosition;
			
			// ポジションを移動先に更新
			int newPosition = sliderPosition + _diff;
			
			// 移動先がリストの範囲を超えていたら最初（或いは最後）にループ
			if (newPosition >= displayItems.Count) {
				newPosition = 0;
			} else if (newPosition < 0) {
				newPosition = displayItems.Count - 1;
			}
			
			// 前のパネルスライド
			if (!isInitializeLoading) {
				// Before the first panel exists there is nothing to slide, and sliderPosition
				// stays unchanged.
				return;
			}
			
			// スライドさせておく
			// offsetの正負はスライド方向によって異なる
			float prevOffset = _diff > 0 ? (float)(-OFFSET_CHARACTER_IMAGE_COROUTINE) * 1780 / 10 : (float)OFFSET_CHARACTER_IMAGE_COROUTINE * 1780 / 10;
			
			// The new panel is created after the old one starts moving, so the new panel's
			// transform can be found below.
			SlidePanel(prevPosition,prevOffset);
			
			// 新しいパネルの初期作成
			SetNewPanel(newPosition);
			
			// 次のパネルスライド
			// offsetの正負はスライド方向によって異なる
			float nextOffset = _diff > 0 ? (float)OFFSET_CHARACTER_IMAGE_COROUTINE * 1780 / 10 : (float)(-OFFSET_CHARACTER_IMAGE_COROUTINE) * 1780 / 10;
			
			// Only the incoming panel is placed at a start position; the outgoing one moves from
			// wherever it is.
			SlidePanel(newPosition,0f,new Vector2(nextOffset,0));
			sliderPosition = newPosition;
		}
		
		/// <summary>
		/// Finds the transform for the position in the dictionary for the current type and starts
		/// its slide. target stays null if no panel matches.
		/// </summary>
		private void SlidePanel(int _panelPosition, float _endPos, Vector2? _startPos = null)
		{
			Transform target = null;
			
			switch (readingMaterialType) {
				case WEIGHT_TYPE_CHARACTER: 
				if (panelCharacters.ContainsKey(_panelPosition)) {
					target = panelCharacters[_panelPosition].transform;
				}
				break;
				case WEIGHT_TYPE_TIPS:
				if (panelTips.ContainsKey(_panelPosition)) {
					target = panelTips[_panelPosition].transform;
				}
				break;
				case WEIGHT_TYPE_EVENT:
				if (panelEvents.ContainsKey(_panelPosition)) {
					target = panelEvents[_panelPosition].transform;
				}
				break;
			}
			if (_startPos != null) {
				Vector2 pos = (Vector2)_startPos;
				target.localPosition = pos;
			}
			// Keyed by position, so sliding the same position again cancels its earlier motion.
			SetMovePanelCoroutine(_panelPosition,MovePanelCoroutine (target, _endPos));
		}
		
		void SetMovePanelCoroutine(int _id, IEnumerator _coroutine)
		{
			if (panelCoroutines.ContainsKey(_id)) {
				StopCoroutine(panelCoroutines[_id]);
			}
			panelCoroutines[_id] = _coroutine;
			StartCoroutine (_coroutine);
		}
		
		/// <summary>
		/// Moves at 10000 units per second toward _endX; at 60 fps that is about 167 per frame, so
		/// 1780 takes about 11 frames. An overshoot is snapped to _endX, and a panel already at
		/// _endX does not move.
		/// </summary>
		IEnumerator MovePanelCoroutine (Transform _transform, float _endX)
		{
			// どちらの方向に移動するか(スライドの速度の単位は任意です)
			int dir = _transform.localPosition.x < _endX ? 1 : -1;
			// 移動先にいるかどうか、という条件
			while (dir * (_transform.localPosition.x - _endX) < 0) {
				_transform.localPosition = new Vector2 (_transform.localPosition.x + (Time.deltaTime * 10000 * dir), _transform.localPosition.y);
				if (dir * (_transform.localPosition.x - _endX) > 0) {
					_transform.localPosition = new Vector2 (_endX, _transform.localPosition.y);
				}
				yield return null;
			}
			
			yield return null;
			
		}
		
		/// <summary>
		/// Shows the mask at _alpha with reading material and bar hidden; ignored during a
		/// fade-out.
		/// </summary>
		public void ShowLoading(float _alpha = 1.0f)
		{
			if (isFadeOut) {
				return;
			}
			if (this.gameObject.activeSelf == false) {
				this.gameObject.SetActive(true);
			}
			passageTime = 0.0f;
			SetLoadingAnimation(false);
			goReadingMaterial.SetActive(false);
			goProgressBar.SetActive(false);
			cgFadeMask.alpha = _alpha;
			StartSequence(LoadingCoroutine());
		}
		public void ForceHideLoading()
		{
			_HideLoading(true);
		}

		public void HideLoading()
		{
			_HideLoading();
		}

		/// <summary>
		/// Without force, does nothing during a fade-out. StopSequence first runs any pending fade
		/// callback.
		/// </summary>
		private void _HideLoading(bool _isForce = false)
		{
			if (isFadeOut && !_isForce) {
				return;
			}
			StopSequence();
			SetLoadingAnimation(false);
			this.gameObject.SetActive(false);
			
			// Reading material and the bar are reactivated and the mask set back to full opacity,
			// so the next fade-out starts from these.
			goReadingMaterial.SetActive(true);
			goProgressBar.SetActive(true);
			cgFadeMask.alpha = 1.0f;
		}
		
		/// <summary>
		/// The spinner appears only after more than 0.2 s, so short loads never show it.
		/// </summary>
		private IEnumerator LoadingCoroutine()
		{
			while (passageTime <= 0.2f) {
				passageTime += Time.deltaTime;
				yield return null;
			}
			
			SetLoadingAnimation(true);
		}
		
		public void FinishFading()
		{
			isFadeing = false;
		}

		/// <summary>
		/// ModalWindowを出し、背景クリックでモーダルを閉じられない点だけ注意
		/// </summary>
		public void OnNews ()
		{
			// Only one news box is shown at a time.
			if (news != null) {
				return;
			}
			MessageBox mBox = MessageBox.Show (I18n.Instance.t ("whats_new", string.Empty), "Wath's New!", null, TextAnchor.MiddleCenter, MessageBoxConst.MsgBoxButton.OK);
			news = mBox.gameObject;
			// Parented under the fade mask, so it draws over the overlay and FadeIn's callback
			// destroys it.
			news.transform.SetParent(cgFadeMask.transform, false);
		}

		public bool IsShowLoading {
			get {
				// Uses Unity's overloaded null check, so a destroyed object reports false.
				if (gameObject != null) {
					return gameObject.activeSelf;
				}
				return false;
			}
		}
		
		/// <summary>
		/// Reads the base weight file asynchronously. Each row holds start, end, and character,
		/// tips and event weights; an empty time leaves that side of its window open.
		/// </summary>
		private void LoadWeight(){
			// 重みを取得
			Singleton<ResourceManager>.Instance.GetAssetBundle(WEIGHT_FILE_BASE, AssetType.COMMON, true, delegate(UnityEngine.Object _ab){
				TextAsset file = _ab as TextAsset;
			
				var sr = new System.IO.StringReader(file.text);
				DateTime now = TimeUtil.UtcNow;
				while(sr.Peek() > -1)
				{
					string str = sr.ReadLine();
					var strs = str.Split(SEPARATOR);
					//indexが決められているものは読まない
					bool isValid = true;
					//有効期限チェック
					//過去時間チェック
					if(strs[((int)WeightTypeHashFormat.START_TIME)] != string.Empty && now < System.DateTime.Parse(strs[((int)WeightTypeHashFormat.START_TIME)])){
						// A row is skipped before its start time or after its end time;
						// DateTime.Parse throws on a malformed time.
						isValid = false;
					}
					//未来時間チェック
					if(strs[((int)WeightTypeHashFormat.END_TIME)] != string.Empty && now > System.DateTime.Parse(strs[((int)WeightTypeHashFormat.END_TIME)])){
						isValid = false;
					}
					//有効期限内だったら
					if(isValid){
						// Each valid row replaces the list, so the last valid row wins.
						weightList = new List<Weight>();
						weightList.Add(new Weight(WEIGHT_TYPE_CHARACTER,strs[((int)WeightTypeHashFormat.CHARACTER)].ToInt()));
						weightList.Add(new Weight(WEIGHT_TYPE_TIPS,strs[((int)WeightTypeHashFormat.TIPS)].ToInt()));
						weightList.Add(new Weight(WEIGHT_TYPE_EVENT,strs[((int)WeightTypeHashFormat.EVENT)].ToInt()));
					}
				}
				sr.Dispose();
			});
		}
		
		/// <summary>
		/// Picks the reading-material type and then its items; isDrawing covers the whole process.
		/// </summary>
		private IEnumerator DrawDisplayItems(){
			
			isDrawing = true;

			int sumWeight = 0;
			int tmpWeight = 0;
			int type = 0;
			
			if (weightList.Count == 0) {
				LoadWeight();
				// Keeps yielding until the base file has produced at least one valid row.
				while(weightList.Count == 0){
					yield return null;
				}
			}
			
			if(isShowOnlyCharacter){
				type = WEIGHT_TYPE_CHARACTER;
			}else{
				foreach (Weight weightData in weightList) {
					//総計
					sumWeight += weightData.weight;
				}
				//ランダムに数を出し、総計内に納まっているかどうかチェック
				int rand = UnityEngine.Random.Range(0, sumWeight);
				
				//出した数がIDの重み付け範囲内で小さければ、そのIDで表示を開始する
				foreach (Weight weightData in weightList) {
					//総計
					tmpWeight += weightData.weight;
					// With weights 50, 30 and 20, rand lies in [0,100): 65 passes the cumulative
					// 50 but not 80, so tips is chosen. A weight of 0 is never picked, and if
					// every weight is 0, Random.Range(0,0) returns 0, nothing matches and type
					// stays 0.
					if (rand < tmpWeight) {
						type = weightData.id;
						break;
					}
				}
			}
			
			// Stored so SetNewPanel, SlidePanel and GetPanelTransform read the same dictionary.
			readingMaterialType = type;
			
			DrawDisplayItemsWithType(type);
			
		}
		
		/// <summary>
		/// Loads the item file for _type; type 0 or an unknown type ends drawing with no items.
		/// </summary>
		private void DrawDisplayItemsWithType(int _type)
		{
			string weightFile = null;
			
			switch (_type) {
			case WEIGHT_TYPE_CHARACTER:
				weightFile = WEIGHT_FILE_CHARACTER;
				break;
			case WEIGHT_TYPE_TIPS:
				weightFile = WEIGHT_FILE_TIPS;
				break;
			case WEIGHT_TYPE_EVENT:
				weightFile = WEIGHT_FILE_EVENT;
				break;
			default:
				isDrawing = false;
				return;
			}
			
			// 重みから取得したタイプの重みに変更
			Singleton<ResourceManager>.Instance.GetAssetBundle(weightFile, AssetType.COMMON, true, delegate(UnityEngine.Object _ab){
				TextAsset file = _ab as TextAsset;
				
				var sr = new System.IO.StringReader(file.text);
				DateTime now = TimeUtil.UtcNow;
				// Tips rows carry an extra is-image column, which shifts their time columns one to
				// the right.
				int startTimeIndex = (_type == WEIGHT_TYPE_TIPS) ? (int)WeightEachHashFormatForTips.START_TIME : (int)WeightEachHashFormat.START_TIME;
				int endTimeIndex = (_type == WEIGHT_TYPE_TIPS) ? (int)WeightEachHashFormatForTips.END_TIME : (int)WeightEachHashFormat.END_TIME;
				
				List<DisplayItem> readItems = new List<DisplayItem>();
				while (sr.Peek() > -1) {
					//日時ヘッダーを読み込む
					string str = sr.ReadLine();
					//日時ヘッダーの内容を区切りに分割
					var strs = str.Split(SEPARATOR);
					//indexが決められているものは読まない
					bool isImage = false;
					// A row that is too short or is outside its time window is skipped.
					if(strs.Length <= startTimeIndex  || strs[startTimeIndex] != string.Empty && now < System.DateTime.Parse(strs[startTimeIndex])){
						continue;
					}
					if(strs.Length <= endTimeIndex || strs[endTimeIndex] != string.Empty && now > System.DateTime.Parse(strs[endTimeIndex])){
						continue;
					}
					if(_type == WEIGHT_TYPE_TIPS && strs.Length >= 1){
						// Column 1 holding 1 marks a tips item as an image.
						isImage = (strs[1].ToInt() == 1);
					}
					// Column 0 is the item id.
					readItems.Add(new DisplayItem(strs[0].ToInt(), isImage));
				}
				
				//indexの個数を最大表示数まで満たすまで繰り返す
				int lateAdd = 0;
				// Draws items at random without repetition until PAGE_MAX is reached or the list
				// runs out; outside multi mode it stops after one item.
				while(displayItems.Count < PAGE_MAX && readItems.Count > 0){
					//readItemsからランダムな数字を決める
					//表示中でなければ表示中indexに追加する
					//片側の画像数がなくなったら終了
					DisplayItem unit = readItems[UnityEngine.Random.Range(0, readItems.Count)];
					//格納
					displayItems.Add(unit);
					//追加したら、上記のreadItemsにある数を削除する。
					//readItemから重複をさせないために、一度追加したら削除するようにしておく
					
					readItems.Remove(unit);
					
					//削除したら、もう一つの配列数が減ってしまったので、代わりの数値をいれて終了を減らす
					
					lateAdd--;
					
					if(!isMultiReadingMaterial){
						break;// 複数表示モードでなければ最大表示数を１として終了
					}
					
					lateAdd++;
					
				}
				
				// Clearing isDrawing lets FadeOutCoroutine start the mask fade.
				isDrawing = false;
				sr.Dispose();
			});
		}

		
		//リーディングマテリアルの削除
		//フェードアウトが終わった際に削除
		void ReleaseReadingMaterials()
		{
			// Destroys every child of both containers.
			foreach(Transform value in transformSlider)
			{
				UnityEngine.Object.Destroy(value.gameObject);
			}
			
			foreach(Transform value in transformSliderCharacterImage)
			{
				UnityEngine.Object.Destroy(value.gameObject);
			}
		}
		
		/// <summary>
		/// Same lookup as SlidePanel; returns null when the position has no panel for the current
		/// type.
		/// </summary>
		Transform GetPanelTransform (int _key)
		{
			Transform target = null;
			switch (readingMaterialType) {
				case WEIGHT_TYPE_CHARACTER: 
				if (panelCharacters.ContainsKey(_key)) {
					target = panelCharacters[_key].transform;
				}
				break;
				case WEIGHT_TYPE_TIPS:
				if (panelTips.ContainsKey(_key)) {
					target = panelTips[_key].transform;
				}
				break;
				case WEIGHT_TYPE_EVENT:
				if (panelEvents.ContainsKey(_key)) {
					target = panelEvents[_key].transform;
				}
				break;
			}
			return target;
		}
		
		/// <summary>
		/// Column layout of the base weight file.
		/// </summary>
		private enum WeightTypeHashFormat : int {
			START_TIME = 0,
			END_TIME = 1,
			CHARACTER = 2,
			TIPS = 3,
			EVENT = 4
		}
		
		/// <summary>
		/// Column layout of the character and event item files.
		/// </summary>
		private enum WeightEachHashFormat : int {
			ID = 0,
			START_TIME = 1,
			END_TIME = 2
		}
		
		/// <summary>
		/// Column layout of the tips item file.
		/// </summary>
		private enum WeightEachHashFormatForTips : int {
			ID = 0,
			IS_IMAGE = 1,
			START_TIME = 2,
			END_TIME = 3
		}
		
		//ローディング用重みもたせます
		class Weight
		{
			/// <summary>
			/// id holds a WEIGHT_TYPE constant, and weight is its share in the random draw.
			/// </summary>
			public int id { get; private set; }
			public int weight { get; private set; }
			
			public Weight(int _id, int _weight)
			{
				id = _id;
				weight = _weight;
			}
		}
		
		/// <summary>
		/// One chosen item: id from column 0, with isImage used only by tips panels.
		/// </summary>
		class DisplayItem
		{
			public int id { get; private set; }
			public bool isImage { get; private set; }
			
			public DisplayItem(int _id, bool _isImage)
			{
				id = _id;
				isImage = _isImage;
			}
		}
		
	}
}
