/*
 * Builds and drives a character detail panel for two evolution stages. The panel shows one
 * character's texts, icon and portrait, and can also show a 3D model that the user can rotate and
 * that is rendered into a texture. Initialize must run first: it creates the camera and render
 * texture, finds child objects by path, wires every button, toggle and drag listener, and loads
 * the portrait for the starting stage. Stage changes go through SwitchingBeforeEvolution and
 * SwitchingAfterEvolution. For a stage not yet loaded they build the portrait and model; otherwise
 * CharacterDisplaySwitching reuses the cached material, star sprite and model. Per-stage data sits
 * in two-slot arrays indexed by stage minus one, and Dispose destroys the camera, the texture and
 * the cached models.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Saga
{
    /// <summary>
    /// キャラクター詳細UIクラス
    /// </summary>
    public class CharacterProfileUIView : MonoBehaviour, IDisposable
    {
        /// <summary>
        /// These Text and GameObject references are assigned in the inspector; every other view
        /// reference is found by child path inside Initialize, so none of those may be used before
        /// Initialize runs.
        /// </summary>
        [SerializeField]
        Text textName;

        [SerializeField]
        GameObject iconEmitter;

        [SerializeField]
        Text textType;

        [SerializeField]
        Text textRace;

        [SerializeField]
        Text textGender;

        [SerializeField]
        Text textVoiceActor;

        [SerializeField]
        Text textDescription;

        [SerializeField]
        Text textStory;

        /// <summary>
        /// Created in Initialize and rendering into renderTexture; both are destroyed and set back
        /// to null by Dispose.
        /// </summary>
        Camera charaCamera = null;

        RenderTexture renderTexture = null;

        /// <summary>
        /// Child objects and components resolved by hierarchy path in Initialize; a renamed or
        /// moved child makes Find return null and Initialize throws.
        /// </summary>
        GameObject characterImage;
        GameObject characterModel;
        GameObject characterFrame;
        GameObject characterShadow;
        Button switchButton;
        Text textSwitchButton;
        Button zoomButton;
        Button leftButton;
        Button rightButton;
        Button upButton;
        Button downButton;
        GameObject character2D;
        Image character2DImage;
        Animator scalingAnimator;
        Image starsImage;
        Image largeStarsImage;
        GameObject lockIcon;
        GameObject largeLockIcon;

        /// <summary>
        /// Index 0 is the Level_1 toggle and index 1 the Level_2 toggle, so toggles[stage - 1]
        /// selects a stage's tab.
        /// </summary>
        List<Toggle> toggles = new List<Toggle>();

        CharacterImageUIView imageUIView;

        /// <summary>
        /// When false, no 3D model is ever built (CreateCharacterModel exits at once), no loading
        /// indicator is shown and the frame drag handler is not added.
        /// </summary>
        bool isSwitchAndZoom;                       // 3Dと立ち絵切り替え表示とズーム表示の有効
        /// <summary>
        /// True while the 2D portrait is shown, false while the 3D render is shown; flipped only by
        /// the switch button.
        /// </summary>
        bool isShowCharacterImage = true;           // 立ち絵を表示するかどうか

        /// <summary>
        /// Slot n holds data for stage n + 1; a null model slot is what tells the switching methods
        /// that a stage still has to be loaded.
        /// </summary>
        CharacterBaseView[] characterViews = new CharacterBaseView[2];  // 3Dキャラクター格納用
        int[] characterStars = new int[2];  // 進化込みの星数格納用
        Material[] characterImages = new Material[2];    // キャラクター立ち絵格納用
        Sprite[] characterStarImages = new Sprite[2];  // キャラクター星数格納用
        /// <summary>
        /// Y rotation in degrees, kept in [0, 360] by the drag handler and applied to every model
        /// when it is created or shown.
        /// </summary>
        float angle = 180.0f;   // キャラクターの向き

        /// <summary>
        /// Both stage values range over 1 and 2. lockDisplayLevel is fixed at the character's own
        /// DisplayLevel, and any stage above it is drawn dimmed with a lock icon.
        /// </summary>
        int currentDisplayLevel = 1;    // 現在の進化段階
        int lockDisplayLevel = 1;       // 解放している進化段階

        #region METHOD
        /// <summary>
        /// 初期化
        /// </summary>
        public void Initialize(Character _character, bool _isSwitchAndZoom = true)
        {
            isSwitchAndZoom = _isSwitchAndZoom;
            // カメラの設定
            renderTexture = new RenderTexture(512, 512, 24);
            // A 512x512 target with a 24-bit depth buffer; the camera draws into it and the
            // RawImage on characterModel displays it.
            renderTexture.enableRandomWrite = false;
            GameObject cameraObj = new GameObject("DetailCamera");
            cameraObj.AddComponent<Camera>();
            this.charaCamera = cameraObj.GetComponent<Camera>();
            this.charaCamera.clearFlags = CameraClearFlags.SolidColor;
            this.charaCamera.targetTexture = renderTexture;
            this.charaCamera.fieldOfView = 45.0f;
            this.charaCamera.farClipPlane = 100f;

            // キャラクター画面
            characterImage = transform.Find("Character3D/Character/CharacterImage").gameObject;
            characterModel = transform.Find("Character3D/Character/CharacterModel").gameObject;
            characterFrame = transform.Find("Character3D/Frame").gameObject;
            characterShadow = transform.Find("Character3D/Character/Shadow").gameObject;
            switchButton = transform.Find("Character3D/SwitchButton").GetComponent<Button>();
            textSwitchButton = switchButton.transform.Find("TextSwitchButton").GetComponent<Text>();
            zoomButton = transform.Find("Character3D/ZoomButton").GetComponent<Button>();
            leftButton = transform.Find("Character3D/LeftArrowButton").GetComponent<Button>();
            rightButton = transform.Find("Character3D/RightArrowButton").GetComponent<Button>();
            starsImage = transform.Find("Character3D/Character/Stars").GetComponent<Image>();
            lockIcon = transform.Find("Character3D/Lock").gameObject;
            // The shadow belongs to the 3D view, and the panel starts in portrait mode.
            characterShadow.SetActive(false);
            // 2D画面
            character2D = transform.Find("Character2D").gameObject;
            character2DImage = transform.Find("Character2D/CharacterImage/Background/Image").GetComponent<Image>();
            upButton = transform.Find("Character2D/UpArrowButton").GetComponent<Button>();
            downButton = transform.Find("Character2D/DownArrowButton").GetComponent<Button>();
            largeStarsImage = transform.Find("Character2D/CharacterImage/LargeStars").GetComponent<Image>();
            largeLockIcon = transform.Find("Character2D/CharacterImage/LargeLock").gameObject;
            // アニメーション
            scalingAnimator = transform.Find("Character2D/CharacterImage").GetComponent<Animator>();
            imageUIView = transform.Find("Character2D/CharacterImage").GetComponent<CharacterImageUIView>();
            // The callback undoes what the zoom button does: it moves character2D back under this
            // view, re-centres it and hides it. CharacterImageUIView decides when to invoke it.
            imageUIView.Initialize(() => {
                this.character2D.transform.SetParent(this.transform, false);
                this.character2D.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
                this.character2D.SetActive(false);
            });
            character2D.SetActive(false);

            // 進化段階Toggle
            toggles.Add(transform.Find("Character3D/CharacterTabContainer/Level_1").GetComponent<Toggle>());
            toggles.Add(transform.Find("Character3D/CharacterTabContainer/Level_2").GetComponent<Toggle>());
            // Each toggle reacts only when it turns on. Because the switching methods set isOn
            // themselves, the listener runs a second time; the bounds check at the top of each
            // method stops that call. For example, going from stage 1 to 2 sets Level_2 on, and
            // the nested SwitchingAfterEvolution sees stage 2 and returns.
            toggles[0].onValueChanged.AddListener((bool _toggle) => 
            {
                if(_toggle){
                    SwitchingBeforeEvolution(_character);
                }
            });
            toggles[1].onValueChanged.AddListener((bool _toggle) => 
            {
                if (_toggle) {
                    SwitchingAfterEvolution(_character);
                }
            });

            // キャラ表示部分にレンダーテクスチャを割り当て
            RawImage renderer = characterModel.GetComponent<RawImage>();
            renderer.texture = renderTexture;

            // キャラ情報表示
            textName.text = _character.characterName;
            // A formation type outside these three cases leaves textType unchanged.
            switch (_character.type)
            {
                case CharacterConst.FormationType.FRONT:
                    textType.text = I18n.Instance.t("position_front");
                    break;
                case CharacterConst.FormationType.MAGIC:
                    textType.text = I18n.Instance.t("position_majic");
                    break;
                case CharacterConst.FormationType.REAR:
                    textType.text = I18n.Instance.t("position_back");
                    break;
            }
            // The localisation key is built from the race's integer value; for example, a race
            // value of 3 gives "race_3".
            textRace.text = I18n.Instance.t(string.Format("race_{0}", (int)_character.race));
            // Any gender other than MALE or FEMALE leaves textGender unchanged.
            if (_character.gender == CharacterConst.GenderType.MALE)
            {
                textGender.text = I18n.Instance.t("male");
            }
            else if (_character.gender == CharacterConst.GenderType.FEMALE)
            {
                textGender.text = I18n.Instance.t("female");
            }
			textVoiceActor.text = I18n.Instance.t("cv_" + _character.characterId, "characters");
			textDescription.text = _character.characterDetail;
			textStory.text = _character.characterStory;
            // The button label names the mode it will switch to, so it reads "3D" while the
            // portrait is shown.
            textSwitchButton.text = "3D";

            // 立絵表示切り替えボタン
            switchButton.onClick.AddListener(() => 
            {
                SoundPlayer.Instance.PlayButtonOK();

                // The portrait and the 3D render are shown exclusively; the shadow follows the
                // model, and zoom is only offered for the portrait.
                this.isShowCharacterImage = !this.isShowCharacterImage;
                characterImage.SetActive(this.isShowCharacterImage);
                characterModel.SetActive(!this.isShowCharacterImage);
                characterShadow.SetActive(!this.isShowCharacterImage);
                zoomButton.gameObject.SetActive(this.isShowCharacterImage);
                if (this.isShowCharacterImage)
                {
                    textSwitchButton.text = "3D";
                }
                else
                {
                    textSwitchButton.text = "2D";
                    // まだキャラを作っていないとき
                    if (characterViews[(currentDisplayLevel - 1)] == null)
                    {
                        // キャラクター情報を一時的に作る
                        if (isSwitchAndZoom) {
                            LoadingManager.Instance.ShowLoading(1.0f);
                        }
                        // A temporary Character is built from server-style parameters carrying the
                        // id, the star count stored for the current stage and the initial star
                        // count.
                        Character character = new Character();
                        character.UpdateByServerParameters(new Dictionary<string, object>
                        {
                            { "character_id", _character.characterId },
                            { "star", characterStars[currentDisplayLevel - 1] },
                            { "init_star", _character.initStar }
                        });

                        StartCoroutine(CreateCharacterModel(character, false));
                    }
                }
            });
            // ズームボタン
            zoomButton.onClick.AddListener(() =>
            {
                SoundPlayer.Instance.PlayButtonOK();

                // Reparents the 2D panel under the object named "UIRoot" so it can be shown over
                // the rest of the UI, then plays the scale-up animation.
                this.character2D.transform.SetParent(GameObject.Find("UIRoot").transform, false);
                this.character2D.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
                this.character2D.SetActive(true);
                scalingAnimator.SetTrigger("ScaleupTrigger");
            });
            // Clicking the enlarged portrait only clears the animator's isScaling flag; returning
            // the panel to this view is left to the callback given to imageUIView.
            character2D.GetComponent<Button>().onClick.AddListener(() => {
                SoundPlayer.Instance.PlayButtonCancel();
                scalingAnimator.SetBool("isScaling", false);
            });
            // 左ボタン
            leftButton.onClick.AddListener(() =>
            {
                SwitchingBeforeEvolution(_character);
            });
            // 下ボタン
            downButton.onClick.AddListener(() => {
                SwitchingBeforeEvolution(_character);
            });
            // 右ボタン
            rightButton.onClick.AddListener(() =>
            {
                SwitchingAfterEvolution(_character);
            });
            // 上ボタン
            upButton.onClick.AddListener(() => {
                SwitchingAfterEvolution(_character);
            });
            // Frameをドラックしたときの挙動
            if (_isSwitchAndZoom) {
                EventTrigger trigger = characterFrame.AddComponent<EventTrigger>();
                trigger.triggers = new List<EventTrigger.Entry>();
                EventTrigger.Entry beginDragTrigger = new EventTrigger.Entry(); // ドラックエントリの作成
                beginDragTrigger.eventID = EventTriggerType.Drag;
                beginDragTrigger.callback = new EventTrigger.TriggerEvent();
                beginDragTrigger.callback.AddListener((_eventData) =>
                {
                    PointerEventData _data = _eventData as PointerEventData;
                    // 160 pixels of horizontal drag turn the model 90 degrees. For example,
                    // delta.x = 32 gives 18 degrees, so an angle of 180 becomes 162; dragging
                    // right lowers the angle.
                    float dif = (_data.delta.x / 160) * 90;
                    angle -= dif;
                    // One correction is applied per event, which keeps the angle in range as long
                    // as a single event moves it by less than 360 degrees (640 pixels).
                    if (angle < 0)
                    {
                        angle += 360f;
                    }
                    if (angle > 360)
                    {
                        angle -= 360f;
                    }
                    if (characterViews[(currentDisplayLevel - 1)] != null)
                    {
                        characterViews[(currentDisplayLevel - 1)].transform.rotation = Quaternion.Euler(0f, angle, 0f);
                    }
                });
                trigger.triggers.Add(beginDragTrigger);
            }

            // 初期状態の設定
            int initStar = _character.initStar;
            // Slot 0 receives initStar and slot 1 is fixed at 5 stars; these counts feed the
            // "star" parameter of the temporary characters built for each stage.
            for (int i = 0; i < 1; i++)  // 星数の設定
            {
                characterStars[i] = initStar + i;
            }
            characterStars[1] = 5;

            currentDisplayLevel = _character.DisplayLevel;    // 進化状態の設定
            lockDisplayLevel = _character.DisplayLevel;
            // Setting the toggle fires its listener, but the bound check at the start of the
            // switching method makes that call return without doing anything, because the listener
            // for stage 1 steps down and the one for stage 2 steps up.
            toggles[currentDisplayLevel - 1].isOn = true;   // 進化状態の設定
            // All arrows are shown first, then the ones pointing past a bound are hidden: stage 1
            // hides left/down and stage 2 hides right/up.
            leftButton.gameObject.SetActive(true);      // 矢印ボタンの初期化
            rightButton.gameObject.SetActive(true);
            downButton.gameObject.SetActive(true);
            upButton.gameObject.SetActive(true);
            // 左右矢印ボタンの初期化
            if (currentDisplayLevel <= 1)
            {
                leftButton.gameObject.SetActive(false);         // 最初は進化前ボタンをオフにしておく
                downButton.gameObject.SetActive(false);
            }
            else if(currentDisplayLevel >= 2)
            {
                rightButton.gameObject.SetActive(false);         // 最初は進化後ボタンをオフにしておく
                upButton.gameObject.SetActive(false);
            }

            // キャラアイコンを表示
            CharacterRawIcon icon = CharacterHelper.CreateIcon(_character, CharacterRawIcon.DefineParts.BASIC_ICON);
            // The icon is scaled by 1.4 and parented with worldPositionStays false, so it takes
            // the emitter's local space.
            icon.ChangeScale(1.4f);
            icon.gameObject.transform.SetParent(iconEmitter.transform, false);

            // キャラクターの立ち絵作成
            CreateCharacterImage(_character);
        }

        // 進化前表示に切り替える
        private void SwitchingBeforeEvolution (Character _character) {
            // 進化状態が最低の時は切り替えない
            if(currentDisplayLevel <= 1){
                return;
            }
            SoundPlayer.Instance.PlayButtonOK();

            currentDisplayLevel--;    // 進化状態の設定
            // The stage is decremented before the toggle is set, so the nested listener call sees
            // the new stage and returns at the bound check.
            toggles[currentDisplayLevel - 1].isOn = true;   // 進化状態の設定
            // Moving down always makes a step up possible again, so the up-direction arrows are
            // shown unconditionally.
            rightButton.gameObject.SetActive(true);      // 矢印ボタンの初期化
            upButton.gameObject.SetActive(true);
            // 左右矢印ボタンの初期化
            if (currentDisplayLevel <= 1)
            {
                leftButton.gameObject.SetActive(false);         // 進化前ボタンをオフにしておく
                downButton.gameObject.SetActive(false);
            }
            // キャラクター作られていない場合
            if (characterViews[(currentDisplayLevel - 1)] == null)
            {
                // キャラクター情報を一時的に作る
                if (isSwitchAndZoom) {
                    LoadingManager.Instance.ShowLoading(1.0f);
                }
                // The large portrait is hidden until CreateCharacterImage's callback has set the
                // new material and shows it again.
                character2DImage.gameObject.SetActive(false);
                Character character = new Character();
                character.UpdateByServerParameters(new Dictionary<string, object>
                {
                    { "character_id", _character.characterId },
                    { "star", characterStars[currentDisplayLevel - 1] },
                    { "init_star", _character.initStar }
                });
                CreateCharacterImage(character);
                StartCoroutine(CreateCharacterModel(character, false));
            }
            else
            {
                // Both stages are cached, so the stored model, material and star sprite are
                // swapped in without loading.
                CharacterDisplaySwitching();
            }
        }

        // 進化後表示に切り替える
        private void SwitchingAfterEvolution (Character _character) {
            // 進化状態が最大の時は切り替えない
            if(currentDisplayLevel >= 2){
                return;
            }
            SoundPlayer.Instance.PlayButtonOK();

            this.currentDisplayLevel++;    // 進化状態の設定
            // The stage is incremented before the toggle is set, so the nested listener call
            // returns at the stage 2 bound check.
            toggles[currentDisplayLevel - 1].isOn = true;   // 進化状態の設定
            leftButton.gameObject.SetActive(true);      // 矢印ボタンの初期化
            downButton.gameObject.SetActive(true);
            // 左右矢印ボタンの初期化
            if (currentDisplayLevel >= 2)
            {
                rightButton.gameObject.SetActive(false);         // 進化後ボタンをオフにしておく
                upButton.gameObject.SetActive(false);
            }
            // キャラクター作られていない場合
            if (characterViews[(currentDisplayLevel - 1)] == null)
            {
                // キャラクター情報を一時的に作る
                if (isSwitchAndZoom) {
                    LoadingManager.Instance.ShowLoading(1.0f);
                }
                character2DImage.gameObject.SetActive(false);
                Character character = new Character();
                character.UpdateByServerParameters(new Dictionary<string, object>
                {
                    { "character_id", _character.characterId },
                    { "star", characterStars[currentDisplayLevel - 1] },
                    { "init_star", _character.initStar }
                });
                CreateCharacterImage(character);
                StartCoroutine(CreateCharacterModel(character, false));
            }
            else
            {
                CharacterDisplaySwitching();
            }
        }

        /// <summary>
        /// 破棄
        /// </summary>
        public void Dispose()
        {
            if (this.charaCamera != null)
            {
                UnityEngine.Object.Destroy(this.charaCamera.gameObject);
                this.charaCamera = null;
            }
            if (this.renderTexture != null)
            {
                // Release frees the texture's GPU memory, and Destroy then removes the asset
                // object.
                this.renderTexture.Release();
                UnityEngine.Object.Destroy(this.renderTexture);
                this.renderTexture = null;
            }
            for (int i = 0; i < 2; i++)
            {
                if (this.characterViews[i] == null)
                {
                    continue;
                }

                // CreateCharacterModel disables the controller on every cached model; here it is
                // re-enabled just before the model's GameObject is destroyed.
                CharacterController controller = this.characterViews[i].GetComponent<CharacterController>();
                if (controller != null)
                {
                    controller.enabled = true;
                }
                UnityEngine.Object.Destroy(this.characterViews[i].gameObject);
                this.characterViews[i] = null;
            }
        }

        /// <summary>
        /// キャラクターの立ち絵を作成する
        /// </summary>
        private void CreateCharacterImage(Character _character)
        {
            string starPath = Character.GetStarPath(_character);
            // The star spritesheet bundle is loaded first. The standing-image material is
            // requested only inside its callback, so the star sprite can be fetched synchronously
            // later.
            Singleton<ResourceManager>.Instance.GetAssetBundle(starPath, AssetType.SPRITESHEET, true, (_ab) => 
            {    
                // The material is assigned right away, and the callback runs when it is ready. The
                // cache slot is chosen from the character's own DisplayLevel, not from
                // currentDisplayLevel.
                character2DImage.material = Character.CreateStandingMaterial(_character.characterId, _character.DisplayLevel, ()=>
                {
                    // The callback can arrive after this view's objects are destroyed; Unity's
                    // null comparison on the destroyed Image ends it early.
                    if (character2DImage == null) {
                        return;
                    }
                    // キャラ立ち絵情報の保存
                    characterImages[_character.DisplayLevel - 1] = character2DImage.material;
                    // Stage 1 shows the initial star count and any later stage shows the
                    // character's current star count.
                    characterStarImages[_character.DisplayLevel - 1] = _character.DisplayLevel == 1 ? Singleton<ResourceManager>.Instance.FetchCharacterStar(_character.initStar) : Singleton<ResourceManager>.Instance.FetchCharacterStar(_character.star);
                    // 立ち絵の座標調整
                    var characterImageTransform = characterImage.GetComponent<RectTransform>();
                    // The per-character vertical offset is multiplied by each rect's Y scale, so
                    // the same offset value positions both the small and the enlarged portrait.
                    characterImageTransform.anchoredPosition = new Vector2(0, Character.GetStandingImageOffset(_character.characterId).CharacterDetailImageOffset * characterImageTransform.localScale.y);
                    var character2DImageTransform = character2DImage.rectTransform;
                    character2DImageTransform.anchoredPosition = new Vector2(0, Character.GetStandingImageOffset(_character.characterId).CharacterDetailImageOffset * character2DImageTransform.localScale.y);
                    // 立ち絵をセットする
                    characterImage.GetComponent<Image>().material = characterImages[_character.DisplayLevel - 1];
                    // 星数を反映する
                    starsImage.sprite = characterStarImages[_character.DisplayLevel - 1];
                    largeStarsImage.sprite = characterStarImages[_character.DisplayLevel - 1];
                    // ロック中の加工
                    if (_character.DisplayLevel > lockDisplayLevel) {
                        characterImage.GetComponent<Image>().color = new Color(0.2f, 0.2f, 0.2f);
                        character2DImage.color = new Color(0.2f, 0.2f, 0.2f);
                        lockIcon.SetActive(true);
                        largeLockIcon.SetActive(true);
                    } else {
                        characterImage.GetComponent<Image>().color = new Color(1.0f, 1.0f, 1.0f);
                        character2DImage.color = new Color(1.0f, 1.0f, 1.0f);
                        lockIcon.SetActive(false);
                        largeLockIcon.SetActive(false);
                    }
                    // 立ち絵を表示する
                    character2DImage.gameObject.SetActive(true);
                    // The switch and zoom buttons appear only after a portrait has loaded, only in
                    // portrait mode and only when 3D switching is enabled.
                    if (isShowCharacterImage)
                    {
                        characterImage.SetActive(true);
                        switchButton.gameObject.SetActive(isSwitchAndZoom);
                        zoomButton.gameObject.SetActive(isSwitchAndZoom);
                    }
                } );
            });
        }

        /// <summary>
        /// 3Dキャラクターを作成する
        /// </summary>
        private IEnumerator CreateCharacterModel (Character _character, bool _isWait) 
        {
            // Without 3D support the coroutine ends before touching anything, so no LoadingManager
            // call is made either; this pairs with the callers showing the loading indicator only
            // when isSwitchAndZoom is true.
            if(isSwitchAndZoom == false){
                yield break;
            }
            // The RawImage stays hidden while the model loads. It is turned back on only if 3D
            // mode is still active when loading finishes.
            characterModel.SetActive(false);
            if (_isWait) {
                // Callers in this class pass false, so the wait is a single frame.
                yield return new WaitForSeconds(0.5f);
            } else {
                yield return null;
            }
            CharacterBaseView view = null;
            bool isLoad = false;
            // The model is built inside the asset bundle callback; isLoad is set at the end of
            // that callback, and the loop below polls it once per frame.
            Singleton<ResourceManager>.Instance.GetAssetBundle(Character.GetModelPrefabPath(_character), AssetType.COMMON, true, (_path) => {
                view = CharacterBaseView.CreateCharacter(_character, true);
                // The model is spawned at y = -1000, and the camera is placed at x = 1000; its
                // framing is then set by CameraMoveFront once loading is complete.
                view.transform.position = new Vector3(0f, -1000f, 0f);
                view.transform.rotation = Quaternion.Euler(0f, angle, 0f);
                float scale = GameManager.Instance.master.CharacterOffsetMaster.Data.GetCharacterOffset(_character.characterId).CharacterDetailModelScale;
                view.transform.localScale = new Vector3(scale, scale, scale);
                // The new model is stored before the loop below, so the loop also disables its
                // controller and hides it, and the line after re-shows only this one.
                characterViews[(_character.DisplayLevel - 1)] = view;
                // カメラ作成
                this.charaCamera.transform.position = new Vector3(1000f, 0f, 0f);
                for (int i = 0; i < 2; i++)
                {
                    if (this.characterViews[i] == null)
                    {
                        continue;
                    }

                    // コントローラーを使えないように
                    CharacterBaseView character = this.characterViews[i];
                    CharacterController controller = character.GetComponent<CharacterController>();
                    // The controller is fetched and disabled without a null check, so every cached
                    // model is expected to carry a CharacterController.
                    controller.enabled = false;
                    character.gameObject.SetActive(false);
                }
                // 今のだけ表示しておく
                characterViews[(_character.DisplayLevel - 1)].gameObject.SetActive(true);
                // ロック中の加工
                if (_character.DisplayLevel > lockDisplayLevel) {
                    GameObject matchImageModel = characterViews[(_character.DisplayLevel - 1)].gameObject;
                    CharacterEffect effectMatch = matchImageModel.GetComponentInChildren<SkinnedMeshRenderer>().gameObject.AddComponent<CharacterEffect>();
                    effectMatch.OnBlackOut(64);
                    CharacterDefine define = matchImageModel.GetComponent<CharacterDefine>();
                    if (define.weaponPairs != null)
                    {
                        for (int i = 0; i < define.weaponPairs.Length; ++i)
                        {
                            define.weaponPairs[i].EqipWeapon();
                        }
                    }
                    if (define.weaponPairs != null)
                    foreach (var weaponPair in define.weaponPairs)
                    {
                        if(weaponPair == null || weaponPair.weapon == null){
                            continue;
                        }
                        weaponPair.weapon.AddComponent<CharacterEffect>();
                        effectMatch = weaponPair.weapon.GetComponent<CharacterEffect>();
                        effectMatch.OnBlackOut(64);
                    }
                }
                // 3Dが表示中の場合
                if (!isShowCharacterImage) {
                    characterModel.SetActive(true);
                }
                isLoad = true;
            });
            // Waits for the load callback, then 0.1 seconds more before the camera is moved to
            // face the model with the view's height offset.
            while (isLoad == false) {
                yield return null;
            }
            yield return new WaitForSeconds(0.1f);
            if (view != null) {
                view.CameraMoveFront(charaCamera, _character.aviation, 3.5f, new Vector3(0f, 0.2f, 0f));
            }
            // Reached only when isSwitchAndZoom is true, so it closes the indicator that the
            // caller opened.
            LoadingManager.Instance.HideLoading();
        }

        /// <summary>
        /// キャラクターの表示を切り替える
        /// </summary>
        private void CharacterDisplaySwitching()
        {
            for (int i = 0; i < 2; i++)
            {
                if (this.characterViews[i] == null)
                {
                    continue;
                }

                CharacterBaseView character = this.characterViews[i];
                character.gameObject.SetActive(false);
            }
            // 今のキャラクターだけ表示しておく
            characterViews[(currentDisplayLevel - 1)].transform.rotation = Quaternion.Euler(0f, angle, 0f);
            characterViews[(currentDisplayLevel - 1)].gameObject.SetActive(true);

            // 立ち絵の表示を切り替えておく
            characterImage.GetComponent<Image>().material = characterImages[currentDisplayLevel - 1];
            character2DImage.material = characterImages[currentDisplayLevel - 1];
            starsImage.sprite = characterStarImages[currentDisplayLevel - 1];
            largeStarsImage.sprite = characterStarImages[currentDisplayLevel - 1];
            // The same lock rule as CreateCharacterImage: stages above lockDisplayLevel are dimmed
            // to 20% with the lock icons shown.
            if (currentDisplayLevel > lockDisplayLevel) {
                characterImage.GetComponent<Image>().color = new Color(0.2f, 0.2f, 0.2f);
                character2DImage.color = new Color(0.2f, 0.2f, 0.2f);
                lockIcon.SetActive(true);
                largeLockIcon.SetActive(true);
            } else {
                characterImage.GetComponent<Image>().color = new Color(1.0f, 1.0f, 1.0f);
                character2DImage.color = new Color(1.0f, 1.0f, 1.0f);
                lockIcon.SetActive(false);
                largeLockIcon.SetActive(false);
            }
        }
        #endregion
    }
}
