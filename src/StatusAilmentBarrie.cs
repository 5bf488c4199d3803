/*
 * Barrier ailment whose points are a percentage of the character's AffectHP; damage is subtracted
 * from them, and three id ranges classify the barrier's kind.
 */
namespace Saga
{
	public class StatusAilmentBarrie : Ailment
	{
		public float barrieHp;

		public StatusAilmentBarrie (CharacterBaseModel _m, SkillConst.StatusAliment _id, int _value) : base (_m, _id)
		{
			
			// With AffectHP 1000 and _value 25, barrieHp is 250.
			this.barrieHp = _m.AffectHP() * ((float)_value / 100.0f);
		}

		public bool AddDamage (int _damage)
		{

			// barrieHp can go negative; the result is false once it reaches zero or less.
			this.barrieHp -= _damage;

			return (barrieHp > 0);
		}

		public bool IsAbsorb ()
		{
			
			// Each classifier tests one eight-value id range, and the three ranges do not overlap.
			return ((int)this.id >= 2041 && (int)this.id <= 2048);
		}

		public bool IsInvalid ()
		{
			
			return ((int)this.id >= 2025 && (int)this.id <= 2032);
		}

		public bool IsMirror ()
		{
			
			return ((int)this.id >= 2033 && (int)this.id <= 2040);
		}
	}
}
