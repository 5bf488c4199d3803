/*
 * Shows a guild emblem as an equipment item icon, a skill icon or a default guild sprite, and
 * reports taps on it. Initialize stores the ids and hides the images at zero alpha. It then takes
 * one of three branches: equipment when its id is nonzero, else skill when its id is nonzero, else
 * the default sprite. Each branch loads its sprite asynchronously, reveals the image and clears
 * isLoading. The pointer handlers shrink the icon while it is pressed and invoke notifyClickedIcon
 * on a release that is not a drag.
 */
using System;
using System.Collections.Generic;
using Frog.AssetBundles;
using static Saga.Extensions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Saga
{
	public class GuildIcon : MonoBehaviour, IPointerDownHandler, IPointerExitHandler, IPointerUpHandler
	{
		/// <summary>
		/// Signature of the tap callback; it receives the icon that was tapped.
		/// </summary>
		public delegate void NotifyClickedIcon(GuildIcon _icon);
		[SerializeField] protected Image imageEquipmentFrame;
		[SerializeField] protected Image imageSkillFrame;
		[SerializeField] protected Image imageEquipment;
		[SerializeField] protected Image imageSkill;
		[SerializeField] protected GameObject goFrameEquip;
		[SerializeField] protected GameObject goFrameSkill;
		[SerializeField] protected GameObject goCheck;

		/// <summary>
		/// Set to true at the start of Initialize and cleared by whichever branch finishes applying
		/// its sprite.
		/// </summary>
		public bool isLoading { get; protected set; }
		public int? equipmentId { get; private set; }
		public int? skillId { get; private set; }
		public NotifyClickedIcon notifyClickedIcon { protected get; set; }

		private Vector3 defaultScale = Vector3.one;
		/// <summary>
		/// The pressed scale is defaultScale multiplied per component by this value, so (1,1,1)
		/// becomes (0.95,0.95,1) and depth is left unchanged.
		/// </summary>
		private static Vector3 pressedScale = new Vector3(0.95f, 0.95f, 1f);
		private bool isPressed;

		/// <summary>
		/// Lets a reused icon that calls Initialize again skip fetching the two frame sprites a
		/// second time.
		/// </summary>
		private bool loadedAssetImage = false; // ロード済みフラグ

		public void Initialize(int? _equipmentId = null, int? _skillId = null)
		{
			isLoading = true;

			this.equipmentId = _equipmentId;
			this.skillId = _skillId;

			// チェックマークは非表示にしておく
			SetCheck(false);

			Action loadedAction = null;
			Dictionary<string, AssetType> loadList = new Dictionary<string, AssetType>();

			if (!this.loadedAssetImage)
			{
				// The frames stay fully transparent until the guild sprite sheet arrives, so no
				// empty frame is drawn in the meantime.
				this.imageSkillFrame.color = new Color(1f, 1f, 1f, 0f);
				this.imageEquipmentFrame.color = new Color(1f, 1f, 1f, 0f);

				string path = ResourceManager.GetGuildAssetPath();

				Singleton<ResourceManager>.Instance.GetAssetBundle(path, AssetType.SPRITESHEET, true, (_pathes) =>
				{
					// The callback can run after the icon is destroyed; Unity's overloaded null
					// check on this catches that.
					if (this == null) return;

					this.imageSkillFrame.sprite = Singleton<ResourceManager>.Instance.FetchGuildSprite("icon_guild_frame_skill");
					this.imageEquipmentFrame.sprite = Singleton<ResourceManager>.Instance.FetchGuildSprite("icon_guild_frame_equip");
					this.imageSkillFrame.color = new Color(1f, 1f, 1f, 1f);
					this.imageEquipmentFrame.color = new Color(1f, 1f, 1f, 1f);
				}
				);
				this.loadedAssetImage = true;
			}

			// 透明にしておく
			this.imageEquipment.color = new Color(1f, 1f, 1f, 0f);
			this.imageSkill.color = new Color(1f, 1f, 1f, 0f);
			// An id of 0 counts the same as null, so Initialize(0, 5) takes the skill branch.
			if (this.equipmentId != null && this.equipmentId != 0)
			{
				int id = this.equipmentId.ToInt();
				// 装備指定があり
				if (ResourceManager.JudgeItemCategory(id) == ResourceManager.ITEM_RES_CATEGORY.EQUIP)
				{
					string assetPath = ResourceManager.GetItemAssetPath(id);
					if (assetPath != null)
					{
						// When the bundle is already loaded, the icon is set at once and no load
						// request is queued.
						if (Singleton<ResourceManager>.Instance.GetLoadingState(assetPath) == AssetBundleManager.LoadingState.LOADED)
						{
							// ロードの必要なし
							this.SetEquipmentIcon(id);
							this.isLoading = false;
						}
						else
						{
							// 要素がまだ存在していなければ追加
							if (!loadList.ContainsKey(assetPath))
							{
								loadList.Add(assetPath, AssetType.SPRITESHEET);
							}
							// The setter is stored and only runs after the bundle in loadList
							// finishes loading.
							loadedAction += this.SetEquipmentIconAction(id);
						}
					}
				}

				// When the equipment was already loaded, the list stays empty and isLoading was
				// cleared above.
				if (0 < loadList.Count)
				{
					// The id is captured so a stale callback can be dropped. If the icon is set up
					// for id 10 and then for id 20 before loading ends, the callback for 10 sees
					// equipmentId 20 and returns without touching the image.
					int? requestedId = this.equipmentId;
					Singleton<ResourceManager>.Instance.GetAssetBundle(loadList, false, (_pathes) =>
					{
						if (this == null)
							return;

						if (this.equipmentId != requestedId)
							return;

						loadedAction();
						
						this.isLoading = false;
					});
				}
			}
			else if (this.skillId != null && this.skillId != 0)
			{
                int skillId = this.skillId.ToInt();
                // The sprite is assigned into imageSkill by the call, and the callback reveals it
                // and switches the display to skill mode.
                Skill.GetSkillIconSprite(this.imageSkill,
                        skillId,
                        () =>
                        {
                            this.imageSkill.color = new Color(1f, 1f, 1f, 1f);
                            this.imageSkill.gameObject.SetActive(true);
                            this.EnableEquipment(false);
                            this.isLoading = false;
                        });
			}
			else
			{
				// 装備指定がない
				string path = ResourceManager.GetGuildAssetPath();

				// No equipment or skill was given, so the generic guild emblem from the guild
				// sprite sheet is shown instead.
				Singleton<ResourceManager>.Instance.GetAssetBundle(path, AssetType.SPRITESHEET, false, (_pathes) =>
				{
					if (this == null || gameObject == null) return;

					this.imageEquipment.sprite = Singleton<ResourceManager>.Instance.FetchGuildSprite("icon_guild_default");
					this.imageEquipment.color = new Color(1f, 1f, 1f, 1f);
					this.EnableEquipment(true);
					this.isLoading = false;
				}
				);
			}
		}

		public void SetCheck(bool _bool)
		{
			this.goCheck.SetActive(_bool);
		}

		private Action SetEquipmentIconAction(int _id)
		{
			// The closure captures _id by value, so a later change to equipmentId does not alter
			// which icon it sets.
			return () => { SetEquipmentIcon(_id); };
		}

		private void SetEquipmentIcon(int _id)
		{
			if (this.imageEquipment != null)
			{
				this.imageEquipment.sprite = Singleton<ResourceManager>.Instance.FetchItemIcon(_id);
				this.imageEquipment.color = new Color(1f, 1f, 1f, 1f);
				// The item icon is drawn at 90% size inside its frame.
				this.imageEquipment.transform.localScale = new Vector2(0.9f, 0.9f);
				this.EnableEquipment(true);
			}
		}

		/// <summary>
		/// The equipment and skill images and their frames are mutually exclusive: true shows the
		/// equipment pair, false shows the skill pair.
		/// </summary>
		private void EnableEquipment(bool _bool)
		{
			this.imageEquipment.gameObject.SetActive(_bool);
			this.imageSkill.gameObject.SetActive(!_bool);
			goFrameEquip.SetActive(_bool);
			goFrameSkill.SetActive(!_bool);
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			this.ChangePressedState(true);
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			// A click needs a press that began on this icon and a release that is not a drag.
			// OnPointerExit clears isPressed, so releasing after sliding off the icon does not
			// click.
			if (this.isPressed && eventData.dragging == false)
			{
				this.CallClicked();
			}
			this.ChangePressedState(false);
		}
		
		public void OnPointerExit(PointerEventData eventData)
		{
			this.ChangePressedState(false);
		}
		
		private void ChangePressedState(bool _isPressed)
		{
			// With no callback assigned, the icon never enters the pressed state, so it neither
			// scales nor clicks.
			if (this.notifyClickedIcon == null) return;

			// The scale is written only on a real change of state, so repeated exit events do
			// nothing.
			if (_isPressed != this.isPressed)
			{
				if (_isPressed) {
					Vector3 scale = this.defaultScale;
					scale.Scale(pressedScale);
					gameObject.transform.localScale = scale;
				} else {
					gameObject.transform.localScale = this.defaultScale;
				}
				this.isPressed = _isPressed;
			}
		}

		private void CallClicked()
		{
			if (this.notifyClickedIcon != null)
			{
				this.notifyClickedIcon(this);
			}
		}
	}
}
