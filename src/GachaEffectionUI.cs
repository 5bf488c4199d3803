/*
 * Plays the reveal of a single gacha result. Effect is an iterator the caller steps through frame
 * by frame, and it reads the result node's type, id, rarity and is_new fields. It first resets
 * stars, rarity effects and content images, then loads what the result shows: a standing image for
 * a character, or an icon for an item or equipment. It then drives the Animator's State integer
 * through its stages while playing rarity jingles, voices and star counts. Timed pauses share one
 * countdown in SetWaitSec and IsWait, and the skip button's skipFlag cuts the skippable ones
 * short.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Saga.Characters;
using SimpleJSON;

namespace Saga
{
    public class GachaEffectionUI : MonoBehaviour
    {
        [SerializeField]
        private ChildrenColorSetter colorSetter;

        [SerializeField]
        private Image charaImage;

        [SerializeField]
        private Transform equipmentEmitPosition;

        [SerializeField]
        private Transform itemEmmitPosition;

        [SerializeField]
        private Transform newEffect;

        [SerializeField]
        private Transform starsGrid;

        [SerializeField]
        private Transform ralityEffect;

        [SerializeField]
        private GameObject ralityREffect;

        [SerializeField]
        private GameObject ralityHREffect;

        [SerializeField]
        private GameObject ralitySREffect;

        private GameObject m_RalityREffect;

        private GameObject m_RalityHREffect;

        private GameObject m_RalitySREffect;

        [SerializeField]
        private Transform soulIconEmmiter;

        [SerializeField]
        private ImageChanger oneDigitSoulNum;

        [SerializeField]
        private ImageChanger twoDigitSoulNum;

        /// <summary>
        /// The result Animator.
        /// </summary>
        private Animator resultAnim;

        /// <summary>
        /// スキップ用のボタン
        /// </summary>
        private Button skipButton;

        /// <summary>
        /// 演出の種別
        /// </summary>
        private int type;

        /// <summary>
        /// スキップ指定
        /// </summary>
        public bool skipFlag { get; private set; }

        /// <summary>
        /// コンポーネント初期化
        /// </summary>
        private void Awake()
        {
            // animator初期化
            resultAnim = GetComponent<Animator> ();

            // スキップボタン初期化
            skipButton = GetComponent<Button> ();
            skipButton.onClick.AddListener (OnSkip);


            // Each rarity effect prefab is instantiated once and kept under ralityEffect.
            // ShowRareTextDisable can then turn them all off by walking that transform's children,
            // and PlayEffectRareJingleSound turns one back on.
            m_RalityREffect = Instantiate(ralityREffect);
            m_RalityREffect.transform.SetParent (ralityEffect, false);
            m_RalityHREffect = Instantiate(ralityHREffect);
            m_RalityHREffect.transform.SetParent (ralityEffect, false);
            m_RalitySREffect = Instantiate(ralitySREffect);
            m_RalitySREffect.transform.SetParent (ralityEffect, false);
        }

        /// <summary>
        /// 演出再生
        /// </summary>
        public IEnumerable Effect(CharacterEffection _effection, JSONNode _res)
        {
            // Each call starts by clearing what the previous result left visible: stars, rarity
            // effects, the three content slots and the new marker.
            ShowStars (0);
            ShowRareTextDisable ();

            // デフォルト演出
            resultAnim.SetInteger ("State", 0);
            resultAnim.speed = 1f;

            SetContentImagesActive (false, 0);

            newEffect.gameObject.SetActive(false);

            // ショートカット処理用のフラグをクリア
            skipFlag = false;

            // isLoaded gates the reveal at the wait loop below. Each branch sets it, and the
            // character branch does so only from the material's load callback.
            bool isLoaded = false;

            type = _res["type"].AsInt;
            Character chara = null;
            Item item = null;
            Equipment equipment = null;

            switch (_res["type"].AsInt)
            {
                case 4:
                    {
                        var tempChara = GameManager.Instance.charactersHolder.Get(_res["id"].AsInt);
                        // The character is looked up by the result's id and rebuilt for the 3D
                        // model, passing initStar for both star arguments.
                        chara = Character.CreateFor3DModel(tempChara.characterId, tempChara.initStar, tempChara.initStar);

                        charaImage.material = Character.CreateStandingMaterial(chara.characterId, chara.DisplayLevel,
                            () => {
                                isLoaded = true;
                            });
                    }

                    break;
                case 3:
                    item = GameManager.Instance.itemHolder.Get(_res["id"].AsInt);
                    ResourceManager.ITEM_RES_CATEGORY category = ResourceManager.JudgeItemCategory(item.id);
                    // For the SOUL category the icon is drawn only when its resource path exists;
                    // otherwise the slot stays empty and the reveal goes on.
                    if (category == ResourceManager.ITEM_RES_CATEGORY.SOUL)
                    {
                        string itemPath = Item.GetItemPath(item);
                        if (!ResourceManager.Instance.IsExist(itemPath))
                        {
                            isLoaded = true;
                            break;
                        }
                    }
                    else
                    {
                        bool loading = true;
                        // Other items need their sprite sheet bundle first, and the callback
                        // clears loading. If the icon sprite is still missing afterwards, the slot
                        // is also left empty.
                        ResourceManager.Instance.GetAssetBundle(ResourceManager.GetItemAssetPath(item.id), AssetType.SPRITESHEET, false,
                            (UnityEngine.Object _ab) => {
                                loading = false;
                            });

                        while (loading)
                        {
                            yield return null;
                        }

                        Sprite spriteItem = ResourceManager.Instance.FetchItemIcon(item.id);
                        if (spriteItem == null)
                        {
                            isLoaded = true;
                            break;
                        }
                    }
                {
                    // Both item paths reach this block when their resource is present. Old icons
                    // are removed first, so only the current result remains under the emit point.
                    foreach (Transform child in itemEmmitPosition)
                    {
                        Destroy(child.gameObject);
                    }

                    var itemIcon = ItemHelper.CreateIcon(item, ItemIcon.DefineParts.NONE, false);
                    yield return null;

                    while (itemIcon.isLoading)
                    {
                        yield return null;
                    }

                    itemIcon.ChangeScale(1.5f);
                    itemIcon.transform.SetParent(itemEmmitPosition.transform, false);

                    isLoaded = true;

                    break;
                }
                case 8:
                    // Equipment is fetched by the result's sequence_id, not by id.
                    equipment = GameManager.Instance.equipmentHolder.Get(_res["sequence_id"].AsInt);

                    foreach (Transform child in equipmentEmitPosition)
                    {
                        Destroy(child.gameObject);
                    }

                    var equipmentIcon = EquipmentHelper.CreateLargeIcon(equipment, EquipmentLargeIcon.DefineParts.NONE, true);
                    yield return null;

                    while (equipmentIcon.isLoading)
                    {
                        yield return null;
                    }

                    equipmentIcon.transform.SetParent (equipmentEmitPosition, false);
                    isLoaded = true;
                    break;
                default:
                    // Unknown types show no content and go straight to the reveal.
                    isLoaded = true;
                    break;
            }

            while (!isLoaded)
            {
                yield return null;
            }

            // The slot for the type is turned on only now, after loading, and
            // colorSetter.GetImages runs after the new icon is in place.
            SetContentImagesActive (true, _res["type"].AsInt);
            colorSetter.GetImages ();

            resultAnim.SetInteger ("State", 1);

            yield return null;

            newEffect.gameObject.SetActive(_res["is_new"].AsBool);

            PlayEffectRareJingleSound (_res ["rarity"].AsInt);

            // 演出開始
            SetWaitSec(1f);
            // This first one-second pause passes false, so the skip button cannot shorten it.
            while (IsWait(false))
            {
                yield return null;
            }

            // charaDispose is shared by the white-fade callback and the end of Effect. Whichever
            // runs first calls it and sets it to null, so the character is disposed once.
            Action charaDispose = () =>
            {
                _effection.CharacterDispose(false);
            };

            switch (_res["type"].AsInt)
            {
                case 4:

                    {
                        // CreateCharacter returns a completion check that is polled each frame
                        // until the 3D character is ready.
                        var isComplete = _effection.CreateCharacter(chara);
                        while (!isComplete())
                        {
                            yield return null;
                        }

                        _effection.CharacterAnimation(CharacterConst.CharacterState.WIN);
                        SoundPlayer.Instance.PlayCharacterVoice(chara.characterId, CharacterConst.VoiceType.CHARA_GET, false, null);
                        ShowStars (chara.star);

                        yield return null;

                        resultAnim.SetInteger ("State", 2);

                        // 新規獲得の場合はここで終了
                        if (_res["is_new"].AsBool)
                        {
                            break;
                        }

                        // ソウル獲得
                        var soulItem = GameManager.Instance.itemHolder.Get(chara.GetEvolutionItemId());
                        // For a character already owned, the soul item from GetEvolutionItemId is
                        // shown. Its icon starts loading here so that the skippable two-second
                        // wait below also covers the load.
                        var soulItemIcon = ItemHelper.CreateIcon(soulItem, ItemIcon.DefineParts.NONE);

                        SetWaitSec(2f);
                        // Even when skipped, the loop keeps running until the soul icon has
                        // finished loading.
                        while (IsWait(true) || soulItemIcon.isLoading)
                        {
                            yield return null;
                        }

                        foreach (Transform child in soulIconEmmiter)
                        {
                            Destroy(child.gameObject);
                        }

                        soulItemIcon.transform.SetParent(soulIconEmmiter, false);

                        int convertAmount = chara.GetConvertSoulAmount();;
                        // Amounts under 10 use twoDigitSoulNum alone for the ones digit. From 10
                        // up, oneDigitSoulNum shows the ones and twoDigitSoulNum the tens, so 23
                        // shows 2 and 3, while 7 shows only 7.
                        if(convertAmount < 10)
                        {
                            oneDigitSoulNum.gameObject.SetActive(false);
                            twoDigitSoulNum.Change(convertAmount % 10, true);
                        }
                        else
                        {

                            oneDigitSoulNum.gameObject.SetActive(true);
                            oneDigitSoulNum.Change(convertAmount % 10, true);
                            twoDigitSoulNum.Change(convertAmount / 10, true);
                        }

                        resultAnim.SetInteger ("State", 3);

                        // The fade to white starts only when a character actor exists, and the
                        // fade's callback disposes the character.
                        if(_effection.characterActor != null)
                        {
                            var characterView = _effection.characterActor.view as CharacterBaseView;
                            characterView.OnFadeWhite(0.7f, () => {
                                // エフェクト終了処理
                                if (charaDispose != null)
                                {
                                    charaDispose();
                                    charaDispose = null;
                                }
                            }
                            );
                        }
                    }

                    break;
                case 3:
                    ShowStars (0);
                    break;
                case 8:
                    ShowStars (equipment.star);
                    break;
                default:
                    break;
            }

            // The closing 2.7-second pause is skippable; at 60 frames per second it lasts about
            // 162 frames.
            SetWaitSec(2.7f);
            while (IsWait(true))
            {
                yield return null;
            }

            // skipFlag is cleared again so that a press during this result does not skip pauses of
            // the next one.
            skipFlag = false;

            // エフェクト終了処理
            if (charaDispose != null)
            {
                charaDispose();
                charaDispose = null;
            }
        }

        /// <summary>
        /// All three slots are hidden first, so at most one is visible. Passing false leaves them
        /// all hidden, and so does an unknown type.
        /// </summary>
        private void SetContentImagesActive(bool _isActive, int _contentType)
        {
            charaImage.gameObject.SetActive (false);
            equipmentEmitPosition.gameObject.SetActive (false);
            itemEmmitPosition.gameObject.SetActive (false);

            if (!_isActive) {
                return;
            }

            switch (_contentType)
            {
                case 4:
                    charaImage.gameObject.SetActive (true);
                    break;
                case 3:
                    itemEmmitPosition.gameObject.SetActive (true);
                    break;
                case 8:
                    equipmentEmitPosition.gameObject.SetActive (true);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Shows the first _starAmount of starsGrid's five children and hides the rest, turning
        /// each shown star's chara_evolution_star_add child off and back on. For 3, children 0 to 2
        /// are shown and 3 and 4 are hidden; 0 hides all five. starsGrid needs at least five
        /// children.
        /// </summary>
        private void ShowStars(int _starAmount)
        {
            for (int i = 0; i < 5; i++) {
                Transform starTransform = starsGrid.GetChild (i);
                int starIndex = i + 1;

                starTransform.gameObject.SetActive (true);

                if (starIndex < _starAmount) {
                    starTransform.Find ("chara_evolution_star_add").gameObject.SetActive (false);
                    starTransform.Find ("chara_evolution_star_add").gameObject.SetActive (true);
                } else if (starIndex == _starAmount) {
                    starTransform.Find ("chara_evolution_star_add").gameObject.SetActive (false);
                    starTransform.Find ("chara_evolution_star_add").gameObject.SetActive (true);
                } else {
                    starTransform.gameObject.SetActive (false);
                }
            }
        }

        private void ShowRareTextDisable()
        {
            foreach (Transform ralityEffectTransform in ralityEffect) {
                ralityEffectTransform.gameObject.SetActive (false);
            }
        }

        /// <summary>
        /// R and HR need an exact rarity match, while every rarity at or above SR takes the SR
        /// effect and jingle. A rarity matching none of these plays nothing.
        /// </summary>
        private void PlayEffectRareJingleSound(int _rarity)
        {
            if (GachaUIView.RARITY_R == _rarity) {
                m_RalityREffect.SetActive(true);

                // シャキーン・・・R
                SoundPlayer.Instance.PlaySE (
                    SoundPlayer.SE.GACHA_JINGLE01,
                    this.gameObject
                );
            }
            else if (GachaUIView.RARITY_HR == _rarity) {
                m_RalityHREffect.SetActive(true);

                // ドーーン！そしてキラキラ・・・HR
                SoundPlayer.Instance.PlaySE (
                    SoundPlayer.SE.GACHA_JINGLE02,
                    this.gameObject
                );
            }
            else if (GachaUIView.RARITY_SR <= _rarity) {
                m_RalitySREffect.SetActive(true);

                //				ファンファーレが鳴って人々に歓声があがる・・・SR＋
                SoundPlayer.Instance.PlaySE (
                    SoundPlayer.SE.GACHA_JINGLE03,
                    this.gameObject
                );
            }
        }

        /// <summary>
        /// スキップボタンの処理
        /// </summary>
        private void OnSkip()
        {
            skipFlag = true;
        }

        // 以下簡易ウェイト
        private float currentWaitSec;

        /// <summary>
        /// Starts the countdown that IsWait drains. Only one wait runs at a time, since every
        /// caller shares currentWaitSec.
        /// </summary>
        private void SetWaitSec(float _waitSec)
        {
            currentWaitSec = _waitSec;
        }

        /// <summary>
        /// Meant to be polled once per frame: each call subtracts Time.deltaTime and returns true
        /// while time remains. A skippable call with skipFlag set zeroes the countdown at once, and
        /// a countdown of zero always reads as finished. From 0.25 with 0.1-second frames, the
        /// first two calls leave 0.15 and 0.05 and return true; the third goes below zero, is
        /// clamped to 0 and returns false.
        /// </summary>
        private bool IsWait(bool _skipable = false)
        {
            if(_skipable && skipFlag)
            {
                currentWaitSec = 0f;
                return false;
            }

            if(currentWaitSec == 0f)
            {
                return false;
            }

            currentWaitSec -= Time.deltaTime;

            if(currentWaitSec <= 0f)
            {
                currentWaitSec = 0f;
                return false;
            }

            return true;
        }
    }
}
