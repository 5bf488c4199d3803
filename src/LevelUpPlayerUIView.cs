/*
 * Fills the before and after labels from GameManager's current player when Initialize runs and
 * binds the close button; StartAnimation then plays the animator. Initialize should run before the
 * popup is seen, or it shows the prefab's default text and its close button has no handler.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
	/// <summary>
	/// The player level-up popup ("UI/Battle/LevelUpPlayer"): the values before the level-up (the
	/// snapshot Player.SetPlayerParameterBeforeLevelUp took) next to the current ones. Closing it
	/// destroys the popup, which lets PopupManager show the next one.
	/// </summary>
	public class LevelUpPlayerUIView : MonoBehaviour
	{
		[SerializeField] private Text textLevelBefore = null;
		[SerializeField] private Text textLevelAfter = null;
		[SerializeField] private Text textStaminaBefore = null;
		[SerializeField] private Text textStaminaAfter = null;
		[SerializeField] private Text textFollowLimitBefore = null;
		[SerializeField] private Text textFollowLimitAfter = null;
		[SerializeField] private Text textEquipmentMaxBefore = null;
		[SerializeField] private Text textEquipmentMaxAfter = null;
		[SerializeField] private Animator animator = null;
		[SerializeField] private Button buttonClose = null;

		public void Initialize()
		{
			Player player = GameManager.GetPlayer();
			// Falls back to a snapshot built from the current player when none was stored, so the
			// before column never reads through null.
			PlayerParameterBeforeLevelUp before = player.parameterBeforeLevelUp ?? new PlayerParameterBeforeLevelUp(player, 0);

			// The before level comes from player.prevLevel, not from the snapshot, while the other
			// three before values come from the snapshot.
			SetText(this.textLevelBefore, player.prevLevel.ToString());
			SetText(this.textLevelAfter, player.level.ToString());
			// Each pair is shown as current over maximum, for example "30/45".
			SetText(this.textStaminaBefore, before.stamina + "/" + before.staminaMax);
			SetText(this.textStaminaAfter, player.stamina + "/" + player.staminaMax);
			SetText(this.textFollowLimitBefore, before.followLimit.ToString());
			SetText(this.textFollowLimitAfter, player.followLimit.ToString());
			SetText(this.textEquipmentMaxBefore, before.equipmentMax.ToString());
			SetText(this.textEquipmentMaxAfter, player.equipmentMax.ToString());

			if (this.buttonClose != null)
			{
				// Listeners are cleared first so calling Initialize again does not attach Close
				// twice and play the button sound twice per click.
				this.buttonClose.onClick.RemoveAllListeners();
				this.buttonClose.onClick.AddListener(this.Close);
			}
		}

		public void StartAnimation()
		{
			if (this.animator != null)
			{
				this.animator.Play(0);
			}
		}

		public void Close()
		{
			SoundPlayer.Instance.PlayButtonOK();
			Destroy(this.gameObject);
		}

		private static void SetText(Text _text, string _value)
		{
			// Every label is optional; unassigned ones are skipped rather than throwing.
			if (_text != null)
			{
				_text.text = _value;
			}
		}
	}
}
