/*
 * Queues resource conversion entries from a server reply and later shows one popup per entry.
 * RecieveConvertList appends each element of the reply's convert array to the queue.
 * ShowConvertList drains the queue through PopupManager, and Kill empties it without showing
 * anything.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

namespace Saga
{
	/// <summary>
	/// リソース変換クラス.
	/// </summary>
	public class ConvertResourceInfo : GameManager.IStateChange
	{

		private Queue<JSONNode> convertList = new Queue<JSONNode>();

		/// <summary>
		/// コンストラクタ.
		/// </summary>
		public ConvertResourceInfo() {
		}

		/// <summary>
		/// 初期化
		/// </summary>
		public void Initialize(){ }

		/// <summary>
		/// 削除処理.
		/// </summary>
		public void Kill() {
			ClearConvertList();
		}

		/// <summary>
		/// ユーザ該当のアイテム変換リストを受け取る.
		/// </summary>
		/// <param name="_msg">通信後の結果情報.</param>
		public void RecieveConvertList(IMessage _msg) {
			if (_msg.MessageData.ContainsKey("convert")) {
				JSONNode json = JSONNode.Parse (_msg.MessageData ["convert"].ToString());

				for (int i = 0; i < json.Count; i++) {
					JSONNode node = json[i];
					convertList.Enqueue(node);					
				}
			}
		}

		public void ShowConvertList() {
			GameObject UIRoot = GameObject.Find ("UIRoot/UIPopupRoot");
			if (UIRoot == null) {
				UIRoot = GameObject.Find ("UIRoot");
			}

			// Popups go under UIRoot/UIPopupRoot, falling back to UIRoot; if neither exists the
			// queue is kept for a later call.
			if (UIRoot != null) {
				while (convertList.Count > 0) {
					// convertItem is declared inside the loop, so each queued lambda keeps its own
					// entry.
					JSONNode convertItem = convertList.Dequeue();
					PopupManager.Instance.AddImmediately(() =>
						ConvertResourcePopup.Show(convertItem["before_type"].AsInt,
							convertItem["before_id"].AsInt,
							convertItem["after_type"].AsInt,
							convertItem["after_id"].AsInt,
							convertItem["after_amount"].AsInt,
							UIRoot.transform, null).gameObject);
				}
			}
		}

		public void ClearConvertList() {
			convertList.Clear();
		}
	}
}
