using System.Collections.Generic;

namespace Saga
{
	/// <summary>
	/// Per-wave battle statistics for the battle log: for each character actor the damage it dealt
	/// (and how much of it by bursts), the damage it took, and how often it attacked, used action
	/// skills, auto skills and bursts; plus the snapshot taken at each defeat.
	/// </summary>
	public class BattleValuesTotalize
	{
		/// <summary>
		/// Values of one actor.
		/// </summary>
		private class Values
		{
			public int characterId;
			public int damage;
			public int burstDamage;
			public int receivedDamage;
			public int attack;
			public int actionSkill;
			public int autoSkill;
			public int burst;
		}

		/// <summary>Actors by actor id, in the order they were added.</summary>
		private Dictionary<string, Values> actors = new Dictionary<string, Values>();
		private List<string> actorOrder = new List<string>();
		private List<Dictionary<string, object>> defeats = new List<Dictionary<string, object>>();

		public void Clear()
		{
			this.actors.Clear();
			this.actorOrder.Clear();
			this.defeats.Clear();
		}

		/// <summary>
		/// Registers an actor and the character it plays.
		/// </summary>
		public void AddCharacter(int _characterId, string _actorId)
		{
			this.Get(_actorId).characterId = _characterId;
		}

		/// <summary>
		/// Records damage from _atkActorId to the defender given as "characterId_actorId".
		/// </summary>
		public void AddDamage(string _atkActorId, string _defActorId, int _value, bool _isBurst)
		{
			Values attacker = this.Get(_atkActorId);
			attacker.damage += _value;
			if (_isBurst)
			{
				attacker.burstDamage += _value;
			}

			string defActorId = _defActorId;
			int separator = _defActorId != null ? _defActorId.IndexOf('_') : -1;
			if (separator >= 0)
			{
				defActorId = _defActorId.Substring(separator + 1);
			}
			Values defender = this.Get(defActorId);
			if (separator > 0 && defender.characterId == 0)
			{
				defender.characterId = _defActorId.Substring(0, separator).ToInt();
			}
			defender.receivedDamage += _value;
		}

		public void AddAttack(string _actorId, int _count)
		{
			this.Get(_actorId).attack += _count;
		}

		public void AddActionSkill(string _actorId, int _count)
		{
			this.Get(_actorId).actionSkill += _count;
		}

		public void AddAutoSkill(string _actorId, int _count)
		{
			this.Get(_actorId).autoSkill += _count;
		}

		public void AddBurst(string _actorId, int _count)
		{
			this.Get(_actorId).burst += _count;
		}

		/// <summary>
		/// Keeps the snapshot taken when a character falls.
		/// </summary>
		public void AddDefeatEnemy(Dictionary<string, object> _eventParam)
		{
			this.defeats.Add(_eventParam);
		}

		/// <summary>
		/// The totals as the battle log sends them: the wave's elapsed seconds, the average frame
		/// rate, one entry per actor and the defeat snapshots.
		/// </summary>
		public Dictionary<string, object> GetParameter(float _time, float _fps)
		{
			List<Dictionary<string, object>> characters = new List<Dictionary<string, object>>();
			for (int i = 0; i < this.actorOrder.Count; i++)
			{
				Values values = this.actors[this.actorOrder[i]];
				characters.Add(new Dictionary<string, object>
				{
					{ "actor_id", this.actorOrder[i] },
					{ "character_id", values.characterId },
					{ "damage", values.damage },
					{ "burst_damage", values.burstDamage },
					{ "received_damage", values.receivedDamage },
					{ "attack", values.attack },
					{ "action_skill", values.actionSkill },
					{ "auto_skill", values.autoSkill },
					{ "burst", values.burst },
				});
			}

			return new Dictionary<string, object>
			{
				{ "time", _time },
				{ "fps", _fps },
				{ "characters", characters },
				{ "defeats", new List<Dictionary<string, object>>(this.defeats) },
			};
		}

		private Values Get(string _actorId)
		{
			string key = _actorId ?? string.Empty;
			Values values;
			if (!this.actors.TryGetValue(key, out values))
			{
				values = new Values();
				this.actors.Add(key, values);
				this.actorOrder.Add(key);
			}
			return values;
		}
	}
}
