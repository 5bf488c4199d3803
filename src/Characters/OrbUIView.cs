/*
 * Shows and edits the six orb slots of one character and runs the grade-up flow with its effects.
 * Awake registers this component's packet handler with Network and hands itself to SceneManager as
 * a disposable, and Dispose unregisters the handler. Open stores the character id and starts a
 * coroutine that loads effect assets, rebuilds the six slot icons and reveals them when loading
 * ends. Equipping and grading up send packets 306 and 303 and store a follow-up Action. The
 * PacketDispatch receiver with the same number runs it once on success and then clears it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

namespace Saga.Characters
{
    public class OrbUIView : MonoBehaviour, IDisposable
    {
        #region member variables

        [SerializeField] private Image scaffoldImage;
        [SerializeField] private Image scaffoldImageColor;
        /// <summary>
        /// Parent of the slot objects, found by path as Equipment0 to Equipment5. Each has OrbIcon
        /// and OrbState children and, once created, EquippedEffect.
        /// </summary>
        [SerializeField] private GameObject equips = null;
        /// <summary>
        /// Also supplies the slot index that ReceiveCombine refreshes.
        /// </summary>
        [SerializeField] private ItemWizard itemWizard = null;
        [SerializeField] private CharactersUIViewModel viewModel = null;
        [SerializeField] private Button gradeUpButton = null;
        [SerializeField] private ParticleSystem gradeUpParticle = null;
        /// <summary>
        /// May be null in the scene; InitializeCroutine then loads the grade-up effect,
        /// instantiates it and takes its Animator.
        /// </summary>
        [SerializeField] private Animator equippedAnimator = null;
        /// <summary>
        /// The enabled flag marks that the sprite has been loaded, so the sprite is requested on
        /// each initialization until that happens.
        /// </summary>
        [SerializeField] private Image gradeUpFlash = null;
        [SerializeField] private Image gradeUpFlash1 = null;
        /// <summary>
        /// Disabled while the window is open and enabled again by Close.
        /// </summary>
        [SerializeField] private MeshRenderer magicSquare;
        [SerializeField] private GameObject goGradeUpNotifyBadge;
        /// <summary>
        /// The character being shown, or 0 after Close. Button and packet handlers look the
        /// character up by this id rather than keeping the object.
        /// </summary>
        private int currentCharacterId = 0;
        private Animator animator;
        private bool isInitialized = false;

        /// <summary>
        /// Obtained in Awake; Dispose must unregister this same instance.
        /// </summary>
        private SessionBase.EventHandler packetDispatchHandler;

        /// <summary>
        /// Work to run after a successful 306 response. It is appended with +=, so several sends
        /// before a response all run on the next success, after which it is cleared.
        /// </summary>
        private Action equippedOrbAction;
        /// <summary>
        /// Shows the grade-up popup and enables the back key again. It is set by
        /// SendCharacterGradeUp and run once at the end of ReceiveGradeUpCroutine.
        /// </summary>
        private Action gradeupedAction;

        #endregion

        #region inheritance

        private void Awake()
        {
            packetDispatchHandler = Network.Instance.GetPacketHandler(this);
            Network.Instance.RegisterPacketHandler(packetDispatchHandler);

            SceneManager.Instance.SetDisposable(this);

            animator = GetComponent<Animator>();
        }

        /// <summary>
        /// Advances the background fade every frame; the fade stops once the scaffold alpha reaches
        /// 1.
        /// </summary>
        private void Update()
        {
            UpdateOpenBackgroundEffect();
        }

        #endregion

        #region member functions

        /// <summary>
        /// The game object is activated before Initialize because Unity cannot start a coroutine on
        /// an inactive object.
        /// </summary>
        public void Open(int _characterId)
        {
            currentCharacterId = _characterId;

            gameObject.SetActive(true);

            var animator = GetComponent<Animator>();
            animator.StopPlayback();
            Initialize(_characterId, () =>
            {
                animator.StartPlayback();
            });

            OpenBackgroundEffect();

            magicSquare.enabled = false;
        }

        /// <summary>
        /// Hides the slot icons and both scaffold images. Hiding the scaffold makes the next Open
        /// restart the fade from alpha 0.
        /// </summary>
        public void Close()
        {
            currentCharacterId = 0;

            SetEquipSlotsActive(false);

            gameObject.SetActive(false);
            scaffoldImage.gameObject.SetActive(false);
            scaffoldImageColor.gameObject.SetActive(false);

            magicSquare.enabled = true;
        }

        /// <summary>
        /// UI上のオーブ表示を初期化
        /// </summary>
        private void Initialize(int _characterId, Action _callBack = null)
        {
            // Clears isInitialized. The work runs as a coroutine because asset loads finish in
            // callbacks on later frames.
            isInitialized = false;
            StartCoroutine(InitializeCroutine(_characterId));
        }

        /// <summary>
        /// Shows the loading indicator and requests the grade-up effect and flash sprites if they
        /// are missing. It then builds the six icons and waits for icon loading and the effect.
        /// After that it colours the frame, reveals the slots and hides the indicator.
        /// </summary>
        private IEnumerator InitializeCroutine(int _characterId, Action _callBack = null)
        {
            LoadingManager.Instance.ShowLoading();

            // Starts true, so nothing is awaited when the effect already exists or its asset is
            // absent. Only a started load sets it false until its callback runs.
            var gradeUpEffectLoaded = true;
            if(equippedAnimator == null)
            {
                var gradeUpEffectPath = "Additional/Effects/Scenes/Characters/GradeUpUIeff";

                if(Singleton<ResourceManager>.Instance.IsExist(gradeUpEffectPath))
                {
                    gradeUpEffectLoaded = false;
                    Singleton<ResourceManager>.Instance.GetAssetBundle(gradeUpEffectPath, AssetType.COMMON, false, (res) =>
                    {
                        var go = Instantiate(res) as GameObject;
                        go.transform.SetParent(transform, false);
                        equippedAnimator = go.GetComponent<Animator>();
                        gradeUpEffectLoaded = true;
                    });
                }
            }

            if(!gradeUpFlash.enabled)
            {
                var flashSpritePath = "Additional/Images/Scenes/Characters/gradeup_effect_02";
                Singleton<ResourceManager>.Instance.GetAssetBundle(flashSpritePath,
                                                                   AssetType.SPRITE,
                                                                   true,
                                                                   (res) =>
                                                                   {
                                                                       gradeUpFlash.sprite = Singleton<ResourceManager>.Instance.Fetch<Sprite>(flashSpritePath);
                                                                       gradeUpFlash.enabled = true;
                                                                   });
            }
            if(!gradeUpFlash1.enabled)
            {
                var flash1SpritePath = "Additional/Images/Scenes/Characters/gradeup_star_eff01";
                Singleton<ResourceManager>.Instance.GetAssetBundle(flash1SpritePath,
                                                                   AssetType.SPRITE,
                                                                   true,
                                                                   (res) =>
                                                                   {
                                                                       gradeUpFlash1.sprite = Singleton<ResourceManager>.Instance.Fetch<Sprite>(flash1SpritePath);
                                                                       gradeUpFlash1.enabled = true;
                                                                   });
            }

            var chara = GameManager.Instance.charactersHolder.Get(_characterId);

            SetGradeUpButtonState(chara);

            Func<bool> isComplete = null;
            for(int i = 0; i < 6; ++i)
            {
                isComplete += SetOrbImage(chara, i);
            }

            while(!isComplete())
            {
                yield return null;
            }

            while(!gradeUpEffectLoaded)
            {
                yield return null;
            }

            scaffoldImageColor.color = CharacterConst.GRADE_TO_COLOR[Character.GetFrameColor(chara.grade)];

            // When the first slot's state object is inactive, waits 0.3 seconds before showing the
            // slots.
            if(!FindOrbState(0).gameObject.activeSelf)
            {
                yield return new WaitForSeconds(0.3f);
            }

            SetEquipSlotsActive(true);

            if(_callBack != null)
            {
                _callBack();
            }

            LoadingManager.Instance.HideLoading();
        }

        /// <summary>
        /// オーブのUI作成
        /// </summary>
        private Func<bool> SetOrbImage(Character _chara, int _orbIndex)
        {
            // Replaces a slot's icon, destroying old children first so repeated calls do not stack
            // icons. The icon is grey unless the orb is EQUIPED. The returned function reports
            // true once the icon has loaded.
            var parent = FindOrbIcon(_orbIndex);

            //子を削除
            foreach(Transform child in parent)
            {
                GameObject.Destroy(child.gameObject);
            }

            var item = GameManager.Instance.itemHolder.Get(_chara.GetOrbId(_orbIndex));
            var iconComponent = ItemHelper.CreateIcon(item, ItemIcon.DefineParts.NONE, false);
            iconComponent.ChangeScale(1.4f);
            iconComponent.transform.SetParent(parent, false);
            var orbState = _chara.GetOrbState(_orbIndex);
            ChangeOrbState(_orbIndex, orbState);
            iconComponent.ChangeGrayScale(orbState != Character.OrbState.EQUIPED);

            return () => !iconComponent.isLoading;
        }

        /// <summary>
        /// Refreshes every slot that holds the given orb id, so an orb in two slots updates both.
        /// The new icons' loading is not awaited.
        /// </summary>
        private void SetOrbImageById(Character _chara, int _orbId)
        {
            for(int i = 0; i < 6; i++)
            {
                if(_orbId != _chara.GetOrbId(i))
                {
                    continue;
                }

                SetOrbImage(_chara, i);
            }
        }

        /// <summary>
        /// 表示状態を変更
        /// </summary>
        private void ChangeOrbState(int _orbIndex, Character.OrbState _orbState)
        {
            var orbStateUIView = FindOrbState(_orbIndex).GetComponent<OrbStateUIView>();
            orbStateUIView.Change(_orbState.ToInt());
        }

        /// <summary>
        /// オーブのアイコンを探す
        /// </summary>
        private Transform FindOrbIcon(int _orbIndex)
        {
            // For example, index 2 gives the path Equipment2/OrbIcon.
            return equips.transform.FindChild("Equipment" + _orbIndex + "/OrbIcon");
        }

        /// <summary>
        /// オーブの状態を検索
        /// </summary>
        private Transform FindOrbState(int _orbIndex)
        {
            return equips.transform.FindChild("Equipment" + _orbIndex + "/OrbState");
        }

        /// <summary>
        /// Returns null until InitOrbEquippedEffectCoroutine has created the effect under that
        /// slot.
        /// </summary>
        private Transform FindOrbEquippedEffect(int _orbIndex)
        {
            return equips.transform.FindChild("Equipment" + _orbIndex + "/EquippedEffect");
        }

        /// <summary>
        /// Instantiates the equip effect under the slot and names it EquippedEffect so
        /// FindOrbEquippedEffect can find it later. loaded becomes true even when the asset comes
        /// back null, so the wait loop always ends.
        /// </summary>
        private IEnumerator InitOrbEquippedEffectCoroutine(int _orbIndex)
        {
            LoadingManager.Instance.ShowLoading();
            var loaded = true;
            var path = "Additional/Effects/Scenes/Characters/equipments_add";


            if(Singleton<ResourceManager>.Instance.IsExist(path))
            {
                var parent = equips.transform.FindChild("Equipment" + _orbIndex);
                loaded = false;
                Singleton<ResourceManager>.Instance.GetAssetBundle(path , AssetType.COMMON, true, (res) =>
                {
                    if(res != null)
                    {
                        var go = Instantiate(res) as GameObject;
                        go.transform.SetParent(parent, false);
                        go.name = "EquippedEffect";
                    }
                    loaded = true;
                });
            }

            while(!loaded)
            {
                yield return null;
            }

            LoadingManager.Instance.HideLoading();
        }

        /// <summary>
        /// Toggles only the OrbIcon children of the six slots; the state objects are left alone.
        /// </summary>
        private void SetEquipSlotsActive(bool _isActive)
        {
            for(int i = 0; i < 6; ++i)
            {
                FindOrbIcon(i).gameObject.SetActive(_isActive);
            }
        }

        /// <summary>
        /// Without an argument, the character is looked up by currentCharacterId. At max grade, or
        /// when not upgradable, the button gets a newly instantiated grayscale material and the
        /// badge is hidden. Otherwise the material is removed and the badge is shown.
        /// </summary>
        private void SetGradeUpButtonState(Character _chara = null)
        {
            Character chara;
            if(_chara == null)
            {
                chara = GameManager.Instance.charactersHolder.Get(currentCharacterId);
            }
            else
            {
                chara = _chara;
            }

            if(chara.IsMaxGrade() || !chara.UpGradable())
            {
            gradeUpButton.image.material = Instantiate(Resources.Load<Material>("QuestBattle/GrayScale"));
                goGradeUpNotifyBadge.SetActive(false);
            }
            else
            {
            gradeUpButton.image.material = null;
                goGradeUpNotifyBadge.SetActive(true);
            }
        }

        /// <summary>
        /// Opens the item wizard for the orb in the pressed slot, passing the character, the slot
        /// index and this view.
        /// </summary>
        public void OnPressOrb(int _orbIndex)
        {
            var chara = GameManager.Instance.charactersHolder.Get(currentCharacterId);
            var item = GameManager.Instance.itemHolder.Get(chara.GetOrbId(_orbIndex));

            itemWizard.AsyncCreateWizard(item, chara, _orbIndex, this);

            SoundPlayer.Instance.PlayButtonOK();
        }

        /// <summary>
        /// Checks in order for a missing character, max grade and not upgradable, showing a message
        /// for the last two. Only then does it ask to confirm the mana cost, and confirming calls
        /// SendCharacterGradeUp.
        /// </summary>
        public void OnPressGradeUp()
        {
            Character chara = GameManager.Instance.charactersHolder.Get(currentCharacterId);

            if(chara == null)
            {
                return;
            }

            if(chara.IsMaxGrade())
            {
                var header = I18n.Instance.t("this_character_is_max_grade", "character_list");
                MessageBox.Show(header);
                return;
            }

            if(!chara.UpGradable())
            {
                var header = I18n.Instance.t("equip_all_orb_for_gradeup", "character_list");
                MessageBox.Show(header);
                return;
            }

            ConfirmUseResourcePopup.Show(1 ,
                                         chara.GetNeedManaForGradeUp(),
                                         I18n.Instance.t("confirm_grade_up_use_mana", "character_list"),
                                         transform.parent,
                                         () =>
            {
                this.SendCharacterGradeUp();
            });
        }

        public void AbsolutionSE()
        {
            SoundPlayer.Instance.PlaySE(SoundPlayer.SE.LEVELUP_SE03);
        }

        public void GradeUpSE()
        {
            SoundPlayer.Instance.PlaySE(SoundPlayer.SE.BATTLE_WIN);
        }

        /// <summary>
        /// オーブを装着
        /// </summary>
        public void SendSetCharacterOrb(Character _chara, int _orbIndex)
        {
            LoadingManager.Instance.ShowLoading();
            // position is 1-based: slot index 0 is sent as 1 and slot 5 as 6.
            Network.Instance.GameServer.Send2(PacketMessage.Create(
                306,
                new Dictionary<string, object>()
                {
                    {"character_id", _chara.characterId},
                    {"item_id", _chara.GetOrbId(_orbIndex)},
                    {"position", _orbIndex + 1},
                }, 30));

            // The equip animation starts at send time, so equippedAnimator must already exist.
            equippedAnimator.SetTrigger("equipped");

            // Deferred until ReceiveSetCharacterOrb succeeds: it plays the slot effect, refreshes
            // the icons for the orb and updates the grade-up button. The orb id is read then,
            // after the response.
            this.equippedOrbAction += () =>
                {
                    var orbId = _chara.GetOrbId(_orbIndex);
                    StartCoroutine(OrbEquippedCroutine(_chara, _orbIndex));
                    SetOrbImageById(_chara, orbId);
                    SetGradeUpButtonState(_chara);
                };
        }

        #region PacketDispatch

        /// <summary>
        /// On success, updates the view model and runs the queued equip work once. The loading
        /// indicator from the send is then hidden at the end of OrbEquippedCroutine. On failure it
        /// is hidden here.
        /// </summary>
        [PacketDispatch(306)]
        public PacketResult ReceiveSetCharacterOrb(IMessage _msg)
        {
            PacketResult result;

            if(_msg.IsStateOK)
            {
                viewModel.OnEquipOrb(this.currentCharacterId);
                result = PacketResult.SUCCESS;

                if(this.equippedOrbAction != null)
                {
                    this.equippedOrbAction();
                    this.equippedOrbAction = null;
                }
            }
            else
            {
                result = PacketResult.POPUP_FAILURE_JUMP_START;
                LoadingManager.Instance.HideLoading();
            }

            return result;
        }

        /// <summary>
        /// Creates the slot effect if needed and shows it. It then floats one parameter line per
        /// orb bonus, 0.4 seconds apart, and hides the effect again.
        /// </summary>
        private IEnumerator OrbEquippedCroutine(Character _chara, int _orbIndex)
        {
            var equippedEffect = FindOrbEquippedEffect(_orbIndex);
            if(equippedEffect == null)
            {
                yield return StartCoroutine(InitOrbEquippedEffectCoroutine(_orbIndex));
                equippedEffect = FindOrbEquippedEffect(_orbIndex);
            }

            var orb = GameManager.Instance.itemHolder.GetOrbDetail(_chara.GetOrbId(_orbIndex));

            equippedEffect.gameObject.SetActive(true);
            foreach(var kv in orb.GetsParameterKeyValue())
            {
                var keyString = I18n.Instance.t(kv.Key, string.Empty);
                // For example, a bonus value of 5 appears as the translated key followed by +5%.
                var valString = string.Format("+{0}%", kv.Value);
                var paramString = string.Format("{0} {1}", keyString, valString);
                ParameterUpText.PlayRize(0.5f, 0.8f, paramString, transform, new Vector3(0,120,0));
                yield return new WaitForSeconds(0.4f);
            }

            equippedEffect.gameObject.SetActive(false);

            LoadingManager.Instance.HideLoading();
        }

        #endregion

        #region GradeUp

        /// <summary>
        /// 進化処理
        /// </summary>
        private void SendCharacterGradeUp()
        {
            // Stops with a mana recommendation popup when the needed mana exceeds the player's; an
            // equal amount is enough.
            var chara = GameManager.Instance.charactersHolder.Get(currentCharacterId);

            if(chara == null)
            {
                return;
            }

            if(chara.GetNeedManaForGradeUp() > GameManager.GetPlayer().mana)
            {
                var managementPopup = RecommendPopup.Show(600, 350);
                managementPopup.SetContents(RecommendPopup.Type.MANA, null);
                managementPopup.SetTransformParent(transform.parent);
                return;
            }

            // The back key and loading indicator are blocked until the response; gradeupedAction
            // enables the back key again.
            SceneManager.Instance.EnableBackKeyEvent(false);
            LoadingManager.Instance.ShowLoading();

            // Captured before the request so the popup can compare the old total power with the
            // value after grading up.
            int beforeTotalPower = chara.totalPower;

            gradeupedAction = () =>
            {
                var gradeUpPopup = GradeUpPopup.Show();
                gradeUpPopup.SetGradeUp(beforeTotalPower, chara.totalPower, chara, GameObject.Find("UIRoot").transform);
                SceneManager.Instance.EnableBackKeyEvent(true);
            };

            Network.Instance.GameServer.Send2(PacketMessage.Create(
                303,
                new Dictionary<string, object>()
                {
                    {"character_id", currentCharacterId},
                    
                }, 30));
        }

        [PacketDispatch(303)]
        public PacketResult ReceiveCharacterGradeUp(IMessage _msg)
        {
            PacketResult result;

            if(_msg.IsStateOK)
            {
                StartCoroutine(ReceiveGradeUpCroutine());
                result = PacketResult.SUCCESS;
            }
            else
            {
                result = PacketResult.POPUP_FAILURE;
            }

            // The indicator is hidden on both outcomes; on success the animation coroutine
            // continues without it.
            LoadingManager.Instance.HideLoading();

            return result;
        }

        /// <summary>
        /// Plays the grade-up animation and waits 0.5 seconds, then reloads orb details and waits
        /// for them. It rebuilds the six icons and updates the button and view model. After one
        /// more second it recolours the frame for the new grade and shows the popup through
        /// gradeupedAction.
        /// </summary>
        private IEnumerator ReceiveGradeUpCroutine()
        {
            animator.SetTrigger("GradeUp");
            gradeUpParticle.Play();

            yield return new WaitForSeconds(0.5f);

            Func<bool> isComplete = GameManager.GetCharactersOrbDetail();
            while(!isComplete())
            {
                yield return null;
            }

            var chara = GameManager.Instance.charactersHolder.Get(currentCharacterId);
            isComplete = null;
            for(int i = 0; i < 6; ++i)
            {
                isComplete += SetOrbImage(chara, i);
            }

            while(!isComplete())
            {
                yield return null;
            }

            SetGradeUpButtonState(chara);
            viewModel.OnGradeUp(currentCharacterId);

            yield return new WaitForSeconds(1f);

            scaffoldImageColor.color = CharacterConst.GRADE_TO_COLOR[Character.GetFrameColor(chara.grade)];

            if(this.gradeupedAction != null)
            {
                this.gradeupedAction();
                this.gradeupedAction = null;
            }
        }

        #endregion

        //合成時一つ減る
        [PacketDispatch(502)]
        public PacketResult ReceiveCombine(IMessage _msg)
        {
            // Refreshes the icons for the orb in the wizard's current slot index, so every slot
            // holding that orb shows its new state.
            if(!_msg.IsStateOK)
            {
                return PacketResult.POPUP_FAILURE;
            }
            var chara = GameManager.Instance.charactersHolder.Get(currentCharacterId);
            int orbId = chara.GetOrbId(itemWizard.orbIndex);
            
            SetOrbImageById(chara, orbId);
            
            return PacketResult.SUCCESS;
        }

        /// <summary>
        /// オーブウィンドウを開く時の画像マスク演出　開き始める
        /// </summary>
        private void OpenBackgroundEffect()
        {
            // Starts only when the scaffold is hidden, so a second Open without Close keeps the
            // current fade. Both images become transparent, and the frame keeps its RGB.
            if(!scaffoldImage.gameObject.activeSelf)
            {
                var frameColor = scaffoldImageColor.color;
                scaffoldImage.color = new Color(1, 1, 1, 0);
                scaffoldImage.gameObject.SetActive(true);
                scaffoldImageColor.color = new Color(frameColor.r, frameColor.g, frameColor.b, 0);
                scaffoldImageColor.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// オーブウィンドウを開く時の画像マスク演出　アルファ値を進める
        /// </summary>
        private void UpdateOpenBackgroundEffect()
        {
            if(scaffoldImage.gameObject.activeSelf)
            {
                if(scaffoldImage.color.a < 1)
                {
                    // Alpha grows by the frame time, so the fade takes about one second; at 60 fps
                    // that is about 0.017 per frame.
                    scaffoldImage.color += new Color(0, 0, 0, Time.deltaTime * 1f);
                    scaffoldImageColor.color += new Color(0, 0, 0, Time.deltaTime * 1f);
                }
            }
        }
        #endregion

        /// <summary>
        /// Undoes the handler registration made in Awake.
        /// </summary>
        public void Dispose()
        {
            Network.Instance.UnregisterPacketHandler(packetDispatchHandler);
        }
    }
}
