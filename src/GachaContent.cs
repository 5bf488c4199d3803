/*
 * Drives one gacha tab's top screen. It sets up the draw buttons, balloon and banner from a
 * GachaModel, then rotates through the model's appeals. Each appeal shows either a character (3D
 * actor, 2D standing image, name, stars and skill icons) or an equipment card. Initialize must run
 * first, and Update advances appeals every five seconds only after it completes and while
 * StopAppeal is not in effect. Each appeal is built by a coroutine whose handle,
 * currentAppealCoroutine, doubles as a busy flag for the next/prev and popup buttons. Asset loads
 * go through GetAssetBundle and are counted in assetBundleLoadCount; actors, materials, sprites
 * and banners are cached for reuse.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Saga
{
    public class GachaContent : MonoBehaviour, IDisposable
    {
        /// <summary>
        /// Seconds between automatic appeal changes; Update compares changeAppealTimer against it.
        /// </summary>
        private const float CHANGE_APPEAL_INTERVAL = 5f;

        public event Action showDetailEvent;

        /// <summary>ガチャ詳細表示ボタン</summary>
        [SerializeField]
        private Button showDetailButton = null;

        /// <summary>ガチャのボタン配列</summary>
        [SerializeField]
        private GachaButton[] gachaButtons = null;

        /// <summary>ガチャの説明文</summary>
        [SerializeField]
        private GameObject characterExplain;

        [SerializeField]
        private Transform equipment2DEmitter = null;

        [SerializeField]
        private Transform equipmentExplain = null;

        [SerializeField]
        private List<GameObject> characterAppealObjects = null;

        [SerializeField]
        private List<GameObject> equipmentAppealObjects = null;

        [SerializeField]
        private Transform balloonEmitter = null;

        [SerializeField]
        private Image skillIconEmitter = null;

        [SerializeField]
        private Image limitIconEmitter = null;

        [SerializeField]
        private Text limitText = null;

        [SerializeField]
        private Text skillText = null;
        
        [SerializeField]
        private Image formationIcon = null;

        private GachaModel model = null;

        /// <summary>
        /// Appeal now shown; its id keys charactersMaster or equipmentsMaster depending on its
        /// type, and an id of 0 makes the next automatic SetAppeal pick a random start instead of
        /// stepping.
        /// </summary>
        private GachaModel.Appeal currentAppeal;

        /// <summary>
        /// Accumulates frame time in Update and is reset whenever SetAppeal gets past its
        /// empty/inactive check or the screen is shown.
        /// </summary>
        private float changeAppealTimer = 0f;
        /// <summary>
        /// Actor currently visible; DisableActor hides it and sets this to null, and Show and Hide
        /// toggle its view.
        /// </summary>
        private Actor characterActor = null;

        /// <summary>
        /// True while any asset bundle request started by this component has not yet called back.
        /// </summary>
        public bool isAssetBundleLoad {
            get { return (assetBundleLoadCount != 0) ? true : false; }
            protected set { }
        }
        private GachaAbout gachaAboutComponent = null;

        private bool isInitialized = false;
        private bool stopAppeal = false;
        private GameObject characterLookObject;
        private GameObject goItemBgEffect; // ガチャTOPのモデルを照らしているエフェクト
        private GameObject goCharacterScaffold; //2DEQ足場
        private Image character2DImage = null;
        private float defaultCharacter2DImagePosY = -50f;
        private EquipmentLargeIcon equipmentIcon;
        /// <summary>
        /// Incremented before each asset bundle request and decremented in its callback, including
        /// callbacks that discard their result; Initialize waits for it to reach zero.
        /// </summary>
        private int assetBundleLoadCount = 0;

        private bool isModelCreating = false;

        private GameObject currentBalloon;
        private I18nText currentBalloonText;
        /// <summary>
        /// Handle of the running appeal coroutine; null means no appeal is being built, which the
        /// next/prev and popup buttons require before they act.
        /// </summary>
        public Coroutine currentAppealCoroutine { get; protected set; }

        private List<IEnumerator> CoroutineList = new List<IEnumerator>();

        /// <summary>
        /// Caches keyed by appeal or character id (or by asset path for banners), so revisiting an
        /// appeal reuses the actor, material or sprite instead of loading it again.
        /// </summary>
        private Dictionary<int, Actor> characterChache = new Dictionary<int, Actor>();
        private Dictionary<string, GameObject> bannerChache = new Dictionary<string, GameObject>();
        private Dictionary<int, Material> character2DMaterialChache = new Dictionary<int, Material>();
        private Dictionary<int, Sprite> characterExplainChache = new Dictionary<int, Sprite>();
        private Dictionary<int, Sprite> skillIconChache = new Dictionary<int, Sprite>();

        /// <summary>
        /// Path arrays of every bundle requested through GetAssetBundle; Dispose unloads each path
        /// in them.
        /// </summary>
        private List<string[]> loadingPathes = new List<string[]>();

        void Awake()
        {
            if (character2DImage != null)
            {
                // Starts the 2D standing image fully transparent and records its resting Y, to
                // which per-character offsets are later added.
                character2DImage.color = new Color(1f, 1f, 1f, 0f);
                defaultCharacter2DImagePosY = character2DImage.rectTransform.anchoredPosition.y;
            }

            // Both appeal object groups stay hidden until an appeal finishes building and its
            // callback enables one of them.
            SetEquipmentAppealActives(false);
            SetCharacterAppealActives(false);
        }

        // Update is called once per frame
        void Update()
        {
            // Automatic rotation runs only after Initialize has finished and while StopAppeal is
            // not in effect.
            if (!isInitialized || stopAppeal)
                return;

            this.changeAppealTimer += Time.deltaTime;
            // SetAppeal resets the timer only when the model has appeals and the object is active
            // in the hierarchy; otherwise this call repeats every frame and returns at once.
            if (CHANGE_APPEAL_INTERVAL <= this.changeAppealTimer)
                this.SetAppeal();
        }

        /// <summary>
        /// Coroutine that binds the component to a model and to scene objects passed in from
        /// outside. Rotation is stopped while those objects and the buttons are set up. The first
        /// appeal, balloon and banner then start their loads. Only after every counted load has
        /// called back is the optional callback invoked and isInitialized set.
        /// </summary>
        public IEnumerator Initialize(GachaModel _model, GameObject _goItemBgEffect, GameObject _goCharacterScaffold,Image _character2DImage, Action _finishCallBack = null)
        {
            isInitialized = false;
            StopAppeal();
            this.model = _model;

            goItemBgEffect = _goItemBgEffect;
            goCharacterScaffold = _goCharacterScaffold;
            character2DImage = _character2DImage;
            // The scaffold stays hidden until SetAppeal shows it for an appeal.
            goCharacterScaffold.SetActive(false);

            this.SetDetailButtonAction();

            SetGachaButtons();

            // Passing 0 picks a random appeal when none has been shown yet, or advances one step
            // from the current appeal otherwise.
            this.SetAppeal(0);
            StartAppeal();

            SetBalloon();

            this.SetBanner();

            // 必要なアセットのロード待ち
            while (this.assetBundleLoadCount != 0)
                yield return null;


            // コールバックがあれば呼び出す
            if (_finishCallBack != null)
                _finishCallBack();

            // Set last so Update cannot change appeals while the initial loads are still pending.
            this.isInitialized = true;
            yield break;
        }

        /// <summary>
        /// Halts automatic rotation and cancels any appeal being built; StartAppeal lifts the halt
        /// but does not restart a cancelled appeal.
        /// </summary>
        public void StopAppeal()
        {
            stopAppeal = true;
            CheckStopCorutine();
        }
       
        /// <summary>
        /// Stops the running appeal coroutine if there is one and clears its handle; returns true
        /// only when something was stopped, which SetAppeal uses to abandon that call.
        /// </summary>
        private bool CheckStopCorutine()
        {
            if (currentAppealCoroutine != null){
                StopCoroutine(currentAppealCoroutine);
                currentAppealCoroutine = null;
                return true;
            }
            return false;
        }

        public void StartAppeal()
        {
            stopAppeal = false;
        }

        /// <summary>
        /// 再度情報を取得して表示するメソッド(ガチャが引けるかどうかを判定する為)
        /// </summary>
        public void UpdateContents()
        {
            // Buttons whose id is absent from the model are skipped here; SetGachaButtons has
            // already hidden them.
            for (int i = 0; i < this.gachaButtons.Length; i++)
            {
                GachaButton button = this.gachaButtons[i];
                if (!this.model.gachas.ContainsKey(button.buttonId))
                    continue;

                button.UpdateButton(this.model.gachas[button.buttonId]);
            }
        }

        /// <summary>
        /// ガチャ詳細確認ボタンの処理を設定
        /// </summary>
        protected void SetDetailButtonAction()
        {
            if (this.showDetailButton == null)
                return;

            // The click forwards to showDetailEvent, so whatever shows the detail screen must
            // subscribe to that event.
            this.showDetailButton.onClick.AddListener(() => {
                this.showDetailEvent.Invoke();
            });
        }

        /// <summary>
        /// ガチャボタンコンポーネント初期化処理
        /// </summary>
        protected void SetGachaButtons()
        {
            // Each serialized button is matched to a gacha by its buttonId; unmatched buttons are
            // hidden rather than left showing old data.
            for (int i = 0; i < this.gachaButtons.Length; i++)
            {
                GachaButton button = this.gachaButtons[i];
                if (this.model.gachas.ContainsKey(button.buttonId))
                    button.Initialize(this.model.categoryId, this.model.gachas[button.buttonId]);
                else
                    button.gameObject.SetActive(false);
            }
        }

        public void Changetab()
        {
            isModelCreating = false;
        }

        /// <summary>
        /// アピール表示処理
        /// </summary>
        private void SetAppeal(int _addIdx=0)
        {
            // Chooses an appeal and starts building it: _addIdx 0 is the automatic case, and +1 or
            // -1 steps from the current appeal. Nothing happens when there are no appeals or the
            // object is inactive, because StartCoroutine cannot run on an inactive object.
            if (model.appeals.Count == 0 || !gameObject.activeInHierarchy)
                return;

            // The timer is reset before the busy check. If a still-running appeal coroutine is
            // cancelled below, the next automatic attempt therefore comes a full interval later.
            changeAppealTimer = 0f;
            int idx = 0;
            // 前に表示していたアピール処理が実行中の場合は実行中の処理を止める
            if (CheckStopCorutine())
                return;

            goCharacterScaffold.SetActive(true);
            character2DImage.color = new Color(1f, 1f, 1f, 0f);

            // In the automatic case, an appeal with id 0 gets a random start. Otherwise the call
            // goes through PressNextAppeal, which re-enters with _addIdx 1 because the coroutine
            // handle was just found null.
            if (_addIdx == 0){
                if(currentAppeal.id == 0) {
                    // Integer Random.Range excludes its upper bound, so with 4 appeals this yields
                    // 0, 1 or 2; with one appeal Range(0, 0) returns 0.
                    idx = UnityEngine.Random.Range(0, model.appeals.Count-1); //全体
                }else{
                    PressNextAppeal();
                    return;
                }
            }else {
                // Steps from the current position; IndexOf returns -1 when currentAppeal is not in
                // the list, and adding 1 turns that into index 0.
                idx = model.appeals.IndexOf(currentAppeal) + _addIdx;
            }

            // Wraps around: with 4 appeals, stepping forward from index 3 gives 4 and becomes 0,
            // and stepping back from 0 gives -1 and becomes 3.
            if (idx == model.appeals.Count)
                idx = 0;
            else if (idx < 0)
                idx = model.appeals.Count - 1;

            currentAppeal = model.appeals[idx];
            isModelCreating = true;

            // The loading overlay is hidden as soon as StartCoroutine returns, which happens when
            // the coroutine reaches its first yield, not when the appeal finishes.
            LoadingManager.Instance.ShowLoading(1f);
            switch (currentAppeal.type)
            {
                case GachaModel.AppealType.CHARACTER:  //char
                    // The object groups are swapped only once the actor is ready, so the previous
                    // appeal's objects stay up while the character loads.
                    currentAppealCoroutine = StartCoroutine(SetCharacterAppealCoroutine(() => {
                        SetEquipmentAppealActives(false);
                        SetCharacterAppealActives(true);
                        isModelCreating = false;
                    }));
                    break;
                case GachaModel.AppealType.EQUIPMENT: //equip
                    equipmentIcon = null;
                    // For equipment, the callback also hides any leftover actor and stores the
                    // built icon in equipmentIcon.
                    currentAppealCoroutine = StartCoroutine(SetEquipmentAppealCroutine((icon) => {
                        SetCharacterAppealActives(false);
                        SetEquipmentAppealActives(true);
                        DisableActor();
                        isModelCreating = false;
                        equipmentIcon = icon;
                    }));
                    break;
            }
            LoadingManager.Instance.HideLoading();
        }

        public void PressNextAppeal()
        {
            // Manual stepping is ignored while an appeal is still being built.
            if (currentAppealCoroutine == null)
            {
                SetAppeal(1);
            }
        }
        
        /// <summary>
        /// Same guard as PressNextAppeal, stepping one appeal back with wrap-around to the last
        /// one.
        /// </summary>
        public void PressPrevAppeal()
        {
            if (currentAppealCoroutine == null)
            {
                SetAppeal(-1);
            }
        }

        /// <summary>
        /// キャラクター関連のオブジェクトの表示切替
        /// </summary>
        /// <param name="_isActive"></param>
        private void SetCharacterAppealActives(bool _isActive)
        {
            // Null entries in the serialized list are skipped.
            foreach (GameObject activationObj in characterAppealObjects){
                if (activationObj == null)
                    continue;
                activationObj.SetActive(_isActive);
            }
        }

        /// <summary>
        /// カード関連のオブジェクトの表示切替
        /// </summary>
        /// <param name="_isActive"></param>
        private void SetEquipmentAppealActives(bool _isActive)
        {
            // Also toggles the background effect that lights the item model, so that effect
            // follows the equipment appeal's visibility.
            foreach (GameObject activationObj in equipmentAppealObjects) {
                if (activationObj == null)
                    continue;
                activationObj.SetActive(_isActive);
            }

            //背景エフェクト変更
            if (goItemBgEffect){
                goItemBgEffect.SetActive(_isActive);
            }
        }

        /// <summary>
        /// キャラクター関連アピール表示を行う処理
        /// </summary>
        /// <param name="_actorCreatedCallback"></param>
        /// <returns></returns>
        private IEnumerator SetCharacterAppealCoroutine(Action _actorCreatedCallback=null)
        {
            // The skill, limit and formation icons are disabled during loading. They are
            // re-enabled together through this delegate once their names and sprites have been
            // assigned near the end of the coroutine.
            Action loadedEnableActs = null;
            if (limitIconEmitter != null){
                limitIconEmitter.enabled = false;
                loadedEnableActs += (()=>{
                    limitIconEmitter.enabled = true;
                });
            }
           
            if (skillIconEmitter){
                skillIconEmitter.enabled = false;
                loadedEnableActs += (()=>{
                    skillIconEmitter.enabled = true;
                });
            }
            
            if (formationIcon){
                formationIcon.enabled = false;
                loadedEnableActs += (()=>{
                    formationIcon.enabled = true;
                });
            }

            // Hides the previous actor before the new one is looked up, leaving characterActor
            // null until this appeal's actor is set.
            DisableActor();

            // 表示を待つ間キャラクター2D画像を消す
            if (character2DImage != null)
                character2DImage.color = new Color(1f, 1f, 1f, 0f);

            // キャラクター位置がまだとれていなければとる
            if (characterLookObject == null) {
                // Looked up once by root path, then reused as the point that new actors face.
                characterLookObject = GameObject.Find("/CharaLookPoint");
            }

            // Builds a Character from the master row's character_id, star and type only, which
            // feeds the model path, standing material and name display.
            var charaMaster = model.charactersMaster[currentAppeal.id];
            var character = Character.Create(new Dictionary<string, object> {
                { "character_id", charaMaster["character_id"].AsInt },
                { "star", charaMaster["star"].AsInt },
                { "type", charaMaster["type"].AsInt },
            });
            // The 2D image object stays inactive until the actor is ready, so the new material
            // never shows beside the old actor.
            character2DImage.gameObject.SetActive(false);

            // キャラクター差分素材の作成
            Material chacheMaterial;
            // A cached material is applied at once at half alpha, with the per-character Y offset
            // added to the resting position. Without a cache, CreateStandingMaterial returns the
            // material now and the same layout is applied in its callback.
            if (character2DMaterialChache.TryGetValue(currentAppeal.id, out chacheMaterial) == true)
            {
                this.character2DImage.material = chacheMaterial;
                this.character2DImage.sprite = null;
                this.character2DImage.color = new Color(1f, 1f, 1f, 0.5f);
                RectTransform imageRect = character2DImage.rectTransform;
                imageRect.anchoredPosition = new Vector2(imageRect.anchoredPosition.x, defaultCharacter2DImagePosY + Character.GetStandingImageOffset(character.characterId).GachaSceneImageOffset);
            } else {
                this.character2DImage.material = Character.CreateStandingMaterial(character.characterId, character.DisplayLevel, () => {
                    // Skips the layout when the image is gone, when no appeal coroutine handle is
                    // set (finished or cancelled), or when rotation is halted.
                    if (this.character2DImage == null || currentAppealCoroutine == null || stopAppeal)
                        return;

                    this.character2DImage.sprite = null;
                    this.character2DImage.color = new Color(1f, 1f, 1f, 0.5f);
                    RectTransform imageRect = character2DImage.rectTransform;
                    imageRect.anchoredPosition = new Vector2(imageRect.anchoredPosition.x,defaultCharacter2DImagePosY + Character.GetStandingImageOffset(character.characterId).GachaSceneImageOffset);
                },null, 0);

                // Only a non-null material is cached, so a failed creation is tried again on the
                // next visit.
                if (this.character2DImage.material != null) {
                    character2DMaterialChache.Add(currentAppeal.id, this.character2DImage.material);
                }
            }

            SetCharacterExplain(character);

            // 3Dモデルの作成
            Actor actorObject;
            // On a miss, actorObject stays null and the else branch loads the model.
            characterChache.TryGetValue(currentAppeal.id, out actorObject);
            if (actorObject)
            {
                actorObject.view.gameObject.SetActive(true);
                character2DImage.gameObject.SetActive(true);
                this.characterActor = actorObject;
                SoundPlayer.Instance.PlayCharacterVoice(currentAppeal.id, CharacterConst.VoiceType.BURST);
                // actor生成後のコールバック
                if (_actorCreatedCallback != null)
                    _actorCreatedCallback();
                // Wait a frame so the handle is stored before it is cleared below.
                yield return null;
            }
            else
            {
                string characterPrefabPath = Character.GetModelPrefabPath(character);
                // Counted like every other load so Initialize waits for it; appealId is captured
                // so the callback can tell whether the appeal has changed in the meantime.
                this.assetBundleLoadCount++;
                int appealId = currentAppeal.id;
                GetAssetBundle(characterPrefabPath, AssetType.COMMON, (_pathes) => {
                    // A stale or cancelled result only balances the load counter; no actor is
                    // created or cached for it.
                    if (currentAppealCoroutine == null || stopAppeal || currentAppeal.id != appealId) {
                        assetBundleLoadCount--;
                        return;
                    }
                    
                    this.characterActor = Actor.CreateCharacterBase(null, character);
                    CharacterBaseController ctr = (this.characterActor.controller as CharacterBaseController);
                    // The new actor gets a fixed placement, its shadow and character controller
                    // turned off, and faces the look point. It is scaled by 5 times the
                    // per-character gacha scale from the offset master, so a scale of 1.2 gives 6.
                    this.characterActor.view.gameObject.transform.localPosition = new Vector3(4.4f,-4f,7f);

                    ctr.view.SetShadowActive(false);
                    ctr.view.GetCharacterController.enabled = false;
                    var lookPos = this.characterLookObject.transform.position;
                    ctr.model.SetLookAt(lookPos.x, lookPos.y, lookPos.z);
                    ctr.model.SetScale(5f*GameManager.Instance.master.CharacterOffsetMaster.Data.GetCharacterOffset(ctr.model.id).GachaModelScale);
                    // Cached under the current id, which the appealId check above guarantees is
                    // the id this load was for.
                    characterChache.Add(currentAppeal.id, characterActor);
                    assetBundleLoadCount--;

                    SoundPlayer.Instance.PlayCharacterVoice(currentAppeal.id, CharacterConst.VoiceType.BURST);
                });

                // Polls every frame until the load callback assigns the actor.
                while (characterActor == null)
                    yield return null;

                // モデル生成後のコールバック
                if (_actorCreatedCallback != null){
                    character2DImage.gameObject.SetActive(true);
                    _actorCreatedCallback();
                }
                // Moved to the UI layer only after first creation; cached actors keep the layer
                // from that first load.
                characterActor.view.gameObject.SetLayerRecursively(LayerMask.NameToLayer("UI"));
            }

            // Skill names and icons come from GameManager's charactersHolder entry for this
            // character id, not from the master row.
            var data = GameManager.Instance.charactersHolder.Get(charaMaster["character_id"].AsInt, false);
            if (limitText != null){
                limitText.text = Skill.GetSkillName(data.ultimeteSkillId);
                GetSkillIcon(limitIconEmitter, data.ultimeteSkillId);
            }

            if (skillText != null) {
                skillText.text = Skill.GetSkillName(data.actionSkill.skillId);
                GetSkillIcon(skillIconEmitter, data.actionSkill.skillId);
            }
            
            if(loadedEnableActs != null) {
                // The icons are re-enabled here even if their sprite loads are still pending.
                loadedEnableActs(); loadedEnableActs = null;
            }

            ActorAnimation();
            // Clearing the handle marks the appeal as built; PressNextAppeal, PressPrevAppeal and
            // the popup buttons act only after this.
            currentAppealCoroutine = null;

        }

        /// <summary>
        /// Uses a cached sprite when present. Otherwise Skill.GetSkillIconSprite fills the image,
        /// and its callback caches whatever sprite the image then holds. The key check avoids a
        /// duplicate Add when two loads for the same id overlap.
        /// </summary>
        private void GetSkillIcon(Image _image,int _id) {
            Sprite res;
            if (skillIconChache.TryGetValue(_id, out res) == true && res != null) {
                _image.sprite = res;
            } else {
                Skill.GetSkillIconSprite(_image, _id, () => {
                    Sprite icon;
                    if (skillIconChache.TryGetValue(_id, out icon) == false){
                        skillIconChache.Add(_id, _image.sprite);
                    }
                });
            }
        }

        /// <summary>
        /// カード表示アピール処理
        /// </summary>
        /// <param name="_createdCallback"></param>
        /// <returns></returns>
        private IEnumerator SetEquipmentAppealCroutine(Action<EquipmentLargeIcon> _createdCallback=null)
        {
            // Destroy takes effect at the end of the frame, so old icons remain for that frame
            // alongside the new one.
            foreach (Transform child in this.equipment2DEmitter)
            {
                GameObject.Destroy(child.gameObject);
            }

            var equipmentsMaster = model.equipmentsMaster[currentAppeal.id];
            var equipment = Equipment.Create(new Dictionary<string, object> {
                { "equipment_id", equipmentsMaster["equipment_id"].AsInt },
                { "star", equipmentsMaster["star"].AsInt },
                { "auto_skill_id", equipmentsMaster["auto_skill_id"].AsInt }
            });

            // The icon is created first, and the coroutine waits on its isLoading flag before
            // starting the loop animation and parenting the icon.
            var icon = EquipmentHelper.CreateLargeIcon(equipment, EquipmentLargeIcon.DefineParts.NONE, true);
            while (icon.isLoading) yield return null; //ローディング待機時間を追加
            icon.animator.SetBool("startloop", true);
            icon.transform.SetParent(this.equipment2DEmitter, false);

            // SetEquipmentExplain fills the texts now and returns a poll that turns true once the
            // skill icon sprite has arrived.
            var isCompleteFunc = SetEquipmentExplain(equipment);
            while (!isCompleteFunc()) 
                yield return null;

            if (_createdCallback != null)
                _createdCallback(icon);
            // Cleared after the callback, so the card is visible before the buttons treat the
            // appeal as finished.
            currentAppealCoroutine = null;
        }

        /// <summary>
        /// キャラクター別モーション再生処理
        /// </summary>
        private void ActorAnimation()
        {
            // Plays AUTO_02 on the actor just shown; nothing happens when no actor is set.
            if (characterActor == null)
                return;

            CharacterBaseController characterController = (this.characterActor.controller as CharacterBaseController);
            characterController.model.SetAnimation(CharacterConst.CharacterState.AUTO_02);
        }

        /// <summary>
        /// キャラの名前とレアリティ表示処理
        /// </summary>
        /// <param name="_character"></param>
        private void SetCharacterExplain(Character _character)
        {
            // Without the explain panel, nothing here is shown, including the formation icon.
            if (this.characterExplain == null)
                return;


            string path = ResourceManager.GetCharacterFrameAssetPath();
            Sprite res = null;
            // The formation icon depends on the character type but is cached per character id. On
            // a miss, the character-frame sprite sheet is loaded and the type sprite is fetched
            // from it.
            if (characterExplainChache.TryGetValue(_character.characterId,out res))
            {
                formationIcon.sprite = res;
            }
            else
            {
                this.assetBundleLoadCount++;
                GetAssetBundle(path, AssetType.SPRITESHEET, (_ab) => {
                    this.assetBundleLoadCount--;
                    formationIcon.sprite = ResourceManager.Instance.FetchCharacterType((int)_character.type);
                    characterExplainChache.Add(_character.characterId, formationIcon.sprite);
                });
            }

            // The name and star display are set immediately, independent of the sprite load.
            Text charaName = this.characterExplain.transform.Find("CharaName").GetComponent<Text>();
            charaName.text = _character.characterName;
            ImageChanger starsImage = this.characterExplain.transform.Find("StarsImage").GetComponent<ImageChanger>();
            starsImage.Change(_character.star,true);
        }

        /// <summary>
        /// モデルのクリア
        /// </summary>
        private void ClearActor() {
            // Disposes every cached actor but leaves the dictionary entries in place.
            foreach (var pair in this.characterChache) {
                pair.Value.Dispose(false);
            }
        }

        /// <summary>
        /// バナーのクリア
        /// </summary>
        private void ClearBanner() {
            // Destroys every cached banner instance; the dictionary entries remain.
            foreach (var pair in this.bannerChache) {
                UnityEngine.Object.Destroy(pair.Value.gameObject);
            }
        }

        /// <summary>
        /// キャラクターを非表示にします
        /// </summary>
        private void DisableActor()
        {
            if (characterActor != null) {
                characterActor.view.gameObject.SetActive(false);
                characterActor = null;
            }
        }


        /// <summary>
        /// カード情報の説明を表示する処理
        /// </summary>
        private Func<bool> SetEquipmentExplain(Equipment _equipment)
        {
            // Returns an always-true poll when there is no explain panel, so
            // SetEquipmentAppealCroutine does not wait.
            if (equipmentExplain == null) {
                return () => { return true; };
            }

            Text equipmentName = equipmentExplain.Find("Name").GetComponent<Text>();
            equipmentName.text = _equipment.itemName;
            ImageChanger starsImage = equipmentExplain.Find("StarsImage").GetComponent<ImageChanger>();
            starsImage.Change(_equipment.star, true);

            Text skillName = equipmentExplain.Find("SkillName").GetComponent<StyledText>();
            skillName.text = string.Empty;
            skillName.text = _equipment.skill.skillName;
            Text skillExplain = equipmentExplain.Find("SkillExplain").GetComponent<StyledText>();
            skillExplain.text = string.Empty;
            skillExplain.text = Skill.GetAutoSkillDetail(_equipment.skill.skillId, _equipment.skill.skillLevel);

            bool isComplete = false;
            Image skillIcon = equipmentExplain.Find("SkillIcon").GetComponent<Image>();
            // The skill icon stays transparent until its sprite is loaded; it then becomes opaque
            // and the returned poll reports completion.
            skillIcon.color = new Color(0, 0, 0, 0);
            Skill.GetSkillIconSprite(skillIcon, _equipment.skill.skillId, () => {
                skillIcon.color = new Color(1, 1, 1, 1);
                isComplete = true;
            });

            // The closure shares isComplete with the load callback above, so each call to the
            // returned function sees the current state.
            return () => { return isComplete; };
        }

        /// <summary>
        /// バルーン生成
        /// </summary>
        private void SetBalloon()
        {
            // The balloon prefab path is fixed; if the resource is unknown, the balloon is left as
            // it is.
            string path = "Additional/Gacha/Balloons/Balloon";

            if (!ResourceManager.Instance.IsExist(path))
                return;

            // balloonType 0 means no balloon; an existing instance is hidden and kept for reuse.
            if (model.balloonType == 0)
            {
                if (currentBalloon != null)
                    currentBalloon.SetActive(false);
                return;
            }

            // 物がなければロード
            if (currentBalloon == null && ResourceManager.Instance.Fetch<GameObject>(path) == null)
            {
                // The bundle is loaded only when no balloon exists yet and the prefab cannot be
                // fetched. The callback instantiates it under balloonEmitter with the localized
                // key balloon_N from the gacha table, for example balloon_2 for type 2.
                this.assetBundleLoadCount++;
                GetAssetBundle(path, AssetType.COMMON, (_pathes) => {
                    this.assetBundleLoadCount--;
                    this.currentBalloon = Instantiate(ResourceManager.Instance.Fetch<GameObject>(path));
                    this.currentBalloonText = this.currentBalloon.transform.Find("ImageBalloon/BalloonText").GetComponent<I18nText>();
                    this.currentBalloonText.SetText(string.Format("balloon_{0}", model.balloonType), "gacha");
                    this.currentBalloon.transform.SetParent(balloonEmitter, false);
                });
            }
            else
            {
                // Otherwise an existing instance is reused, or one is created directly from the
                // already loaded prefab, and the text is refreshed for the current type.
                if (this.currentBalloon == null)
                {
                    this.currentBalloon = Instantiate(ResourceManager.Instance.Fetch<GameObject>(path));
                    this.currentBalloonText = this.currentBalloon.transform.Find("ImageBalloon/BalloonText").GetComponent<I18nText>();
                    this.currentBalloon.transform.SetParent(balloonEmitter, false);
                }
                this.currentBalloon.SetActive(true);
                this.currentBalloonText.SetText(string.Format("balloon_{0}", model.balloonType), "gacha");
            }
        }

        /// <summary>
        /// バナー生成
        /// </summary>
        private void SetBanner()
        {
            // Banners live under a child named BannerEmit; without it, no banner is shown.
            Transform bannerEmit = transform.Find("BannerEmit");
            if (bannerEmit == null) {
                return;
            }

            // Every banner child is hidden first so that only the current model's banner ends up
            // visible.
            foreach(Transform ban in bannerEmit) {
                ban.gameObject.SetActive(false);
            }

            string path = string.Format("Additional/Gacha/Banners/{0}", model.bannerObjectName);
            if (!ResourceManager.Instance.IsExist(path)){
                return;
            }
            
            GameObject chacheBanner = null;
            // Cached banners are keyed by full path, so tabs with the same banner object name
            // share one instance.
            if (bannerChache.TryGetValue(path, out chacheBanner))
            {
                chacheBanner.SetActive(true);
            }
            else
            {
                this.assetBundleLoadCount++;
                GetAssetBundle(path, AssetType.COMMON, (_pathes) => {
                    // Another request for the same path may have finished first; its instance is
                    // reused instead of adding a duplicate key.
                    if (bannerChache.TryGetValue(path, out chacheBanner))
                    {
                        chacheBanner.SetActive(true);
                        this.assetBundleLoadCount--;
                        return;
                    }

                    this.assetBundleLoadCount--;
                    var bannerInstance = Instantiate(ResourceManager.Instance.Fetch<GameObject>(path));
                    bannerChache.Add(path, bannerInstance);
                    bannerInstance.transform.SetParent(bannerEmit, false);

                });
            }
        }

        /// <summary>
        /// ロードの登録
        /// </summary>
        /// <param name="_assetPaths"></param>
        /// <param name="_pathes"></param>
        /// <param name="_callback"></param>
        private void GetAssetBundle(Dictionary<string, AssetType> _assetPaths, string[] _pathes, Action<string[]> _callback)
        {
            // Records the path array for unloading in Dispose; arrays are compared by reference,
            // so each new array from the single-path overload is added.
            if (this.loadingPathes.IndexOf(_pathes) < 0)
            {
                this.loadingPathes.Add(_pathes);
            }
            ResourceManager.Instance.GetAssetBundle(_assetPaths, true, (_ps) => {
                // Unity's overloaded equality reports a destroyed component as null. Callbacks
                // that arrive after Destroy therefore do nothing, including not running the
                // caller's counter decrement.
                if (this == null)
                {
                    return;
                }
                if (this.loadingPathes.IndexOf(_pathes) > 0)
                    this.loadingPathes.Remove(_pathes);
                _callback(_ps);
                return;
            });
        }
        private void GetAssetBundle(string _path, AssetType _assetType, Action<string[]> _callback)
        {
            // Wraps one path and asset type into the dictionary and array forms that the main
            // overload takes.
            var assetPaths = new Dictionary<string, AssetType>();
            assetPaths.Add(_path, _assetType);
            this.GetAssetBundle(assetPaths, new string[] { _path }, _callback);
        }

        /// <summary>
        /// ガチャ画面の表示
        /// </summary>
        public void Show()
        {
            // Restores whatever the last appeal showed: the actor and its scaffold, or the
            // equipment objects if the equipment emitter is active. The timer restarts so the next
            // change is a full interval away.
            this.gameObject.SetActive(true);
            if (this.characterActor != null)
            {
                this.goCharacterScaffold.SetActive(true);
                this.characterActor.view.gameObject.SetActive(true);
            }
            else if (equipment2DEmitter != null && equipment2DEmitter.gameObject.activeInHierarchy)
            {
                this.SetEquipmentAppealActives(true);
            }
            this.changeAppealTimer = 0f;
        }

        /// <summary>
        /// ガチャ画面からトップへ戻る
        /// </summary>
        public void Hide()
        {
            // Hides the scaffold, background effect and actor, and cancels an appeal in progress
            // without setting stopAppeal. Rotation resumes once Show reactivates the object and
            // Update runs again.
            gameObject.SetActive(false);
            goItemBgEffect.SetActive(false);
            goCharacterScaffold.SetActive(false);
            if (characterActor != null) {
                characterActor.view.gameObject.SetActive(false);
            }
            if(currentAppealCoroutine != null) {
                StopCoroutine(currentAppealCoroutine);
                currentAppealCoroutine = null;
            }
        }

        /// <summary>
        /// キャッシュのクリア
        /// </summary>
        public void ClearCacheAll()
        {
            // Disposes actors and destroys banners, then drops the references to the material and
            // explain-sprite caches.
            ClearActor();
            ClearBanner();
            character2DMaterialChache = null;
            characterExplainChache = null;
        }

        public void Dispose()
        {
            // Teardown order: stop the appeal coroutine, release the caches, unload every bundle
            // path recorded by GetAssetBundle, destroy the about panel and this object, then ask
            // Unity to free assets no longer referenced.
            if (currentAppealCoroutine != null)
            {
                StopCoroutine(currentAppealCoroutine);
                currentAppealCoroutine = null;
            }
            ClearCacheAll();

            for (int i = 0; i < loadingPathes.Count; ++i) {
                for (int j = 0; j < loadingPathes[i].Length; ++j) {
                    ResourceManager.Instance.Unload(loadingPathes[i][j], false);
                }
            }
            
            if (gachaAboutComponent != null)
                Destroy(gachaAboutComponent.gameObject);
            Destroy(gameObject);
            Resources.UnloadUnusedAssets();
        }

        public void CharaPopUpButton()
        {
            // Opens the character detail popup only for a finished character appeal; the OK sound
            // plays on every press.
            if(currentAppeal.type == GachaModel.AppealType.CHARACTER && currentAppealCoroutine == null) {
                var waitParam = model.charactersMaster[currentAppeal.id] as SimpleJSON.JSONClass;

                // JSONClassをDictionaryへの変更
                var charaParam = new Dictionary<string, object>();
                var baseParam = new Dictionary<string, object>();
                string charaKey;

                // Copies the master row into a dictionary, keeping only keys whose integer reading
                // is nonzero; a row with star 5 and a zero-valued field keeps star and omits that
                // field.
                foreach (var key in waitParam.GetKeys()) {
                    charaKey = key.ToString();
                    if (waitParam[charaKey].AsInt != 0) {
                        charaParam.Add(key, waitParam[charaKey].AsInt);
                    }
                }

                string baseParamKey;
                // The nested base_parameters object gets the same nonzero filter and is added as
                // its own dictionary.
                foreach (var key in ((SimpleJSON.JSONClass) waitParam["base_parameters"]).GetKeys()) {
                    baseParamKey = key.ToString();
                    if (waitParam["base_parameters"][baseParamKey].AsInt != 0) {
                        baseParam.Add(key, waitParam["base_parameters"][baseParamKey].AsInt);
                    }
                }
                charaParam.Add("base_parameters", baseParam);

                Character chara = Character.Create(charaParam);
                // The popup is parented under the scene's UIRoot object.
                var UIRoot = GameObject.Find("UIRoot").transform;
                PopupManager.Instance.AddImmediately(() => {
                    return CharacterDetailPopup.Show(chara, UIRoot.transform, null).gameObject;
                });
            }
            SoundPlayer.Instance.PlayButtonOK();
        }

        public void EquipMentsPopUpButton()
        {
            // Acts only for a finished equipment appeal. The master row is serialized to a JSON
            // string and parsed back with MiniJSON to get a plain dictionary for Equipment.Create.
            if (currentAppeal.type == GachaModel.AppealType.EQUIPMENT && currentAppealCoroutine == null) {
                // JSONClassをDictionaryへの変更
                var cardParam = (Dictionary<string, object>)MiniJSON.Json.Deserialize(model.equipmentsMaster[currentAppeal.id].ToString());

                Equipment card = Equipment.Create(cardParam);
                var popup = EquipmentDetailPopup.Show(null);
                popup.gameObject.transform.SetParent(GameObject.Find("UIRoot").transform, false);
                popup.SetContents(card);
            }
            SoundPlayer.Instance.PlayButtonOK();
        }
    }
}
