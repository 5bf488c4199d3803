/*
 * Feeds avatar face entries to an InfiniteScroll laid out as rows of colCount icons. Initialize
 * builds the master list, or takes one as given, and copies it into datas; Generate sets the
 * column count and starts a coroutine that sizes the scroll. Each AvatarListGeneratorRow registers
 * itself through AddRows, pulls its slice with GetsData and routes icon events back through the
 * Call methods, which raise the public events. Lookups by data or by unique id scan the registered
 * rows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


namespace Saga
{
	/// <summary>
	///  唯一の他に依存するデータのみを持つコンポーネント
	///  他のデータは参照すべからず
	/// </summary>
	public class AvatarListGenerator : MonoBehaviour
	{
		// 1つのアイコンがクリックされた際に発火するイベント
		public event Action<UIAvatarPanel, AvatarFaceData> onClick;
		// 1つのアイコンを長押しした際に発火するイベント
		public event Action<UIAvatarPanel, AvatarFaceData> onLongPress;
		// 生成/更新されたときに発火するイベント
		public event Action<UIAvatarPanel, AvatarFaceData> onPostUpdateItem;

		[SerializeField]
		private InfiniteScroll infiniteScroll;

		/// <summary>
		/// Untouched source list; datas is a copy of it that InitializeList restores.
		/// </summary>
		private List<AvatarFaceData> __Master__;
		private List<AvatarFaceData> datas;
		private List<AvatarListGeneratorRow> rowsList = new List<AvatarListGeneratorRow>();

		private int colCount = 0;

		// Initialize完了済か
		private bool isInitialized = false;


		public bool isDoneInitializeCoroutine()
		{
			return this.infiniteScroll.isDoneInitializeCoroutine;
		}


		// 主にデータを指定して初期化する
		// Generateからも呼ばれる
		public void Initialize(List<AvatarFaceData> _datas = null)
		{
			// nullならCharacterから独自Datasを生成して使う
			if (_datas == null)
			{
				_datas = new List<AvatarFaceData>();

				// Getting all his characters
				Dictionary<int, Character> charas = GameManager.Instance.charactersHolder.Gets(true);
				// Each character with Has set yields two entries, at display levels 1 and 2;
				// characters without it add nothing.
				foreach (Character ref_char in charas.Values)
				{
					for(int i = 1; i <= 2; i++ )
					{
						if (!ref_char.Has)
						{
							continue;
						}
						var avatar = new AvatarFaceData(ref_char, i);
						_datas.Add(avatar);
					}
				}
			}
			SetMaster(_datas);

			// datasを常に初期状態へ
			InitializeList();

			isInitialized = true;
		}


		// 再生成
		public void Generate(int _colCount)
		{
			// Calling Generate before Initialize builds the entries from the character holder.
			if (!isInitialized)
			{
				// 初期化されていない場合は、勝手なStoreの取得をする
				Initialize();
			}

			// 指定カラム数保存
			colCount = _colCount;

			StartCoroutine(GenerateCroutine());
		}


		// itemsを生成する
		private IEnumerator GenerateCroutine()
		{
			// Scroll起動済みの場合はロジック挟む
			if (infiniteScroll.isInitialized)
			{
				RowsInitialize();
				infiniteScroll.ResetData();
			}

			// 必要行数（必要Item数 / 1行あたりのカラム数）
			infiniteScroll.Initialize(Mathf.CeilToInt((float)datas.Count / (float)colCount), 0, true);

			// The row count is the entry count over the columns, rounded up: 10 entries over 4
			// columns give 3 rows. The scroll builds its rows over several frames, so
			// ShowLatestItem runs only once it reports done.
			while (!infiniteScroll.isDoneInitializeCoroutine)
			{
				yield return null;
			}

			// 生成内容にあわせてページ番号を見ながら下に持っていく
			infiniteScroll.ShowLatestItem(0, 1);
		}


		// Rowsを初期化する
		private void RowsInitialize()
		{
			foreach (var row in rowsList)
			{
				row.Initialize();
			}
		}


		// Masterを入れる
		// ここにあるものは、Genenration時のInitializeでデータを流し込まれる
		private void SetMaster(List<AvatarFaceData> _datas)
		{
			__Master__ = _datas;
		}


		// idの指定をして，アイコンを見つけて返す
		public UIAvatarPanel GetListItemByUniqueId(int _uniqueId)
		{
			UIAvatarPanel ret = null;
			foreach (var row in rowsList)
			{
				ret = row.GetItemByUniqueId(_uniqueId);
				if (ret != null)
				{
					break;
				}
			}

			return ret;
		}


		//タッチされたアイコンに格納されているデータをもとに, アイコンを返す
		public UIAvatarPanel GetListItemByData(AvatarFaceData _data)
		{
			UIAvatarPanel ret = null;
			foreach (var row in this.rowsList)
			{
				ret = row.GetItemByData(_data);
				if (ret != null)
				{
					break;
				}
			}

			return ret;
		}


		public void AddRows(AvatarListGeneratorRow _row)
		{
			// Rows register from their Awake, and this check keeps a single entry per row.
			if (rowsList.IndexOf(_row) != -1)
			{
				return;
			}

			rowsList.Add(_row);
		}


		public int GetColumnCount()
		{
			return colCount;
		}


		public void CallOnClickIcon(UIAvatarPanel _icon, AvatarFaceData _data)
		{
			if (onClick == null)
			{
				return;
			}

			onClick(_icon, _data);
		}


		public void CallOnLongPressIcon(UIAvatarPanel _icon, AvatarFaceData _data)
		{
			if (onLongPress == null)
			{
				return;
			}

			onLongPress(_icon, _data);
		}

		public void CallOnPostUpdateItem(UIAvatarPanel _icon, AvatarFaceData _data)
		{
			if (onPostUpdateItem == null)
			{
				return;
			}

			onPostUpdateItem(_icon, _data);
		}


		public List<AvatarFaceData> GetsData(int _rowCount)
		{
			List<AvatarFaceData> ret = new List<AvatarFaceData>();

			// The row index times the column count gives the start of the slice. Row 2 with 4
			// columns takes indices 8 to 11, skipping any past the end, so the last row may be
			// short.
			int startAt = _rowCount * colCount;
			for (int i = startAt; i < startAt + colCount; i++)
			{
				if (i >= datas.Count)
				{
					continue;
				}

				ret.Add(datas[i]);
			}

			return ret;
		}


		public void InitializeList()
		{
			// Copies the master so that removing or reordering entries in datas leaves __Master__
			// intact.
			this.datas = new List<AvatarFaceData>(__Master__);
		}


		/// <summary>
		/// BaseIconのデータクラス.
		/// キャラクターの顔アイコンのデータを格納します
		/// </summary>
		public class AvatarFaceData
		{
			public Character character;
			public int displayLevel = 1;

			public AvatarFaceData(Character _character, int _displayLevel)
			{
				character = _character;
				displayLevel = _displayLevel;
			}

			public int uniqueId
			{
				get
				{
					// characterId 12 at display level 2 gives 1202; ids stay distinct while
					// displayLevel is below 100.
					return character.characterId * 100 + displayLevel;
				}
			}

			public bool Has
			{
				get
				{
					// True only when the character is held and its DisplayLevel reaches this
					// entry's level.
					return (!character.Has || character.DisplayLevel < displayLevel) ? false : true;
				}
			}
		}
	}
}
