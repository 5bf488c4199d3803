/*
 * Builds a skill pick list once in Awake and reports the picked id through onClickCallback. Two
 * fixed entries come first, passing 0 and -1. They are followed by one entry for each skill name
 * key found in the "skills" table and then the "skills_auto" localisation table. Every entry is a
 * clone of the Skill template; a click calls the callback, hides the popup and plays a sound, but
 * does nothing if no callback is assigned.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
	internal class TestBattleSkillPopup : MonoBehaviour
	{
		[SerializeField]
		private Transform skillsTransform = null;

		public System.Action<int> onClickCallback;

		public TestBattleSkillPopup()
		{
		}

		public void Open()
		{
			base.gameObject.SetActive(true);
		}

		public void Hide()
		{
			base.gameObject.SetActive(false);
		}

		private void Awake()
		{
			// The Skill template that each entry below is cloned from and appended under
			// skillsTransform.
			Transform parent = this.skillsTransform.Find("Skill");
			Transform transform = Instantiate<Transform>(parent);
			transform.SetParent(this.skillsTransform, false);
			transform.gameObject.SetActive(true);
			transform.Find("Text").GetComponent<Text>().text = "スキルなし";
			transform.Find("Image").GetComponent<Button>().onClick.AddListener(delegate()
			{
				if (this.onClickCallback != null)
				{
					this.onClickCallback(0);
					this.Hide();
					SoundPlayer.Instance.PlayButtonOK();
				}
			});
			Transform transform2 = Instantiate<Transform>(parent);
			transform2.SetParent(this.skillsTransform, false);
			transform2.gameObject.SetActive(true);
			transform2.Find("Text").GetComponent<Text>().text = "デフォルトスキル";
			transform2.Find("Image").GetComponent<Button>().onClick.AddListener(delegate()
			{
				if (this.onClickCallback != null)
				{
					this.onClickCallback(-1);
					this.Hide();
					SoundPlayer.Instance.PlayButtonOK();
				}
			});
			// Both tables feed one dictionary keyed by skill id; Add throws if an id appears
			// twice, whether within one table or across both.
			Dictionary<int, string> dictionary = new Dictionary<int, string>();
			foreach (string text in I18n.Instance.Keys("skills"))
			{
				if (text.IndexOf("skill_name_") != -1)
				{
					int key = text.Replace("skill_name_", string.Empty).ToInt();
					dictionary.Add(key, I18n.Instance.t(text, "skills"));
				}
			}
			foreach (string text2 in I18n.Instance.Keys("skills_auto"))
			{
				if (text2.IndexOf("skill_name_") != -1)
				{
					int key2 = text2.Replace("skill_name_", string.Empty).ToInt();
					dictionary.Add(key2, I18n.Instance.t(text2, "skills_auto"));
				}
			}
			// Entries follow the dictionary's enumeration order, each showing its icon, name and
			// id; skillId is a local on each iteration so each handler passes its own id.
			foreach (KeyValuePair<int, string> keyValuePair in dictionary)
			{
				int skillId = keyValuePair.Key;
				string text3 = keyValuePair.Value;
				Transform transform3 = Instantiate<Transform>(parent);
				transform3.SetParent(this.skillsTransform, false);
				transform3.gameObject.SetActive(true);
				Skill.GetSkillIconSprite(transform3.Find("Image").GetComponent<Image>(), skillId, null);
				transform3.Find("Text").GetComponent<Text>().text = text3 + "\n" + skillId;
				transform3.Find("Image").GetComponent<Button>().onClick.AddListener(delegate()
				{
					if (this.onClickCallback != null)
					{
						this.onClickCallback(skillId);
						this.Hide();
						SoundPlayer.Instance.PlayButtonOK();
					}
				});
			}
		}

		public void OnCloneButton()
		{
			Hide();
			SoundPlayer.Instance.PlayButtonCancel();
		}
	}
}
