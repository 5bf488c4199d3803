/*
 * Snapshot of a character's level, exp and base stats, taken from baseParameter rather than totals
 * and copied as values, so later growth of the character does not change it.
 */
namespace Saga
{
	public class CharacterParameterBeforeLevelUp : CharacterParameter
	{
		/// <summary>
		/// Leaves level, exp and all stats at 0.
		/// </summary>
		public CharacterParameterBeforeLevelUp() {}
		
		public CharacterParameterBeforeLevelUp(Character _character)
		{
			level = _character.level;
			exp = _character.exp;
			agility = _character.baseParameter.agility;
			critical = _character.baseParameter.critical;
			dodge = _character.baseParameter.dodge;
			heavy = _character.baseParameter.heavy;
			hit = _character.baseParameter.hit;
			hp = _character.baseParameter.hp;
			physicalAttack = _character.baseParameter.physicalAttack;
			physicalDefense = _character.baseParameter.physicalDefense;
			magicAttack = _character.baseParameter.magicAttack;
			magicDefense = _character.baseParameter.magicDefense;
		}
		
		public int level { get; protected set; }
		public int exp { get; protected set; }
	}
}
