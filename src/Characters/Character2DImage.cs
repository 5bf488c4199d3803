/*
 * Shows the selected character's standing picture and keeps its visibility in step with the
 * screen's view state. OnSelect unloads the previous character's pictures, stores the new id and
 * rebuilds the material, and OnRefresh rebuilds it for the stored id. The picture is hidden first
 * and shown only from the material-ready callback, which also applies the character's vertical
 * offset. OnChangeViewState and ShowImage share viewState, so the picture is visible only in
 * NORMAL or EQUIPMENT, tinted by whether the character is owned.
 */
using UnityEngine.EventSystems;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace Saga.Characters
{
	/// <summary>
	/// 立ち絵キャラ(2D)のクラス
	/// </summary>
	public class Character2DImage : MonoBehaviour,
		IEventSystemHandler, // EventSystemsが定義されているパッケージ.
		CharactersUIViewModel.ISelectListener,
		CharactersUIViewModel.IRefreshListener,
		CharactersUIViewModel.IChangeViewState
	{
		[SerializeField]
		private Image standingImage; // 立ち絵画像
		[SerializeField]
		private Animator standingAnim; // 立ち絵アニメーション
		[SerializeField]
		private CanvasGroup canvasGroup;

		/// <summary>
		/// Last state passed to OnChangeViewState; ShowImage reads it, so a material that finishes
		/// loading in any other state stays invisible.
		/// </summary>
		private CharactersViewState.ViewState viewState;

		private int characterId = 0; // キャラID

		//----------------------
		private Color HIDE_COLOR = new Color(0f, 0f, 0f, 0f) ; // 立ち絵非表示設定
		private Color SHOW_HAS_COLOR = new Color(1f, 1f, 1f, 0.6f) ; // 通常立ち絵表示設定
		/// <summary>
		/// Black tint at 0.6 alpha for characters not owned, against the white tint at the same
		/// alpha for owned ones.
		/// </summary>
		private Color SHOW_HAS_NOT_COLOR = new Color(0f, 0f, 0f, 0.6f) ; // 未入手立ち絵表示設定

		/// <summary>
		/// Awake replaces this with the image's anchored Y from the layout; each load adds its
		/// offset to this base, so repeated loads do not pile up offsets.
		/// </summary>
		private float defaultCharacter2DImagePosY = -290;

		private void Awake () {
			defaultCharacter2DImagePosY = standingImage.rectTransform.anchoredPosition.y;
		}

		/// <summary>
		/// 選択中の変更を受け取るリスナー
		/// </summary>
		/// <param name="_characterId">Character identifier.</param>
		public void OnSelect(int _characterId) {
			// 変更されていればキャラ情報を更新
			if (this.characterId != _characterId) {
				// Unloading looks up the old id, so it must run before characterId is replaced.
				UnloadStandingImage();
				this.characterId = _characterId;
				UpdateCharacterImage();
			}
		}

		/// <summary>
		/// 上部UIを更新するリスナー
		/// </summary>
		/// <param name="_characterId">Character identifier.</param>
		public void OnRefresh(int _characterId, CharactersUIViewModel.RefreshOption _option) {
			// The passed id is not read; the picture is rebuilt for the id stored by OnSelect.
			UpdateCharacterImage();
		}

		/// <summary>
		/// キャラ情報をこのViewに反映する
		/// </summary>
		private void UpdateCharacterImage() {
			StartCoroutine(UpdateCharacterImageCroutine());
		}

		/// <summary>
		/// 立ち絵を先にアンロード
		/// </summary>
		private void UnloadStandingImage() {
			if (characterId == 0) { return; }

			Character c = GameManager.Instance.charactersHolder.Get(characterId, false);
			Character.UnloadStandingImages(c.characterId, c.DisplayLevel);
		}

		/// <summary>
		/// キャラ情報をこのViewに反映する
		/// </summary>
		private IEnumerator UpdateCharacterImageCroutine() {
			// Id 0 means no selection, so nothing is loaded or shown.
			if (characterId == 0) { yield break; }

			// 初めに透明にしておく
			HideImage();

			// キャラ立ち絵更新
			Character c = GameManager.Instance.charactersHolder.Get(characterId, false);
			standingImage.material =  Character.CreateStandingMaterial(c.characterId, c.DisplayLevel, () => {
				if (standingImage == null) { return; }
				var p = standingImage.rectTransform.anchoredPosition;
				// Example: a base Y of -290 and an offset of 40 place the picture at -250.
				standingImage.rectTransform.anchoredPosition = new Vector2(p.x,defaultCharacter2DImagePosY + Character.GetStandingImageOffset(c.characterId).CharacterSceneImageOffset);
				standingImage.SetMaterialDirty();

				// 表示更新
				ShowImage();
			});
			// The coroutine never waits, so it runs to its end inside the StartCoroutine call;
			// only the material callback can run later.
			yield break;
		}


		/// <summary>
		/// 立ち絵画像を非表示にする
		/// </summary>
		private void HideImage() {
			canvasGroup.alpha = 0;
		}

		/// <summary>
		/// 立ち絵画像を表示する
		/// </summary>
		private void ShowImage() {

			// Alpha follows the view state, so a callback arriving in another state keeps the
			// picture hidden.
			switch (viewState)
			{
				case CharactersViewState.ViewState.NORMAL:
				case CharactersViewState.ViewState.EQUIPMENT:
					canvasGroup.alpha = 1;
					break;
				default:
					canvasGroup.alpha = 0;
					break;
			}

			Character c = GameManager.Instance.charactersHolder.Get(characterId, false);
			if (c.Has == true) {
				standingImage.color = SHOW_HAS_COLOR;
			} else {
				standingImage.color = SHOW_HAS_NOT_COLOR;
			}
		}


		// STTEの変更を受け取るリスナー
		public  void OnChangeViewState(CharactersViewState.ViewState _viewState){
			viewState = _viewState;

			switch (_viewState)
			{
				case CharactersViewState.ViewState.NORMAL:
				case CharactersViewState.ViewState.EQUIPMENT:
					ShowImage();
					break;
				default:
					HideImage();
					break;
			}
		}

	}
}
