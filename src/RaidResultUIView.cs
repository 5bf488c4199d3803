/*
 * Shows one raid result row: the battle number, experience, mana and reward boxes. For the last
 * entry it shows a bonus panel with mana and rewards instead. Rows are filled by index from the
 * generator and reused, so reward boxes are created once and reset afterwards, and the bonus
 * layout offset is undone when a reused row shows a normal battle again. Animators of boxes still
 * to open wait in resultHolyboxAnimators. AnimationCoroutine drains that queue and then clears
 * waitAnimation, which the popup view polls; SkipAnimation jumps every box to its end.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
	public class RaidResultUIView : MonoBehaviour, InfiniteScrolls.Item
	{
		const int BONUS_OFFSET_TOP = -90;
		const int BONUS_OFFSET_ITEM_LIST = -130;

		[SerializeField] RaidResultPopupUIView popupView;
		[SerializeField] RaidResultListGenerator generator;
		[SerializeField] GameObject goComplete;
		[SerializeField] RectTransform rectResultDatas;
		[SerializeField] Text textTitle;
		[SerializeField] Text txtExp;
		[SerializeField] Text txtMana;
		[SerializeField] Transform itemArea;
		[SerializeField] RectTransform rectResultItems;
		[SerializeField] GameObject resultNone;
		[SerializeField] GameObject goStatus;
		[SerializeField] GameObject goTitle;
		[SerializeField] GameObject goBonus;
		[SerializeField] Text txtBonusMana;
		[SerializeField] Animator panelAnimatior;
		[SerializeField] Animator completeAnimatior;

		bool offset = false;
		float offsetY = 0f;
		private RaidResult data;
		private List<ItemIcon> itemIcons = new List<ItemIcon>();
		private List<RaidResultHolyboxUIView> holyBoxs = new List<RaidResultHolyboxUIView>();
		private List<Animator> resultHolyboxAnimators = new List<Animator>();

		private bool isBonusObject = false;
		private IEnumerator currentCoroutine;

		public bool waitAnimation { get; protected set; }

		public void UpdateItem(int _count)
		{
			// While the popup is still revealing, rows scrolled into view are blanked so
			// unrevealed results stay hidden. After the reveal, rows draw normally.
			if (popupView.IsFinishAnimation())
			{
				ManualUpdateItem(_count);
			}
			else
			{
				rectResultDatas.gameObject.SetActive(false);
				goComplete.SetActive(false);
				goBonus.SetActive(false);
			}
		}

		public void ManualUpdateItem(int _count, bool _isInit = false)
		{
			// Marks the row as awaiting its reveal, so SetGetItems queues box animations instead
			// of skipping them.
			if(_isInit) waitAnimation = true;
			Initialize(generator.GetData(_count), _count);
		}

		public void Initialize(RaidResult _raidResult, int _num)
		{
			data = _raidResult;

			goComplete.SetActive(false);
			goStatus.SetActive(true);
			rectResultDatas.gameObject.SetActive(true);
			goBonus.SetActive(false);
			goTitle.SetActive(true);
			if (generator.CheckLast(_num))
			{
				DisplayForBonus();
				SetGetItems(_raidResult.items);
				isBonusObject = true;
			}
			else
			{
				SetTitleBattleNum(_num);
				SetExp(_raidResult.exp);
				SetMana(_raidResult.mana);
				SetGetItems(_raidResult.items);
			}

			// Both animators stay off until StartPanelAnimation enables the one that matches the
			// row type.
			panelAnimatior.enabled = false;
			completeAnimatior.enabled = false;
		}

		void Awake()
		{
			waitAnimation = true;
		}

		public void SetExp(int _exp)
		{
			txtExp.text = "+" + _exp.ToString();
		}

		public void SetMana(int _mana)
		{
			txtMana.text = "+" + _mana.ToString();
		}

		public void SetTitleBattleNum(int _num)
		{
			// Data index 0 is shown as battle 1.
			textTitle.text = string.Format(I18n.Instance.t("battleNum", "quest"), (_num + 1).ToString());

			if (offset)
			{
				rectResultDatas.anchoredPosition = new Vector2(0, 0);
				rectResultItems.anchoredPosition = new Vector2(0, offsetY);
				offset = false;
				offsetY = 0;
			}
		}

		public void DisplayForBonus()
		{
			textTitle.text = I18n.Instance.t("raidTitleBonus", "quest");
			goComplete.SetActive(true);
			goStatus.SetActive(false);
			goBonus.SetActive(true);
			goTitle.SetActive(false);
			rectResultDatas.gameObject.SetActive(false);

			// 時間がかかると思われるのであらかじめ表示させておく
			txtBonusMana.text = "+" + data.mana;

			// The item area's y position is stored only once, so SetTitleBattleNum can restore it
			// when this row is reused for a battle entry.
			if (!offset)
			{
				offsetY = rectResultItems.anchoredPosition.y;
				offset = true;
			}
		}

		public void SetGetItems(List<Item> _items)
		{
			int max = _items.Count;
			resultNone.SetActive((max == 0));
			int i = 0;

			for (i = 0; i < max; ++i)
			{
				Item item = _items[i];

				// A box is built only when the pool is smaller than the item list. With 3 boxes
				// and 5 items, items 3 and 4 get new boxes and items 0 to 2 reuse existing ones.
				if (itemIcons.Count <= i)
				{
					GameObject col = (GameObject)Instantiate(Resources.Load<GameObject>("UI/QuestMap/RaidResultHolybox"));

					ItemIcon questIcon = ItemHelper.CreateIcon(item, ItemIcon.DefineParts.AMOUNT_FRAME);
					questIcon.transform.SetParent(col.transform.Find("Item").transform, false);

					itemIcons.Add(questIcon);
					resultHolyboxAnimators.Add(col.GetComponent<Animator>());

					// New boxes always join the animator queue. When the row is not awaiting its
					// reveal, they are also jumped to the open state.
					if (!waitAnimation)
					{
						col.GetComponent<RaidResultHolyboxUIView>().SkipAnimation();
					}

					RaidResultHolyboxUIView view = col.GetComponent<RaidResultHolyboxUIView>();
					holyBoxs.Add(view);
					col.transform.SetParent(itemArea, false);
				}
				else
				{
					if (!waitAnimation)
					{
						holyBoxs[i].SkipAnimation();
					}
					else
					{
						var view = holyBoxs[i];
						view.ResetAnimation();
						resultHolyboxAnimators.Add(view.GetComponent<Animator>());
					}

					itemIcons[i].UpdateData(item);
				}
			}

			int holyboxMax = holyBoxs.Count;
			// Boxes past the item count stay in the pool but are turned off through
			// SetInactiveComponent.
			for (var j = i; j < holyboxMax; ++j)
			{
				holyBoxs[j].SetInactiveComponent();
			};
		}

		public void StartAnimation()
		{
			gameObject.SetActive(true);
			currentCoroutine = AnimationCoroutine();
			StartCoroutine(currentCoroutine);
		}

		IEnumerator AnimationCoroutine()
		{
			// The index is raised and lowered in the same step, so it stays at 0. Each pass opens
			// and removes the head of the queue until the queue is empty.
			for (var i = 0; i < resultHolyboxAnimators.Count; ++i, --i)
			{
				gameObject.SetActive(true);
				resultHolyboxAnimators[i].SetTrigger("Open");
				resultHolyboxAnimators.RemoveAt(i);
				// Boxes open 0.3 seconds apart, and the get sound plays after each wait.
				yield return new WaitForSeconds(0.3f);
				SoundPlayer.Instance.PlaySE(SoundPlayer.SE.BATTLE_RESULT_GET);
			}
			waitAnimation = false;
			currentCoroutine = null;
		}

		public void ResetNoneAnimation()
		{
			gameObject.SetActive(true);
			for (var i = 0; i < resultHolyboxAnimators.Count; ++i, --i)
			{
				resultHolyboxAnimators[i].SetTrigger("Open");
				resultHolyboxAnimators.RemoveAt(i);
			}
			waitAnimation = false;
		}

		public void SkipAnimation()
		{
			if (currentCoroutine != null)
			{
				StopCoroutine(currentCoroutine);
				currentCoroutine = null;
			}
			resultHolyboxAnimators.Clear();
			waitAnimation = false;
			// Walks the current items; SetGetItems has already made the box pool at least that
			// long.
			for (int i = 0, max = data.items.Count; i < max; ++i)
			{
				holyBoxs[i].SkipAnimation();
			}
		}

		public void StartPanelAnimation()
		{
			Animator animator = null;
			if (isBonusObject)
			{
				animator = completeAnimatior;
				SoundPlayer.Instance.PlaySE(SoundPlayer.SE.BATTLE_WIN);
			}
			else
			{
				animator = panelAnimatior;
			}

			animator.enabled = true;
		}
	}
}
