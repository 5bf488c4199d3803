using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Saga
{
	/// <summary>
	/// The opening of a star chest: the chest art of that rank opens over the map, then the
	/// received rewards are listed in the item popup and the effect removes itself.
	/// </summary>
	public class TresureBoxOpenEffect : MonoBehaviour
	{
		private const string PREFAB_PATH = "UI/QuestMap/TresureBoxOpenEffect";

		/// <summary>Chest art per chest index.</summary>
		[SerializeField]
		private GameObject[] boxes;

		/// <summary>Time the opening plays before the rewards are listed.</summary>
		[SerializeField]
		private float effectTime = 1.5f;

		/// <summary>
		/// Plays the opening of chest _treasureId and then lists _rewards.
		/// </summary>
		public static TresureBoxOpenEffect Show(List<QuestMap.StarRewardItem> _rewards, int _treasureId)
		{
			GameObject parent = GameObject.Find("UIRoot/UIPopupRoot");
			if (parent == null)
			{
				parent = GameObject.Find("UIRoot");
			}

			GameObject obj = (GameObject)Instantiate(Resources.Load<GameObject>(PREFAB_PATH));
			if (parent != null)
			{
				obj.transform.SetParent(parent.transform, false);
			}
			TresureBoxOpenEffect effect = obj.GetComponent<TresureBoxOpenEffect>();
			if (effect == null)
			{
				effect = obj.AddComponent<TresureBoxOpenEffect>();
			}
			effect.StartCoroutine(effect.Play(_rewards, _treasureId, parent != null ? parent.transform : null));
			return effect;
		}

		private IEnumerator Play(List<QuestMap.StarRewardItem> _rewards, int _treasureId, Transform _parent)
		{
			for (int i = 0; this.boxes != null && i < this.boxes.Length; i++)
			{
				this.boxes[i].SetActive(i == _treasureId);
			}
			SoundPlayer.Instance.PlaySE(SoundPlayer.SE.BATTLE_RESULT_GET, null);
			yield return new WaitForSeconds(this.effectTime);

			List<ReceivedItem> items = new List<ReceivedItem>();
			foreach (QuestMap.StarRewardItem reward in _rewards)
			{
				items.Add(new ReceivedItem(reward.id, reward.amount, reward.type));
			}
			PopupManager.Instance.AddImmediately(() =>
			{
				ItemReceivedPopup popup = ItemReceivedPopup.Show(items, _parent);
				return popup.gameObject;
			});

			Destroy(this.gameObject);
		}
	}
}
