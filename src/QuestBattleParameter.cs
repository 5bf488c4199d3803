using UnityEngine;

namespace Saga
{
	/// <summary>
	/// Battle set up from the scene for debug and test battles: the quest, stage, wave count, the
	/// party's character ids and the enemy character ids of each wave (0 leaves a slot empty).
	/// </summary>
	public class QuestBattleParameter : SingletonMonoBehaviour<QuestBattleParameter>
	{
		public int questId = 1010;
		public int stageId = 701;
		public int waveCount = 3;
		public int[] party = new int[5];
		public int[] enemy1 = new int[5];
		public int[] enemy2 = new int[5];
		public int[] enemy3 = new int[5];
	}
}
