/*
 * Runs the gacha screen: it builds one toggle per gacha model, shows a content panel for the
 * selected model, and plays the whole roll-result presentation. Before a roll, ReadyGachaResult
 * records which characters, items and equipment the player already owns. OnGachaResult then starts
 * EffectGachaResult. That coroutine uses the recorded IDs to mark each result as new or not, adds
 * star and rarity to each result, and steps through the cutscene, knife, shockwave, particle and
 * icon phases. Button handlers do not drive the coroutine directly: they set the gachaEffectSkip,
 * gachaFinish and gachaRetry flags, and the running coroutine checks those flags every frame.
 */
namespace Saga
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using SimpleJSON;
	using UnityEngine;
	using UnityEngine.UI;

	/// <summary>
	/// The public button handlers only set flags or jump the cutscene time, so they must not be
	/// called before EffectGachaResult is running, or the flags are reset before they are read.
	/// </summary>
	public class GachaUIView : MonoBehaviour, IUIViewGacha, IUIViewReceiver
	{
		private const float GACHA_EFFECT_WAIT_TIME = 2f;

		/// <summary>
		/// 剣出し終了条件追加（カットシーンがぼやけるので）
		/// </summary>
		private const float CUTSCENE_KNIFE_END_SKIP = 7.707f;

		/// <summary>
		/// The cutscene object is activated when the result effect starts and hidden again on
		/// return to the list; its transform is also the centre that the rarity particles orbit.
		/// </summary>
		[SerializeField] private GameObject cutsceneGameObject = null;

		/// <summary>
		/// EffectGachaResult changes RunningTime directly to loop the waiting section and to jump
		/// past it, and SkipGachaEffect uses it to jump forward.
		/// </summary>
		[SerializeField] private CinemaDirector.Cutscene cutscene = null;
		[SerializeField] private Saga.Characters.CharacterEffection effection = null;
		[SerializeField] private GameObject resultEffection = null;
		[SerializeField] private Image bgImage = null;
		[SerializeField] private Image uiEffectionBgRight = null;
		[SerializeField] private Image uiEffectionBgLeft = null;
		[SerializeField] private Image downArrow = null;
		[SerializeField] private GameObject goRetryButton = null;
		[SerializeField] private GameObject goFinishButton = null;
		[SerializeField] private GameObject knifeAnimationEvent = null;
		/// <summary>
		/// The finish button sits left of centre when the retry button is also shown, and centred
		/// when it is not.
		/// </summary>
		private static readonly Vector2 FINISH_BUTTON_LEFT = new Vector2(-200, 40);
		private static readonly Vector2 FINISH_BUTTON_CENTER = new Vector2(0, 40);
		/// <summary>
		/// A result's rarity is its star count capped at RARITY_SR: star 5 gives rarity 3, star 2
		/// gives rarity 2.
		/// </summary>
		public static int RARITY_R = 1;
		public static int RARITY_HR = 2;
		public static int RARITY_SR = 3;
		private Canvas canvas;
		private GachaMain mainScript;
		private Animator animator;
		private Transform gachaInputPanel;
		private Animator gachaInputPanelAnim;
		/// <summary>
		/// It is disabled while the cutscene takes over after the waiting loop, and re-enabled at
		/// the start of each result effect.
		/// </summary>
		[SerializeField] private Animator knifeAnim;
		[SerializeField] private GameObject wingEffectParticle;

		/// <summary>
		/// Its State integer steps from 0 up to the highest rarity in the roll, and is set to 10
		/// when the rarity effect starts.
		/// </summary>
		[SerializeField] private Animator shockWaveAnim;
		[SerializeField] private GameObject goKnifeDownEffect;
		[SerializeField] private GameObject goItemBgEffect;
		[SerializeField] private GameObject goCharacterScaffold;
		[SerializeField] private Image character2DImage;
		[SerializeField] private Image backGround;
		/// <summary>
		/// When the knife phase is skipped, this list is indexed by maxRarity - 1, so it is
		/// expected to hold one entry for each rarity 1 to 3.
		/// </summary>
		[SerializeField] private List<ParticleSystem> ShockWaveParticles;

		/// <summary>
		/// In the waiting loop, the cutscene wraps back to 0 once RunningTime passes this value.
		/// After the user skips, it is set just past this value to leave the loop section.
		/// </summary>
		[SerializeField] private float cutsceneLoopTime = 5;
		/// <summary>
		/// Phase of the result cutscene. SkipGachaEffect jumps the cutscene forward only during
		/// START and KNIFE_START.
		/// </summary>
		private enum GACHA_CUTSCENE
		{
			WAIT,
			START,
			KNIFE_START,
			KNIFE_END
		}
		[SerializeField] private float arroundSpeedBias = 0.4f;
		[SerializeField] private float arroundNextSpeedBias = 0.4f;

		/// <summary>
		/// Holds the content IDs the player owned before the roll, so results without an is_new
		/// field can be marked new. Each result is added right after it is checked, so a duplicate
		/// within one roll counts as new only the first time.
		/// </summary>
		private class PossesIdHolder
		{
			/// <summary>
			/// Only the character, item and equipment types are keys here; AddId or isNew with any
			/// other type throws KeyNotFoundException from the indexer.
			/// </summary>
			private Dictionary<int/*コンテンツタイプ*/, List<int>/*コンテントID*/> possesIds = new Dictionary<int, List<int>>();

			public PossesIdHolder()
			{
				this.possesIds.Add((int)ContentType.CHARACTER, new List<int>());
				this.possesIds.Add((int)ContentType.ITEM, new List<int>());
				this.possesIds.Add((int)ContentType.EQUIPMENT, new List<int>());
			}
			/// <summary>
			/// 持ってるコンテントID一覧を取得する
			/// </summary>
			public void ScrapeIds()
			{
				// Nothing is ever removed, so calling this again before a later roll only adds IDs
				// obtained since the last call.
				var characters = GameManager.Instance.charactersHolder.Gets();
				foreach (KeyValuePair<int, Character> data in characters)
				{
					Character chara = data.Value;
					this.AddId((int)ContentType.CHARACTER, chara.characterId);
				}

				var items = GameManager.Instance.itemHolder.Gets();
				foreach (KeyValuePair<int, Item> data in items)
				{
					Item item = data.Value;
					if (item.category == ItemConst.Category.ENEMY_TOKEN) continue; // 敵トークンはここでは取ってこない
					this.AddId((int)ContentType.ITEM, item.id);
				}

				var equipments = GameManager.Instance.equipmentHolder.Gets();
				// The equipment holder is keyed by a long, but the stored value is equipmentId, so
				// several pieces with the same equipmentId share one entry.
				foreach (KeyValuePair<long, Equipment> data in equipments)
				{
					Equipment equipment = data.Value;
					this.AddId((int)ContentType.EQUIPMENT, equipment.equipmentId);
				}
			}

			/// <summary>
			/// IDを持っていない場合は新規登録する
			/// </summary>
			/// <returns><c>true</c>, if id was added, <c>false</c> otherwise.</returns>
			/// <param name="_contentType">Content type.</param>
			/// <param name="_id">Identifier.</param>
			public bool AddId(int _contentType, int _id)
			{
				// A linear search over the list, so adding an ID that is already there returns
				// false and changes nothing.
				if (this.possesIds[_contentType].IndexOf(_id) != -1) return false;
				this.possesIds[_contentType].Add(_id);
				return true;
			}

			/// <summary>
			/// コンテントタイプが新規入手出るか
			/// </summary>
			/// <returns><c>true</c>, if new was ised, <c>false</c> otherwise.</returns>
			/// <param name="_contentType">Content type.</param>
			/// <param name="_id">Identifier.</param>
			public bool isNew(int _contentType, int _id)
			{
				// True when the ID is not in the list for this type.
				return this.possesIds[_contentType].IndexOf(_id) == -1;
			}
		}

		/// <summary>
		/// Filled by CreateMenu. Dictionary.Add throws if the same model instance is added twice.
		/// EffectGachaResult looks up the current model here to refresh its menu.
		/// </summary>
		private Dictionary<GachaModel, GachaMenu> gachaMenusDict = new Dictionary<GachaModel, GachaMenu>();
		/// <summary>
		/// The SelectFlame child of every menu toggle. When content loading finishes, all of them
		/// are hidden and only the chosen one is shown.
		/// </summary>
		private List<Transform> transformSelectFrameList = new List<Transform>();
		private GachaModel currentGachaModel;
		private GachaContent gachaContentInstance;

		/// <summary>
		/// Set through EnableRetry. It decides whether the resultEnd callback shows the retry
		/// button, and whether Update refreshes the retry price.
		/// </summary>
		private bool enableRetryButton;

		private bool enablePressFinishReloadScene;

		[SerializeField] private Image retryButtonContentImage;
		[SerializeField] private Text retryButtonContentAmount;
		private GameObject gachaEffectionAssetBundle;
		/// <summary>
		/// Not null while GachaContent.Initialize is running. It blocks a new
		/// CreateUpdateDetailContents call and stops toggle changes from switching content.
		/// </summary>
		private Coroutine currentContentInitializeCorutine;
		private PossesIdHolder possesHolder;
		/// <summary>
		/// Set by ReadyGachaResult. Its buttonId selects which entry of currentGachaModel.gachas is
		/// used for retry price and validation.
		/// </summary>
		private GachaButton currentGachaButton;

		#region ユーザー要求

		// cutsceneの秒数まで行くとスキップ
		private bool gachaEffectSkip;
		private GACHA_CUTSCENE currentCutSceneIndex;

		/// <summary>
		/// 結果ボタンを押した場合
		/// </summary>
		public void SkipGachaEffect()
		{
			// This flag ends the waiting loop in EffectGachaResult, and then the knife loop. It
			// also makes skippable WaitForSeconds closures finish at once.
			this.gachaEffectSkip = true;
			// 剣だしエフェクトの最後まで飛ばす
			if ((int)this.currentCutSceneIndex >= (int)GACHA_CUTSCENE.START && (int)this.currentCutSceneIndex < (int)GACHA_CUTSCENE.KNIFE_END)
			{
				// Only the cutscene time moves here; the knife loop still ends because the flag
				// above was set.
				this.cutscene.RunningTime = CUTSCENE_KNIFE_END_SKIP;
			}
		}

		private bool gachaFinish;

		/// <summary>
		/// 決定ボタンを押した場合
		/// </summary>
		public void FinishGachaEffect()
		{
			// EffectGachaResult waits on this flag after the icons are shown.
			this.gachaFinish = true;

			if (this.enablePressFinishReloadScene)
			{
				// When reload is enabled, the whole gacha scene is reloaded instead of letting the
				// coroutine return to the list.
				SceneManager.Instance.LoadScene(SceneManager.SceneId.GACHA);
			}
		}

		private bool gachaRetry;

		/// <summary>
		/// 再挑戦ボタンを押した場合
		/// </summary>
		public void RetryGachaEffect()
		{
			// ガチャコンテントの数があることを確認してから回すのであれば、事前にチェックしていれば処理しなくてよい
			GachaButton.ConfirmRoll(this.currentGachaModel.gachas[this.currentGachaButton.buttonId], () =>
			{
				// Both flags are set only after ConfirmRoll runs its callback. That releases the
				// result wait and sends the coroutine into its retry branch.
				this.gachaFinish = true;
				this.gachaRetry = true;
			});
		}
		#endregion

		#region MonoBehaviour

		/// <summary>
		/// 初期化
		/// </summary>
		private void Awake()
		{
			// Depends on a scene object named GachaMain with a GachaMain component; without one,
			// Find returns null and this line throws.
			this.mainScript = GameObject.Find("GachaMain").GetComponent<GachaMain>();

			this.animator = this.GetComponent<Animator>();
			this.gachaInputPanel = this.transform.Find("GachaInputPanel");
			this.gachaInputPanelAnim = this.gachaInputPanel.GetComponent<Animator>();
			// The input panel's animation event calls this when the Result animation ends. It
			// shows the retry button and moves the finish button left, or centres the finish
			// button alone.
			this.gachaInputPanel.gameObject.GetComponent<GachaInputPaneAnimationEvent>().resultEnd = () =>
			{
				RectTransform _rect = goFinishButton.GetComponent<RectTransform>();
				if (enableRetryButton)
				{
					this.goRetryButton.SetActive(true);
					goFinishButton.GetComponent<RectTransform>().anchoredPosition = FINISH_BUTTON_LEFT;
				}
				else
				{
					goFinishButton.GetComponent<RectTransform>().anchoredPosition = FINISH_BUTTON_CENTER;
				}
				this.goFinishButton.SetActive(true);
			};
			// The canvas is disabled during the 3D rarity effect and re-enabled afterwards.
			this.canvas = this.GetComponent<Canvas>();
		}

		/// <summary>
		/// Start this instance.
		/// </summary>
		public void Start()
		{
			// 外部化したスプライトの読み込み
			var bgPath = "Additional/Gacha/Textures/bg_gacha";

			// Each of the four assets below is loaded only if it is not already assigned and
			// exists in ResourceManager. The loads are asynchronous, and each callback assigns its
			// asset when ready.
			if (bgImage.sprite == null && Singleton<ResourceManager>.Instance.IsExist(bgPath))
			{
				Singleton<ResourceManager>.Instance.GetAssetBundle(
					bgPath,
					AssetType.SPRITE,
					true,
					(arg) =>
					{
						bgImage.sprite = Singleton<ResourceManager>.Instance.Fetch<Sprite>(bgPath);
					}
				);
			}

			var effectionBgPath = "Additional/Gacha/Textures/gacha_table";

			if (uiEffectionBgRight.sprite == null && Singleton<ResourceManager>.Instance.IsExist(effectionBgPath))
			{
				Singleton<ResourceManager>.Instance.GetAssetBundle(
					effectionBgPath,
					AssetType.SPRITE,
					true,
					(arg) =>
					{
						Sprite sp = Singleton<ResourceManager>.Instance.Fetch<Sprite>(effectionBgPath);
						this.uiEffectionBgRight.sprite = sp;
						this.uiEffectionBgLeft.sprite = sp;
					}
				);
			}


			var effectionUI = "Additional/Gacha/CommonPrefab/GachaEffectionUI";

			// EffectGachaResult waits until this callback has assigned the prefab, so the result
			// effect cannot start before it arrives.
			if (gachaEffectionAssetBundle == null && Singleton<ResourceManager>.Instance.IsExist(effectionUI))
			{
				Singleton<ResourceManager>.Instance.GetAssetBundle(
					effectionUI,
					AssetType.COMMON,
					true,
					(arg) =>
					{
						gachaEffectionAssetBundle = Singleton<ResourceManager>.Instance.Fetch<GameObject>(effectionUI);
					}
				);
			}

			var downArrowPath = "Additional/Gacha/Textures/Gacha_Show";
			if (downArrow.sprite == null && Singleton<ResourceManager>.Instance.IsExist(downArrowPath)) {
				Singleton<ResourceManager>.Instance.GetAssetBundle(
					downArrowPath,
					AssetType.SPRITESHEET,
					true,
					(arg) =>
					{
						// The arrow comes from a sprite sheet, so the sub-asset is picked by name.
						// If no sprite has that name, Array.Find returns null and the arrow sprite
						// is cleared.
						var spriteName = "img_pull_arw";
						var sprites = Singleton<ResourceManager>.Instance.FetchWithSubAssets<Sprite>(downArrowPath, spriteName);
						if (sprites == null) { return; }
						var findedSprite = System.Array.Find(sprites, (item) => { return item.name == spriteName; });
						this.downArrow.sprite = findedSprite as Sprite;
					}
				);
			}
		}

		/// <summary>
		/// Update this instance.
		/// </summary>
		public void Update()
		{
			// Reads the price every frame, so the label always shows what GetContentPrice returns
			// now.
			if (this.currentGachaButton != null && this.enableRetryButton)
			{
				retryButtonContentAmount.text = GachaButton.GetContentPrice(this.currentGachaModel.gachas[this.currentGachaButton.buttonId]).ToString();
			}
		}
		#endregion

		#region IUIView

		/// <summary>
		/// Events the update.
		/// </summary>
		public void EventUpdate()
		{
		}
		#endregion

		/// <summary>
		/// ガチャメニューを生成する
		/// </summary>
		/// <param name="_models">Models.</param>
		public void CreateMenu(List<GachaModel> _models, int? _categoryId = default(int?))
		{
			// pathes removes duplicates for the batch load, while allPathes keeps one path per
			// model in the same order. The callback pairs model i with path i. Example: three
			// models, two of them with missing images, give two load entries (one image and
			// MenuDefault) but three entries in allPathes.
			Dictionary<string, AssetType> pathes = new Dictionary<string, AssetType>();
			List<string> allPathes = new List<string>();

			foreach (var gachaModel in _models)
			{
				var path = string.Format("Additional/Gacha/Menus/{0}", gachaModel.buttonImageName);
				if (!Singleton<ResourceManager>.Instance.IsExist(path))
				{
					// Models whose button image does not exist all share the MenuDefault prefab.
					path = string.Format("Additional/Gacha/Menus/MenuDefault", gachaModel.categoryId);
				}

				allPathes.Add(path);
				if (!pathes.ContainsKey(path))
				{
					pathes.Add(path, AssetType.COMMON);
				}
			}

			// One batch request; the callback runs once, after every path in the dictionary has
			// been handled.
			Singleton<ResourceManager>.Instance.GetAssetBundle(
				pathes,
				true,
				(_pathes) =>
			{
				Transform gachaList = this.transform.Find("Gacha/GachaMenu/Contents/GachaList");
				ToggleGroup toggleGroup = gachaList.GetComponent<ToggleGroup>();

				for (int i = 0; i < _models.Count; i++)
				{
					var path = allPathes[i];
					var gachaModel = _models[i];

					GameObject prefab = Singleton<ResourceManager>.Instance.Fetch(path) as GameObject;
					// A model whose prefab cannot be fetched gets no toggle and no gachaMenusDict
					// entry.
					if (prefab == null) { continue; }
					Transform t = GameObject.Instantiate(prefab).transform;
					t.SetParent(gachaList, false);

					Toggle toggle = t.GetComponent<Toggle>();
					toggle.group = toggleGroup;

					// With no category given, the first model's toggle starts on; with a category,
					// each model whose categoryId matches it is turned on.
					if ((!_categoryId.HasValue && i == 0)
					   || (_categoryId.HasValue && _categoryId.Value == gachaModel.categoryId))
					{
						toggle.isOn = true;
					}

					GachaMenu menu = t.GetComponent<GachaMenu>();
					menu.Initialize(gachaModel);
					this.gachaMenusDict.Add(gachaModel, menu);

					Transform selectFrame = t.transform.Find("SelectFlame");
					selectFrame.gameObject.SetActive(toggle.isOn);

					// The for loop variable is shared by all iterations, so the closure captures
					// this copy to keep each toggle's own index.
					var argIndex = i;
					transformSelectFrameList.Add(selectFrame);

					toggle.onValueChanged.AddListener((_bool) =>
					{
						if (_bool)
						{
							SoundPlayer.Instance.PlayButtonOK();
						}

						// Toggle changes are ignored while the content asset is still loading or
						// its Initialize coroutine is running.
						if (!this.gachaContentInstance.isAssetBundleLoad && this.currentContentInitializeCorutine == null)
						{
							this.ChangeGachaContents(_models[argIndex], _bool, selectFrame);
						}
					});
				}
			}
			);
		}

		/// <summary>
		/// 中身のコンテントを変更する
		/// </summary>
		/// <param name="_model">Model.</param>
		/// <param name="_isOn">If set to <c>true</c> is on.</param>
		public void ChangeGachaContents(GachaModel _model, bool _isOn = true, Transform _selectFrame = null)
		{
			// Only a toggle turned on for a model other than the one already shown reloads the
			// content.
			if (this.currentGachaModel != _model && _isOn)
			{
				this.CreateUpdateDetailContents(_model, _selectFrame);
			}
		}

		/// <summary>
		/// Createds the update detail contents.
		/// </summary>
		/// <param name="_model">Model.</param>
		public void CreateUpdateDetailContents(GachaModel _model, Transform _selectFrame)
		{
			// Returns at once while a previous initialization is running. currentGachaModel is set
			// before the asynchronous load, so the load callback can tell whether the user has
			// since picked another model.
			if (this.currentContentInitializeCorutine != null) { return; }
			LoadingManager.Instance.ShowLoading(1f);
			this.currentGachaModel = _model;

			// レイアウトナンバーに応じたリソースのパス
			var path = string.Format("Additional/Gacha/Contents/Content{0}", this.currentGachaModel.layoutNumber);

			// アイテム一覧が存在すればそれを表示
			// 存在しないならデフォルトを表示
			if (!Singleton<ResourceManager>.Instance.IsExist(path))
			{
				path = "Additional/Gacha/Contents/ContentDefault";
			}

			// The content prefab is created only on the first call and reused for every later
			// model, so the layout path computed above only matters for that first load.
			if (this.gachaContentInstance == null)
			{
				Singleton<ResourceManager>.Instance.GetAssetBundle(
					path,
					AssetType.COMMON,
					true,
					(_ab) =>
					{
						// If another model was chosen while loading, this callback does nothing
						// and the later request wins.
						if (this.currentGachaModel != _model) { return; }
						var parent = transform.Find("Gacha/GachaContent");

						GameObject contentInstance = GameObject.Instantiate(_ab as GameObject) as GameObject;
						this.gachaContentInstance = contentInstance.GetComponent<GachaContent>();
						this.gachaContentInstance.transform.SetParent(parent, false);
						// Placed first among its siblings, so it draws behind the rest of the
						// GachaContent children.
						this.gachaContentInstance.transform.SetSiblingIndex(0);
						this.currentContentInitializeCorutine = this.StartCoroutine(this.gachaContentInstance.Initialize(
							this.currentGachaModel,
							this.goItemBgEffect,
							this.goCharacterScaffold,
							this.character2DImage,
							() =>
							{
								// Clears the guard first so toggles work again, then highlights
								// only the frame of the chosen menu.
								this.currentContentInitializeCorutine = null;
								if (_selectFrame != null)
								{
									for (int i = 0; i < transformSelectFrameList.Count; i++)
									{
										transformSelectFrameList[i].gameObject.SetActive(false);
									}
									_selectFrame.gameObject.SetActive(true);
								}
							}
						));
						// Subscribed once, because this branch runs only when the instance is
						// first created.
						this.gachaContentInstance.showDetailEvent += ShowPickUp;

						LoadingManager.Instance.HideLoading();
					}
				);
			}
			else
			{
				this.currentContentInitializeCorutine = this.StartCoroutine(this.gachaContentInstance.Initialize(
					this.currentGachaModel,
					this.goItemBgEffect,
					this.goCharacterScaffold,
					this.character2DImage,
					() =>
					{
						this.currentContentInitializeCorutine = null;
						if (_selectFrame != null)
						{
							for (int i = 0; i < transformSelectFrameList.Count; i++)
							{
								transformSelectFrameList[i].gameObject.SetActive(false);
							}
							_selectFrame.gameObject.SetActive(true);
						}
					}
				));

				LoadingManager.Instance.HideLoading();
			}


		}

		/// <summary>
		/// Destroys the detail contents.
		/// </summary>
		/// <param name="_model">Model.</param>
		private void DestroyDetailContents(GachaModel _model)
		{
		}

		private void ShowPickUp()
		{
			GachaDisplayPopup displayPopup = GachaDisplayPopup.Show(this.transform, this.currentGachaModel);
		}

		/// <summary>
		/// Ons the gacha result.
		/// </summary>
		/// <param name="_gachaResult">Gacha result.</param>
		public void OnGachaResult(string _gachaResult)
		{
			// Starts the result effect as a coroutine on this object, so disabling or destroying
			// the view stops it.
			this.StartCoroutine(EffectGachaResult(_gachaResult));
		}

		/// <summary>
		/// ガチャ結果演出エフェクト
		/// </summary>
		private IEnumerator EffectGachaResult(string _gachaResult)
		{
			// Fades out and waits for the fade to end before changing anything on screen.
			LoadingManager.Instance.FadeOut(0.2f, true);
			while (LoadingManager.Instance.isFadeing)
			{
				yield return null;
			}

			// Also sets gachaRetry to false, so a retry from an earlier roll does not carry over.
			this.SetUpRetryButton();

			// Expected to be a JSON array of results, each with type and id; equipment results
			// also carry sequence_id.
			var result = JSON.Parse(_gachaResult);
			var maxRarity = 0; // のべて画面に出るコンテントの中での最大値

			var isWindable = false; // 羽が出るかどうか

			// For each result: fill in is_new if the server left it out, add star and rarity, and
			// track the highest rarity. Example: the same new character twice gives is_new true,
			// then false, because AddId runs after the first one.
			foreach (JSONNode res in result.Childs)
			{
				var contentType = res["type"].AsInt;
				var id = res["id"].AsInt;

				// is_new が来ていなければ
				if (!res.ContainsKey("is_new"))
				{
					res.Add("is_new", new JSONData(this.possesHolder.isNew(contentType, id)));
				}

				var star = 0;
				var rarity = 0;
				switch (res["type"].AsInt)
				{
					// キャラの演出用
					case (int)ContentType.CHARACTER:
						Character chara = GameManager.Instance.charactersHolder.Get(res["id"].AsInt, false);
						star = chara.initStar;
						// Example: initStar 4 gives rarity 3 (RARITY_SR); initStar 1 gives rarity
						// 1.
						rarity = RARITY_SR < star ? RARITY_SR : star;
						// Only SR characters make the wing effect possible; SR items or equipment
						// do not.
						if (!isWindable && rarity == RARITY_SR) isWindable = true;
						break;

					// アイテムの演出用
					case (int)ContentType.ITEM:
						Item item = GameManager.Instance.itemHolder.Get(res["id"].AsInt);
						star = item.star;
						rarity = RARITY_SR < star ? RARITY_SR : star;
						break;

					// 装備品の演出用
					case (int)ContentType.EQUIPMENT:
						// Equipment is looked up by its sequence_id, not by the content id used
						// for is_new.
						Equipment equipment = GameManager.Instance.equipmentHolder.Get(res["sequence_id"].AsInt);
						star = equipment.star;
						rarity = RARITY_SR < star ? RARITY_SR : star;
						break;
				}

				res.Add("star", new JSONData(star));
				res.Add("rarity", new JSONData(rarity));
				maxRarity = Mathf.Max(maxRarity, rarity);

				possesHolder.AddId(contentType, id);
			}

			this.character2DImage.enabled = false;

			while (gachaEffectionAssetBundle == null) { yield return null; }
			Camera mainCamera = GameObject.Find("Main Camera").GetComponent<Camera>();

			// PreLoad yields one step at a time, and each step is passed on here until preloading
			// ends.
			var coreEffection = new CharacterEffectionGacha(0, mainCamera, gachaEffectionAssetBundle, result);
			foreach (var _ in coreEffection.PreLoad(this.effection))
			{
				yield return _;
			}

			#region 演出開始

			GachaContent content = this.gachaContentInstance;
			content.StopAppeal();
			content.UpdateContents();

			content.Hide();
			//背景非アクティブ
			this.backGround.gameObject.SetActive(false);

			this.cutsceneGameObject.SetActive(true);
			// Play followed by ScrubToTime(0) starts the cutscene from its first frame.
			this.cutscene.Play();
			this.cutscene.ScrubToTime(0);
			yield return null;

			// メニュー更新処理
			var menu = this.gachaMenusDict[this.currentGachaModel];
			menu.UpdateMenu();

			mainCamera.enabled = false;

			#region ナイフ演出まで
			this.gachaInputPanelAnim.SetTrigger("Reset");
			// Waits until the Reset animation on layer 0 has played through once (normalizedTime
			// 1).
			while (this.gachaInputPanelAnim.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f)
			{
				yield return null;
			}

			this.animator.SetBool("IsEffect", true);
			this.knifeAnim.enabled = true;
			// The knife is hidden until the main animator's effect animation has finished, then
			// shown in State 0.
			this.knifeAnim.gameObject.SetActive(false);
			this.knifeAnimationEvent.GetComponent<KnifeAnimationEvent>().Reset();
			// チャットを見えないようにする
			ChatRoot.Instance.ChatWindow.SetVisible(false);
			while (this.animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f)
			{
				yield return null;
			}

			this.knifeAnim.SetInteger("State", 0);
			this.knifeAnim.gameObject.SetActive(true);

			// stateNo is shared by the shockwave start here and the stepped knife loop later.
			int stateNo = 0;

			this.shockWaveAnim.SetTrigger("Reset");
			this.shockWaveAnim.SetInteger("State", stateNo);
			while (this.shockWaveAnim.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f)
			{
				yield return null;
			}
			yield return null;
			#endregion

			LoadingManager.Instance.FadeIn(0.2f, false);
			while (LoadingManager.Instance.isFadeing)
			{
				yield return null;
			}

			#region ユーザー演出ループ

			SoundPlayer.Instance.SetBGM(SoundPlayer.BGM.GACHA02);
			this.gachaInputPanelAnim.SetTrigger("Wait");
			this.gachaEffectSkip = false;

			// Waiting section: the cutscene loops from 0 to cutsceneLoopTime until the user
			// presses the result button.
			this.currentCutSceneIndex = GACHA_CUTSCENE.WAIT;
			while (!this.gachaEffectSkip)
			{
				if (this.cutsceneLoopTime < this.cutscene.RunningTime)
				{
					this.cutscene.RunningTime = 0;
				}
				yield return null;
			}

			SoundPlayer.Instance.PlaySE(SoundPlayer.SE.ULTIMATE_BURST_START);
			// Jumps just past the loop section so the cutscene moves on into the knife drop.
			this.cutscene.RunningTime = this.cutsceneLoopTime + 1.0f;

			this.gachaInputPanelAnim.SetTrigger("Reset");

			this.currentCutSceneIndex = GACHA_CUTSCENE.START;
			this.knifeAnim.enabled = false;
			// Cleared so that a second press, or the cutscene ending, can end the knife phase
			// separately.
			this.gachaEffectSkip = false;

			#endregion

			// 強制的にスキップをかける/飛ばされた場合は即座返る必要がある
			// どのタイミングで返すかは決めないとならない
			this.cutscene.CutsceneFinished += (_s, _e) =>
			{
				this.gachaEffectSkip = true;
			};

			// 1秒まつ
			var waitWingEffect = WaitForSeconds(1f);
			while (waitWingEffect())
			{
				yield return null;
			}

			// つばさエフェクトパーティクル
			if (isWindable && UnityEngine.Random.Range(0, 100) < 50)
			{
				this.wingEffectParticle.SetActive(true);
			}

			var elapsedTime = 0f;
			this.currentCutSceneIndex = GACHA_CUTSCENE.KNIFE_START;

			// タイミングを指定
			var shockWaveChangeTimings = new float[] { 1.7f, 1f, 1f, 1f };

			while (!this.gachaEffectSkip)
			{
				elapsedTime += Time.deltaTime;

				if (stateNo < shockWaveChangeTimings.Length && shockWaveChangeTimings[stateNo] < elapsedTime)
				{
					++stateNo;
					elapsedTime = 0f;
					if (maxRarity < stateNo || stateNo == shockWaveChangeTimings.Length)
					{
						break;
					}

					// SE
					SoundPlayer.Instance.PlaySE(SoundPlayer.SE.ULTIMATE_BURST_OK, this.gameObject);
					this.shockWaveAnim.SetInteger("State", stateNo);
				}
				yield return null;
			}

			// When skipped, the shockwave goes straight to the final rarity state, and that
			// rarity's particle time is advanced by the matching entry in timeSkipList.
			if (this.gachaEffectSkip)
			{
				this.goKnifeDownEffect.SetActive(false);
				var timeSkipList = new float[] { 0.5f, 0.7f, 0.5f };
				this.shockWaveAnim.SetInteger("State", maxRarity);
				this.ShockWaveParticles[maxRarity - 1].time = timeSkipList[maxRarity - 1];
			}

			// 剣が落ちきるまで待つ
			while (this.cutscene.State != CinemaDirector.Cutscene.CutsceneState.Paused) { yield return null; }

			// ここからラストアニメーション

			this.currentCutSceneIndex = GACHA_CUTSCENE.KNIFE_END;
			this.cutscene.Play();
			this.wingEffectParticle.SetActive(false);

			List<RotationAround> rotations = new List<RotationAround>();
			// Each result gets an equal share of a full turn. Example: 10 results give baseAngle
			// 0.1, so starting angles are 0, 36, …, 324 degrees.
			float baseAngle = 1f / result.Count;
			foreach (JSONNode res in result.Childs)
			{
				GameObject particleInstance;
				switch (res["rarity"].AsInt)
				{
					// Rarity 1 and 2 have their own colour; 3 and any other value, including 0,
					// use the rainbow particle.
					case 1: // R
						particleInstance = GameObject.Instantiate(Resources.Load("Gacha/Gacha_Blue")) as GameObject;
						break;
					case 2: // HR
						particleInstance = GameObject.Instantiate(Resources.Load("Gacha/Gacha_Yellow")) as GameObject;
						break;
					case 3: // SR
					default:
						particleInstance = GameObject.Instantiate(Resources.Load("Gacha/Gacha_Rainbow")) as GameObject;
						break;
				}

				RotationAround aroundComponent = particleInstance.AddComponent<RotationAround>();
				aroundComponent.isMove = true;
				aroundComponent.radius = 0.0f;
				aroundComponent.height = 2.5f;
				aroundComponent.angularVelocity = 360;
				aroundComponent.angle = aroundComponent.angularVelocity * (baseAngle * rotations.Count);
				aroundComponent.target = this.cutsceneGameObject.transform;
				// Disabled until the 0.6 s wait below ends, so all orbits start together.
				aroundComponent.enabled = false;
				rotations.Add(aroundComponent);
			}

			// Waits created with the no-skip flag run their full time even after a skip.
			var waitRotations = WaitForSeconds(0.6f, true);
			while (waitRotations())
			{
				yield return null;
			}

			// スタート
			foreach (RotationAround r in rotations)
			{
				r.enabled = true;
			}

			var angularVelocity = 5;
			foreach (RotationAround r in rotations)
			{
				r.angularVelocity = angularVelocity;
			}

			// Only multi-result rolls spread out. The radius grows by 7 per 0.25 s (28 per second)
			// and is capped at 7; the loop ends when the first orbit reaches it. A single result
			// stays at the centre.
			if (1 < result.Count)
			{
				// 0.25秒かけて移動
				var radius = 7f;
				while (rotations[0].radius < radius)
				{
					foreach (RotationAround r in rotations)
					{
						r.radius += radius * (Time.deltaTime / 0.25f);
						if (radius < r.radius)
						{
							r.radius = radius;
						}
					}
					yield return null;
				}

				// 中心で少し待つ(ここで一瞬黒い輪っかが見える)
				var waitRadiusRotations = WaitForSeconds(0.5f, true);
				while (waitRadiusRotations())
				{
					yield return null;
				}
			}

			// なんか集まった
			var waitRadiusShow = WaitForSeconds(1.5f, true);
			while (waitRadiusShow())
			{
				yield return null;
			}

			//白フェード映像
			this.cutscene.Play();

			// 全部にかかる白い光
			var waitWhiteOut = WaitForSeconds(0.5f, true);
			while (waitWhiteOut())
			{
				yield return null;
			}
			this.cutscene.Pause();

			// 集まったパーティクルを破棄
			foreach (RotationAround r in rotations)
			{
				GameObject.Destroy(r.gameObject);
			}

			//ここからレアリティ演出再生
			this.shockWaveAnim.SetInteger("State", 10);
			//表示されているUI等を非アクティブ化、カメラ非アクティブ
			this.backGround.gameObject.SetActive(true);
			// The UI canvas is hidden during the 3D rarity effect and shown again when its
			// callback has run.
			this.canvas.enabled = false;

			#region エフェクト演出
			bool isEffectPlaying = true;
			// The third argument is the completion callback; it clears the flag the loop below
			// waits on.
			this.effection.Play(coreEffection, false, () => { isEffectPlaying = false; });

			// リザルトエフェクトがコールバックを呼び出し終わったら、またカメラが動き始める
			// すると一瞬だけガチャ結果演出が写るので、カメラ起動タイミングでカメラをアクティブにして演出を止める
			this.cutscene.Stop();
			while (isEffectPlaying) { yield return null; }

			this.canvas.enabled = true;
			this.animator.SetBool("IsEffect", false);

			#endregion

			// A half-transparent black mask behind the result icons.
			this.GachaEffectMask(true, new Color(0f, 0f, 0f, 0.5f));
			this.resultEffection.SetActive(true);

			// Chat is shown again only outside the tutorial.
			if (!Tutorials.Tutorial.isAvailable)
			{
				ChatRoot.Instance.ChatWindow.SetVisible(true);
			}
			#endregion

			Transform itemGrid = this.gachaInputPanel.transform.Find("ItemGrid");

			var grid = itemGrid.GetComponent<GridLayoutGroup>();
			// Several results fill the grid from the upper left; a single result is centred.
			if (1 < result.Count)
			{
				grid.childAlignment = TextAnchor.UpperLeft;
			}
			else
			{
				grid.childAlignment = TextAnchor.MiddleCenter;
			}

			// Triggers the Result animation; its end event calls resultEnd from Awake, which shows
			// the buttons.
			this.gachaInputPanelAnim.SetTrigger("Result");

			foreach (JSONNode res in result.Childs)
			{
				Transform itemTrns = null;
				switch (res["type"].AsInt)
				{
					case (int)ContentType.CHARACTER: // キャラ
						Character chara = GameManager.Instance.charactersHolder.Get(res["id"].AsInt, false);
						// A new character gets its battle icon. A character already owned is shown
						// as its evolution item, with the soul amount it converts into.
						if (res["is_new"].AsBool)
						{
							CharacterRawIcon charaIcon = CharacterHelper.CreateIcon(chara, CharacterRawIcon.DefineParts.BATTLE_ICON, this.NotifyClickedCharacter, false);
							itemTrns = charaIcon.transform;
						}
						else
						{
							ItemIcon soulIcon = ItemHelper.CreateIcon(GameManager.Instance.itemHolder.Get(chara.GetEvolutionItemId()), ItemIcon.DefineParts.AMOUNT, this.NotifyClicked, true);
							soulIcon.SetAmountText(chara.GetConvertSoulAmount());
							itemTrns = soulIcon.transform;
						}
						break;
					case (int)ContentType.ITEM: // アイテム
						ItemIcon itemIcon = ItemHelper.CreateIcon(GameManager.Instance.itemHolder.Get(res["id"].AsInt), ItemIcon.DefineParts.NONE, this.NotifyClicked, false);
						itemTrns = itemIcon.transform;
						break;
					case (int)ContentType.EQUIPMENT: // 装備品
						EquipmentIcon equipmentIcon = EquipmentHelper.CreateIcon(GameManager.Instance.equipmentHolder.Get(res["sequence_id"].AsInt), EquipmentIcon.DefineParts.SIMPLE_ICON, this.NotifyClickedEquipment, false);
						itemTrns = equipmentIcon.transform;
						break;
					default:
						// Unknown content types are skipped, and the loop moves to the next
						// result.
						continue;
				}
				itemTrns.SetParent(itemGrid, false);
				// Icons appear one by one, 0.1 s apart.
				yield return new WaitForSeconds(0.1f);
			}
			SceneManager.Instance.EnableBackKeyEvent(true);

			// 次ボタンを押すまで待つ
			this.gachaFinish = false;

			// Waits for the finish button, or for a confirmed retry, which sets this flag too.
			while (!this.gachaFinish) { yield return null; }
			this.resultEffection.SetActive(false);

			// 子供を破棄
			foreach (Transform t in itemGrid.transform)
			{
				// Destroy is deferred to the end of the frame, so the children can be destroyed
				// while the transform is being looped over.
				GameObject.Destroy(t.gameObject);
			}

			// NEXTボタン or 再度派生
			this.goRetryButton.SetActive(false);
			this.goFinishButton.SetActive(false);

			// 処理上の問題で持殻そのボタンが押された後にしか判定できない
			// 抜ける前に一度認証処理を行い、回せないなら回さない
			if (this.gachaRetry)
			{
				// The retry click is performed first, then the cost is checked again; if the
				// player can no longer pay, the list branch runs.
				this.currentGachaButton.onClickForRetry();
				var checkGacha = this.currentGachaModel.gachas[this.currentGachaButton.buttonId];
				this.gachaRetry = GachaButton.ValidContentAmount(checkGacha);
			}

			// 再挑戦ならガチャ演出のやり直し
			// 戻るなら一覧に戻る
			if (this.gachaRetry)
			{
				// Retry branch: the cutscene stops and the panel animation resets, and the list
				// view is not restored.
				this.cutscene.Stop();
				this.gachaInputPanelAnim.SetTrigger("Reset");
				while (this.gachaInputPanelAnim.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f)
				{
					yield return null;
				}
			}
			else
			{
				// List branch: undoes the effect setup—removes the mask, hides the cutscene, shows
				// the content again and re-enables the 2D character.
				this.animator.SetTrigger("IsEntry");
				this.GachaEffectMask(false, new Color(0f, 0f, 0f, 0.0f));
				this.cutscene.Stop();
				this.cutsceneGameObject.SetActive(false);
				this.gachaContentInstance.Show();
				this.character2DImage.enabled = true;

				if (!Tutorials.Tutorial.isAvailable)
				{
					SoundPlayer.Instance.SetBGM(SoundPlayer.BGM.GACHA01);
				}
			}

			// Both branches restart the content appeal after 0.5 s.
			yield return new WaitForSeconds(0.5f);
			content.StartAppeal();
		}

		/// <summary>
		/// 指定秒数待機するメソッボを発行します
		/// </summary>
		/// <param name="_second">Second.</param>
		/// <param name="_noSkipFlag">If set to <c>true</c> no skip flag.</param>
		private Func<bool> WaitForSeconds(float _second, bool _noSkipFlag = false)
		{
			// Each call takes away one frame's deltaTime and returns true while time is left, so
			// the caller loops until it returns false. Example: 1 s at 60 fps gives about 60 true
			// calls. If skippable and gachaEffectSkip is set, it returns false at once.
			var currentSec = _second;
			return () =>
			{
				// スキップフラグが立ったらそれ以上はカウントしない
				if (this.gachaEffectSkip && !_noSkipFlag) { return false; }
				currentSec -= Time.deltaTime;

				return 0f < currentSec;
			};
		}

		/// <summary>
		/// ガチャが始まったタイミングで呼ばれる(APIが返ってきたタイミング)
		/// </summary>
		public void ReadyGachaResult(GachaButton _gachaButton)
		{
			// A fully transparent mask turns the input panel on without hiding the screen.
			this.GachaEffectMask(true, new Color(0f, 0f, 0f, 0.0f));
			this.currentGachaButton = _gachaButton;
			// The holder is created once and kept, then refreshed from the holders before every
			// roll.
			if (this.possesHolder == null)
			{
				this.possesHolder = new PossesIdHolder();
			}

			// アイテムたち
			this.possesHolder.ScrapeIds();
		}

		/// <summary>
		/// リトライボタンのコンテントのアイコンを設定する
		/// </summary>
		private void SetUpRetryButton()
		{
			// Cleared even when there is no current button, so no retry carries over.
			this.gachaRetry = false;
			if (this.currentGachaButton == null) { return; }

			var gacha = this.currentGachaModel.gachas[this.currentGachaButton.buttonId];

			// ガチャ画面外化につき、resourceList読込
			// リスト外のファイルの可能性がある
			string contentPath = Utility.GetContentResourcePath(gacha.master.contentType);
			// The icon is replaced only when a resource path exists for the content type; the
			// price label is always updated.
			if (contentPath != null)
			{
				GameObject content = Resources.Load<GameObject>(contentPath);
				this.retryButtonContentImage.sprite = content.GetComponent<Image>().sprite;
			}

			this.retryButtonContentAmount.text = GachaButton.GetContentPrice(gacha).ToString();
		}



		/// <summary>
		/// ガチャ演出用マスクの表示を切替えます
		/// </summary>
		/// <param name="_isMask">If set to <c>true</c> is mask.</param>
		public void GachaEffectMask(bool _isMask, Color _maskColor)
		{
			// The input panel is both the mask and the holder of the result grid and buttons, so
			// turning it off hides all of them.
			this.gachaInputPanel.gameObject.SetActive(_isMask);

			// 一時非アクティブを避けるため透過させる
			var image = this.gachaInputPanel.GetComponent<Image>();
			image.color = _maskColor;
		}

		/// <summary>
		/// Notifies the clicked.
		/// </summary>
		/// <param name="_item">Item.</param>
		public void NotifyClicked(Item _item)
		{
			Transform UIRoot = GameObject.Find("UIRoot").transform;
			// Orb and core items open their popup through a coroutine; every other item is queued
			// through PopupManager.
			if (_item.category.Equals(ItemConst.Category.ORB_AND_CORE))
			{
				StartCoroutine(this.ShowOrbPopupCoroutine(_item));
			}
			else
			{
				PopupManager.Instance.AddImmediately(() =>
				{
					ItemInformationPopup popup = ItemInformationPopup.Show(570, 620);
					popup.transform.SetParent(UIRoot.transform, false);
					popup.SetContents(_item);
					return popup.gameObject;
				});
			}
		}


		private IEnumerator ShowOrbPopupCoroutine(Item _item)
		{
			LoadingManager.Instance.ShowLoading(1f);
			Transform UIRoot = GameObject.Find("UIRoot").transform;
			OrbInformationPopup popup = OrbInformationPopup.Show(570, 620);
			popup.SetContents(_item);
			popup.transform.SetParent(UIRoot.transform, false);
			SoundPlayer.Instance.PlayButtonOK();
			// Waits until the popup reports it is initialized before handing it to PopupManager;
			// the loading overlay stays up until then.
			while (!popup.isInitialized)
			{
				yield return null;
			}
			PopupManager.Instance.AddImmediately(() =>
			{
				return popup.gameObject;
			});
			LoadingManager.Instance.HideLoading();

		}

		public void NotifyClickedEquipment(Equipment _item)
		{
			Transform UIRoot = GameObject.Find("UIRoot").transform;
			PopupManager.Instance.AddImmediately(() =>
			{
				EquipmentDetailPopup popup = EquipmentDetailPopup.Show();
				popup.SetContents(_item);
				popup.gameObject.transform.SetParent(UIRoot.transform, false);
				return popup.gameObject;
			});
		}

		public void NotifyClickedCharacter(Character _chara)
		{
			Transform UIRoot = GameObject.Find("UIRoot").transform;
			PopupManager.Instance.AddImmediately(() =>
			{
				var popup = CharacterDetailPopup.Show(_chara, UIRoot.transform, null);
				return popup.gameObject;
			});
		}

		public void PlayFailure()
		{
			// If the player is not retrying, the failure only removes the mask; a failure during a
			// retry reloads the gacha scene.
			if (!this.gachaRetry)
			{
				this.GachaEffectMask(false, new Color(0f, 0f, 0f, 0f));
				return;
			}

			SceneManager.Instance.LoadScene(SceneManager.SceneId.GACHA);
		}

		/// <summary>
		/// ガチャ終了後に、同じガチャを再化する権利をもつやつ
		/// </summary>
		public void EnableRetry(bool _enable)
		{
			// The retry icon and price are set up again at once, using the current button if there
			// is one.
			this.enableRetryButton = _enable;
			this.SetUpRetryButton();
		}

		/// <summary>
		/// 決定ボタンで画面がリロードされるシーン
		/// </summary>
		/// <param name="_enable">If set to <c>true</c> enable.</param>
		public void PressFinishButtonReloadScene(bool _enable)
		{
			// Read by FinishGachaEffect to decide whether the finish button reloads the scene.
			this.enablePressFinishReloadScene = _enable;
		}
	}
}
