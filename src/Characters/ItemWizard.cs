using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Saga.Characters
{
	/// <summary>
	/// Orb wizard of one orb slot. The left side shows the slot's orb, its equip button and where
	/// to get it; the right side follows a chain of recipes (the combines list), showing the
	/// materials of the last orb in the chain and combining it (packet 502).
	/// </summary>
	public class ItemWizard : MonoBehaviour, IDisposable
	{
		public enum ContentLoadingState
		{
			NONE,
			LEFT_CREATED,
			RIGHT_CREATED,
		}

		[SerializeField] private Transform leftIconRoot;
		[SerializeField] private Text leftNameText;
		[SerializeField] private Text leftAmountText;
		[SerializeField] private Button equipButton;
		[SerializeField] private HowToGet howToGet;
		[SerializeField] private GameObject rightContent;
		[SerializeField] private Transform rightIconRoot;
		[SerializeField] private Transform materialsRoot;
		[SerializeField] private Text rightNameText;
		[SerializeField] private Text combineCostText;
		[SerializeField] private Button combineButton;

		public ContentLoadingState createState { get; private set; }

		/// <summary>
		/// Slot of the character's orb that the wizard was opened for.
		/// </summary>
		public int orbIndex { get; private set; }

		private Item item;
		private Character character;
		private OrbUIView orbView;

		/// <summary>
		/// Item ids of the recipes followed on the right side, from the first to the one shown.
		/// </summary>
		private List<int> combines = new List<int>();

		private List<GameObject> leftIcons = new List<GameObject>();
		private List<GameObject> rightIcons = new List<GameObject>();

		/// <summary>
		/// Registered while the wizard is open, so the 502 reply reaches it.
		/// </summary>
		private SessionBase.EventHandler packetDispatchHandler;

		private const int COMBINE_AMOUNT = 1;

		/// <summary>
		/// Opens the wizard for the orb in slot _orbIndex of _character; createState turns
		/// LEFT_CREATED once the left side is built.
		/// </summary>
		public void AsyncCreateWizard(Item _item, Character _character, int _orbIndex, OrbUIView _orbView)
		{
			this.item = _item;
			this.character = _character;
			this.orbIndex = _orbIndex;
			this.orbView = _orbView;
			this.combines.Clear();
			this.createState = ContentLoadingState.NONE;

			if (this.packetDispatchHandler == null)
			{
				this.packetDispatchHandler = Network.Instance.GetPacketHandler(this);
				Network.Instance.RegisterPacketHandler(this.packetDispatchHandler);
			}

			this.gameObject.SetActive(true);
			this.rightContent.SetActive(false);
			this.StartCoroutine(this.CreateLeftContentCoroutine());
		}

		/// <summary>
		/// Follows the chain of recipes _combinesId on the right side; createState turns
		/// RIGHT_CREATED once it is built. Needs the left side first.
		/// </summary>
		public void AsyncCreateRightContent(List<int> _combinesId)
		{
			this.combines = new List<int>(_combinesId);
			this.StartCoroutine(this.CreateRightContentCoroutine());
		}

		/// <summary>
		/// Copy of the chain of recipes shown on the right side; empty when none is open.
		/// </summary>
		public List<int> GetCombinesList()
		{
			return new List<int>(this.combines);
		}

		private IEnumerator CreateLeftContentCoroutine()
		{
			ItemHolder itemHolder = GameManager.Instance.itemHolder;
			while (!itemHolder.IsInitializedCombines())
			{
				yield return null;
			}

			this.ClearIcons(this.leftIcons);

			Item heldItem = itemHolder.Get(this.item.id);
			ItemIcon icon = ItemHelper.CreateIcon(heldItem, ItemIcon.DefineParts.FRAME, (Item _item) => { this.OpenRecipe(_item.id); }, false);
			icon.transform.SetParent(this.leftIconRoot, false);
			this.leftIcons.Add(icon.gameObject);

			this.leftNameText.text = heldItem.itemName;
			this.leftAmountText.text = string.Format(I18n.Instance.t("have_amount"), heldItem.amount);

			// The orb can be put in the slot only while the slot waits for it and one is held.
			Character.OrbState orbState = this.character.GetOrbState(this.orbIndex);
			this.equipButton.gameObject.SetActive(orbState != Character.OrbState.EQUIPED);
			this.equipButton.interactable = (orbState != Character.OrbState.EQUIPED && heldItem.amount > 0);

			yield return this.StartCoroutine(this.howToGet.Initialize(heldItem.id));

			while (icon != null && icon.isLoading)
			{
				yield return null;
			}

			this.createState = ContentLoadingState.LEFT_CREATED;
		}

		private IEnumerator CreateRightContentCoroutine()
		{
			while (this.createState == ContentLoadingState.NONE)
			{
				yield return null;
			}

			this.ClearIcons(this.rightIcons);

			if (this.combines.Count == 0)
			{
				this.rightContent.SetActive(false);
				this.createState = ContentLoadingState.LEFT_CREATED;
				yield break;
			}

			ItemHolder itemHolder = GameManager.Instance.itemHolder;
			Item target = itemHolder.Get(this.combines[this.combines.Count - 1]);

			this.rightContent.SetActive(true);
			this.rightNameText.text = target.itemName;
			this.combineCostText.text = target.combineCost.ToString();

			ItemIcon targetIcon = ItemHelper.CreateIcon(target, ItemIcon.DefineParts.FRAME, false);
			targetIcon.transform.SetParent(this.rightIconRoot, false);
			this.rightIcons.Add(targetIcon.gameObject);

			bool isEnough = true;
			foreach (KeyValuePair<int, int> material in itemHolder.GetChildren(target.id))
			{
				Item materialItem = itemHolder.Get(material.Key);
				// A material short of the recipe is grayed; tapping it follows its own recipe.
				ItemIcon materialIcon = ItemHelper.CreateIcon(materialItem, ItemIcon.DefineParts.FRAME, (Item _item) => { this.OpenRecipe(_item.id); }, false);
				materialIcon.transform.SetParent(this.materialsRoot, false);
				materialIcon.SetAmountText(materialItem.amount);
				materialIcon.ChangeGrayScale(materialItem.amount < material.Value);
				this.rightIcons.Add(materialIcon.gameObject);

				if (materialItem.amount < material.Value)
				{
					isEnough = false;
				}
			}

			this.combineButton.interactable = isEnough && GameManager.GetPlayer().mana >= target.combineCost;

			this.createState = ContentLoadingState.RIGHT_CREATED;
		}

		/// <summary>
		/// Shows the recipe of _itemId on the right side, after the recipes already followed; an
		/// id already in the chain goes back to it.
		/// </summary>
		private void OpenRecipe(int _itemId)
		{
			if (GameManager.Instance.itemHolder.GetChildren(_itemId).Count == 0)
			{
				return;
			}

			int index = this.combines.IndexOf(_itemId);
			if (index != -1)
			{
				this.combines.RemoveRange(index + 1, this.combines.Count - index - 1);
			}
			else
			{
				this.combines.Add(_itemId);
			}
			SoundPlayer.Instance.PlayButtonOK();
			this.AsyncCreateRightContent(this.combines);
		}

		/// <summary>
		/// Puts the orb into the slot through the orb view and closes the wizard.
		/// </summary>
		public void OnPressEquip()
		{
			if (GameManager.Instance.itemHolder.Get(this.item.id).amount <= 0)
			{
				SoundPlayer.Instance.PlayButtonCancel();
				return;
			}
			SoundPlayer.Instance.PlayButtonOK();
			this.orbView.SendSetCharacterOrb(this.character, this.orbIndex);
			this.Close();
		}

		/// <summary>
		/// Combines the orb shown on the right side from its materials.
		/// </summary>
		public void OnPressCombine()
		{
			if (this.combines.Count == 0)
			{
				return;
			}

			int itemId = this.combines[this.combines.Count - 1];
			Item target = GameManager.Instance.itemHolder.Get(itemId);
			if (GameManager.GetPlayer().mana < target.combineCost)
			{
				RecommendPopup popup = RecommendPopup.Show(600, 350);
				popup.SetContents(RecommendPopup.Type.MANA, null);
				popup.SetTransformParent(this.transform.parent);
				return;
			}

			SoundPlayer.Instance.PlayButtonOK();
			LoadingManager.Instance.ShowLoading();
			Network.Instance.GameServer.Send2(PacketMessage.Create(
				502,
				new Dictionary<string, object>()
				{
					{"item_id", itemId},
					{"amount", COMBINE_AMOUNT},
				}, 30));
		}

		/// <summary>
		/// The reply's "items" are already in the item holder; both sides are rebuilt from it. A
		/// refusal is left to the orb view, which shows it.
		/// </summary>
		[PacketDispatch(502)]
		public PacketResult ReceiveCombine(IMessage _msg)
		{
			LoadingManager.Instance.HideLoading();
			if (!_msg.IsStateOK)
			{
				return PacketResult.SUCCESS;
			}

			if (this.createState != ContentLoadingState.NONE)
			{
				List<int> chain = new List<int>(this.combines);
				this.createState = ContentLoadingState.NONE;
				this.StartCoroutine(this.CreateLeftContentCoroutine());
				this.AsyncCreateRightContent(chain);
			}
			return PacketResult.SUCCESS;
		}

		/// <summary>
		/// Closes the wizard; the right side goes back one recipe first while one is open.
		/// </summary>
		public void OnPressBack()
		{
			SoundPlayer.Instance.PlayButtonCancel();
			if (this.combines.Count > 0)
			{
				this.combines.RemoveAt(this.combines.Count - 1);
				this.AsyncCreateRightContent(this.combines);
				return;
			}
			this.Close();
		}

		public void Close()
		{
			this.StopAllCoroutines();
			this.ClearIcons(this.leftIcons);
			this.ClearIcons(this.rightIcons);
			this.combines.Clear();
			this.createState = ContentLoadingState.NONE;
			this.gameObject.SetActive(false);
		}

		private void ClearIcons(List<GameObject> _icons)
		{
			for (int i = 0; i < _icons.Count; i++)
			{
				if (_icons[i] != null)
				{
					Destroy(_icons[i]);
				}
			}
			_icons.Clear();
		}

		public void Dispose()
		{
			if (this.packetDispatchHandler != null)
			{
				Network.Instance.UnregisterPacketHandler(this.packetDispatchHandler);
				this.packetDispatchHandler = null;
			}
		}

		private void OnDestroy()
		{
			this.Dispose();
		}
	}
}
