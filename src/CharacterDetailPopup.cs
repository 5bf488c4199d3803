/*
 * Shows a character's details in a popup with three panels, profile, ability and equipment,
 * switched by three toggles. Show builds the popup and calls SetContents, which loads the layout
 * asset asynchronously. Once the asset arrives, it finds the views and toggles by child path,
 * initializes the views with the character, hooks the toggle handlers and opens on the profile
 * panel. A toggle turning on routes through ChangeDetailTabContents, which compares the new tab
 * with currentTab and calls the matching ChangeCharacter…Tab method to show one view and hide the
 * other two. Hide disposes the profile view, runs the caller's callback and then closes the popup.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace Saga{
	public class CharacterDetailPopup : Popup {

		public enum CharacterDetailTabId {
			PROFILE,
			ABILITY,
			EQUIPMENT,
		}

		CharacterProfileUIView profileView;
		CharacterAbilityUIView abilityView;
		CharacterEquipmentUIView equipmentView;

		Toggle profileTab;
		Toggle abilityTab;
		Toggle equipmentTab;

		/// <summary>
		/// Maps each tab id to its toggle and is filled once in the load callback; Dictionary.Add
		/// throws on an id already present, so that filling must not run twice on the same popup.
		/// </summary>
		Dictionary<CharacterDetailTabId, Toggle> tabs = new Dictionary<CharacterDetailTabId, Toggle>();
		/// <summary>
		/// Starts at PROFILE, the enum's zero value, before any tab is chosen, which matches the
		/// panel the popup opens on.
		/// </summary>
		CharacterDetailTabId currentTab;

		System.Action resultCallback;

		string popupAsseetPath = "Additional/UI/Characters/CharacterDetail";

		public static CharacterDetailPopup Show(Character _character, Transform _parent, Action _resultCallback = null, bool _isHiddenEquipmentTab = false, bool _isCharacter3d = true)
		{
			// Create sizes the popup 1100 by 640, and the lambda attaches this component to the
			// new object.
			CharacterDetailPopup popup = Create(1100, 640, (GameObject _gameObject) => {
				return _gameObject.AddComponent<CharacterDetailPopup>();
			}) 
				as CharacterDetailPopup;

			popup.SetContents(_character, _isHiddenEquipmentTab, _isCharacter3d);

			popup.resultCallback = _resultCallback;

			popup.transform.SetParent(_parent, false);

			return popup;
		}

		void SetContents(Character _character, bool _isHiddenEquipmentTab, bool _isCharacter3d = true)
		{
			// ローカルキャッシュに目的のデータが無かった場合の例外処理
			if (!ResourceManager.Instance.IsExist(popupAsseetPath)) {
				Hide();
				return;
			}

			// The asset arrives through a callback, so the views, toggles and tabs dictionary are
			// only set once it runs; until then the view fields are null.
			ResourceManager.Instance.GetAssetBundle(
				popupAsseetPath,
				AssetType.COMMON,
				true,
				delegate(UnityEngine.Object bundle) {
					GameObject load = (GameObject)Instantiate(
											ResourceManager.Instance.Fetch(popupAsseetPath)
										);
					// If the popup's contents container is already gone when the asset arrives,
					// the new instance is destroyed and nothing else is wired.
					if (contents == null) {
						if (load != null) {
							DestroyImmediate(load);
						}
						return;
					}
					load.transform.SetParent(contents.transform, false);

					//各ヴューの取得
					profileView = load.transform.Find("CharacterProfileUIView").GetComponent<CharacterProfileUIView>();
					profileView.Initialize(_character, _isCharacter3d);
					abilityView = load.transform.Find("CharacterAbilityUIView").GetComponent<CharacterAbilityUIView>();
					abilityView.Initialize(_character);
					equipmentView = load.transform.Find("CharacterEquipmentUIView").GetComponent<CharacterEquipmentUIView>();
					equipmentView.Initialize(_character, gameObject);

					//各ボタン取得
					profileTab = load.transform.Find("TabContainer/ProfileTab").GetComponent<Toggle>();
					abilityTab = load.transform.Find("TabContainer/AbilityTab").GetComponent<Toggle>();
					equipmentTab = load.transform.Find("TabContainer/EquipmentTab").GetComponent<Toggle> ();
					// Hiding the equipment toggle only deactivates it; its view is still
					// initialized and its handler still registered.
					if (_isHiddenEquipmentTab) {
						equipmentTab.gameObject.SetActive (false);
					}
					//ボタン動作登録
					profileTab.onValueChanged.AddListener(OnValueChangedProfileTab);
					abilityTab.onValueChanged.AddListener(OnValueChangedAbilityTab);
					equipmentTab.onValueChanged.AddListener(OnValueChangedEquipmentTab);

					//辞書登録
					tabs.Add(CharacterDetailTabId.PROFILE,profileTab);
					tabs.Add(CharacterDetailTabId.ABILITY,abilityTab);
					tabs.Add(CharacterDetailTabId.EQUIPMENT,equipmentTab);

					// 初期設定
					profileTab.isOn = true;
					abilityTab.isOn = false;
					equipmentTab.isOn = false;
					ChangeCharacterProfileTab(true);

				}
			);
		}

		#region 各パネルの処理

		/// <summary>
		/// 詳細タブ選択時
		/// </summary>
		void OnValueChangedProfileTab(bool _toggle)
		{
			// Only a toggle turning on acts; the false event from a toggle turning off is ignored.
			if (_toggle) {
				ChangeDetailTabContents(CharacterDetailTabId.PROFILE);
				SoundPlayer.Instance.PlayButtonOK();
			}
		}

		/// <summary>
		/// 能力タブ選択時
		/// </summary>
		void OnValueChangedAbilityTab(bool _toggle)
		{
			if (_toggle) {
				ChangeDetailTabContents(CharacterDetailTabId.ABILITY);
				SoundPlayer.Instance.PlayButtonOK();
			}
		}

		/// <summary>
		/// 装備タブ選択時
		/// </summary>
		void OnValueChangedEquipmentTab (bool _toggle)
		{
			if (_toggle) {
				ChangeDetailTabContents (CharacterDetailTabId.EQUIPMENT);
				SoundPlayer.Instance.PlayButtonOK();
			}
		}

		/// <summary>
		/// キャラクター詳細の切替
		/// </summary>
		void ChangeCharacterProfileTab(bool _isChange)
		{
			// Does nothing when false, which is how ChangeDetailTabContents skips reselecting the
			// current tab.
			if (_isChange) {
				profileView.gameObject.SetActive(_isChange);
				abilityView.gameObject.SetActive(!_isChange);
				equipmentView.gameObject.SetActive(!_isChange);
			}
		}

		/// <summary>
		/// キャラクター能力の切替
		/// </summary>
		void ChangeCharacterAbilityTab(bool _isChange)
		{
			if (_isChange) {
				abilityView.gameObject.SetActive(_isChange);
				profileView.gameObject.SetActive(!_isChange);
				equipmentView.gameObject.SetActive(!_isChange);
			}
		}

		/// <summary>
		/// キャラクター装備の切替
		/// </summary>
		void ChangeCharacterEquipmentTab(bool _isChange)
		{
			if (_isChange) {
				equipmentView.gameObject.SetActive(_isChange);
				abilityView.gameObject.SetActive(!_isChange);
				profileView.gameObject.SetActive(!_isChange);
			}
		}

		/// <summary>
		/// 詳細画面タブ切り替え
		/// </summary>
		void ChangeDetailTabContents(CharacterDetailTabId _tabId)
		{
			// For example, with currentTab ABILITY and EQUIPMENT chosen, isChange is true and the
			// equipment view is shown while the other two are hidden; choosing ABILITY again gives
			// false and leaves the views as they are.
			bool isChange = currentTab != _tabId;  
			switch(_tabId) {
			case CharacterDetailTabId.PROFILE:
				ChangeCharacterProfileTab(isChange);
				break;
			case CharacterDetailTabId.ABILITY:
				ChangeCharacterAbilityTab(isChange);
				break;
			case CharacterDetailTabId.EQUIPMENT:
				ChangeCharacterEquipmentTab(isChange);
				break;

			}
			currentTab = _tabId;
			ChangeDetailTabGroup(currentTab);
		}

		/// <summary>
		/// 詳細パーティータブの切り替え
		/// </summary>
		void ChangeDetailTabGroup(CharacterDetailTabId _tabId) {
			foreach ( KeyValuePair <CharacterDetailTabId, Toggle > item in tabs ) {
				if(item.Key == _tabId) {
					continue;
				}
			}
		}

		#endregion

		/// <summary>
		/// ポップアップを閉じる
		/// </summary>
		protected override void Hide()
		{
			// profileView is null when the asset never loaded, so only a loaded view is disposed;
			// the callback then runs before the base class closes the popup.
			if( profileView != null ) {
				profileView.Dispose();
			}
			if( resultCallback != null ) {
				resultCallback();
			}
			base.Hide();
		}
	}
}
