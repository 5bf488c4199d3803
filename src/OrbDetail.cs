/*
 * Holds the stat bonuses of an orb. UpdateDetail fills them from a server-style dictionary, and
 * GetsParameterKeyValue reads them back as a dictionary of only the non-zero stats. Each value is
 * converted with ToInt. A key missing from the input leaves the earlier value in place, so
 * repeated updates merge rather than reset.
 */
using System.Collections.Generic;

namespace Saga
{
	public class OrbDetail
	{
		public int necessityLevel { get; private set; }

		public int hp { get; private set; }
		public int physicalAttack { get; private set; }
		public int magicAttack { get; private set; }
		public int physicalDefense { get; private set; }
		public int magicDefense { get; private set; }
		public int physicalCritical { get; private set; }
		public int agility { get; private set; }
		public int hit { get; private set; }
		public int dodge { get; private set; }
		public int heavy { get; private set; }

		/// <summary>
		/// 現在所持しているオーブを装備した時の上昇パラメータ、表示用パラメータの計算
		/// </summary>
		public OrbDetail UpdateDetail(Dictionary<string, object> _data)
		{
			// 生命力
			if (_data.ContainsKey ("hp"))
			{
				// Every field follows the same pattern: a missing key keeps the current value, so
				// a partial dictionary updates only the stats it names.
				hp = _data ["hp"].ToInt ();
			}

			// 物理攻撃
			if (_data.ContainsKey ("physical_attack"))
			{
				physicalAttack = _data ["physical_attack"].ToInt ();
			}

			// 魔法攻撃
			if (_data.ContainsKey ("magic_attack"))
			{
				magicAttack = _data ["magic_attack"].ToInt ();
			}

			// 物理防御
			if (_data.ContainsKey ("physical_defense"))
			{
				physicalDefense = _data ["physical_defense"].ToInt ();
			}

			// 魔法防御
			if (_data.ContainsKey ("magic_defense"))
			{
				magicDefense = _data ["magic_defense"].ToInt ();
			}

			// 物理クリティカル
			if (_data.ContainsKey ("physical_critical"))
			{
				physicalCritical = _data ["physical_critical"].ToInt ();
			}

			// 素早さ
			if (_data.ContainsKey ("agility"))
			{
				agility = _data ["agility"].ToInt ();
			}

			// 命中
			if (_data.ContainsKey ("hit"))
			{
				hit = _data ["hit"].ToInt ();
			}

			// 回避
			if (_data.ContainsKey ("dodge"))
			{
				dodge = _data ["dodge"].ToInt ();
			}

			// ヘビー
			if (_data.ContainsKey ("heavy"))
			{
				heavy = _data ["heavy"].ToInt ();
			}

			// 必要レベル
			if (_data.ContainsKey ("necessity_level"))
			{
				necessityLevel = _data ["necessity_level"].ToInt ();
			}

			// Returns the same instance so the call can be chained straight after construction.
			return this;
		}

		/// <summary>
		/// Emits only non-zero stats, so a stat of 0 is simply absent from the result, and
		/// critical, heavy and necessity level are never emitted. The magic attack and both defense
		/// entries use keys spelled differently from the ones UpdateDetail reads (for example
		/// "magical_defence" against "magic_defense"), so the result can't be passed back into
		/// UpdateDetail unchanged.
		/// </summary>
		public Dictionary<string, int> GetsParameterKeyValue()
		{
			Dictionary<string, int> dic = new Dictionary<string, int>();
			// Negative values are kept as well, since each test is only against zero.
			if (hp != 0) {
				dic.Add ("hp", hp);
			}
			if (physicalAttack != 0) {
				dic.Add ("physical_attack", physicalAttack);
			}
			if (magicAttack != 0) {
				dic.Add ("magical_attack", magicAttack);
			}
			if (physicalDefense != 0) {
				dic.Add ("physical_defence", physicalDefense);
			}
			if (magicDefense != 0) {
				dic.Add ("magical_defence", magicDefense);
			}
			if (agility != 0) {
				dic.Add ("agility", agility);
			}
			if (dodge != 0) {
				dic.Add ("dodge", dodge);
			}
			if (hit != 0) {
				dic.Add ("hit", hit);
			}
			return dic;
		}
	}
}
