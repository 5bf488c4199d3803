/*
 * Holds the most recent battle state of one actor as sent by the server, updated in place from a
 * message dictionary. Only keys present in the dictionary overwrite their field, so a partial
 * message leaves the other values as they were.
 */
using System.Collections.Generic;

namespace Saga {
	/// <summary>
	/// 保存パラメータクラス
	/// </summary>
    public class ConnectBattleParameters {
		/// <summary>
		/// Actor ID
		/// </summary>
		public string actorId { get; private set; }
		/// <summary>
		/// NPCかどうか
		/// </summary>
		public bool isNpc { get; private set; }
		/// <summary>
		/// HP
		/// </summary>
		public int hp { get; private set; }
        /// <summary>
        /// スキルポイント
        /// </summary>
        public int skillPoint { get; private set; }
		/// <summary>
		/// ステップ
		/// </summary>
		public int step { get; private set; }
		/// <summary>
		/// 効果数値
		/// </summary>
		public List<Dictionary<string, object>> effects = new List<Dictionary<string, object>>();
		/// <summary>
		/// 異常数値
		/// </summary>
		public List<Dictionary<string, object>> ailments = new List<Dictionary<string, object>>();

		/// <summary>
		/// パラメータの更新
		/// </summary>
		/// <param name="_parameters">パラメータ(5008や5010の_msg.MessageData)</param>
		public void UpdateParameters(Dictionary<string, object> _parameters) {
			if (_parameters.ContainsKey("actor_id")) {
				this.actorId = _parameters["actor_id"].ToString();
			}
			if (_parameters.ContainsKey("is_npc")) {
				// The value is turned into text and parsed, so a bool and the strings "true" or
				// "false" in any letter case are both accepted; any other text throws
				// FormatException.
				this.isNpc = System.Convert.ToBoolean(_parameters["is_npc"].ToString());
			}
			if (_parameters.ContainsKey("hp")) {
				this.hp = _parameters["hp"].ToInt();
			}
            if (_parameters.ContainsKey("skill_point")) {
                this.skillPoint = _parameters["skill_point"].ToInt();
            }
			if (_parameters.ContainsKey("active_step")) {
				this.step = _parameters["active_step"].ToInt();
			}
			if (_parameters.ContainsKey("effects")) {
				// Effects are replaced rather than merged, and an element that is not a
				// Dictionary<string, object> is added as null.
				this.effects.Clear();
				List<object> effects = _parameters["effects"] as List<object>;
				for (int i = 0;i < effects.Count;i++) {
					this.effects.Add(effects[i] as Dictionary<string, object>);
				}
			}
			if (_parameters.ContainsKey("ailments")) {
				// Ailments follow the same replace-on-presence rule as effects.
				this.ailments.Clear();
				List<object> ailments = _parameters["ailments"] as List<object>;
				for (int i = 0;i < ailments.Count;i++) {
					this.ailments.Add(ailments[i] as Dictionary<string, object>);
				}
			}
		}
	}
}
