using System.Collections.Generic;

namespace Saga
{
	/// <summary>
	/// One attack as the damage calculation reads it: who attacks, how hard, with which type and
	/// element, and what the hit produced (value, skill points, effect).
	/// </summary>
	public class AttackInformation
	{
		/// <summary>Attacking actor.</summary>
		public string actorId { get; private set; }

		/// <summary>Targeted actor ids of a normal attack.</summary>
		public List<string> targets;

		/// <summary>Attacker parameters taken when a shot is fired; null uses the attacker's current ones.</summary>
		public CharacterParameter parameter;

		public BattleConst.AttackType attackType { get; private set; }
		public BattleConst.AttackSkillType attackSkillType = BattleConst.AttackSkillType.NORMAL;
		public BattleConst.Element element = BattleConst.Element.NONE;

		/// <summary>Multiplier applied last to the damage.</summary>
		public float atkRate = 1f;

		/// <summary>False forces a hit.</summary>
		public bool enableDodge = true;
		public bool IsCritical { get; set; }
		public bool isHeavy;

		public CharacterConst.Aviation aviationType = CharacterConst.Aviation.GROUND;
		public int aviationRate;
		public CharacterConst.Race raceType = CharacterConst.Race.MONSTER;
		public int raceRate;
		public int drainRate;

		/// <summary>Hit effect prefab path.</summary>
		public string effectPath { get; private set; }

		/// <summary>Damage dealt, written by the damage calculation.</summary>
		public int value;

		/// <summary>Skill points the defender gains, written by the damage calculation.</summary>
		public float skillPoint;

		/// <summary>
		/// Sets the attacker; a record given no type yet takes the attacker's own attack type (the
		/// damage calculation has no case for NONE).
		/// </summary>
		public void SetActorId(string _actorId)
		{
			this.actorId = _actorId;
			BattleModel model = Singleton<BattleLogicManager>.Instance.model;
			Actor actor = (model != null) ? model.FindActor(_actorId) : null;
			if (this.attackType == BattleConst.AttackType.NONE && actor != null && actor.model is CharacterBaseModel)
			{
				this.attackType = (BattleConst.AttackType)((CharacterBaseModel)actor.model).info.actionType;
			}
		}

		public void SetAttackType(BattleConst.AttackType _attackType)
		{
			this.attackType = _attackType;
		}

		public void SetEffect(string _effectPath)
		{
			this.effectPath = _effectPath;
		}
	}
}
