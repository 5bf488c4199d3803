/*
 * Fills and drives the detail panel for one quest picked on the map. SetupDetail clears the
 * previous icons and stars, builds enemy and item icons, and sizes the frame by whether the quest
 * is large. It then calls UpdateRaidAndChanceNum, which sets raidNum and the ready flag that the
 * button handlers read later. StartRaid and StartRaidSeveralTimes both pass through _StartRaid to
 * a confirm popup whose callback runs RaidProcess, while PlusRaidNum and MinusRaidNum step raidNum
 * within its caps. QuestStart checks ready and stamina before swapping the map and detail views
 * for party formation. SetupDetail must run before any handler, because all of them read
 * questInformation and questMaps.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Saga
{
    public class QuestDetailUIView : MonoBehaviour
    {
        [SerializeField]
        private QuestMapMain main;
        [SerializeField]
        private Transform transformUIRoot;
        [SerializeField]
        private RectTransform rectFrame;
        [SerializeField]
        private GameObject star;
        [SerializeField]
        private GameObject[] ClearStars;
        [SerializeField]
        private Transform enemies;
        [SerializeField]
        private Transform items;
        [SerializeField]
        private Text titleText;
        [SerializeField]
        private Text detailText;
        [SerializeField]
        private Text staminaText;
        [SerializeField]
        private Text raidTicketText;
        [SerializeField]
        private Text chancesLeftLabelText;
        [SerializeField]
        private Text chancesLeftText;
        [SerializeField]
        private Text raidSeveralTimesButtonText;
        [SerializeField]
        private GameObject raidArea;
        [SerializeField]
        private GameObject[] raidExButtons;
        [SerializeField]
        private GameObject partyFormation;
        [SerializeField]
        private GameObject questMap;
        [SerializeField]
        private GameObject questDetail;
        [SerializeField]
        private ToggleDisableButton tdButton;
        [SerializeField]
        private QuestDetailEvent questDetailEvent;

        /// <summary>
        /// Set by UpdateRaidAndChanceNum and false once a large character quest has no chances
        /// left; QuestStart then shows a message instead of opening party formation.
        /// </summary>
        private bool ready = true;

        /// <summary>
        /// Run count for the several-times raid button. UpdateRaidAndChanceNum recomputes it,
        /// PlusRaidNum and MinusRaidNum step it, and MinusRaidNum never lowers it below 1.
        /// </summary>
        private int raidNum;
        /// <summary>
        /// Table name passed to every I18n lookup here for titles, details and button text.
        /// </summary>
        private string i18nName = "quest";

        /// <summary>
        /// Local positions for item icons, 120 units apart along y = -110. PlacementItemsIcon
        /// indexes this list by item order, so there are five slots; for example, the third item
        /// sits at (-75, -110).
        /// </summary>
        private List<Dictionary<string, float>> iconPositions = new List<Dictionary<string, float>>(){
            new Dictionary<string, float>(){{"x", -315f}, {"y", -110f}},
            new Dictionary<string, float>(){{"x", -195f}, {"y", -110f}},
            new Dictionary<string, float>(){{"x", -75f}, {"y", -110f}},
            new Dictionary<string, float>(){{"x", 45f}, {"y", -110f}},
            new Dictionary<string, float>(){{"x", 165f}, {"y", -110f}}
        };
        private QuestMap.QuestInformation questInformation;
        private QuestMaps questMaps;
        private bool raidResultSkip;
        /// <summary>
        /// Holds the running RaidProcess enumerator so that RaidProcess can pass it to
        /// StopCoroutine on its error path.
        /// </summary>
        private IEnumerator routineRaid;

        /// <summary>
        /// Undoes what an earlier SetupDetail built: it hides every clear star while keeping its
        /// parent active, and destroys every enemy and item icon. Unity defers Destroy to the end
        /// of the frame, so the old children still exist while the new icons are added in the same
        /// call.
        /// </summary>
        private void Reset()
        {
            foreach (GameObject s in ClearStars)
            {
                s.SetActive(false);
                s.transform.parent.gameObject.SetActive(true);
            }
            foreach (Transform t in enemies.transform)
            {
                Destroy(t.gameObject);
            }
            foreach (Transform t in items.transform)
            {
                Destroy(t.gameObject);
            }
        }

        public void SetupDetail(QuestMap.QuestInformation _questInformation)
        {
            this.Reset();
            this.questInformation = _questInformation;
            this.questMaps = questInformation.questMap.questMaps;

            this.PlacementEnemiesIcon(questInformation.GetEnemies());
            this.PlacementItemsIcon(questInformation.GetItems());

            // Large quests light one clear star per earned star and use a 580-high frame moved
            // down 20; other quests use a 495-high frame at 0 and get no detail text.
            // questInformation.star indexes ClearStars, so it must not exceed that array's length.
            if (questInformation.large)
            {
                for (int i = 0; i < questInformation.star; i++)
                {
                    ClearStars[i].SetActive(true);
                }
                star.gameObject.SetActive(true);
                rectFrame.sizeDelta = new Vector2(rectFrame.sizeDelta.x, 580);
                rectFrame.localPosition = new Vector2(rectFrame.localPosition.x, -20);
            }
            else
            {
                star.gameObject.SetActive(false);
                rectFrame.sizeDelta = new Vector2(rectFrame.sizeDelta.x, 495);
                rectFrame.localPosition = new Vector2(rectFrame.localPosition.x, 0);
            }
            // The title key is "title_" plus the quest id; QuestStart uses the same key for the
            // party formation title.
            titleText.text = I18n.Instance.t("title_" + questInformation.questId, i18nName);
            staminaText.text = questInformation.spendStamina.ToString();
            // Must follow the assignment of questInformation and questMaps, since it reads both.
            this.UpdateRaidAndChanceNum();
            var detailMessage = (questInformation.large) ? I18n.Instance.t("detail_" + questInformation.questId, i18nName) : string.Empty;
            detailText.text = detailMessage;
        }
        
        /// <summary>
        /// Reads the held amount of item 19001 into raidNum and the raidTicketText label. The raid
        /// area is shown only when that amount is positive and the quest has 3 stars. raidNum is
        /// then capped by the runs that stamina allows and by QUEST_RAID_CHANCES_LEFT_DEFAULT.
        /// Example: 10 held, stamina 45 and cost 10 give min(45/10, 10) = 4, which is then checked
        /// against the default cap.
        /// </summary>
        private void UpdateRaidAndChanceNum()
        {
            this.raidNum = GameManager.Instance.itemHolder.Get(19001).amount;
            raidTicketText.text = "X " + raidNum.ToString();

            var enableRaid = raidNum > 0 && questInformation.star == 3;
            raidArea.SetActive(enableRaid);

            if (enableRaid && questInformation.spendStamina != 0)
            {
                // Integer division rounds down. Math.Max keeps at least one run even when stamina
                // covers none, because _StartRaid checks stamina again before raiding.
                this.raidNum = Math.Max(Math.Min(GameManager.GetPlayer().stamina / questInformation.spendStamina, raidNum), 1);
                if (raidNum > GameManager.Instance.master.CommonMaster.Data.QUEST_RAID_CHANCES_LEFT_DEFAULT)
                {
                    raidNum = GameManager.Instance.master.CommonMaster.Data.QUEST_RAID_CHANCES_LEFT_DEFAULT;
                }
            }

            // This local shadows the field. It stays true unless the chance count below runs out,
            // and it is copied to the field at the end.
            var ready = true;
            // The chances counter appears only for large quests on a character quest map.
            var visible = this.questMaps.IsCharacterQuest() && this.questInformation.large;
            this.chancesLeftText.gameObject.SetActive(visible);
            this.chancesLeftLabelText.gameObject.SetActive(visible);
            if (visible)
            {
                // Example: with a max of 3 and 1 play, left is 2, the label reads "2/3" and
                // raidNum is capped at 2. With left at 0, ready becomes false and raidNum becomes
                // 1 through Math.Max.
                var left = GameManager.Instance.master.CommonMaster.Data.QUEST_CHANCES_LEFT_MAX - this.questInformation.playCount;
                this.chancesLeftText.text = string.Format("{0}/{1}", left, GameManager.Instance.master.CommonMaster.Data.QUEST_CHANCES_LEFT_MAX);
                ready = left >= 1;
                this.raidNum = Math.Max(Math.Min(left, raidNum), 1);
            }
            // The start toggle and the raid area both follow ready, so when chances run out
            // raiding is hidden even if items are held and the quest has 3 stars.
            this.tdButton.SetActive(ready);
            this.raidArea.SetActive(ready && enableRaid);
            this.ready = ready;
            this.ChangeRaidSeveralTimesText();
        }

        /// <summary>
        /// Creates one icon per enemy under the enemies transform. The first entry gets the boss
        /// mark, a 130 layout size and scale 1.3; every later entry gets 100 and scale 1. A
        /// LayoutElement is added so the parent layout uses these sizes.
        /// </summary>
        private void PlacementEnemiesIcon(List<QuestMap.QuestInformation.Enemy> _enemiesData)
        {
            var index = 0;
            foreach (var enemyInformation in _enemiesData)
            {
                var character = Character.Create(enemyInformation.parameters);

                var definePartsIcon = CharacterRawIcon.DefineParts.BATTLE_ICON;
                if (index == 0) definePartsIcon = definePartsIcon | CharacterRawIcon.DefineParts.BOSS_MARK;

                // enemyData is declared inside the loop, so each click handler captures its own
                // enemy's enemy_id, level and star.
                var enemyData = enemyInformation.parameters;
                var icon = CharacterHelper.CreateIcon(character, definePartsIcon, delegate(Character _chara){ 
                    var enemy = new Enemy();
                    enemy.ShowInformation(enemyData["enemy_id"].ToInt(), enemyData["level"].ToInt(), enemyData["star"].ToInt());
                }, false);
                icon.ChangeScale(1.4f);
                icon.transform.SetParent(this.enemies, false);
                var element = icon.gameObject.AddComponent<LayoutElement>();
                if (index == 0)
                {
                    element.minWidth = 130;
                    element.minHeight = 130;
                    icon.ChangeScale(new Vector2(1.3f, 1.3f));
                }
                else
                {
                    element.minWidth = 100;
                    element.minHeight = 100;
                    icon.ChangeScale(new Vector2(1f, 1f));
                }
                index++;
            }
        }

        /// <summary>
        /// Places each item at the iconPositions slot with the same index, which allows at most
        /// five items. Each Item is created with quantity 1 for display, and clicks go to
        /// NotifyClickedItemIcon.
        /// </summary>
        private void PlacementItemsIcon(List<int> _itemsData)
        {
            int index = 0;
            foreach (int itemId in _itemsData)
            {
                Item item = Item.Create(itemId, 1);
                var icon = ItemHelper.CreateIcon(item, ItemIcon.DefineParts.FRAME, this.NotifyClickedItemIcon, false);
                icon.transform.SetParent(this.items, false);
                icon.transform.localPosition = new Vector2(iconPositions[index]["x"], iconPositions[index]["y"]);
                index++;
            }

        }

        /// <summary>
        /// Orb-and-core items go through a coroutine that waits for their popup to initialize.
        /// Every other category queues a delegate that builds an ItemInformationPopup under UIRoot
        /// when PopupManager runs it. UIRoot is looked up by name on each click.
        /// </summary>
        public void NotifyClickedItemIcon(Item _item)
        {
            Transform UIRoot = GameObject.Find("UIRoot").transform;

            if (_item.category.Equals(ItemConst.Category.ORB_AND_CORE))
            {
                StartCoroutine(ShowOrbPopupCoroutine(_item));
            }
            else
            {
                PopupManager.Instance.AddImmediately(delegate{
                    var popup = ItemInformationPopup.Show(570, 620);
                    popup.transform.SetParent(UIRoot.transform, false);
                    popup.SetContents(_item, null);
                    SoundPlayer.Instance.PlayButtonOK();
                    return popup.gameObject;
                });
            }
        }

        /// <summary>
        /// Builds the orb popup under UIRoot straight away and polls isInitialized once per frame
        /// behind the loading screen. Only then does it hand the finished popup to PopupManager and
        /// hide loading.
        /// </summary>
        IEnumerator ShowOrbPopupCoroutine(Item _item)
        {
            LoadingManager.Instance.ShowLoading();
            Transform UIRoot = GameObject.Find("UIRoot").transform;
            OrbInformationPopup popup = OrbInformationPopup.Show(570, 620);
            popup.SetContents(_item);
            popup.transform.SetParent(UIRoot.transform, false);
            SoundPlayer.Instance.PlayButtonOK();
            while(popup.isInitialized == false) yield return null;

            PopupManager.Instance.AddImmediately(delegate{
                return popup.gameObject;
            });
            LoadingManager.Instance.HideLoading();
            yield break;
        }

        /// <summary>
        /// The stamina needed is spendStamina times _num; for example, 3 runs at 10 stamina need
        /// 30. If stamina is short, a stamina recommend popup is shown. Otherwise a confirm popup
        /// shows the run count and total cost, and its callback starts RaidProcess, storing the
        /// enumerator in routineRaid.
        /// </summary>
        private void _StartRaid(int _num) {
            if (questInformation.spendStamina * _num > Saga.GameManager.GetPlayer().stamina)
            {
                RecommendPopup popup = RecommendPopup.Show(600, 350);
                popup.SetContents(RecommendPopup.Type.STAMINA_NOT_ENOUGH);
                popup.SetTransformParent(transformUIRoot);
            }
            else
            {
                ConfirmRaidPopup popup = ConfirmRaidPopup.Show();
                popup.SetContents(_num, questInformation.spendStamina * _num, delegate {
                    this.routineRaid = RaidProcess(_num);
                    StartCoroutine(this.routineRaid);
                });
                popup.transform.SetParent(this.transformUIRoot, false);
            }
        }

        /// <summary>
        /// Asks Quest to raid and polls its waiting flag each frame behind the loading screen. On
        /// error it hides loading, shows the stamina popup only for state 202, and ends. On success
        /// it adds the play count and refreshes the counts before queuing the result popup, then
        /// shows the conversion list.
        /// </summary>
        IEnumerator RaidProcess(int _amount)
        {
            SoundPlayer.Instance.PlayButtonOK();
            LoadingManager.Instance.ShowLoading();

            Saga.GameManager.GetPlayer().SetPlayerParameterBeforeLevelUp();
            Quest.Instance.Raid(_amount);
            while(Quest.Instance.waiting) yield return null;
            if (Quest.Instance.isError)
            {
                LoadingManager.Instance.HideLoading();

                int state = Quest.Instance.state;
                if (state == 202)
                {
                    RecommendPopup popup = RecommendPopup.Show(600, 350);
                    popup.SetContents(RecommendPopup.Type.STAMINA_NOT_ENOUGH);
                    popup.SetTransformParent(transformUIRoot);
                }
                StopCoroutine(this.routineRaid);
                yield break;
            }

            this.questInformation.AddPlayCount(_amount);
            // Must follow AddPlayCount, because it re-reads playCount and the held item amount to
            // recompute raidNum, ready and the labels.
            this.UpdateRaidAndChanceNum();
            PopupManager.Instance.AddImmediately(delegate{
                var popup = RaidResultPopup.Show(660, 635);
                popup.SetContents(Quest.Instance.GetRaidResult(), this.main);
                popup.transform.SetParent(this.transformUIRoot, false);
                return popup.gameObject;
            });
            Saga.GameManager.GetConvertResourceInfo().ShowConvertList();

            LoadingManager.Instance.HideLoading();
        }

        public void StartRaid()
        {
            SoundPlayer.Instance.PlayButtonOK();
            this._StartRaid(1);
        }

        public void StartRaidSeveralTimes()
        {
            SoundPlayer.Instance.PlayButtonOK();
            // Uses the raidNum last set by UpdateRaidAndChanceNum or the plus and minus buttons.
            this._StartRaid(raidNum);
        }

        private void ChangeRaidSeveralTimesText()
        {
            // The localized format string receives raidNum as its {0} argument.
            this.raidSeveralTimesButtonText.text = string.Format(I18n.Instance.t("use_speed_ticket_with_num", i18nName), this.raidNum);
        }

        /// <summary>
        /// Raises raidNum by one only while it is below the held item amount. It undoes the step if
        /// raidNum passes QUEST_RAID_CHANCES_LEFT_MAX, the runs that stamina allows, or the
        /// remaining chances of a large character quest. Each rejection plays the cancel sound and
        /// stops questDetailEvent. Example: stamina 25, cost 10 and raidNum 2 give 3, which exceeds
        /// 25/10 = 2, so raidNum is set back to 2.
        /// </summary>
        public void PlusRaidNum()
        {
            if (raidNum < GameManager.Instance.itemHolder.Get(19001).amount)
            {
                raidNum++;
                if (raidNum > GameManager.Instance.master.CommonMaster.Data.QUEST_RAID_CHANCES_LEFT_MAX)
                {
                    this.raidNum = GameManager.Instance.master.CommonMaster.Data.QUEST_RAID_CHANCES_LEFT_MAX;
                    SoundPlayer.Instance.PlayButtonCancel();
                    this.questDetailEvent.Stop();
                    return;
                }
                // Divides by spendStamina, so a quest costing zero stamina skips this cap.
                if (questInformation.spendStamina != 0 && raidNum > Saga.GameManager.GetPlayer().stamina / questInformation.spendStamina)
                {
                    // Math.Max keeps raidNum at 1 or more when stamina covers no full run.
                    this.raidNum = Math.Max(Saga.GameManager.GetPlayer().stamina / questInformation.spendStamina, 1);
                    ChangeRaidSeveralTimesText();
                    SoundPlayer.Instance.PlayButtonCancel();
                    this.questDetailEvent.Stop();
                    return;
                }
                if (this.questMaps.IsCharacterQuest() && this.questInformation.large)
                {
                    // Same remaining-chances formula as UpdateRaidAndChanceNum.
                    var left = GameManager.Instance.master.CommonMaster.Data.QUEST_CHANCES_LEFT_MAX - this.questInformation.playCount;
                    if (left < this.raidNum)
                    {
                        this.raidNum = left;
                        SoundPlayer.Instance.PlayButtonCancel();
                        this.questDetailEvent.Stop();
                        return;
                    }
                }
                SoundPlayer.Instance.PlayButtonOK();
                ChangeRaidSeveralTimesText();
            }
            else
            {
                SoundPlayer.Instance.PlayButtonCancel();
                this.questDetailEvent.Stop();
            }
        }
        public void MinusRaidNum()
        {
            // 1 is the lower bound; a press at 1 plays cancel and stops questDetailEvent instead.
            if (raidNum > 1)
            {
                SoundPlayer.Instance.PlayButtonOK();
                raidNum--;
                ChangeRaidSeveralTimesText();
            }
            else
            {
                SoundPlayer.Instance.PlayButtonCancel();
                this.questDetailEvent.Stop();
            }
        }

        /// <summary>
        /// The OK sound plays before the checks, so rejected presses also make it. The method
        /// blocks when ready is false and then checks stamina for a single run. Otherwise it opens
        /// party formation for party 1 with the quest title, and its close action restores the map
        /// and detail views.
        /// </summary>
        public void QuestStart()
        {
            SoundPlayer.Instance.PlayButtonOK();
            if (!this.ready)
            {
                MessageBox.Show(I18n.Instance.t("cannot_play_by_max_count", "quest"));
                return;
            }
            if (questInformation.spendStamina > Saga.GameManager.GetPlayer().stamina)
            {
                RecommendPopup popup = RecommendPopup.Show(600, 350);
                popup.SetContents(RecommendPopup.Type.STAMINA_NOT_ENOUGH);
                popup.SetTransformParent(transformUIRoot);
            }
            else
            {
                var partyFormationController = partyFormation.GetComponent<PartyFormation>();
                if (partyFormationController != null)
                {
                    partyFormation.SetActive(true);
                    partyFormationController.SetTitleText(I18n.Instance.t("title_" + questInformation.questId, i18nName));
                    partyFormationController.PartyId = 1;
                    partyFormationController.SetCloseAction(delegate { EnablePartyFormation(false); });
                    EnablePartyFormation(true);
                }

            }
        }

        /// <summary>
        /// Party formation and the map and detail views are shown exclusively: turning one side on
        /// turns the other off.
        /// </summary>
        protected void EnablePartyFormation(bool _bool)
        {
            partyFormation.SetActive(_bool);
            questMap.SetActive(!_bool);
            questDetail.SetActive(!_bool);
        }
    }
}
