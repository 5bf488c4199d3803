/*
 * Fills an arena party panel for another player: best ranking, group, total power, current rank
 * drawn as digit sprites, and a row of character icons. SetArenaInformation reads the arena
 * dictionary and hands the rank to SetRanking and the character list to CreateIcons. The player
 * and popup root it stores are later used by the icon click handlers.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

namespace Saga
{
	public class OtherPlayerPartyInformationUIView : MonoBehaviour
	{
		/// <summary>
		/// Digit sprites indexed by digit value, so index 0 draws "0" and index 9 draws "9".
		/// </summary>
		public List<Sprite>			numberSprites;
		[SerializeField]
		private				Text				textBestRanking;
		[SerializeField]
		private				Text				textGroupNumber;
		[SerializeField]
		private				Text				textTotalPower;
		[SerializeField]
		private				Transform			partyEmitter;
		[SerializeField]
		private				Transform			rankingImage;
		[SerializeField]
		private				GameObject			ranking;
		[SerializeField]
		private				Text				noRankText;

		private				Transform			popupRoot = null;
		private				OtherPlayer			otherPlayer;

		/// <summary>
		/// An NPC player always shows "-" as best ranking, even if the dictionary has one. Total
		/// power and the characters entry are read without a key check, unlike the other fields.
		/// </summary>
		public void SetArenaInformation(Dictionary<string, object> _arena, bool _isCenter, OtherPlayer _otherPlayer, Transform _popupRoot)
		{
			otherPlayer = _otherPlayer;
			popupRoot = _popupRoot;
			if (otherPlayer.isNpcPlayer)
			{
				if (textBestRanking != null)
				{
					textBestRanking.text = "-";
				}
			}
			else
			{
				if (textBestRanking != null)
				{
					if (_arena.ContainsKey("arena_highest_ranking"))
					{
						textBestRanking.text = _arena["arena_highest_ranking"].ToString();
					}
					else
					{
						textBestRanking.text = "-";
					}
				}
			}

			if (_arena.ContainsKey("arena_group_no"))
			{
				textGroupNumber.text = string.Format(I18n.Instance.t("group"), _arena["arena_group_no"].ToInt());
			}
			else
			{
				textGroupNumber.text = string.Format(I18n.Instance.t("group"), "-");
			}
			textTotalPower.text = _arena["total_power"].ToString();

			// A missing rank stays 0, which SetRanking shows as the no-rank text instead of
			// digits.
			int ranking = 0;
			if (_arena.ContainsKey("arena_ranking"))
			{
				ranking = _arena["arena_ranking"].ToInt();
			}
			SetRanking(rankingImage, ranking, _isCenter);

			List<Dictionary<string, object>> contents = _arena["characters"] as List<Dictionary<string, object>>;
			if (contents != null)
			{
				CreateIcons(contents);
			}
		}

		/// <summary>
		/// Rank 0 hides the digit image and shows the no-rank text. Otherwise digits go into
		/// children named "1" to "5", least significant first. For 347, Log10 gives 2.54, so
		/// numRank is 3; children "5" and "4" are reset and hidden, then 7 goes to "1", 4 to "2"
		/// and 3 to "3".
		/// </summary>
		public void SetRanking(Transform _transform, int _ranking, bool _isCenter)
		{
			int num = _ranking;
			int numRank = 1;

			if (num == 0)
			{
				rankingImage.gameObject.SetActive(false);
				noRankText.gameObject.SetActive(true);
				return;
			}

			rankingImage.gameObject.SetActive(true);
			noRankText.gameObject.SetActive(false);

			numRank = (int)Mathf.Log10(num) + 1;

			int numDisablePos = 5;
			for (int i = numDisablePos; i > numRank; i--)
			{
				Image image = _transform.Find(i.ToString()).GetComponent<Image>();
				image.sprite = numberSprites[0];
				image.gameObject.SetActive(false);
			}

			numDisablePos = 1;
			while (num != 0)
			{
				int num2 = num % 10;
				num /= 10;
				Image image = _transform.Find(numDisablePos.ToString()).GetComponent<Image>();
				image.sprite = numberSprites[num2];

				image.gameObject.SetActive(true);
				numDisablePos++;
			}
		}

		private void CreateIcons(List<Dictionary<string, object>> _characters)
		{
			// Orders the party by its "sort" value, smallest first, so icons are laid out in that
			// order.
			_characters.Sort((_left, _right) =>
			{
				return _left["sort"].ToInt() - _right["sort"].ToInt();
			});

			CharacterIcon.NotifyClicked action;


			// Counts only icons actually placed, so a skipped character leaves no gap.
			int offset = 0;

			for (int i = 0; i < _characters.Count; i++)
			{
				Dictionary<string, object>	data = _characters[i];
				Character	chara = Character.Create(new Dictionary<string, object> { { "character_id", data["character_id"].ToInt() }, { "star", data["star"].ToInt() }, { "level", data["level"].ToInt() }, { "grade", data["grade"].ToInt() }, { "type", data["type"].ToInt() } });

				if (chara == null)
				{
					continue;
				}

				CharacterRawIcon icon;

				// In the arena scene icons get no click action. Elsewhere a click loads that
				// character and its equipment through the stored player and opens the detail popup
				// under the popup root's parent.
				if (SceneManager.Instance.CurrentScene == SceneManager.SceneId.ARENA)
				{
					icon = CharacterHelper.CreateIcon(chara, CharacterRawIcon.DefineParts.BASIC_ICON);
				}
				else
				{
					action = (_chara) =>
					{
						LoadingManager.Instance.ShowLoading(1.0f);
						otherPlayer.GetCharacter(_chara.characterId,
						(_characterData, _equipmentData) =>
						{
							Dictionary<string, object> charaData = _characterData[_chara.characterId.ToString()] as Dictionary<string, object>;
							charaData.Add("equipments", _equipmentData);
							LoadingManager.Instance.HideLoading();
							CharacterDetailPopup.Show(Character.Create(charaData), popupRoot.parent, null);
						});
					};

					icon = CharacterHelper.CreateIcon(chara, CharacterRawIcon.DefineParts.BASIC_ICON, action, false);
				}

				if (icon != null)
				{
					icon.ChangeScale(1.4f);
					icon.gameObject.transform.SetParent(partyEmitter, false);
					// Icons step leftward by 160 from x = 320: the first at 320, then 160, 0, -160
					// and -320.
					icon.gameObject.transform.localPosition = new Vector3((320 - 160 * offset), 0, 0);
					offset++;
				}
			}

		}
	}
}
