/*
 * Runs a battle whose party, enemy waves and settings come from a test screen. BattleStart
 * launches the Init coroutine. After a two-second delay Init hides the chat UI and takes the
 * party, enemy lists and config from the parameters, falling back to the quest parameter party,
 * then sets readyForStart. GetBattleData packs these into the dictionary the battle reads; it
 * builds waves from the supplied enemy lists, or uses Quest's data when none were given. Going
 * back stores a flag for the test scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Saga.Tutorials;

namespace Saga
{
	public class BattleTestProcess : QuestBattleProcess
	{
		/// <summary>
		/// Filled by Init: either replaced by the passed list or built from QuestBattleParameter
		/// party ids.
		/// </summary>
		List<Character> playerList = new List<Character>();

		/// <summary>
		/// Each inner list is one wave, and list order gives the wave number in GenerateBattleData.
		/// </summary>
		List<List<Enemy>> enemyLists = new List<List<Enemy>>();

		/// <summary>
		/// Keyed by TestBattleConfigPopup.ConfigType names; stays empty unless "config" is passed.
		/// </summary>
		Dictionary<string, object> configDatas = new Dictionary<string, object>();

		public BattleTestProcess()
		{
		}

		public override void BattleStart(Dictionary<string, object> _params)
		{
			StartCoroutine(this.Init(_params));
		}

		private IEnumerator Init(Dictionary<string, object> parameter)
		{
			yield return new WaitForSeconds(2f);
			GameObject chat = GameObject.Find("UIChatRoot");
			if (chat != null)
			{
				chat.SetActive(false);
			}
			if (!GameManager.Instance.charactersHolder.IsInitialized())
			{
				yield return null;
			}
			// Without "characterIds", each party id is resolved through charactersHolder; a
			// supplied list replaces the field outright instead of being appended.
			if (!parameter.ContainsKey("characterIds"))
			{
                foreach (var v in SingletonMonoBehaviour<QuestBattleParameter>.Instance.party)
                {
                    Character character = GameManager.Instance.charactersHolder.Get(v);
                    this.playerList.Add(character);
                }
            }
			else
			{
				this.playerList = ((List<Character>)parameter["characterIds"]);
			}
			if (parameter.ContainsKey("enemies"))
			{
				this.enemyLists = ((List<List<Enemy>>)parameter["enemies"]);
			}
			if (parameter.ContainsKey("config"))
			{
				this.configDatas = ((Dictionary<string, object>)parameter["config"]);
			}
			this.readyForStart = true;
		}

		public override Dictionary<string, object> GetBattleData()
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			dictionary["questId"] = SingletonMonoBehaviour<QuestBattleParameter>.Instance.questId;
			dictionary["battleData"] = this.GenerateBattleData();
			dictionary["party"] = this.playerList;
			dictionary["battleId"] = this.battleId;
			dictionary["rewardMana"] = 0;
			dictionary["isResultStar"] = true;
			dictionary["isAutoEnable"] = true;
			dictionary["rewardExpPlayer"] = 0;
			dictionary["rewardExpCharacter"] = 0;
			dictionary["rewardItems"] = null;
			// A wave time limit is added only when the config holds it, converted with ToInt.
			if (configDatas.ContainsKey(TestBattleConfigPopup.ConfigType.WAVE_TIME_1.ToString())) dictionary["wave1Time"] = configDatas[TestBattleConfigPopup.ConfigType.WAVE_TIME_1.ToString()].ToInt();
			if (configDatas.ContainsKey(TestBattleConfigPopup.ConfigType.WAVE_TIME_2.ToString())) dictionary["wave2Time"] = configDatas[TestBattleConfigPopup.ConfigType.WAVE_TIME_2.ToString()].ToInt();
            if (configDatas.ContainsKey(TestBattleConfigPopup.ConfigType.WAVE_TIME_3.ToString())) dictionary["wave3Time"] = configDatas[TestBattleConfigPopup.ConfigType.WAVE_TIME_3.ToString()].ToInt();
            return dictionary;
		}

		private Dictionary<string, object> GenerateBattleData()
		{
			// With no enemy lists the quest's own battle data is used. The STAGE lookup below
			// therefore only runs when enemies were given, and then the config must hold a STAGE
			// entry or the indexer throws KeyNotFoundException.
			if (this.enemyLists.Count <= 0)
			{
                return Quest.Instance.GetBattleData();
            }
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			int num = 1;
			foreach (List<Enemy> value in this.enemyLists)
			{
				// Waves are numbered from 1, so three lists give the keys wave1, wave2 and wave3.
				dictionary.Add("wave" + num, value);
				num++;
			}
			dictionary.Add("stageId", this.configDatas[TestBattleConfigPopup.ConfigType.STAGE.ToString()].ToInt());
			dictionary.Add("battleMode", 1);
			return dictionary;
		}

		public override void BattleEnd(Dictionary<string, object> _params = null)
		{
		}

		public override void WaveEnd(Dictionary<string, object> _params = null)
		{
		}

		public override void BattleResultEnd(Dictionary<string, object> _params)
		{
		}

		public override void BackScene()
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			// Stored for the TEST_BATTLE scene before going back, so that scene receives
			// is_load_history set to true.
			dictionary["is_load_history"] = true;
			SceneManager.Instance.StoreSceneData(SceneManager.SceneId.TEST_BATTLE, dictionary);
			SceneManager.Instance.BackScene();
		}
	}
}
