/*
 * Drives a crusade battle through server packets. BattleStart registers this object's packet
 * handlers and sends packet 1103 with the progress value. The reply handler stores the encoded
 * clear-verify key and sets readyForStart. At battle end the result is serialized to JSON,
 * encrypted with RC4 under a key recovered from that verify key, and sent as packet 1104; its
 * reply sets readyForStart again. Dispose must run to unregister the handler that BattleStart
 * registered.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;

namespace Saga
{

	public class CrusadeBattleProcess : BattleProcess
	{
		private List<Character> partyList;

		/// <summary>
		/// Base64 text from the 1103 reply. BattleEnd decodes and decrypts it to get the per-battle
		/// key, so it must be set before BattleEnd runs.
		/// </summary>
		private string clearVerifyKey;

		private SessionBase.EventHandler packetDispatchHandler;

		/// <summary>
		/// Init fills only stageId and wave1, and GetBattleData hands out this same instance.
		/// </summary>
		Dictionary<string, object> battleData = new Dictionary<string, object>();

		public CrusadeBattleProcess()
		{
		}

		public override void Dispose()
		{
			Network.Instance.UnregisterPacketHandler(packetDispatchHandler);
		}
		public override void BattleStart(Dictionary<string, object> _params = null)
		{
			// The handler is built for this instance so its PacketDispatch-tagged methods receive
			// replies; Dispose removes it.
			packetDispatchHandler = Network.Instance.GetPacketHandler<CrusadeBattleProcess>(this);
			Network.Instance.RegisterPacketHandler(packetDispatchHandler);
			this.Init(_params);
		}

		private void Init(Dictionary<string, object> parameter)
		{
			// The request goes out before the party is checked, so a missing party still sends
			// 1103. "progress" must hold a boxed int or the unboxing cast throws.
			Network.Instance.GameServer.Send2(PacketMessage.Create(1103, new Dictionary<string, object>
			{
				{
					"progress",
					(int)parameter["progress"]
				}
			}, 30));
			this.partyList = (parameter["characterIds"] as List<Character>);
			if (this.partyList == null)
			{
				MessageBox.Show(I18n.Instance.t("error_character_info", "error"), null, delegate(object sender, MessageBoxConst.MsgBoxResult resultOK)
				{
					this.BackScene();
				}, TextAnchor.MiddleCenter, MessageBoxConst.MsgBoxButton.OK, MessageBox.WindowSize.DEFAULT);
				return;
			}
			List<int> list = new List<int>();
			foreach (Character current in this.partyList)
			{
				list.Add(current.characterId);
			}
			// These casts need int values under battleId and stageId; a missing key throws.
			this.battleId = (int)parameter["battleId"];

            battleData["stageId"] = (int)parameter["stageId"];
            battleData["wave1"] = parameter["wave1"];

        }

		[PacketDispatch(1103)]
		public PacketResult ReceivedBattleStartCheck(IMessage _msg)
		{
			// On a failed reply the scene goes HOME and readyForStart stays false.
			if (!_msg.IsStateOK)
			{
				SceneManager.Instance.LoadScene(SceneManager.SceneId.HOME, null);
				return PacketResult.SUCCESS;
			}
			this.clearVerifyKey = _msg.MessageData["enc_ck"].ToString();
			this.readyForStart = true;
			return PacketResult.SUCCESS;
		}

		public override IEnumerator WaitForLoadSkillData()
		{
			yield break;
		}

		public override Dictionary<string, object> GetBattleData()
		{
			Dictionary<string, object> result = new Dictionary<string, object>
			{
				{
					"battleData",
					this.battleData
				},
				{
					"questId",
					1
				},
				{
					"party",
					this.partyList
				},
				{
					"battleId",
					this.battleId
				},
				{
					"isAutoEnable",
					true
				}
			};
			return result;
		}

		public override void BattleEnd(Dictionary<string, object> _params = null)
		{
			this.readyForStart = false;
			string s = Json.Serialize(new Dictionary<string, object>
			{
				{
					"judge",
					_params["judge"]
				},
				{
					"player_damages",
					_params["player_damages"]
				},
				{
					"enermy_damages",
					_params["enemy_damages"]
				}
			});
			RC4 rC = new RC4();
			rC.SetKey(RSAUtils.SharedKey);
			// The verify key is decrypted with the shared key, and each resulting character
			// becomes one byte of the key for the result. Convert.ToByte throws OverflowException
			// for characters above 255.
			byte[] aSC = System.Convert.FromBase64String(this.clearVerifyKey);
			string text = rC.Decrypt(aSC);
			RC4 rC2 = new RC4();
			byte[] array = new byte[text.Length];
			for (int i = 0; i < text.Length; i++)
			{
				array[i] = Convert.ToByte(text[i]);
			}
			rC2.SetKey(array);
			byte[] aSC2 = rC2.Encrypt(s);
			// Base64 lets the encrypted bytes travel as the string field enc_data.
			string aSC3 = System.Convert.ToBase64String(aSC2);
			Network.Instance.GameServer.Send2(PacketMessage.Create(1104, new Dictionary<string, object>
			{
				{
					"enc_data",
					aSC3
				}
			}, 30));
		}

		[PacketDispatch(1104)]
		public PacketResult ReceivedBattleEndCheck(IMessage _msg)
		{
			if (!_msg.IsStateOK)
			{
				Time.timeScale = 1f;
				SceneManager.Instance.LoadScene(SceneManager.SceneId.HOME, null);
				return PacketResult.SUCCESS;
			}
			// Set back to true after BattleEnd cleared it, which signals that the server accepted
			// the result.
			this.readyForStart = true;
			return PacketResult.SUCCESS;
		}

		public override void WaveEnd(Dictionary<string, object> _params = null)
		{
		}

		public override void BattleResultEnd(Dictionary<string, object> _params = null)
		{
		}

		public override void BackScene()
		{
			// Always loads the CRUSADE scene rather than using the scene history.
			SceneManager.Instance.LoadScene(SceneManager.SceneId.CRUSADE, null);
		}
	}
}
