/*
 * Snapshots a player's level, stamina, stamina cap, follow limit and equipment cap, with a stamina
 * offset added, so these values stay available after the player object changes.
 */
namespace Saga
{
	public class PlayerParameterBeforeLevelUp
	{
		public PlayerParameterBeforeLevelUp()
		{
		}
        public PlayerParameterBeforeLevelUp(Player _player, int _offsetStamina)
        {
            level = _player.level;
            // The offset is added without clamping to staminaMax, so the stored stamina can exceed
            // the cap.
            stamina = _player.stamina + _offsetStamina;
            staminaMax = _player.staminaMax;
            followLimit = _player.followLimit;
            equipmentMax = _player.equipmentMax;
        }

        public int level { get; protected set; }
        public int stamina { get; private set; }
        public int staminaMax { get; private set; }
        public int followLimit { get; private set; }
        public int equipmentMax { get; private set; }
	}
}
