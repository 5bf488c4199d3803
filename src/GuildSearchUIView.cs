/*
 * Drives the guild search screen, which has two tabs: search and recommended. The search tab has
 * three modes: by conditions, by guild name and by guild ID. Exactly one of three check objects is
 * active at a time, and SearchGuild reads that as the current mode. Condition filters are nullable
 * enums that popups set through the Set* callbacks; null means no filter. Both server result lists
 * are merged the same way: main.enrollGuilds comes first, then the server's guilds whose IDs
 * aren't in main.enrollGuildIds. Initialize must run first to set guild, the default mode and tab,
 * and the initial list.
 */
namespace Saga
{
	using System;
	using System.Collections.Generic;
	using System.Collections;
	using System.Linq;
	using UnityEngine.UI;
	using UnityEngine;
	
	public class GuildSearchUIView : MonoBehaviour
	{
		[SerializeField] private GuildMain main;

		[SerializeField] private Text textActivity;
		[SerializeField] private Text textChat;
		[SerializeField] private Text textPlayPeak;
		[SerializeField] private Text textJoinRule;

		[SerializeField] private GameObject goCheckConditions;
		[SerializeField] private GameObject goCheckGuildName;
		[SerializeField] private GameObject goCheckId;

		[SerializeField] private GameObject goSearch;
		[SerializeField] private GameObject goRecommend;

		[SerializeField] private GameObject goBtnSearchgOff;
		[SerializeField] private GameObject goBtnRecommendOff;

		[SerializeField] private InputField inputField;
		[SerializeField] private Text textPlaceHolder;

		[SerializeField] private GuildsListGenerator generatorSearch;
		[SerializeField] private GuildsListGenerator generatorRecommend;

		[SerializeField] private List<Image> imageParamTitles;
		[SerializeField] private List<Image> imageParamBodies;
		[SerializeField] private List<StyledText> stParamTitles;
		[SerializeField] private List<StyledText> stParamBodies;
		[SerializeField] private Sprite spriteParamTitleOn;
		[SerializeField] private Sprite spriteParamTitleOff;
		[SerializeField] private Sprite spriteParamBodyOn;
		[SerializeField] private Sprite spriteParamBodyOff;
		[SerializeField] private Image imageGlass;

		/// <summary>
		/// Text styles for filter titles and bodies when conditions mode is on or off;
		/// ChangeParamState picks between them.
		/// </summary>
		private StyledText.COLORS paramTitleOn = StyledText.COLORS.STYLE_C;
		private StyledText.COLORS paramTitleOff = StyledText.COLORS.STYLE_E;
		private StyledText.COLORS paramBodyOn = StyledText.COLORS.STYLE_A;
		private StyledText.COLORS paramBodyOff = StyledText.COLORS.STYLE_E;

		/// <summary>
		/// A null filter is left out of the search request entirely.
		/// </summary>
		private GuildConst.ACTIVITY? activity;
		private GuildConst.PLAY_PEAK? playPeak;
		private GuildConst.CHAT? chat;
		private GuildConst.JOIN_RULE? joinRule;
		private Guild guild;

		private const int DEFAULT_EMBLEM_EQUIPMENT = 510001;
		private const int DEFAULT_EMBLEM_SKILL = 1;

		/// <summary>
		/// Starts with both tabs and their off-objects hidden. OnCheckConditions and OnSearchGuild
		/// then pick conditions mode on the search tab, and the labels reset to the localised
		/// "none" text.
		/// </summary>
		public void Initialize()
		{
			guild = GameManager.GetGuild();

			goSearch.SetActive(false);
			goRecommend.SetActive(false);

			goBtnSearchgOff.SetActive(false);
			goBtnRecommendOff.SetActive(false);

			OnCheckConditions();
			OnSearchGuild();

			textActivity.text = I18n.Instance.t("type_none", "guild");
			textPlayPeak.text = I18n.Instance.t("type_none", "guild");
			textChat.text = I18n.Instance.t("type_none", "guild");
			textJoinRule.text = I18n.Instance.t("type_none", "guild");

			StartCoroutine(InitializeCoroutine());
		}

		/// <summary>
		/// The search list first shows only main.enrollGuilds, once the request started by
		/// main.GetEnrollGuilds has finished.
		/// </summary>
		private IEnumerator InitializeCoroutine()
		{
			main.GetEnrollGuilds();
			while (guild.waiting)
			{
				yield return null;
			}

			generatorSearch.Initialize(main.enrollGuilds);
			generatorSearch.Generate();
		}

		/// <summary>
		/// Builds the request from the active mode. Name mode sends "name" only when text was
		/// typed. The other branch sends "guild_id" from numeric text. In conditions mode,
		/// OnCheckConditions cleared and locked the field, so that branch normally adds nothing
		/// there. An empty dictionary is still sent.
		/// </summary>
		public void SearchGuild()
		{
			Dictionary<string, object> param = new Dictionary<string, object>();
			
			if (goCheckGuildName.activeSelf)
			{
				if (inputField.text != string.Empty)
				{
					param.Add("name", inputField.text);
				}
			}
			else
			{
				string guildIdStr = inputField.text;
				if (guildIdStr != string.Empty)
				{
					// Non-numeric ID text stops here with an error message and cancel sound, and
					// no request or loading overlay.
					if (!inputField.text.IsNumeric())
					{
						MessageBox.Show(I18n.Instance.t("error_enter_numeric"));
						SoundPlayer.Instance.PlayButtonCancel();
						return;
					}
					param.Add("guild_id", Utility.ZenNum2HanNum(guildIdStr).ToInt());
				}
			}
			
			// Filters are sent only in conditions mode, each as its enum's int value and only when
			// set.
			if (goCheckConditions.activeSelf)
			{
				if (activity != null) param.Add("cfg_activity", (int)activity);
				if (playPeak != null) param.Add("cfg_play_peak", (int)playPeak);
				if (chat != null) param.Add("cfg_chat", (int)chat);
				if (joinRule != null) param.Add("cfg_join_rule", (int)joinRule);
			}
			SoundPlayer.Instance.PlayButtonOK();

			LoadingManager.Instance.ShowLoading(1f);
			// The loading overlay shown here is hidden in ReceiveSearchGuild.
			guild.SearchGuild(param, ReceiveSearchGuild);
		}

		/// <summary>
		/// On state 1, it lists main.enrollGuilds first, then appends results not already in
		/// main.enrollGuildIds. For example, enrolled [A] with results [A, B] gives [A, B], with A
		/// shown once. Otherwise it shows update_error formatted with the state. Loading is hidden
		/// either way.
		/// </summary>
		public void ReceiveSearchGuild(List<GuildData> _datas)
		{
			if (guild.state == 1)
			{
				List<GuildData> datas = new List<GuildData>();
				for (int i = 0; i < main.enrollGuilds.Count; i++)
				{
					GuildData data = main.enrollGuilds[i];
					datas.Add(data);
				}
				for (int i = 0; i < _datas.Count; i++)
				{
					GuildData data = _datas[i];
					if (!main.enrollGuildIds.Contains(data.guildId))
					{
						datas.Add(data);
					}
				}

				generatorSearch.Initialize(datas);
				generatorSearch.Generate();
			}
			else
			{
				MessageBox.Show(string.Format(I18n.Instance.t("update_error"), guild.state));
			}
			LoadingManager.Instance.HideLoading();
		}

		/// <summary>
		/// Filter popups open only in conditions mode; otherwise only the cancel sound plays. The
		/// current value goes in as an int, or -1 when unset, and SetActivity receives the choice.
		/// </summary>
		public void ShowActivityPopup()
		{
			if (!goCheckConditions.activeSelf)
			{
				SoundPlayer.Instance.PlayButtonCancel();
				return;
			}
			SoundPlayer.Instance.PlayButtonOK();
			var popup = GuildSettingParamPopup.Show(900f, 300f);
			popup.SetContents(GuildSettingParamUIView.TYPE.ACTIVITY, SetActivity, activity != null ? (int)activity : -1, true);
			popup.transform.SetParent(this.transform.parent, false);
		}

		public void ShowChatPopup()
		{
			if (!goCheckConditions.activeSelf)
			{
				SoundPlayer.Instance.PlayButtonCancel();
				return;
			}
			SoundPlayer.Instance.PlayButtonOK();
			var popup = GuildSettingParamPopup.Show(900f, 300f);
			popup.SetContents(GuildSettingParamUIView.TYPE.CHAT, SetChat, chat != null ? (int)chat : -1, true);
			popup.transform.SetParent(this.transform.parent, false);
		}

		public void ShowPlayPeakPopup()
		{
			if (!goCheckConditions.activeSelf)
			{
				SoundPlayer.Instance.PlayButtonCancel();
				return;
			}
			SoundPlayer.Instance.PlayButtonOK();
			var popup = GuildSettingParamPopup.Show(900f, 300f);
			popup.SetContents(GuildSettingParamUIView.TYPE.PLAY_PEAK, SetPlayPeak, playPeak != null ? (int)playPeak : -1, true);
			popup.transform.SetParent(this.transform.parent, false);
		}

		public void ShowJoinRulePopup()
		{
			if (!goCheckConditions.activeSelf)
			{
				SoundPlayer.Instance.PlayButtonCancel();
				return;
			}
			SoundPlayer.Instance.PlayButtonOK();
			var popup = GuildSettingParamPopup.Show(900f, 300f);
			popup.SetContents(GuildSettingParamUIView.TYPE.JOIN_RULE, SetJoinRule, joinRule != null ? (int)joinRule : -1, true);
			popup.transform.SetParent(this.transform.parent, false);
		}


		/// <summary>
		/// Any negative number clears the filter. For example, -1 sets activity to null, so
		/// cfg_activity is left out of the next search. The label always shows the text passed in.
		/// </summary>
		public void SetActivity(int _num, string _string)
		{
			activity = _num >= 0 ? ((GuildConst.ACTIVITY) _num) : (GuildConst.ACTIVITY?) null;
			textActivity.text = _string;
		}

		public void SetPlayPeak(int _num, string _string)
		{
			playPeak = _num >= 0 ? ((GuildConst.PLAY_PEAK) _num) : (GuildConst.PLAY_PEAK?) null;
			textPlayPeak.text = _string;
		}

		public void SetChat(int _num, string _string)
		{
			chat = _num >= 0 ? ((GuildConst.CHAT) _num) : (GuildConst.CHAT?) null;
			textChat.text = _string;
		}

		public void SetJoinRule(int _num, string _string)
		{
			joinRule = _num >= 0 ? ((GuildConst.JOIN_RULE) _num) : (GuildConst.JOIN_RULE?) null;
			textJoinRule.text = _string;

		}

		/// <summary>
		/// Conditions mode locks and empties the input, clears the placeholder, turns the filter
		/// visuals on and makes the glass image half transparent.
		/// </summary>
		public void OnCheckConditions()
		{
			SoundPlayer.Instance.PlayButtonOK();
			goCheckConditions.SetActive(true);
			goCheckGuildName.SetActive(false);
			goCheckId.SetActive(false);
			textPlaceHolder.text = string.Empty;
			ChangeParamState(true);
			inputField.interactable = false;
			inputField.text = string.Empty;
			imageGlass.color = new Color(1f, 1f, 1f, 0.5f);
		}

		/// <summary>
		/// Name mode unlocks the input with the name placeholder and switches the filter visuals
		/// off, so SearchGuild sends a name instead of filters.
		/// </summary>
		public void OnCheckGuildName()
		{
			SoundPlayer.Instance.PlayButtonOK();
			goCheckConditions.SetActive(false);
			goCheckGuildName.SetActive(true);
			goCheckId.SetActive(false);
			textPlaceHolder.text = I18n.Instance.t("search_with_guild_name", "guild");
			ChangeParamState(false);
			inputField.interactable = true;
			inputField.text = string.Empty;
			imageGlass.color = new Color(1f, 1f, 1f, 1f);
		}

		/// <summary>
		/// ID mode matches name mode except for its placeholder, and makes SearchGuild send the
		/// typed text as guild_id.
		/// </summary>
		public void OnCheckId()
		{
			SoundPlayer.Instance.PlayButtonOK();
			goCheckConditions.SetActive(false);
			goCheckGuildName.SetActive(false);
			goCheckId.SetActive(true);
			textPlaceHolder.text = I18n.Instance.t("search_with_guild_id", "guild");
			ChangeParamState(false);
			inputField.interactable = true;
			inputField.text = string.Empty;
			imageGlass.color = new Color(1f, 1f, 1f, 1f);
		}

		/// <summary>
		/// Null list entries are skipped, and each of the four lists is walked separately, so their
		/// lengths may differ.
		/// </summary>
		private void ChangeParamState(bool _active)
		{
			for (int i = 0; i < imageParamTitles.Count; i++)
			{
				if (imageParamTitles[i] == null) continue;
				imageParamTitles[i].sprite = _active ? spriteParamTitleOn : spriteParamTitleOff;
			}
			
			for (int i = 0; i < imageParamBodies.Count; i++)
			{
				if (imageParamBodies[i] == null) continue;
				imageParamBodies[i].sprite = _active ? spriteParamBodyOn : spriteParamBodyOff;
			}
			
			for (int i = 0; i < stParamTitles.Count; i++)
			{
				if (stParamTitles[i] == null) continue;
				stParamTitles[i].SetColor(_active ? paramTitleOn : paramTitleOff);
			}
			
			for (int i = 0; i < stParamBodies.Count; i++)
			{
				if (stParamBodies[i] == null) continue;
				stParamBodies[i].SetColor(_active ? paramBodyOn : paramBodyOff);
			}
		}

		/// <summary>
		/// Switches to the search tab at once, with no request. Its off-object state mirrors the
		/// one RecommendGuildCallback sets.
		/// </summary>
		public void OnSearchGuild()
		{
			SoundPlayer.Instance.PlayButtonOK();
			goSearch.SetActive(true);
			goRecommend.SetActive(false);

			goBtnSearchgOff.SetActive(false);
			goBtnRecommendOff.SetActive(true);
		}

		/// <summary>
		/// The tab switch happens only in RecommendGuildCallback, after the request returns.
		/// </summary>
		public void OnRecommendGuild()
		{
			SoundPlayer.Instance.PlayButtonOK();
			LoadingManager.Instance.ShowLoading(1f);
			guild.GetRecommend(RecommendGuildCallback);
		}

		public void RecommendGuildCallback(List<GuildData> _datas)
		{
			// When leaving the search tab, its list is emptied, so stale results don't show on
			// return.
			if (goSearch.activeSelf)
			{
				generatorSearch.Initialize(new List<GuildData>());
				generatorSearch.Generate();
			}

			goSearch.SetActive(false);
			goRecommend.SetActive(true);

			goBtnSearchgOff.SetActive(true);
			goBtnRecommendOff.SetActive(false);

			// The input text is cleared, and the recommended list is then merged in the same order
			// as search results.
			inputField.text = string.Empty;

			List<GuildData> datas = new List<GuildData>();
			for (int i = 0; i < main.enrollGuilds.Count; i++)
			{
				GuildData data = main.enrollGuilds[i];
				datas.Add(data);
			}
			for (int i = 0; i < _datas.Count; i++)
			{
				GuildData data = _datas[i];
				if (!main.enrollGuildIds.Contains(data.guildId))
				{
					datas.Add(data);
				}
			}

			generatorRecommend.Initialize(datas);
			generatorRecommend.Generate();

			LoadingManager.Instance.HideLoading();
		}

		/// <summary>
		/// Pushes an enrolled flag for one guild to both lists, so both tabs show the same state.
		/// </summary>
		public void SetHasEnrollForView(GuildData _data, bool _bool)
		{
			generatorSearch.SetHasEnrolled(_data, _bool);
			generatorRecommend.SetHasEnrolled(_data, _bool);
		}
	}
}
