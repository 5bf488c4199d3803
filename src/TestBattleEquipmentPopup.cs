/*
 * Builds an equipment pick list once from the keys of the "equipment" localisation table and
 * reports the picked id through onClickCallback. Awake clones a gear or an accessory template for
 * each name key. Open shows one of the two lists. A click hands the id to the callback, hides the
 * popup and plays a sound.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
	internal class TestBattleEquipmentPopup : MonoBehaviour
	{
		[SerializeField]
		private Transform gearsTransform = null;
		[SerializeField]
		private Transform accessoriesTransform = null;

		/// <summary>
		/// Ids below this value go to the gear list and ids from it upward go to the accessories,
		/// so 519999 is a gear and 520000 an accessory.
		/// </summary>
		private const int ACCESSORY_BORDER_ID = 520000;

		public System.Action<int> onClickCallback;

		public TestBattleEquipmentPopup()
		{
		}

		public void Open(TestBattle.EquipmentType _equipmentType)
		{
			base.gameObject.SetActive(true);
			// An equipment type other than GEAR or ACCESSORY only activates the popup and leaves
			// both lists as they were.
			if (_equipmentType == TestBattle.EquipmentType.GEAR)
			{
				gearsTransform.gameObject.SetActive(true);
				accessoriesTransform.gameObject.SetActive(false);
				return;
			}
			if (_equipmentType == TestBattle.EquipmentType.ACCESSORY)
			{
				gearsTransform.gameObject.SetActive(false);
				accessoriesTransform.gameObject.SetActive(true);
			}
		}

		public void Hide()
		{
			base.gameObject.SetActive(false);
		}

		private void Awake()
		{
			foreach (string str in I18n.Instance.Keys("equipment"))
			{
				// A key matches if it contains name_ anywhere; Replace strips every occurrence,
				// and the rest is parsed as the id.
				if (str.IndexOf("name_") != -1)
				{
					int equipmentId = str.Replace("name_", string.Empty).ToInt();
					Transform parent = null;
					Transform source = null;
					if (equipmentId < ACCESSORY_BORDER_ID)
					{
						parent = gearsTransform.Find("GearContents");
						source = gearsTransform.Find("GearContents/Gear");
					}
					else
					{
						parent = accessoriesTransform.Find("AccessoryContents");
						source = accessoriesTransform.Find("AccessoryContents/Accessory");
					}
					Transform transform = Instantiate<Transform>(source);
					transform.SetParent(parent, false);
					transform.gameObject.SetActive(true);
					transform.Find("Image/Image").GetComponent<Image>().sprite = Singleton<ResourceManager>.Instance.FetchItemIcon(equipmentId);
					transform.Find("Text").GetComponent<Text>().text = I18n.Instance.t(str, "equipment") + "\n" + equipmentId;
					transform.Find("Image").GetComponent<Button>().onClick.AddListener(delegate()
					{
						// With no callback assigned, a click does nothing, not even hiding the
						// popup.
						if (this.onClickCallback != null)
						{
							this.onClickCallback(equipmentId);
							this.Hide();
							SoundPlayer.Instance.PlayButtonOK();
						}
					});
				}
			}
		}

		public void OnCloneButton()
		{
			Hide();
			SoundPlayer.Instance.PlayButtonCancel();
		}
	}
}
