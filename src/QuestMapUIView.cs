using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
	/// <summary>
	/// One page of the quest map: a chapter's area and road images, its title and one icon per
	/// quest at the quest's map position. Tapping an open quest hands it to the map main; the page
	/// buttons move between the loaded chapters.
	/// </summary>
	public class QuestMapUIView : MonoBehaviour
	{
		private const string AREA_IMAGE_PATH = "Additional/Images/bg_quest_area_";
		private const string ROAD_IMAGE_PATH = "Additional/Images/bg_quest_road_";
		private const string ICON_SPRITE_PATH = "Additional/Images/icon_quest_001";
		private const string ICON_SPRITE_NAME = "icon_quest_001";

		[SerializeField]
		private QuestMapMain main;
		[SerializeField]
		private Text chapterTitleText;
		[SerializeField]
		private Image areaImage;
		[SerializeField]
		private Image roadImage;
		[SerializeField]
		private RectTransform iconRoot;
		[SerializeField]
		private QuestMapIconUIView iconTemplate;
		[SerializeField]
		private GameObject nextPageButton;
		[SerializeField]
		private GameObject prevPageButton;

		private QuestMaps questMaps;
		private List<QuestMapIconUIView> icons = new List<QuestMapIconUIView>();
		private Sprite[] iconSprites;
		private bool isChangingPage;

		/// <summary>Chapter shown on this page.</summary>
		public int chapterId { get; private set; }

		/// <summary>
		/// Shows chapter _chapterId of _questMaps, which must be loaded.
		/// </summary>
		public void Show(QuestMaps _questMaps, int _chapterId)
		{
			this.questMaps = _questMaps;
			this.chapterId = _chapterId;
			this.gameObject.SetActive(true);
			this.iconTemplate.gameObject.SetActive(false);

			QuestMap questMap = this.questMaps.Get(_chapterId);
			this.chapterTitleText.text = questMap != null ? questMap.chapterTitle : string.Empty;
			this.LoadMapImage(AREA_IMAGE_PATH + _chapterId, this.areaImage);
			this.LoadMapImage(ROAD_IMAGE_PATH + _chapterId, this.roadImage);
			this.StartCoroutine(this.CreateIcons(questMap));
			this.UpdatePageButtons();
		}

		/// <summary>
		/// Shows the next chapter, loading it first when needed. Stays on this page when there is
		/// no next chapter for the player.
		/// </summary>
		public void GoToNextPage()
		{
			this.StartCoroutine(this.ChangePage(this.chapterId + 1));
		}

		public void GoToPrevPage()
		{
			this.StartCoroutine(this.ChangePage(this.chapterId - 1));
		}

		/// <summary>
		/// The next page button.
		/// </summary>
		public void OnNextPageButton()
		{
			SoundPlayer.Instance.PlayButtonOK();
			this.GoToNextPage();
		}

		/// <summary>
		/// The previous page button.
		/// </summary>
		public void OnPrevPageButton()
		{
			SoundPlayer.Instance.PlayButtonOK();
			this.GoToPrevPage();
		}

		private IEnumerator ChangePage(int _chapterId)
		{
			if (this.isChangingPage || this.questMaps == null || _chapterId <= 0)
			{
				yield break;
			}
			this.isChangingPage = true;
			if (!this.questMaps.IsQuestMapData(_chapterId))
			{
				LoadingManager.Instance.ShowLoading(1f);
				this.questMaps.LoadChapterDataFromServer(_chapterId);
				while (this.questMaps.waiting)
				{
					yield return null;
				}
				LoadingManager.Instance.HideLoading();
			}
			if (this.questMaps.EnableChapter(_chapterId, GameManager.GetPlayer().level))
			{
				this.main.ShowChapter(_chapterId);
			}
			this.isChangingPage = false;
		}

		private void UpdatePageButtons()
		{
			int level = GameManager.GetPlayer().level;
			this.prevPageButton.SetActive(this.questMaps.EnableChapter(this.chapterId - 1, level));
			// The next chapter may not be loaded yet; it is offered once the current quest has
			// moved past this chapter.
			bool hasNext = this.questMaps.EnableChapter(this.chapterId + 1, level) || this.questMaps.GetCurrentChapterId() > this.chapterId;
			this.nextPageButton.SetActive(hasNext);
		}

		private void LoadMapImage(string _path, Image _image)
		{
			if (!Singleton<ResourceManager>.Instance.IsExist(_path))
			{
				return;
			}
			Singleton<ResourceManager>.Instance.GetAssetBundle(_path, AssetType.SPRITE, false, delegate(Object _asset)
			{
				if (_image != null)
				{
					_image.sprite = _asset as Sprite;
				}
			});
		}

		private IEnumerator CreateIcons(QuestMap _questMap)
		{
			foreach (QuestMapIconUIView icon in this.icons)
			{
				Destroy(icon.gameObject);
			}
			this.icons.Clear();
			if (_questMap == null)
			{
				yield break;
			}

			// Small, small flag and story art come from one sprite sheet.
			if (this.iconSprites == null)
			{
				bool isLoaded = false;
				Singleton<ResourceManager>.Instance.GetAssetBundle(new Dictionary<string, AssetType> { { ICON_SPRITE_PATH, AssetType.SPRITESHEET } }, false, delegate(string[] _paths)
				{
					isLoaded = true;
				});
				while (!isLoaded)
				{
					yield return null;
				}
				this.iconSprites = new Sprite[3];
				Object[] sprites = Singleton<ResourceManager>.Instance.FetchWithSubAssets<Sprite>(ICON_SPRITE_PATH, ICON_SPRITE_NAME);
				for (int i = 0; sprites != null && i < sprites.Length && i < this.iconSprites.Length; i++)
				{
					this.iconSprites[i] = sprites[i] as Sprite;
				}
			}

			foreach (QuestMap.QuestInformation information in _questMap.GetQuestInformations().Values)
			{
				QuestMapIconUIView icon = Instantiate(this.iconTemplate);
				icon.transform.SetParent(this.iconRoot, false);
				icon.transform.localPosition = new Vector3(information.x, information.y, 0f);
				icon.gameObject.SetActive(true);
				icon.Initialize(information, this.iconSprites);

				Button button = icon.GetComponent<Button>();
				if (button == null)
				{
					button = icon.gameObject.AddComponent<Button>();
				}
				int questId = information.questId;
				button.onClick.AddListener(() => this.OnTapQuest(questId));
				this.icons.Add(icon);
			}
		}

		/// <summary>
		/// The icon of quest _questId on this page was tapped.
		/// </summary>
		public void OnTapQuest(int _questId)
		{
			QuestMap questMap = this.questMaps != null ? this.questMaps.Get(this.chapterId) : null;
			QuestMap.QuestInformation _information = questMap != null ? questMap.GetQuestInformation(_questId) : null;
			if (_information == null)
			{
				return;
			}
			// Quests not reached yet cannot be opened.
			if (!_information.open && !_information.isClear && !_information.current)
			{
				SoundPlayer.Instance.PlayButtonCancel();
				return;
			}
			SoundPlayer.Instance.PlayButtonOK();
			this.main.SelectQuest(_information);
		}
	}
}
