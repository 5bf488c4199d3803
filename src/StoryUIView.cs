/*
 * Plays one story speech panel for the player or the enemy. ShowStory fills the text, starts
 * loading the icon and stores the target, canvas group and callback. Update then slides in, holds
 * and fades out over phases 0 to 3. A null target means idle.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
	public class StoryUIView : MonoBehaviour
	{
		[SerializeField]
		GameObject player;
		[SerializeField]
		Text playerText;
		[SerializeField]
		Image playerIcon;
		[SerializeField]
		CanvasGroup playerGroup;

		[SerializeField]
		GameObject enemy;
		[SerializeField]
		Text enemyText;
		[SerializeField]
		Image enemyIcon;
		[SerializeField]
		CanvasGroup enemyGroup;

		int phase;
		float timer; 
		GameObject target;
		CanvasGroup group;
		System.Action callback;
		float startX;
		float endX;

		public void Awake()
		{
			playerGroup.alpha = 0;
			enemyGroup.alpha = 0;
			// Each icon gets its own copy of the mask material, which is passed on to the icon
			// loader.
			playerIcon.material = new Material(Resources.Load<Material>("QuestBattle/CharacterOutline/character_mask"));
			enemyIcon.material = new Material(Resources.Load<Material>("QuestBattle/CharacterOutline/character_mask"));
		}

		public void ShowStory(int _characterId, int _displayLevel, string _story, bool _isPlayer, System.Action _callback)
		{
			Text text = _isPlayer ? playerText : enemyText;
			GameObject target = _isPlayer ? player.gameObject : enemy.gameObject;
			CanvasGroup group = _isPlayer ? playerGroup : enemyGroup;
			Image icon = _isPlayer ? playerIcon : enemyIcon;

			text.text = _story;

			// The panel slides 475 units inward: the player goes from -1120 to -645, the enemy
			// from 618 to 143.
			startX = _isPlayer ? -1120 : 618;
			endX = _isPlayer ? startX + 475 : startX - 475;

			icon.gameObject.SetActive(false);
			// The icon stays hidden until the loader's callback shows it.
			Character.CreateIconStory(_characterId, _displayLevel, () =>
			{
				icon.gameObject.SetActive(true);
			}, icon.material);

			target.SetActive(true);

			this.target = target;
			this.group = group;
			this.callback = _callback;
			this.timer = 0;
			this.phase = 0;
		}

		public void Update()
		{
			if (target == null) return;
			switch (phase)
			{
				case 0:
					Vector3 pos = target.transform.localPosition;
					// timer * 2 maps the 0.5 s slide onto 0 to 1. At timer 0.25 the value is
					// sin(π/4) ≈ 0.707, so the player sits near -1120 + 336 = -784.
					pos.x = easeOutSine(startX, endX, timer * 2);
					target.transform.localPosition = pos;
					group.alpha = easeOutSine(0, 1, timer * 2);
					timer += Time.deltaTime;
					if (timer >= 0.5f)
					{
						timer = 0;
						// The last frame was eased with the timer value from before its increment,
						// so x is snapped to endX.
						pos.x = endX;
						target.transform.localPosition = pos;
						phase++;
					}
					break;
				case 1:
					timer += Time.deltaTime;
					if (timer >= 1.5f)
					{
						timer = 0;
						phase++;
					}
					break;
				case 2:
					// Fades out over 0.5 s; the alpha starts at exactly 1 because the timer was
					// reset.
					group.alpha = Mathf.Lerp(1, 0, timer * 2);
					timer += Time.deltaTime;
					if (timer >= 0.5f)
					{
						timer = 0;
						phase++;
					}
					break;
				case 3:
					// The callback runs after the panel is hidden, on the frame after the fade
					// ends.
					System.Action finished = callback;
					target.SetActive(false);
					phase = 0;
					timer = 0;
					target = null;
					callback = null;
					if (finished != null) finished();
					break;
			}
		}

		private float easeOutSine(float start, float end, float value)
		{
			end -= start;
			return end * Mathf.Sin(value / 1 * (Mathf.PI / 2)) + start;
		}
	}
}
