/*
 * Shows a skill's name, description and icon in a panel placed horizontally at a given point,
 * looking up texts by skill id.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Saga
{
	public class SkillDetails : MonoBehaviour
	{
		public Text title;
		public Text comment;
		public Image icon;
		Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();

		public bool IsOpen { get { return gameObject.activeSelf; } }
		public void Show(int _id, Vector3 _pos)
		{
			// Takes only x from _pos and keeps the current y; the two-argument Vector3 sets z to
			// 0.
			transform.position = new Vector3(_pos.x, transform.position.y);
			gameObject.SetActive(true);
			title.text = I18n.Instance.t("skill_name_" + _id, "skills");
			comment.text = I18n.Instance.t("skill_detail_" + _id, "skills");

			Skill.GetSkillIconSprite(icon, _id, null);

		}
		public void Close()
		{
			gameObject.SetActive(false);
		}
		public void OnDestroy()
		{
			sprites.Clear();
		}
	}
}
