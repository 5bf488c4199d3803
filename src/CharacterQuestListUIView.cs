/*
 * Builds the character quest list. InitializeCoroutine loads the background and the character art
 * from asset bundles and waits one frame at a time for each load. It then asks questMapHolder for
 * the character IDs, and its callback CreatePanels creates one panel per ID and runs the caller's
 * action. Show marks a panel NEW when its character ID is missing from the encrypted preference
 * list of seen IDs, then replaces that list with all current IDs, so a character shows as NEW only
 * until the next Show.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;
using uTools;

namespace Saga
{
	/// <summary>キャラクタークエスト一覧UI管理クラス</summary>
	public class CharacterQuestListUIView : MonoBehaviour
	{
		[SerializeField] private QuestMapMain main = null;											// クエストマップ

		[SerializeField] private UnityEngine.UI.Image bg = null;											// パネル背景
		[SerializeField] private CharacterQuestListPanelUIView panelBase = null;					// クエストパネルのベース
		[SerializeField]	private Transform trnContents = null;									// パネルの親となるTransform
		[SerializeField] private uTweener BgCharactersTweener;										// キャラクター絵のトゥイーン

		private System.Action action;																// 各パネル生成後のアクション
		private List<int> characterIds = new List<int>();									// クエスト関連キャラクターID
		private List<CharacterQuestListPanelUIView> panels = new List<CharacterQuestListPanelUIView>();			// 各パネルのビュー

		// 初期化
		public IEnumerator InitializeCoroutine(System.Action _action)
		{
			action = _action;

			// 背景画像ロード
			string spritePath = "Additional/Images/Backgrounds/bg_1009";
			if (Singleton<ResourceManager>.Instance.IsExist(spritePath))
			{
				// The background is requested only when it is not already loaded. The callback's
				// result is ignored, and the sprite is fetched by path after the wait.
				if (Singleton<ResourceManager>.Instance.GetLoadingState(spritePath) != Frog.AssetBundles.AssetBundleManager.LoadingState.LOADED)
				{
					bool spriteLoaded = false;
					Singleton<ResourceManager>.Instance.GetAssetBundle(spritePath, AssetType.SPRITE, false, _res =>
					{
						spriteLoaded = true;
					});
					while (!spriteLoaded)
					{
						yield return null;
					}
				}
				bg.sprite = Singleton<ResourceManager>.Instance.Fetch<Sprite>(spritePath);
			}
			
			// キャラ絵ロード
			spritePath = "Additional/Images/Quest/img_chara_quest";
			if (Singleton<ResourceManager>.Instance.IsExist(spritePath))
			{
				bool spriteLoaded = false;
				// Unlike the background, the character art is requested on every call, and its
				// sprite is assigned inside the load callback.
				Singleton<ResourceManager>.Instance.GetAssetBundle(spritePath, AssetType.SPRITE, true, _res =>
				{
					var image = BgCharactersTweener.GetComponent<UnityEngine.UI.Image>();
					image.sprite = Singleton<ResourceManager>.Instance.Fetch<Sprite>(spritePath);
					spriteLoaded = true;
				});
				while (!spriteLoaded)
				{
					yield return null;
				}
			}

			// 各パネル生成処理
			GameManager.Instance.questMapHolder.GetCharacterQuestIds(CreatePanels);
		}

		// 各パネル生成処理 
		private void CreatePanels(List<int> _characterIds)
		{
			characterIds = _characterIds;
			panels = new List<CharacterQuestListPanelUIView>();
			
			for (int i = 0; i < _characterIds.Count; i++)
			{
				Character character = GameManager.Instance.charactersHolder.Get(_characterIds[i], false);

				CharacterQuestListPanelUIView panel = Instantiate(panelBase);
				panel.Initialize(character, false);
				panel.transform.SetParent(trnContents, false);
				panels.Add(panel);
			}
			
			// 生成後処理
			action.Invoke();
			
			// アクティブ状態によるバグ回避
			panelBase.gameObject.SetActive(false);
			LoadingManager.Instance.HideLoading();
		}

		void OnEnable()
		{
			// Restarts the character art tween from its beginning each time the object is enabled.
			BgCharactersTweener.ResetToBeginning();
			BgCharactersTweener.PlayForward();
		}
		
		// 表示
		public void Show()
		{
			List<int> readedIds = new List<int>();
			if (EncryptedPlayerPrefs.HasKey("character_quest_ids"))
			{
				// The stored value is a JSON array. A missing key or a value that is not an array
				// leaves the seen list empty, so every panel shows NEW.
				List<object> list = Json.Deserialize(EncryptedPlayerPrefs.GetString("character_quest_ids", string.Empty)) as List<object>;
				if (list != null)
				{
					foreach (var id in list)
					{
						readedIds.Add(Extensions.ToInt(id));
					}
				}
			}

			// NEW表示を行うか確認して表示
			for (int i = 0; i < panels.Count; i++)
			{
				panels[i].SetNew(!readedIds.Contains(panels[i].character.characterId));
			}

			// 既読確認
			if (characterIds.Count > 0)
			{
				List<long> ids = new List<long>();
				for (int i = 0; i < characterIds.Count; i++)
				{
					ids.Add(characterIds[i]);
				}
				EncryptedPlayerPrefs.SetString("character_quest_ids", Json.Serialize(ids));
			}
		}
		
		// ヘルプ表示
		public void PressHelpButton()
		{
			SoundPlayer.Instance.PlayButtonOK();

			var informationPopup = InformationPopup.Show(980.0f, 660.0f);
			informationPopup.LoadRequestHelp("character_quest");
		}
	}
}
