/*
 * Manages six test-battle save slots, each stored as a text file under the persistent data path,
 * with buttons to load, save and delete the selected slot. Awake clones one slot button per slot.
 * Open rescans the files into timestamps and clears the selection, and UpdateView then draws a
 * checkmark and date for each slot that has a file and enables the buttons to match. Load, save
 * and delete each ask for YES/NO confirmation, then read or write through TestBattle's serialize
 * and deserialize methods.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
	public class TestBattleSavePopup : MonoBehaviour
	{
		[SerializeField]
		private TestBattle testBattle = null;
		[SerializeField]
		private Button loadButton = null;
		[SerializeField]
		private Button saveButton = null;
		[SerializeField]
		private Button deleteButton = null;

		/// <summary>
		/// Slot ids start at zero but files are numbered from one: slot 0 is tb_1.dat and slot 5 is
		/// tb_6.dat.
		/// </summary>
		private const string SAVE_FILE_NAME = "tb_{0}.dat";
		private const int MAX_SAVE_SLOT = 6;
		/// <summary>
		/// A slot outside the six visible ones, stored as tb_99.dat; SaveData skips its timestamp
		/// because the timestamps list has only six entries.
		/// </summary>
		public const int HISTORY_SAVE_SLOT = 98;

		/// <summary>
		/// Both lists are indexed by slot id 0 to 5: Awake fills slotTransforms once, Open refills
		/// timestamps each time, and UpdateView reads both.
		/// </summary>
		private List<Transform> slotTransforms = new List<Transform>();
		private List<string> timestamps = new List<string>();
		/// <summary>
		/// -1 means no slot is selected, which disables all three buttons and makes the load, save
		/// and delete handlers return at once.
		/// </summary>
		private int selectingSlotId = -1;

		public TestBattleSavePopup()
		{
		}

		public void Open()
		{
			base.gameObject.SetActive(true);
			ResetAllData();
			selectingSlotId = -1;
			foreach (Transform transform in slotTransforms)
			{
				transform.Find("SelectFlame").gameObject.SetActive(false);
			}
			UpdateView();
		}

		public void Hide()
		{
			base.gameObject.SetActive(false);
		}

		private void Awake()
		{
			Transform parent = base.transform.Find("Popup/SaveContents");
			Transform source = parent.Find("Slot");
			for (int i = 0; i < 6; i++)
			{
				Transform transform = Instantiate<Transform>(source);
				transform.SetParent(parent, false);
				transform.gameObject.SetActive(true);
				// Copied into a local on each iteration so each click handler passes its own slot
				// rather than the final value of i.
				int slotId = i;
				transform.GetComponent<Button>().onClick.AddListener(delegate() {
					this.OnSlotButton(slotId);
				});
				GameObject gameObject = transform.Find("SlotText").gameObject;
				gameObject.GetComponent<Text>().text = (i + 1).ToString();
				slotTransforms.Add(transform);
			}
		}

		public void OnCloneButton()
		{
			Hide();
			SoundPlayer.Instance.PlayButtonCancel();
		}

		public void OnSlotButton(int _slotId)
		{
			selectingSlotId = _slotId;
			foreach (Transform transform in slotTransforms)
			{
				transform.Find("SelectFlame").gameObject.SetActive(false);
			}
			slotTransforms[selectingSlotId].Find("SelectFlame").gameObject.SetActive(true);
			UpdateView();
		}

		public void OnLoadButton()
		{
			if (selectingSlotId < 0)
			{
				return;
			}
			MessageBox.Show(string.Format("スロット{0}を読み込みます。\nよろしいですか？", selectingSlotId + 1), delegate(object sender, MessageBoxConst.MsgBoxResult result)
			{
				if (result == MessageBoxConst.MsgBoxResult.YES)
				{
					this.LoadData(this.selectingSlotId);
					this.UpdateView();
				}
			}, MessageBoxConst.MsgBoxButton.YES_NO, MessageBox.WindowSize.DEFAULT);
		}

		public void OnSaveButton()
		{
			if (selectingSlotId < 0)
			{
				return;
			}
			MessageBox.Show(string.Format("スロット{0}に保存します。\nよろしいですか？", selectingSlotId + 1), delegate(object sender, MessageBoxConst.MsgBoxResult result)
			{
				if (result == MessageBoxConst.MsgBoxResult.YES)
				{
					this.SaveData(this.selectingSlotId);
					this.UpdateView();
				}
			}, MessageBoxConst.MsgBoxButton.YES_NO, MessageBox.WindowSize.DEFAULT);
		}

		public void OnDeleteButton()
		{
			if (selectingSlotId < 0)
			{
				return;
			}
			MessageBox.Show(string.Format("スロット{0}を削除します。\nよろしいですか？", selectingSlotId + 1), delegate(object sender, MessageBoxConst.MsgBoxResult result)
			{
				if (result == MessageBoxConst.MsgBoxResult.YES)
				{
					this.DeleteData(this.selectingSlotId);
					this.UpdateView();
				}
			}, MessageBoxConst.MsgBoxButton.YES_NO, MessageBox.WindowSize.DEFAULT);
		}

		private void ResetAllData()
		{
			timestamps.Clear();
			for (int i = 0; i < 6; i++)
			{
				// An empty string marks a slot without a file; UpdateView uses it to choose the
				// checkmark and which buttons are enabled.
				timestamps.Add(string.Empty);
				if (File.Exists(GetSaveFilePath(i)))
				{
					timestamps[i] = File.GetLastWriteTime(GetSaveFilePath(i)).ToString("yyyy/MM/dd HH:mm");
				}
			}
		}

		public void LoadData(int _slotId)
		{
			if (!File.Exists(GetSaveFilePath(_slotId)))
			{
				return;
			}
			this.testBattle.DeserializeSaveData(File.ReadAllText(GetSaveFilePath(_slotId)));
			// A successful load closes the popup; a missing file leaves the popup open and changes
			// nothing.
			Hide();
		}

		public void SaveData(int _slotId)
		{
			File.WriteAllText(GetSaveFilePath(_slotId), testBattle.SerializeSaveData());
			if (_slotId != HISTORY_SAVE_SLOT)
			{
				timestamps[_slotId] = File.GetLastWriteTime(GetSaveFilePath(_slotId)).ToString("yyyy/MM/dd HH:mm");
			}
		}

		private void DeleteData(int _slotId)
		{
			if (!File.Exists(GetSaveFilePath(_slotId)))
			{
				return;
			}
			File.Delete(GetSaveFilePath(_slotId));
			timestamps[_slotId] = string.Empty;
		}

		private string GetSaveFilePath(int _slotId)
		{
			return Path.Combine(Application.persistentDataPath, string.Format(SAVE_FILE_NAME, _slotId + 1));
		}

		private void UpdateView()
		{
			for (int i = 0; i < 6; i++)
			{
				if (timestamps[i].Length == 0)
				{
					slotTransforms[i].Find("Checkmark").gameObject.SetActive(false);
					slotTransforms[i].Find("DateText").GetComponent<Text>().text = string.Empty;
				}
				else
				{
					slotTransforms[i].Find("Checkmark").gameObject.SetActive(true);
					slotTransforms[i].Find("DateText").GetComponent<Text>().text = timestamps[i];
				}
			}
			if (selectingSlotId == -1)
			{
				loadButton.interactable = false;
				saveButton.interactable = false;
				deleteButton.interactable = false;
				return;
			}
			// A slot with a file allows all three actions, while an empty slot allows only saving.
			if (timestamps[selectingSlotId].Length > 0)
			{
				loadButton.interactable = true;
				saveButton.interactable = true;
				deleteButton.interactable = true;
				return;
			}
			loadButton.interactable = false;
			saveButton.interactable = true;
			deleteButton.interactable = false;
		}
	}
}
