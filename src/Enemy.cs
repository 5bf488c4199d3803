/*
 * Enemy character whose equipment is resolved from its own server payload, plus a flow for showing
 * enemy details. ShowInformation displays a loading indicator, registers this object as a packet
 * handler and as a scene disposable, then sends an INFO_ENEMY request; ReceiveInformation
 * unregisters the handler, builds a Character from the reply and loads the UI asset bundle to open
 * the popup. Dispose unregisters the handler and unloads that bundle.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Saga
{
	public class Enemy : Character, IDisposable
	{
		private SessionBase.EventHandler packetDispatchHandler;
		private static string enemyInformationPath = "Additional/UI/Characters/EnemyInformation";

		public List<int> dropItems = new List<int>();
	
		public static Enemy Create(Dictionary<string, object> _data)
		{
			// Uses the disposable equipment holder so the enemy's equipment comes from its own
			// data, not the global holder.
			return Character.InstanceFactory<Enemy>.Create(_data, new CharacterEquipmentDisposable());
		}

		public void ShowInformation(int _enemyId, int _level, int _star)
		{
			LoadingManager.Instance.ShowLoading(1f);
			packetDispatchHandler = Network.Instance.GetPacketHandler(this);
			Network.Instance.RegisterPacketHandler(packetDispatchHandler);
			SceneManager.Instance.SetDisposable(this);
			
			Dictionary<string, object> request = new Dictionary<string, object>()
			{
				{"enemy_id", _enemyId},
				{"level", _level},
				{"star", _star},
			};
			Network.Instance.GameServer.Send2(PacketMessage.Create((int)Network.PacketId.INFO_ENEMY, request, 30));
		}

		[PacketDispatch((int)Network.PacketId.INFO_ENEMY)]
		public PacketResult ReceiveInformation(IMessage _msg)
		{
			// Unregistered before the payload is checked, so every reply path drops the handler.
			Network.Instance.UnregisterPacketHandler(packetDispatchHandler);
			
			if (_msg.MessageData.ContainsKey("enemy"))
			{
				Character character = Character.Create((Dictionary<string, object>)_msg.MessageData["enemy"]);
				if (character != null)
				{
					ShowInformation(character);
				}
				else
				{
					// Character.Create returned null, so no popup opens and the loading indicator
					// has to be hidden here instead of in the bundle callback.
					LoadingManager.Instance.HideLoading();
				}
				return PacketResult.SUCCESS;
			}
			
			LoadingManager.Instance.HideLoading();
			return PacketResult.POPUP_FAILURE;
		}
		
		private void ShowInformation(Character _character)
		{
			Transform UIRoot = GameObject.Find("UIRoot").transform;
			
			Singleton<ResourceManager>.Instance.GetAssetBundle(enemyInformationPath, AssetType.COMMON, false, (_ab) =>
			{
				GameObject obj = (GameObject)UnityEngine.Object.Instantiate(Singleton<ResourceManager>.Instance.Fetch(enemyInformationPath));
				EnemyInformationUIView enemyInformationUiView = obj.GetComponent<EnemyInformationUIView>();
				EnemyInformationPopup enemyInformationPopup = EnemyInformationPopup.Show(_character, UIRoot, enemyInformationUiView);
				LoadingManager.Instance.HideLoading();
			});
			SoundPlayer.Instance.PlayButtonOK();
		}
		
		public void Dispose()
		{
			Network.Instance.UnregisterPacketHandler(packetDispatchHandler);
			Singleton<ResourceManager>.Instance.Unload(enemyInformationPath, false);
		}
	}
}
