/*
 * Ten integer character stats with string-keyed read access, partial updates from server
 * dictionaries and component-wise arithmetic. Every operator and CalcTotalParameter builds a new
 * instance, leaving both operands unchanged, and setters are protected so only this class and
 * subclasses can change values after construction.
 */
using System.Collections.Generic;

namespace Saga
{
	public class CharacterParameter
	{
		/// <summary>
		/// Leaves every stat at 0, which makes a neutral operand for + or for the orb bonus in
		/// CalcTotalParameter.
		/// </summary>
		public CharacterParameter() {}

		public CharacterParameter(
			int _agility,
			int _critical,
			int _dodge,
			int _heavy,
			int _hit,
			int _hp,
			int _physicalAttack,
			int _physicalDefense,
			int _magicAttack,
			int _magicDefense)
		{
			agility = _agility;
			critical = _critical;
			dodge = _dodge;
			heavy = _heavy;
			hit = _hit;
			hp = _hp;
			physicalAttack = _physicalAttack;
			physicalDefense = _physicalDefense;
			magicAttack = _magicAttack;
			magicDefense = _magicDefense;
		}
	
		/// <summary>
		/// Writable only from this class and subclasses such as the level-up snapshot, so outside
		/// code changes stats through UpdateParameters.
		/// </summary>
		public int agility { get; protected set; }
		public int critical { get; protected set; }
		public int dodge { get; protected set; }
		public int heavy { get; protected set; }
		public int hit { get; protected set; }
		public int hp { get; protected set; }
		public int physicalAttack { get; protected set; }
		public int physicalDefense { get; protected set; }
		public int magicAttack { get; protected set; }
		public int magicDefense { get; protected set; }
		
		/// <summary>
		/// Read-only lookup by stat name; the attack and defence entries accept both "magical_" and
		/// "magic_" prefixes, and any unknown name returns 0 instead of throwing.
		/// </summary>
		public int this[string _index]
		{
			get
			{
				switch (_index)
				{
					case "magical_attack":
					case "magic_attack":
						return magicAttack;
					case "magical_defence":
					case "magic_defence":
						return magicDefense;
					case "physical_attack":
						return physicalAttack;
					case "physical_defence":
						return physicalDefense;
					case "agility":
						return agility;
					case "dodge":
						return dodge;
					case "hit":
						return hit;
					case "critical":
						return critical;
					case "heavy":
						return heavy;
					case "hp":
						return hp;
				}
				return 0;
			}
		}

		/// <summary>
		/// Only keys present in the dictionary are applied, so a partial payload leaves other stats
		/// untouched; values go through the ToInt extension, and the keys read here use the
		/// "magic_" and "defense" spellings.
		/// </summary>
		public void UpdateParameters(Dictionary<string, object> _parameters)
		{
			if (_parameters.ContainsKey("agility"))
			{
				agility = _parameters["agility"].ToInt();
			}
			if (_parameters.ContainsKey("critical"))
			{
				critical = _parameters["critical"].ToInt();
			}
			if (_parameters.ContainsKey("dodge"))
			{
				dodge = _parameters["dodge"].ToInt();
			}
			if (_parameters.ContainsKey("heavy"))
			{
				heavy = _parameters["heavy"].ToInt();
			}
			if (_parameters.ContainsKey("hit"))
			{
				hit =  _parameters["hit"].ToInt();
			}
			if (_parameters.ContainsKey("hp"))
			{
				hp = _parameters["hp"].ToInt();
			}
			if (_parameters.ContainsKey("magic_attack"))
			{
				magicAttack = _parameters["magic_attack"].ToInt();
			}
			if (_parameters.ContainsKey("magic_defense"))
			{
				magicDefense = _parameters["magic_defense"].ToInt();
			}
			if (_parameters.ContainsKey("physical_attack"))
			{
				physicalAttack = _parameters["physical_attack"].ToInt();
			}
			if (_parameters.ContainsKey("physical_defense"))
			{
				physicalDefense = _parameters["physical_defense"].ToInt();
			}
		}
	
		/// <summary>
		/// Returns an independent copy, so later updates to the clone do not affect this instance.
		/// </summary>
		public CharacterParameter GetClone()
		{
			return new CharacterParameter(agility, critical, dodge, heavy, hit, hp, physicalAttack, physicalDefense, magicAttack, magicDefense);
		}
		
		/// <summary>
		/// Orb values act as percentage bonuses on the base, equipment values are flat additions,
		/// and the sum is truncated toward zero: base 101, orb 50, equipment 30 gives 101 * 1.5 +
		/// 30 = 181.5, stored as 181. An orb value of -100 cancels the base stat entirely.
		/// </summary>
		public static CharacterParameter CalcTotalParameter(CharacterParameter _base, CharacterParameter _orb, CharacterParameter _equipment)
		{
			return new CharacterParameter(
				(int)(_base.agility * ((_orb.agility + 100) / 100f) + _equipment.agility),
				(int)(_base.critical * ((_orb.critical + 100) / 100f) + _equipment.critical),
				(int)(_base.dodge * ((_orb.dodge + 100) / 100f) + _equipment.dodge),
				(int)(_base.heavy * ((_orb.heavy + 100) / 100f) + _equipment.heavy),
				(int)(_base.hit * ((_orb.hit + 100) / 100f) + _equipment.hit),
				(int)(_base.hp * ((_orb.hp + 100) / 100f) + _equipment.hp),
				(int)(_base.physicalAttack * ((_orb.physicalAttack + 100) / 100f) + _equipment.physicalAttack),
				(int)(_base.physicalDefense * ((_orb.physicalDefense + 100) / 100f) + _equipment.physicalDefense),
				(int)(_base.magicAttack * ((_orb.magicAttack + 100) / 100f) + _equipment.magicAttack),
				(int)(_base.magicDefense * ((_orb.magicDefense + 100) / 100f) + _equipment.magicDefense)
			);
		}
		
		/// <summary>
		/// Adds stat by stat; int arithmetic wraps on overflow unless the build enables checked
		/// arithmetic.
		/// </summary>
		public static CharacterParameter operator +(CharacterParameter _a, CharacterParameter _b)
		{
			return new CharacterParameter(
				_a.agility + _b.agility,
				_a.critical + _b.critical,
				_a.dodge + _b.dodge,
				_a.heavy + _b.heavy,
				_a.hit + _b.hit,
				_a.hp + _b.hp,
				_a.physicalAttack + _b.physicalAttack,
				_a.physicalDefense + _b.physicalDefense,
				_a.magicAttack + _b.magicAttack,
				_a.magicDefense + _b.magicDefense
			);
		}
		
		/// <summary>
		/// Adds the same amount to all ten stats, hp included.
		/// </summary>
		public static CharacterParameter operator +(CharacterParameter _a, int _b)
		{
			return new CharacterParameter(
				_a.agility + _b,
				_a.critical + _b,
				_a.dodge + _b,
				_a.heavy + _b,
				_a.hit + _b,
				_a.hp + _b,
				_a.physicalAttack + _b,
				_a.physicalDefense + _b,
				_a.magicAttack + _b,
				_a.magicDefense + _b
			);
		}
		
		/// <summary>
		/// Multiplies stat by stat rather than applying a percentage, so a zero in either operand
		/// zeroes that stat.
		/// </summary>
		public static CharacterParameter operator *(CharacterParameter _a, CharacterParameter _b)
		{
			return new CharacterParameter(
				_a.agility * _b.agility,
				_a.critical * _b.critical,
				_a.dodge * _b.dodge,
				_a.heavy * _b.heavy,
				_a.hit * _b.hit,
				_a.hp * _b.hp,
				_a.physicalAttack * _b.physicalAttack,
				_a.physicalDefense * _b.physicalDefense,
				_a.magicAttack * _b.magicAttack,
				_a.magicDefense * _b.magicDefense
			);
		}
		
		/// <summary>
		/// Scales every stat by the same integer factor; a negative factor flips all signs.
		/// </summary>
		public static CharacterParameter operator *(CharacterParameter _a, int _b)
		{
			return new CharacterParameter(
				_a.agility * _b,
				_a.critical * _b,
				_a.dodge * _b,
				_a.heavy * _b,
				_a.hit * _b,
				_a.hp * _b,
				_a.physicalAttack * _b,
				_a.physicalDefense * _b,
				_a.magicAttack * _b,
				_a.magicDefense * _b
			);
		}
		
		/// <summary>
		/// Results can go negative; nothing clamps them.
		/// </summary>
		public static CharacterParameter operator -(CharacterParameter _a, CharacterParameter _b)
		{
			return new CharacterParameter(
				_a.agility - _b.agility,
				_a.critical - _b.critical,
				_a.dodge - _b.dodge,
				_a.heavy - _b.heavy,
				_a.hit - _b.hit,
				_a.hp - _b.hp,
				_a.physicalAttack - _b.physicalAttack,
				_a.physicalDefense - _b.physicalDefense,
				_a.magicAttack - _b.magicAttack,
				_a.magicDefense - _b.magicDefense
			);
		}
		
		/// <summary>
		/// Subtracts the same amount from every stat, hp included.
		/// </summary>
		public static CharacterParameter operator -(CharacterParameter _a, int _b)
		{
			return new CharacterParameter(
				_a.agility - _b,
				_a.critical - _b,
				_a.dodge - _b,
				_a.heavy - _b,
				_a.hit - _b,
				_a.hp - _b,
				_a.physicalAttack - _b,
				_a.physicalDefense - _b,
				_a.magicAttack - _b,
				_a.magicDefense - _b
			);
		}
		
		/// <summary>
		/// Integer division truncates toward zero, so 7 / 2 gives 3, and a zero stat in the divisor
		/// throws DivideByZeroException.
		/// </summary>
		public static CharacterParameter operator /(CharacterParameter _a, CharacterParameter _b)
		{
			return new CharacterParameter(
				_a.agility / _b.agility,
				_a.critical / _b.critical,
				_a.dodge / _b.dodge,
				_a.heavy / _b.heavy,
				_a.hit / _b.hit,
				_a.hp / _b.hp,
				_a.physicalAttack / _b.physicalAttack,
				_a.physicalDefense / _b.physicalDefense,
				_a.magicAttack / _b.magicAttack,
				_a.magicDefense / _b.magicDefense
			);
		}
		
		/// <summary>
		/// Dividing by 0 throws; otherwise each stat is truncated, so 5 / 3 yields 1.
		/// </summary>
		public static CharacterParameter operator /(CharacterParameter _a, int _b)
		{
			return new CharacterParameter(
				_a.agility / _b,
				_a.critical / _b,
				_a.dodge / _b,
				_a.heavy / _b,
				_a.hit / _b,
				_a.hp / _b,
				_a.physicalAttack / _b,
				_a.physicalDefense / _b,
				_a.magicAttack / _b,
				_a.magicDefense / _b
			);
		}
	}
}
