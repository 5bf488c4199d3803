/*
 * Runs the guild scene and decides which single panel it shows. Awake reads the scene's load data
 * for a guild id, and Initialize starts a coroutine. That coroutine polls the shared Guild model's
 * waiting flag after each server call, waits for text tables and a sprite sheet, and then opens
 * the player's own guild, another guild or the recommendation panel. Every panel switch goes
 * through Display, which keeps a back stack in prevStates that PressBackButton reads. Join, cancel
 * and leave flows each pass through popups and then a coroutine that reads guild.state as the
 * result code. Several of these flows end by calling Initialize again to rebuild the screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Saga;

namespace Saga
{
    public class GuildMain : SceneMainBase
    {
        /// <summary>
        /// Identifies which panel is open. NONE hides every panel, and SEARCH_RECOMMEND opens the
        /// same search panel as SEARCH.
        /// </summary>
        public enum State {
            NONE,
            INFORMATION,
            OTHER_INFORMATION,
            RECOMMEND,
            GENERATE,
            SEARCH,
            SEARCH_RECOMMEND,
            DETAIL,
            MANAGE,
        }

        /// <summary>
        /// Panel roots that Display switches. It deactivates all six first, so at most one is
        /// active at a time.
        /// </summary>
        [SerializeField]
        private GameObject goInformation;

        [SerializeField]
        private GameObject goRecommend;

        [SerializeField]
        private GameObject goGenerate;

        [SerializeField]
        private GameObject goDetail;

        [SerializeField]
        private GameObject goSearch;

        [SerializeField]
        private GameObject goManage;

        /// <summary>
        /// Header buttons that EnableButtons shows or hides together. The search button is also
        /// hidden on its own while a search panel is open.
        /// </summary>
        [SerializeField]
        private GameObject goBtnSearch;

        [SerializeField]
        private GameObject goBtnShop;

        [SerializeField]
        private GameObject goBtnHelp;

        [SerializeField]
        private Image background;

        /// <summary>
        /// Panel views. The Show methods pass each one its data right after Display activates its
        /// root object.
        /// </summary>
        [SerializeField]
        private GuildInformationUIView information;

        [SerializeField]
        private GuildRecommendUIView recommend;

        [SerializeField]
        private GuildGenerateUIView guildGenerate;

        [SerializeField]
        private GuildDetailUIView detail;

        [SerializeField]
        private GuildSearchUIView search;

        [SerializeField]
        private GuildManageUIView manage;

        /// <summary>
        /// These images get their sprites from the guild sprite sheet. They stay fully transparent
        /// until that sheet has loaded.
        /// </summary>
        [SerializeField]
        private Image imageButtonManagement;

        [SerializeField]
        private Image imageButtonInformation;

        [SerializeField]
        private Image imageButtonSearch;

        [SerializeField]
        private Image imageRecommendBalloon;

        [SerializeField]
        private Image imageHeader;
        
        /// <summary>
        /// Back stack of earlier states, with the most recent at index 0. Display pushes to it,
        /// pops from it and clears it whenever the recommendation panel opens.
        /// </summary>
        private List<State> prevStates = new List<GuildMain.State>();
        /// <summary>
        /// Ids of guilds the player has pending join requests with, rebuilt from enrollGuilds each
        /// time. A non-empty list makes an AUTO join ask for confirmation, and it marks matching
        /// guild data as already requested.
        /// </summary>
        public List<int> enrollGuildIds = new List<int>();
        public List<GuildData> enrollGuilds = new List<GuildData>();

        /// <summary>
        /// Set only when the scene was opened with "inviteGuildId". Any non-null value lets
        /// CheckJoinRequest go on for invite-only guilds. JoinRequestCoroutine sends 1 as the flag
        /// only when this id equals the target guild's id.
        /// </summary>
        public int? inviteGuildId { get; private set; }

        /// <summary>
        /// Null until the first Display call after each initialization. Display pushes a non-null
        /// value onto prevStates before replacing it.
        /// </summary>
        public State? state = null;
        private Guild guild;

        /// <summary>
        /// Holds the running JoinRequestCoroutine so that popup callbacks can stop it before
        /// starting a follow-up flow.
        /// </summary>
        private System.Collections.IEnumerator coroutine;

        /// <summary>
        /// Marks whether the first panel has already faded the screen in. After that, panels only
        /// hide the loading indicator.
        /// </summary>
        private bool finishInitializeFade;

        public override string GetTutorialName()
        {
            return "guild";
        }

        /// <summary>
        /// "guildId" takes priority over "inviteGuildId". For example, load data {inviteGuildId:
        /// 42} gives guildId 42 and inviteGuildId 42, while {guildId: 42} leaves inviteGuildId
        /// null. With no load data, the recommendation or own-guild panel is shown.
        /// </summary>
        protected override void Awake() {
            base.Awake();

            int? guildId = null;
            var loadData = SceneManager.Instance.LoadSceneData(SceneId) as Dictionary<string, object>;
            inviteGuildId = null;
            if (loadData != null)
            {
                if (loadData.ContainsKey("guildId")) guildId = loadData["guildId"].ToInt();
                else if (loadData.ContainsKey("inviteGuildId"))
                {
                    guildId = loadData["inviteGuildId"].ToInt();
                    inviteGuildId = guildId;
                }
            }

            var bgPath = "Additional/Images/Backgrounds/bg_guild";
            // Runs once the bundle is available. The null check skips the sprite assignment if the
            // image reference is missing or destroyed by then, and the alpha is raised to 1 only
            // after the sprite is set.
            ResourceManager.Instance.GetAssetBundle(bgPath, AssetType.SPRITE, false, (_res) => {
                if(background != null)
                {
                    background.sprite = ResourceManager.Instance.Fetch<Sprite>(bgPath);
                    background.color = new Color(1f, 1f, 1f, 1f);
                }
            });

            Initialize(guildId);

            SoundPlayer.Instance.SetBGM(SoundPlayer.BGM.GUILD);
        }

        /// <summary>
        /// Rebuilds the whole screen from fresh server data. The enroll lists are cleared before
        /// the coroutine refills them, so stale pending requests are not used meanwhile. Callers
        /// run it again after a join, a leave or a master change.
        /// </summary>
        public void Initialize(int? _guildId = null) {
            guild = GameManager.GetGuild();
            enrollGuildIds = new List<int>();
            enrollGuilds = new List<GuildData>();
            StartCoroutine(InitializeCoroutine(_guildId));
        }

        /// <summary>
        /// Steps must stay in this order. Guild data must be loaded before the pending requests,
        /// and both must be ready before a panel is chosen, because ShowOtherInformation reads
        /// enrollGuildIds and the branch below reads playerGuild.
        /// </summary>
        private IEnumerator InitializeCoroutine(int? _guildId) {
            // Load文字
            if (!I18n.Instance.IsLoaded("guild")) {
                I18n.Instance.Load("guild");
            }

            if (!I18n.Instance.IsLoaded("error")) {
                I18n.Instance.Load("error");
            }


            // ギルド情報取得
            guild.Initialize();
            // The Guild model keeps waiting true while a request is in flight. Each loop pass
            // yields one frame until the response arrives.
            while (guild.waiting) {
                yield return null;
            }

            // 加入申請中のギルド取得
            GetEnrollGuilds();
            while (guild.waiting) {
                yield return null;
            }

            // Clearing state and the stack makes a re-initialization start without history.
            // Otherwise the first Display would push the panel that was shown before.
            state = null;
            prevStates = new List<GuildMain.State>();
            var waitSetImage = false;

            // Hidden with alpha 0 so that no empty or outdated sprite shows while the sheet loads.
            imageButtonManagement.color = new Color(1f, 1f, 1f, 0f);
            imageButtonManagement.color = new Color(1f, 1f, 1f, 0f);

            imageButtonInformation.color = new Color(1f, 1f, 1f, 0f);

            imageButtonSearch.color = new Color(1f, 1f, 1f, 0f);

            imageRecommendBalloon.color = new Color(1f, 1f, 1f, 0f);

            imageHeader.color = new Color(1f, 1f, 1f, 0f);

            string assetPath = ResourceManager.GetGuildAssetPath();
            // Despite its name, waitSetImage becomes true only here, after all five sprites are
            // assigned and made opaque. The loop below waits on it.
            ResourceManager.Instance.GetAssetBundle(assetPath, AssetType.SPRITESHEET, true, (_pathes) => {

                imageButtonManagement.sprite = ResourceManager.Instance.FetchGuildSprite("btn_management");
                imageButtonInformation.sprite = ResourceManager.Instance.FetchGuildSprite("btn_information");
                imageButtonSearch.sprite = ResourceManager.Instance.FetchGuildSprite("icon_guildsearch");
                imageRecommendBalloon.sprite = ResourceManager.Instance.FetchGuildSprite("fukidashi");
                imageHeader.sprite = ResourceManager.Instance.FetchGuildSprite("guild_signboard");

                imageButtonManagement.color = new Color(1f, 1f, 1f, 1f);
                imageButtonManagement.color = new Color(1f, 1f, 1f, 1f);

                imageButtonInformation.color = new Color(1f, 1f, 1f, 1f);

                imageButtonSearch.color = new Color(1f, 1f, 1f, 1f);

                imageRecommendBalloon.color = new Color(1f, 1f, 1f, 1f);

                imageHeader.color = new Color(1f, 1f, 1f, 1f);
                waitSetImage = true;
            });

            // readyForStart is inherited from the base scene class. The panel is chosen only when
            // that flag is set, both text tables are loaded and the sprites are in place.
            while (!readyForStart || !I18n.Instance.IsLoaded("guild") 
                   || !I18n.Instance.IsLoaded("error") || !waitSetImage) {
                yield return null;
            }

            // The own guild opens when no id was requested or the requested id is the player's
            // guild. For example, a member of guild 5 opening guild 9 falls through to
            // ShowOtherInformation(9). A player without a guild always falls through.
            if (guild.playerGuild != null) {
                if (!_guildId.HasValue || 
                    (guild.playerGuild.guildId == _guildId.Value && _guildId.HasValue))
                {
                    // ギルド加入
                    ShowInformation();

                    // The master-change prompt appears at most once per calendar day. A stored
                    // date earlier than today, or no stored date at all, shows it.
                    if(guild.playerGuild.needChangeMaster)
                    {
                        bool isPopup = true;
                        var dateTime = EncryptedPlayerPrefs.GetString("change_master_popup_flag", string.Empty);
                        if (dateTime != string.Empty)
                        {
                            var dt = System.DateTime.Parse(dateTime);
                            isPopup = dt < System.DateTime.Today;
                        }

                        if (isPopup == true)
                        {
                            var popup = ChangeGuildMasterPopup.Show(650f, 400f);
                            popup.transform.SetParent(this.transform, false);
                            popup.SetOnOKAction(
                                () =>
                                    {
                                        this.StartCoroutine(ChangeMasterCoroutine());
                                });
                        }
                    }
                    // Ends the coroutine here so that the fall-through below does not open a
                    // second panel over the own guild.
                    yield break;
                }
            }

            // 通常のおすすめ画面へ
            if (_guildId != null) {
                ShowOtherInformation(_guildId.Value);
            } else {
                ShowRecommend();
            }
        }

        /// <summary>
        /// Hands the master role to the playerId of the first member returned for the MASTER role,
        /// so that list must not be empty. It keeps the result code, reloads the guild and shows
        /// the success popup only if the code after the reload is unchanged.
        /// </summary>
        private IEnumerator ChangeMasterCoroutine()
        {
            LoadingManager.Instance.ShowLoading();

            guild.ChangeMaster(guild.playerGuild.GetRoleMembers(GuildConst.ROLE.MASTER)[0].playerId);
            while(guild.waiting)
            {
                yield return null;
            }

            var state = guild.state;

            guild.Initialize();
            while (guild.waiting)
            {
                yield return null;
            }

            // Starts a separate coroutine that rebuilds the screen, while this one goes on to show
            // the result popup and hide the loading indicator.
            Initialize();

            var popup = RecommendPopup.Show(600f, 350f);
            popup.SetContents(guild.state == state ? RecommendPopup.Type.GUILD_CHANGE_MASTER : RecommendPopup.Type.GUILD_CHANGE_MASTER_FAILED);
            popup.SetTransformParent(transform);

            LoadingManager.Instance.HideLoading();
        }

        /// <summary>
        /// The result arrives in a callback. Callers wait on guild.waiting afterwards so that
        /// enrollGuilds and enrollGuildIds are both updated before they read either one.
        /// </summary>
        public void GetEnrollGuilds() {
            guild.GetEnrollGuilds((_datas) => {
                enrollGuilds = _datas;
                enrollGuildIds = new List<int>();
                for (int i = 0; i < enrollGuilds.Count; i++) {
                    GuildData data = enrollGuilds[i];
                    enrollGuildIds.Add(data.guildId);
                }
            });
        }

        /// <summary>
        /// With _back true, Display pops the stack instead of pushing the current state.
        /// </summary>
        public void ShowInformation(bool _back = false) {
            Display(State.INFORMATION, _back);
            information.Initilize(guild.playerGuild, State.INFORMATION);
            if(!finishInitializeFade)
            {
                LoadingManager.Instance.FadeIn(0.2f, false);
                finishInitializeFade = true;
            }

        }

        /// <summary>
        /// Shows the loading indicator while the guild is fetched. Null data or ALREADY_DELETED
        /// switches to NONE and shows a message that returns to the home scene when closed.
        /// Otherwise the data is marked as requested if its id is pending, before the view is
        /// filled.
        /// </summary>
        public void ShowOtherInformation(int _guildId) {
            LoadingManager.Instance.ShowLoading();
            guild.GetGuildData(_guildId, (_data) => {
                if (_data == null || guild.state == ResultCodeGuild.ALREADY_DELETED) {
                    Display(State.NONE);
                    MessageBox.Show(I18n.Instance.t("message_broke_up_this_guild", "guild"), string.Empty, (_sender, _result) => {
                         SceneManager.Instance.LoadScene(SceneManager.SceneId.HOME);
                    });
                } else {
                    if (enrollGuildIds.Count > 0 && enrollGuildIds.Contains(_data.guildId)) {
                        _data.SetHasEnrolled(true);
                    }

                    Display(State.OTHER_INFORMATION);
                    information.Initilize(_data, State.OTHER_INFORMATION);
                }

                // The first panel of the scene fades in. Later calls only hide the loading
                // indicator shown above.
                if(!finishInitializeFade)
                {
                    LoadingManager.Instance.FadeIn(0.2f, false);
                    finishInitializeFade = true;
                }
                else
                {
                    LoadingManager.Instance.HideLoading();
                }

            });
        }

        /// <summary>
        /// Only a back navigation shows and hides the loading indicator here. The view receives the
        /// first recommended guild, or null when the list is empty. Display with RECOMMEND empties
        /// the back stack either way.
        /// </summary>
        private void ShowRecommend(bool _back = false) {
            if (_back) {
                LoadingManager.Instance.ShowLoading();
            }
            guild.GetRecommend(_datas => {
                Display(State.RECOMMEND, _back);
                recommend.Initialize(_datas.Count > 0 ? _datas[0] : null);
                if(!finishInitializeFade)
                {
                    LoadingManager.Instance.FadeIn(0.2f, false);
                    finishInitializeFade = true;
                }
                if (_back) {
                    LoadingManager.Instance.HideLoading();
                }
            });
        }

        /// <summary>
        /// The next four methods each push the current state through Display before filling their
        /// view, so the back button can return to it.
        /// </summary>
        public void ShowGenerate() {
            SoundPlayer.Instance.PlayButtonOK();
            Display(State.GENERATE);
            guildGenerate.Initialize();
        }

        public void ShowDetail() {
            SoundPlayer.Instance.PlayButtonOK();
            Display(State.DETAIL);
            detail.Initialize(guild.playerGuild);
        }

        public void ShowManage() {
            SoundPlayer.Instance.PlayButtonOK();
            Display(State.MANAGE);
            manage.Initialize(guild.playerGuild, true);
        }

        public void ShowSearch() {
            SoundPlayer.Instance.PlayButtonOK();
            Display(State.SEARCH);
            search.Initialize();
        }

        /// <summary>
        /// Confirms the join with a popup and only then runs the checks in CheckJoinRequest.
        /// </summary>
        public void JoinRequest(GuildData _data, UnityEngine.Events.UnityAction _callback = null) {
            RecommendPopup popup = RecommendPopup.Show(600f, 350f);
            popup.SetContents(RecommendPopup.Type.GUILD_JOIN_REQUEST);
            popup.SetTransformParent(transform);
            popup.SetOnOKAction(() => {
                CheckJoinRequest(_data, _callback);
            });
        }

        /// <summary>
        /// Checks run in order and stop at the first blocker. An invite-only guild without an
        /// invite id shows a popup, and so does a player who is a master. An AUTO guild with
        /// pending requests asks for confirmation first; every other case sends the request at
        /// once. This method is also the retry point after a cancel or a leave.
        /// </summary>
        public void CheckJoinRequest(GuildData _data, UnityEngine.Events.UnityAction _callback = null) {
            RecommendPopup popup = null;

            // 招待限定
            if (_data.cfgJoinRule == GuildConst.JOIN_RULE.INVITE) {
                if (inviteGuildId == null) {
                    popup = RecommendPopup.Show(600f, 350f);
                    popup.SetContents(RecommendPopup.Type.GUILD_INVITE_ONLY);
                    popup.SetTransformParent(transform);
                    return;
                }
            }

            if (GameManager.GetGuild().playerRole == GuildConst.ROLE.MASTER)
            {
                popup = RecommendPopup.Show(600f, 350f);
                popup.SetContents(RecommendPopup.Type.GUILD_CANNOT_JOIN_WITH_MASTER);
                popup.SetTransformParent(transform);
                return;
            }

            // 自動入会
            if (_data.cfgJoinRule == GuildConst.JOIN_RULE.AUTO && enrollGuildIds.Count > 0) {
                popup = RecommendPopup.Show(600f, 350f);
                popup.SetContents(RecommendPopup.Type.GUILD_CONFIRM_JOIN_GUILD_WITH_CANCEL);
                popup.SetTransformParent(transform);
                popup.SetOnOKAction(() => {
                    coroutine = JoinRequestCoroutine(_data, _callback);
                    StartCoroutine(coroutine);
                });
            } else {
                coroutine = JoinRequestCoroutine(_data, _callback);
                StartCoroutine(coroutine);
            }
        }

        /// <summary>
        /// The second argument is 1 only for the guild the scene was invited to; every other guild
        /// gets 0. Every outcome is decided from guild.state after the request finishes.
        /// </summary>
        private IEnumerator JoinRequestCoroutine(GuildData _data, UnityEngine.Events.UnityAction _callback) {
            RecommendPopup popup = null;
            LoadingManager.Instance.ShowLoading();
            guild.JoinRequest(_data.guildId, (inviteGuildId != null && inviteGuildId == _data.guildId) ? 1 : 0);
            while (guild.waiting) { yield return null; }
            switch (guild.state) {
                case ResultCodeGuild.ALL_KINDS_OF_SUCCESS:
                    switch (_data.cfgJoinRule) {
                        case GuildConst.JOIN_RULE.AUTO:
                        case GuildConst.JOIN_RULE.INVITE:
                            popup = RecommendPopup.Show(600f, 350f);
                            popup.SetContents(RecommendPopup.Type.GUILD_JOINED, new Dictionary<string, object>() { { "guild_name", _data.name } });
                            popup.SetTransformParent(transform);
                            break;
                        case GuildConst.JOIN_RULE.APPROVE:
                            popup = RecommendPopup.Show(600f, 350f);
                            popup.SetContents(RecommendPopup.Type.GUILD_JOIN_REQUESTED, new Dictionary<string, object>() { { "guild_name", _data.name } });
                            popup.SetTransformParent(transform);
                            break;
                        default:
                            break;
                    }
                    // Refreshes the pending list before the callback, so a callback that reads
                    // enrollGuildIds sees the new request.
                    GetEnrollGuilds();
                    while (guild.waiting) { yield return null; }
                    if (_callback != null) {
                        _callback();
                    }
                    // AUTO and INVITE guilds have just been joined. Initialize rebuilds the
                    // screen, which then finds playerGuild and opens the information panel.
                    switch (_data.cfgJoinRule) {
                        case GuildConst.JOIN_RULE.AUTO:
                        case GuildConst.JOIN_RULE.INVITE:
                            StopCoroutine(coroutine);
                            Initialize();
                            break;
                        default:
                            break;
                    }
                    break;
                case ResultCodeGuild.MAX_MEMBERS:
                case ResultCodeGuild.MAX_JOINED:
                    popup = RecommendPopup.Show(600f, 350f);
                    popup.SetContents(RecommendPopup.Type.GUILD_CANNOT_JOIN_WITH_MAX);
                    popup.SetTransformParent(transform);
                    break;
                // The server reports an existing pending request. The user is offered to cancel
                // the first pending guild; on OK the cancel runs without its own confirmation and
                // then retries CheckJoinRequest. If enrollGuilds is empty, no popup appears.
                case ResultCodeGuild.ALREADY_ENROLLED:
                    if (enrollGuilds.Count > 0) {
                        GuildData cancelGuildData = enrollGuilds[0];
                        popup = RecommendPopup.Show(600f, 350f);
                        popup.SetContents(RecommendPopup.Type.GUILD_CONFIRM_JOIN_REQUEST_WITH_CANCEL, new Dictionary<string, object>() { { "guild_name", cancelGuildData.name } });
                        popup.SetTransformParent(transform);
                        popup.SetOnOKAction(() => {
                            StopCoroutine(coroutine);
                            CancelJoinRequest(cancelGuildData, () => {
                                CheckJoinRequest(_data, _callback);
                            }, false);
                        });
                    }
                    break;
                // Two confirmations are needed before leaving. LeaveGuild receives a callback, so
                // it skips its own popups and calls the retry of CheckJoinRequest when done.
                case ResultCodeGuild.LEFT:
                    popup = RecommendPopup.Show(600f, 350f);
                    popup.SetContents(RecommendPopup.Type.GUILD_CONFIRM_JOIN_REQUEST_WITH_LEFT);
                    popup.SetTransformParent(transform);
                    popup.SetOnOKAction(() => {
                        RecommendPopup popupInner = RecommendPopup.Show(600f, 350f);
                        popupInner.SetContents(RecommendPopup.Type.GUILD_CONFIRM_LEFT_GUILD_AGAIN);
                        popupInner.SetTransformParent(transform);
                        popupInner.SetOnOKAction(() => {
                            StopCoroutine(coroutine);
                            LeaveGuild(() => {
                                CheckJoinRequest(_data, _callback);
                            });
                        });
                    });
                    break;
                default:
                    MessageBox.Show("Error Code : " + guild.state);
                    break;
            }
            // Runs in every branch, including those whose popups are still waiting for OK. Their
            // follow-up flows show the loading indicator again themselves.
            LoadingManager.Instance.HideLoading();
        }

        /// <summary>
        /// _confirm false is used by the join retry path, where the user has already agreed in
        /// another popup.
        /// </summary>
        public void CancelJoinRequest(GuildData _data, UnityEngine.Events.UnityAction _callback = null, bool _confirm = true) {
            if (_confirm) {
                RecommendPopup popup = RecommendPopup.Show(600f, 350f);
                popup.SetContents(RecommendPopup.Type.GUILD_CANCEL_JOIN_REQUEST);
                popup.SetTransformParent(transform);
                popup.SetOnOKAction(() => {
                    StartCoroutine(CancelJoinRequestCoroutine(_data, _callback));
                });
            } else {
                StartCoroutine(CancelJoinRequestCoroutine(_data, _callback));
            }
        }

        /// <summary>
        /// On success the search view's enrolled mark is cleared and the pending list is refreshed
        /// before the callback. On failure only the error code is shown, and the callback never
        /// runs.
        /// </summary>
        private IEnumerator CancelJoinRequestCoroutine(GuildData _data, UnityEngine.Events.UnityAction _callback) {
            LoadingManager.Instance.ShowLoading();
            guild.CancelEnrollWithGuildId(_data.guildId);
            while (guild.waiting) { yield return null; }
            if (guild.state == ResultCodeGuild.ALL_KINDS_OF_SUCCESS) {
                search.SetHasEnrollForView(_data, false);
                GetEnrollGuilds();
                while (guild.waiting) { yield return null; }
                if (_callback != null) {
                    _callback();
                }
            } else {
                MessageBox.Show("Error Code : " + guild.state);
            }
            LoadingManager.Instance.HideLoading();
        }

        /// <summary>
        /// A null callback means the user started the leave: there is a confirmation popup, then a
        /// done popup and a rebuild. A non-null callback means the join flow started it, so no
        /// popups appear and the callback replaces the rebuild.
        /// </summary>
        public void LeaveGuild(System.Action _callback = null) {
            if (_callback == null) {
                RecommendPopup popup = RecommendPopup.Show(600f, 350f);
                popup.SetContents(RecommendPopup.Type.GUILD_LEFT);
                popup.SetTransformParent(transform);
                popup.SetOnOKAction(() => {
                    StartCoroutine(LeaveGuildCoroutine(_callback));
                });
            } else {
                StartCoroutine(LeaveGuildCoroutine(_callback));
            }
        }

        private IEnumerator LeaveGuildCoroutine(System.Action _callback) {
            LoadingManager.Instance.ShowLoading();
            guild.LeaveGuild();
            while (guild.waiting) { yield return null; }
            if (guild.state == ResultCodeGuild.ALL_KINDS_OF_SUCCESS) {
                if (_callback == null) {
                    RecommendPopup popup = RecommendPopup.Show(600f, 350f);
                    popup.SetContents(RecommendPopup.Type.GUILD_LEFT_DONE);
                    popup.SetTransformParent(transform);
                    Initialize();
                } else {
                    _callback();
                }
            } else {
                MessageBox.Show("Error Code : " + guild.state);
            }
            LoadingManager.Instance.HideLoading();
        }

        /// <summary>
        /// Stack rules: RECOMMEND clears the stack, a back call removes index 0, and any other call
        /// pushes the current state. Example: RECOMMEND, then SEARCH gives [RECOMMEND], then
        /// OTHER_INFORMATION gives [SEARCH, RECOMMEND]. Going back to SEARCH removes index 0,
        /// leaving [RECOMMEND]. A back call with an empty stack makes RemoveAt throw, so _back
        /// needs at least one entry.
        /// </summary>
        private void Display(State _state, bool _back = false) {
            if (_state == State.RECOMMEND) {
                prevStates.Clear();
            } else {
                if (_back == true) {
                    prevStates.RemoveAt(0);
                } else {
                    if (state != null) {
                        var states = prevStates;
                        states.Insert(0, (State)state);
                    }
                }
            }

            state = _state;

            goInformation.SetActive(false);
            goRecommend.SetActive(false);
            goGenerate.SetActive(false);
            goDetail.SetActive(false);
            goSearch.SetActive(false);
            goManage.SetActive(false);

            // Starts with all header buttons visible. DETAIL and MANAGE then hide all three, and
            // the search panels hide only the search button.
            EnableButtons(true);
            goBtnSearch.SetActive(true);

            if (state != null) {
                switch (state) {
                    case State.INFORMATION:
                    case State.OTHER_INFORMATION:
                        goInformation.SetActive(true);
                        break;
                    case State.RECOMMEND:
                        goRecommend.SetActive(true);
                        break;
                    case State.GENERATE:
                        goGenerate.SetActive(true);
                        break;
                    case State.DETAIL:
                        goDetail.SetActive(true);
                        EnableButtons(false);
                        break;
                    case State.SEARCH:
                    case State.SEARCH_RECOMMEND:
                        goSearch.SetActive(true);
                        goBtnSearch.SetActive(false);
                        break;
                    case State.MANAGE:
                        goManage.SetActive(true);
                        EnableButtons(false);
                        break;
                    default:
                        break;
                }
            }
        }

        private void EnableButtons(bool _bool) {
            goBtnSearch.SetActive(_bool);
            goBtnShop.SetActive(_bool);
            goBtnHelp.SetActive(_bool);
        }

        public void PressHelpButton() {
            SoundPlayer.Instance.PlayButtonOK();
            var popup = InformationPopup.Show(980f, 660f);
            popup.LoadRequestHelp("guild");
        }

        /// <summary>
        /// An empty stack defers to the base class. INFORMATION or RECOMMEND reload the guild,
        /// because membership may have changed; the reloaded panel then pops the stack or clears
        /// it. The other listed states redisplay the previous panel without fetching its data
        /// again. Any other state defers to the base class.
        /// </summary>
        public override void PressBackButton() {
            SoundPlayer.Instance.PlayButtonCancel();
            if (prevStates.Count == 0)
            {
                base.PressBackButton();
            }
            else 
            {
                switch (prevStates[0]) {
                    case State.INFORMATION:
                    case State.RECOMMEND:
                        StartCoroutine(ReloadInformationCoroutine());
                        break;
                    case State.OTHER_INFORMATION:
                    case State.SEARCH:
                    case State.SEARCH_RECOMMEND:
                    case State.DETAIL:
                        Display(prevStates[0], true);
                        break;
                    default:
                        base.PressBackButton();
                        break;
                }
            }
        }

        /// <summary>
        /// Picks the own-guild panel when the reload finds a guild and the recommendations
        /// otherwise. The recommendation path clears the stack instead of popping it.
        /// </summary>
        private IEnumerator ReloadInformationCoroutine() {
            LoadingManager.Instance.ShowLoading();
            guild.Initialize();
            while (guild.waiting) {
                yield return null;
            }
            if (guild.playerGuild != null) {
                ShowInformation(true);
            } else {
                ShowRecommend();
            }
            LoadingManager.Instance.HideLoading();
        }

        public void PressShopButton() {
            SoundPlayer.Instance.PlayButtonOK();
            SceneManager.Instance.LoadScene(SceneManager.SceneId.SHOP, 7);
        }

        public override void Dispose() {
            base.Dispose();
        }
    }
}
