/*
 * Fills a crusade opponent panel from one battle entry with localized name, level and guild lines,
 * an avatar icon, a row of enemy character icons and a battle button. UpdateParam is the only
 * entry point, and it clears and rebuilds the enemy row on each call.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
	public class CrusadeEnemyView : MonoBehaviour
	{
		public Text title;

		public Text playerName;

		public Text playerLevel;

		public Text playerGuildName;

		public GameObject enemyContents;

		public GameObject playerIconEmitter;

		public Button battleButton;

		private void Awake()
		{
		}

		public void UpdateParam(CrusadeModel.CrusadeBattle _battleParam)
		{
			I18n instance = I18n.Instance;
			playerName.text = instance.t("enemy_name", "crusade").Replace("%name%", _battleParam.player.name);
			playerLevel.text = instance.t("enemy_level", "crusade").Replace("%num%", _battleParam.player.level.ToString());
			playerGuildName.text = instance.t("enemy_guild", "crusade").Replace("%name%", _battleParam.player.guildId.ToString());
			// When no icon emitter is assigned, the method returns here, so the avatar, the enemy
			// row and the battle button are all left untouched.
			if (playerIconEmitter == null)
			{
				return;
			}
			AvatarIcon avatarIcon = AvatarHelper.CreateIcon(_battleParam.player, null, null);
			avatarIcon.transform.SetParent(playerIconEmitter.transform, false);
			avatarIcon.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
			foreach (Transform item in enemyContents.transform)
			{
				UnityEngine.Object.Destroy(item.gameObject);
			}
			// Icons are laid out left to right, 135 units apart, starting at x = -630; for example
			// the third enemy (i = 2) sits at -360.
			for (int i = 0; i < _battleParam.enemys.Count; i++)
			{
				Character character = _battleParam.enemys[i];
				CharacterRawIcon.DefineParts defineParts = CharacterRawIcon.DefineParts.CRUSADE_ICON;
				// An icon gets the DEFEAT flag when either the whole battle or that one character
				// is defeated.
				if (_battleParam.isDefeat || character.IsDefeat)
				{
					defineParts |= CharacterRawIcon.DefineParts.DEFEAT;
				}
				CharacterRawIcon characterRawIcon = CharacterHelper.CreateIcon(character, defineParts);
				characterRawIcon.ChangeScale(1.4f);
				characterRawIcon.transform.SetParent(enemyContents.transform, false);
				characterRawIcon.transform.localPosition = new Vector2((float)(-630 + i * 135), 0f);
			}
			battleButton.interactable = !_battleParam.isDefeat;
		}
	}
}
