/*
 * One scroll row that holds up to the generator's column count of UIAvatarPanel icons cloned from
 * basePrefab. Initialize grows or trims the icons to match the column count, and UpdateItem fills
 * them from the generator's slice for a row index. Lookups map an entry back to the icon at the
 * same position.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Saga
{
	/// <summary>
	/// AvatarGenereater内部クラス.
	/// 1列の生成を受け持つクラス
	/// </summary>
	public class AvatarListGeneratorRow : UIBehaviour, InfiniteScrolls.Item
	{
		// 親のコンポーネント
		[SerializeField]
		private AvatarListGenerator generator;

		[SerializeField]
		private GameObject basePrefab;

		// 自身が表示物としてもつAvatarScroll
		private List<UIAvatarPanel> children = new List<UIAvatarPanel>();

		// 保持するデータ
		private List<AvatarListGenerator.AvatarFaceData> datas = new List<AvatarListGenerator.AvatarFaceData>();


		/// <summary>
		/// Registers the row with the generator and then builds its icons. At this point the column
		/// count may still be zero, which leaves the row empty until Initialize runs again.
		/// </summary>
		private void Awake()
		{
			// 親のGeneratorに登録する
			generator.AddRows(this);

			// インスペクターで入れたデータを元に一度Initializeしておいていい
			// ちなみに，Instantiateした後にInitializeしたい場合は，
			// LayoutElement以下を切らないと，やや面倒くさいことになる
			// またその際，行をつくる
			Initialize();
		}


		public void Initialize()
		{
			int column = generator.GetColumnCount();
		
			for (int max = Mathf.Max(column, children.Count), i = 0; i < max; i++)
			{
				// Icons past the column count are destroyed and nulled, then removed after the
				// loop; for example, five icons and three columns drop indices 3 and 4.
				if (column <= i && column < children.Count)
				{
					// 今は表示してないので削除
					GameObject.Destroy(children[i].gameObject);
					children[i] = null;
					continue;
				}
				if (i < children.Count)
				{
					continue;
				}
				var go = GameObject.Instantiate(basePrefab) as GameObject;
				var icon = go.GetComponent<UIAvatarPanel>();
				icon.transform.SetParent(transform, false);
				icon.SetClickAction(
					(_icon, _data) =>
					{
						generator.CallOnClickIcon(_icon, _data);
					}
				);
				children.Add(icon);
			}
			// Clones take the prefab's active state, so clones made by later calls start inactive
			// until UpdateItem activates them.
			basePrefab.SetActive(false);

			// Nullのは削除
			children.RemoveAll(x => x == null);
		}


		// Dataに応じてアイコンを更新する
		public void UpdateItem(int count)
		{
			this.datas = generator.GetsData(count);

			for (int i = 0; i < children.Count; i++)
			{
				var icon = children[i];

				if (i < datas.Count)
				{
					icon.SetCharacter(datas[i]);
					icon.gameObject.SetActive(true);
					generator.CallOnPostUpdateItem(icon, datas[i]);
				}
				else
				{
					icon.gameObject.SetActive(false);
				}
			}
		}


		// UniqueId検索をかける
		public UIAvatarPanel GetItemByUniqueId(int _uniqueId)
		{
			AvatarListGenerator.AvatarFaceData data = null;

			foreach (var row in datas)
			{
			
				// The last matching entry wins. With no match, data stays null and GetItemByData
				// returns null.
				if (row.uniqueId != _uniqueId)
				{
					continue;
				}
				else
				{
					data = row;

				}
			}

			return GetItemByData(data);
		}


		// データから探す
		public UIAvatarPanel GetItemByData(AvatarListGenerator.AvatarFaceData _data)
		{
			var i = this.datas.IndexOf(_data);

			if (i == -1)
			{
				return null;
			}

			return (i < children.Count) ? children[i] : null;
		}
	}
}
