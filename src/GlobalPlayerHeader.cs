using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
	/// <summary>
	/// The header shown on most scenes ("UIRoot/GlobalPlayerHeader"): stamina, mana and gems of
	/// the player. SceneMainBase registers it as a player listener, so it follows every player
	/// update; ChangeMana also lets a screen show a mana amount it is about to spend. While it is
	/// shown, each stamina point that comes back is applied to the player.
	/// </summary>
	public class GlobalPlayerHeader : MonoBehaviour, NotifyHandler.INotifyListener, Player.IChangeParameterListener
	{
		[SerializeField] private Text textStamina = null;
		[SerializeField] private Text textMana = null;
		[SerializeField] private Text textGem = null;

		/// <summary>The header of the current scene, or null when the scene has none.</summary>
		public static GlobalPlayerHeader Instance { get; private set; }

		private void Awake()
		{
			Instance = this;
		}

		private void OnDestroy()
		{
			if (Instance == this)
			{
				Instance = null;
			}
		}

		private void Update()
		{
			Player player = GameManager.GetPlayer();
			if (player != null)
			{
				player.UpdateStaminaRecovery();
			}
		}

		public void ChangeStamina(int _stamina, int _staminaMax)
		{
			if (this.textStamina != null)
			{
				this.textStamina.text = _stamina + "/" + _staminaMax;
			}
		}

		public void ChangeMana(int _mana)
		{
			if (this.textMana != null)
			{
				this.textMana.text = _mana.ToString();
			}
		}

		public void ChangeGem(int _gem)
		{
			if (this.textGem != null)
			{
				this.textGem.text = _gem.ToString();
			}
		}
	}
}
