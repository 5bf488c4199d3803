/*
 * Acts as one cell of an infinite scroll and shows the character icon for the index it is given,
 * destroying the previous icon each time. Selecting an icon calls the scroll's OnSelect, then adds
 * this icon's check mark and subscribes it to the scroll's selected and refresh delegates. The
 * next selection therefore clears this icon's mark. The icon that already matches the scroll's
 * current character subscribes when it is built. Badge updates arrive through
 * OnUpdateNotifyBadges, which is hooked in Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Saga;

namespace Saga.Characters {
	public class CharactersListIcon : UIBehaviour, Saga.InfiniteScrolls.Item 
	{
		[SerializeField] private HorizonScrollCharacters scrolls;
		private CharacterRawIcon iconComponent;
		private float iconScale = 1.0f;

		protected override void Awake()
		{
			base.Awake();
			scrolls.OnUpdateNotifyBadges += UpdateNotifyBadges;
		}

		public void UpdateItem(int count)
		{
			// count is the item index supplied by the infinite scroll; the icon is rebuilt from
			// scratch for it.
			var chara = scrolls.GetCharacterAt(count);

			if(iconComponent != null)
			{
				Destroy(iconComponent.gameObject);
			}

			iconComponent = SetUpIcon(chara);
		}

		private CharacterRawIcon SetUpIcon(Character _character)
		{
			var defineParts = CharacterRawIcon.DefineParts.BASIC_ICON;

			// The icon for the already-selected character subscribes here so that the next
			// selection or refresh reaches it; its check mark comes from GetOptionalDefineParts.
			if (scrolls.currentCharacterId == _character.characterId)
			{
				scrolls.OnSelectedDeleg += RemoveSelectMark;
				scrolls.OnRefreshDeleg += OnRefreshDelegate;
			}

			defineParts |= GetOptionalDefineParts(_character);
			var icon = CharacterHelper.CreateIcon(_character, defineParts);

			icon.transform.localPosition = Vector3.zero;

			var iconButton = icon.GetComponent<Button>();	
			iconButton.onClick.AddListener(OnIconClick);	
			iconButton.enabled = true;

			icon.ChangeScale(new Vector3(iconScale, iconScale, iconScale));
			icon.gameObject.SetActive(true);
			icon.transform.SetParent(this.transform, false);

			if (! _character.Has)
			{
				// Characters the player does not have are drawn with the DISABLE colors.
				icon.SetIconColor(GetIconColors(_character), !icon.isLoading);
			}

			return icon;
		}

		private void OnIconClick()
		{
			IconSelect();
			SoundPlayer.Instance.PlayButtonOK();
		}

		public void IconSelect()
		{
			if(scrolls == null) { return; }

			// Outside the NORMAL view state, a character that is not owned cannot be selected, and
			// a popup is shown instead.
			if(scrolls.viewState != CharactersViewState.ViewState.NORMAL && ! iconComponent.character.Has)
			{
				CharactersViewState.ShowUnavailablePopup();
				return;
			}

			// OnSelect内でOnSelectedDelegが呼ばれる
			scrolls.OnSelect(iconComponent.character.characterId);

			// The mark is added and the handlers are subscribed only after OnSelect, so this
			// selection's OnSelectedDeleg call clears the previous icon's mark but not this one's.
			AddSelectMark();
			scrolls.OnSelectedDeleg += RemoveSelectMark;
			scrolls.OnRefreshDeleg += OnRefreshDelegate;
		}

		private void OnRefreshDelegate()
		{
			// A refresh recomputes the check mark, badge and colors from the character's current
			// data.
			iconComponent.SetImages(GetOptionalDefineParts(iconComponent.character));
			iconComponent.SetIconColor(GetIconColors(iconComponent.character));
		}

		private void UpdateNotifyBadges()
		{
			if(iconComponent == null) { return; }
			// Called from the scroll's badge event; cells that have not built an icon yet ignore
			// it.
			iconComponent.SetActives(iconComponent.character.IsNotifyBadge(), CharacterRawIcon.DefineParts.NOTIFY_BADGE);
		}

		private CharacterRawIcon.DefineParts GetOptionalDefineParts(Character _setUpChara)
		{
			var defineParts = CharacterRawIcon.DefineParts.BASIC_ICON;

			if (scrolls.currentCharacterId == _setUpChara.characterId)
			{
				defineParts |= CharacterRawIcon.DefineParts.CHECK_MARK;
			}

			if (_setUpChara.IsNotifyBadge())
			{
				defineParts |= CharacterRawIcon.DefineParts.NOTIFY_BADGE;
			}

			return defineParts;
		}

		private CharacterRawIcon.IconColors GetIconColors(Character _setUpChara)
		{
			var colors = CharacterRawIcon.IconColors.NORMAL;

			if (! _setUpChara.Has)
			{
				colors = CharacterRawIcon.IconColors.DISABLE;
			}

			return colors;
		}

		private void AddSelectMark()
		{
			iconComponent.SetActives(true, CharacterRawIcon.DefineParts.CHECK_MARK);
		}

		private void RemoveSelectMark()
		{
			iconComponent.SetActives(false, CharacterRawIcon.DefineParts.CHECK_MARK);
		}
	}
}
