using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
	/// <summary>
	/// The standing image of the home party's leader on the home screen. IsReady turns true once
	/// the image has loaded (or when there is no leader); while IsSuspend is set no voice plays.
	/// </summary>
	public class Home2DCharacterController : MonoBehaviour
	{
		[SerializeField] private Image standingImage = null;

		public bool IsReady { get; private set; }
		public bool IsSuspend { get; set; }

		private int characterId = 0;

		/// <summary>Shows the first character of the party (its leader).</summary>
		public void Initialize(Party _party)
		{
			this.IsReady = false;
			this.characterId = 0;
			Character leader = null;
			if (_party != null && _party.units != null)
			{
				foreach (int unitId in _party.units)
				{
					leader = GameManager.Instance.charactersHolder.Get(unitId);
					if (leader != null)
					{
						break;
					}
				}
			}

			if (leader == null || this.standingImage == null)
			{
				this.IsReady = true;
				return;
			}

			this.characterId = leader.characterId;
			this.standingImage.material = Character.CreateStandingMaterial(leader.characterId, leader.DisplayLevel, () =>
			{
				if (this == null)
				{
					return;
				}
				if (this.standingImage != null)
				{
					this.standingImage.SetMaterialDirty();
				}
				this.IsReady = true;
			});
		}

		/// <summary>The leader greets the player (not while suspended).</summary>
		public void PlayHomeVoice()
		{
			if (this.IsSuspend || this.characterId == 0)
			{
				return;
			}
			SoundPlayer.Instance.PlayCharacterVoice(this.characterId, CharacterConst.VoiceType.HOME, false, this.gameObject);
		}

		/// <summary>Tapping the character plays its voice again.</summary>
		public void OnTapCharacter()
		{
			this.PlayHomeVoice();
		}
	}
}
