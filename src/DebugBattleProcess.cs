/*
 * Runs a quest battle locally with fixed rewards and no server calls. Init waits two seconds,
 * hides chat, records each nonzero party id with the current player's id, then sets readyForStart.
 * WaitForLoadSkillData collects every enemy skill across Quest's waves and yields frames until all
 * report ready. GetBattleData resolves the party ids into characters at call time, and BattleEnd
 * passes each character to the level-up view before results.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Saga
{
	public class DebugBattleProcess : BattleProcess
	{
		/// <summary>
		/// Each entry holds playerId and characterId; only characterId is read later.
		/// </summary>
		private List<Dictionary<string, int>> partyList;

		public DebugBattleProcess()
		{
		}

		public override void BattleStart(Dictionary<string, object> _params)
		{
			StartCoroutine(Init(_params));
		}

		private IEnumerator Init(Dictionary<string, object> parameter)
		{
			yield return new WaitForSeconds(2f);
			GameObject chat = GameObject.Find("UIChatRoot");
			if (chat != null)
			{
				chat.SetActive(false);
			}
			partyList = new List<Dictionary<string, int>>();
			int[] pList = SingletonMonoBehaviour<QuestBattleParameter>.Instance.party;
			int playerId = GameManager.GetPlayer().playerId;
			for (int i = 0; i < pList.Length; i++)
			{
				// Zero marks an empty slot, so a party of {12, 0, 7} gives two entries.
				if (pList[i] != 0)
				{
					partyList.Add(new Dictionary<string, int>
					{
						{
							"playerId",
							playerId
						},
						{
							"characterId",
							pList[i]
						}
					});
				}
			}
			if (!GameManager.Instance.charactersHolder.IsInitialized())
			{
				yield return null;
			}
			readyForStart = true;
		}

		public override IEnumerator WaitForLoadSkillData()
		{
			Dictionary<string, object> table = Quest.Instance.GetBattleData();
			List<Skill> skills = new List<Skill>();

            // Waves are read from wave1 upward and the loop stops at the first missing number, so
            // a gap hides any later waves.
            for (int i = 1; ; i++)
			{
                if (!table.ContainsKey("wave" + i)) break;

                List<Enemy> eList = (List<Enemy>)table["wave" + i];
				for (int j = 0; j < eList.Count; j++)
				{
					Enemy enemy = eList[j];
					if (enemy != null)
					{
						skills.Add(enemy.GetActionSkill());
						skills.AddRange(enemy.GetsAutoSkill());
						// Drops nulls from GetActionSkill or GetsAutoSkill so that isReady is
						// never read on null.
						skills.RemoveAll((Skill skill) => skill == null);
					}
				}
			}
			bool isWait = true;
			while (isWait)
			{
				int count = 0;
				foreach (Skill skill in skills)
				{
					if (skill.isReady)
					{
						count++;
					}
				}
				// Polls once per frame. With no skills both counts are zero and the wait ends at
				// once.
				if (count < skills.Count)
				{
					yield return null;
				}
				else
				{
					isWait = false;
				}
			}
		}

		public override Dictionary<string, object> GetBattleData()
		{
			// Characters are looked up on each call, so they reflect charactersHolder's current
			// state.
			List<Character> list = new List<Character>();
			foreach (Dictionary<string, int> current in partyList)
			{
				Character item = GameManager.Instance.charactersHolder.Get(current["characterId"]);
				list.Add(item);
			}
			return new Dictionary<string, object>
			{
				{
					"questId",
					SingletonMonoBehaviour<QuestBattleParameter>.Instance.questId
				},
				{
					"battleData",
					Quest.Instance.GetBattleData()
				},
				{
					"party",
					list
				},
				{
					"battleId",
					battleId
				},
				{
					"rewardMana",
					10000
				},
				{
					"isResultStar",
					true
				},
				{
					"isAutoEnable",
					true
				},
				{
					"rewardExpPlayer",
					200
				},
				{
					"rewardExpCharacter",
					3
				},
				{
					"rewardItems",
					null
				}
			};
		}

		public override void BattleEnd(Dictionary<string, object> _params = null)
		{
			foreach (Dictionary<string, int> current in partyList)
			{
				Character c = GameManager.Instance.charactersHolder.Get(current["characterId"]);
				// Called for every party member as the battle ends, before the result screen.
				LevelUpCharacterUIView.AddCharactersParamBeforeResult(c);
			}
		}

		public override void WaveEnd(Dictionary<string, object> _params = null)
		{
		}

		public override void BattleResultEnd(Dictionary<string, object> _params)
		{
		}

		public override void BackScene()
		{
			SceneManager.Instance.LoadScene(SceneManager.SceneId.HOME, null);
		}
	}
}
