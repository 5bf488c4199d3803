/*
 * Drives the on-screen presentation of a story scene: background, name and body text, standing
 * characters, fades, choice buttons and a naming popup. Callers drive it through the Set, Clear,
 * Slide, Fade and Show methods, then poll the public flags, which button handlers set and
 * LateUpdate clears each frame. Characters live in a dictionary keyed by a positive slot index,
 * and each slot holds one instance of the root prefab under the container. Every character method
 * looks the slot up there and does nothing, or returns null, when it is missing. Animations run as
 * coroutines on this component, and the returned Coroutine lets callers yield until they finish.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Saga.Tutorials;

namespace Saga
{
	public class UIStoryQuestViewControl : MonoBehaviour
	{
		/// <summary>
		/// Placeholder replaced with the current player's name in titles, body text and choice
		/// texts.
		/// </summary>
		private const string PLAYER_NAME_TAG = "<name>";
		[SerializeField]
		private Image BackGroundImage;
		[SerializeField]
		private GameObject NameFramePanel;
		[SerializeField]
		private Text NameText;
		[SerializeField]
		private GameObject BodyFramePanel;
		[SerializeField]
		private Text BodyText;
		[SerializeField]
		private GameObject TapToNextImage;
		[SerializeField]
		private GameObject BodyFramePanelShadow;

		[SerializeField]
		private GameObject CharacterContainer;

		[SerializeField]
		private Button NextButton;
		[SerializeField]
		private Button SkipButton;

		[SerializeField]
		private GameObject SelectionPanel;
		[SerializeField]
		private Text[] ChoiceTexts = new Text[4];

		[SerializeField]
		private Image OrverlayImage;

		[SerializeField]
		private GameObject CharacterRootPrefab;
		/// <summary>
		/// Maps a slot index to its instantiated character root; entries are added only by
		/// SetCharacter and removed only by ClearCharacter.
		/// </summary>
		private Dictionary<int, GameObject> CharacterObjects = new Dictionary<int, GameObject>();

		public bool NextButtonClicked { get; private set; }

		public bool SkipButtonClicked { get; private set; }

		public int SelectedChoice { get; private set; }

		public bool DecidedName { get; private set; }

		/// <summary>
		/// Starts with no background, no characters and empty text, with the body frame hidden
		/// until SetReady is called.
		/// </summary>
		void Awake ()
		{
			ClearBackGround();
			ClearCharacterAll();

			ClearMessage();
			BodyFramePanel.SetActive(false);
			BodyFramePanelShadow.SetActive(false);
		}

		/// <summary>
		/// Clears the one-frame click results after all Update and coroutine code has run, so a
		/// click reads true only during the frame it arrived in, and polling code must check every
		/// frame. DecidedName is not reset here.
		/// </summary>
		void LateUpdate ()
		{
			this.NextButtonClicked = false;
			this.SkipButtonClicked = false;
			this.SelectedChoice = 0;
		}

		public void SetReady ()
		{
			BodyFramePanel.SetActive(true);
			BodyFramePanelShadow.SetActive(true);
		}


		#region onClick event

		public void OnNextButtonClick()
		{
			this.NextButtonClicked = true;
		}

		public void OnSkipButtonClick()
		{
			this.SkipButtonClicked = true;
			SoundPlayer.Instance.PlayButtonOK();
		}

		/// <summary>
		/// Choices are numbered from one so that zero in SelectedChoice means nothing was picked;
		/// picking hides the whole panel.
		/// </summary>
		public void OnChoice1ButtonClick()
		{
			SelectedChoice = 1;
			SelectionPanel.SetActive(false);
			SoundPlayer.Instance.PlayButtonOK();
		}

		public void OnChoice2ButtonClick()
		{
			SelectedChoice = 2;
			SelectionPanel.SetActive(false);
			SoundPlayer.Instance.PlayButtonOK();
		}

		public void OnChoice3ButtonClick()
		{
			SelectedChoice = 3;
			SelectionPanel.SetActive(false);
			SoundPlayer.Instance.PlayButtonOK();
		}

		public void OnChoice4ButtonClick()
		{
			SelectedChoice = 4;
			SelectionPanel.SetActive(false);
			SoundPlayer.Instance.PlayButtonOK();
		}

		#endregion
	
		// BackGround

		public void SetBackGround(int backGroundId)
		{
			// Reactivates the image if ClearBackGround hid it, then loads the sprite for the id
			// through the resource manager.
			if (!BackGroundImage.gameObject.activeSelf)
			{
				BackGroundImage.gameObject.SetActive(true);
			}

			var imagePath = UIStoryQuest.GetBackgroundImagePath(backGroundId);
			BackGroundImage.sprite = ResourceManager.Instance.Fetch<Sprite>(imagePath);
		}

		public void ClearBackGround()
		{
			BackGroundImage.gameObject.SetActive(false);
		}

		// Message

		public void SetMessage(string body)
		{
			SetNameText();
			SetBodyText(body);
		}

		public void SetMessage(string title, string body)
		{
			SetNameText(title);
			SetBodyText(body);
		}

		public void ClearMessage()
		{
			SetNameText();
			SetBodyText();
		}

		private void SetNameText(string title = null)
		{
			// A null or empty title hides the name frame entirely.
			if (string.IsNullOrEmpty(title))
			{
				NameFramePanel.SetActive(false);
				NameText.text = String.Empty;
			}
			else
			{
				NameFramePanel.SetActive(true);
				NameText.text = title.Replace(PLAYER_NAME_TAG, GameManager.GetPlayer().name);
			}
		}

		private void SetBodyText(string body = null)
		{
			// Unlike the title, only null clears the text; an empty string is assigned as it is.
			if (body == null)
			{
				BodyText.text = String.Empty;
			}
			else
			{
				BodyText.text = body.Replace(PLAYER_NAME_TAG, GameManager.GetPlayer().name);
			}
		}

		public void SetTapToNext(bool isActive)
		{
			TapToNextImage.SetActive(isActive);
		}

		public void SetSkipButton(bool isActive)
		{
			SkipButton.gameObject.SetActive(isActive);
		}

		// Character

		public void SetCharacter(int characterIndex, int characterId, int patternIndex, float xPosition, float yPosition, int switchFlag, int grayFlag, Action callback = null)
		{
			// Indices of zero or below are ignored, which keeps them out of the dictionary;
			// GrayscaleOtherCharacters relies on this for its default.
			if (characterIndex <= 0)
			{
				return;
			}

			var isFirstTime = false;

			if (!CharacterObjects.ContainsKey(characterIndex))
			{
				// A new slot gets its own prefab instance, placed under the container without
				// keeping its world position.
				var instance = GameObject.Instantiate(CharacterRootPrefab) as GameObject;
				instance.transform.SetParent(CharacterContainer.transform, false);

				CharacterObjects.Add(characterIndex, instance);

				isFirstTime = true;
			}

			var obj = CharacterObjects[characterIndex];

			var rect = obj.transform as RectTransform;
			// Moving the character to last sibling draws the most recently set character on top of
			// the others.
			rect.SetAsLastSibling();
			rect.anchoredPosition3D = new Vector3(xPosition, yPosition, 0);

			// A flag of 1 mirrors the character horizontally; any other value restores normal
			// scale.
			if (switchFlag == 1)
			{
				rect.localScale = new Vector3(-1, 1, 1);
			}
			else
			{
				rect.localScale = Vector3.one;
			}

			var characterImage = obj.GetComponent<Image>();
			// A flag of 1 tints gray and 2 tints black; anything else leaves the sprite colors
			// untouched with white.
			if (grayFlag == 1) {
				characterImage.color = Color.gray;
			} else if (grayFlag == 2) {
				characterImage.color = Color.black;
			} else {
				characterImage.color = Color.white;
			}

			if (isFirstTime)
			{
				// A new slot stays hidden until the material callback below shows it, so it never
				// appears with an unloaded material.
				characterImage.gameObject.SetActive(false);
			}

			// The ones digit picks the pattern, shifted to start at 1, and whether the tens digit
			// is zero picks the facial value: 23 gives pattern 4 with facial 0, while 5 gives
			// pattern 6 with facial 2.
			var patternIndexForCharacter = (patternIndex % 10) + 1;

            var facial = patternIndex / 10 == 0 ? 2 : 0;

			// A first-time slot passes null as the existing material; later calls pass the image's
			// current material so it can be reused.
			characterImage.material = Character.CreateStandingMaterial(characterId, patternIndexForCharacter, () =>
				{
					// Unity's overloaded equality makes this true once the image has been
					// destroyed, for example by ClearCharacter before the callback runs.
					if (characterImage == null)
					{
						return;
					}

					// Shows a newly created slot; for a slot that is already visible, marks the
					// material dirty so the reused material is redrawn with its new pattern.
					if (!characterImage.gameObject.activeSelf)
					{
						characterImage.gameObject.SetActive(true);
					}
					else
					{
						characterImage.SetMaterialDirty();
					}

					if (callback != null)
					{
						callback();
					}
				}, isFirstTime ? null : characterImage.material, facial);
		}

		/// <summary>
		/// With the default of 0, which no slot can use, every character is grayed.
		/// </summary>
		public void GrayscaleOtherCharacters(int characterIndex = 0) {
			foreach(var CharacterObject in CharacterObjects.Keys) {
				if (CharacterObject == characterIndex) {	// not gray self
					continue;
				}

				SetCharacterImageColor (CharacterObject, Color.gray);
			}
		}

		public void SetCharacterImageColor (int characterIndex, Color color) {
			if (!CharacterObjects.ContainsKey (characterIndex)) {
				return;
			}

			var obj = CharacterObjects [characterIndex];

			var characterImage = obj.GetComponent<Image> ();
			characterImage.color = color;
		}

		public void ClearCharacter(int characterIndex)
		{
			if (!CharacterObjects.ContainsKey(characterIndex))
			{
				return;
			}

			GameObject.Destroy(CharacterObjects[characterIndex]);
			CharacterObjects.Remove(characterIndex);
		}

		public void ClearCharacterAll()
		{
			// Keys are copied to a list first because ClearCharacter removes entries, and changing
			// a dictionary while enumerating it throws.
			foreach (var characterIndex in CharacterObjects.Keys.ToList())
			{
				ClearCharacter(characterIndex);
			}
		}

		#region Character animation

		public Coroutine SlideInCharacter(int characterIndex, float xPosition, float yPosition, bool fromLeft, float speed = 1280f)
		{
			if (!CharacterObjects.ContainsKey(characterIndex))
			{
				return null;
			}

            var characterRect = CharacterObjects[characterIndex].transform as RectTransform;

            // The start is half the character's width beyond the left edge, or that far past the
            // canvas scaler's reference width on the right: with width 400 and reference 1280,
            // that is -200 or 1480.
            float xStart = 0;
            if (fromLeft) {
                xStart = -characterRect.sizeDelta.x / 2;
            }
            else {
                // Requires a CanvasScaler on this same GameObject.
                var canvasScaler = transform.GetComponent<CanvasScaler>();
                xStart = canvasScaler.referenceResolution.x + characterRect.sizeDelta.x / 2;
            }
            var from = new Vector3(xStart, yPosition, 0);
            var to = new Vector3(xPosition, yPosition, 0);
			return StartCoroutine(MoveRectTransform(characterRect, from, to, speed));
		}

		public Coroutine SlideOutCharacter(int characterIndex, bool toLeft, float speed = 1280f)
		{
			if (!CharacterObjects.ContainsKey(characterIndex))
			{
				return null;
			}

            var characterRect = CharacterObjects[characterIndex].transform as RectTransform;

            float xEnd = 0;
            if (toLeft) {
                xEnd = -characterRect.sizeDelta.x / 2;
            }
            else {
                var canvasScaler = transform.GetComponent<CanvasScaler>();
                xEnd = canvasScaler.referenceResolution.x + characterRect.sizeDelta.x / 2;
            }

			// Slides from wherever the character currently is, keeping its height; the off-screen
			// end point is computed the same way as in SlideInCharacter.
			var from = new Vector3(characterRect.anchoredPosition3D.x, characterRect.anchoredPosition3D.y, 0);
			var to = new Vector3(xEnd, characterRect.anchoredPosition3D.y, 0);

			return StartCoroutine(MoveRectTransform(characterRect, from, to, speed));
		}

		private IEnumerator MoveRectTransform(RectTransform targetRectTransform, Vector3 from, Vector3 to, float speed) {
			float startTime = 0;
			// Speed is in units per second, so the run time scales with distance: 1280 units at
			// the default speed of 1280 takes one second. Zero distance gives zero duration, and
			// the loop is skipped.
			float duration = Vector3.Distance(from, to) / speed;

			while (startTime < duration) {
				targetRectTransform.anchoredPosition3D = Vector3.Lerp(from, to, startTime / duration);

				yield return null;

				// Time is advanced after the yield, so the first frame always shows the start
				// position.
				startTime += Time.deltaTime;
			}

			// Apply last frame value
			targetRectTransform.anchoredPosition3D = to;
		}

		public Coroutine FadeInCharacter(int characterIndex, float duration = 1.0f)
		{
			if (!CharacterObjects.ContainsKey(characterIndex))
			{
				return null;
			}

			var characterRect = CharacterObjects[characterIndex].transform as RectTransform;

			// FadeImage with the default color index replaces the image color with white, so a
			// gray or black tint from SetCharacter is lost while fading.
			return StartCoroutine(FadeImage(characterRect.GetComponent<Image>(), duration, true));
		}

		public Coroutine FadeOutCharacter(int characterIndex, float duration = 1.0f)
		{
			if (!CharacterObjects.ContainsKey(characterIndex))
			{
				return null;
			}

			var characterRect = CharacterObjects[characterIndex].transform as RectTransform;

			// Fading out ends by deactivating the character's GameObject, but the slot stays in
			// the dictionary.
			return StartCoroutine(FadeImage(characterRect.GetComponent<Image>(), duration, false));
		}

		public void VibrateCharacter(int characterIndex)
		{
			if (!CharacterObjects.ContainsKey(characterIndex))
			{
				return;
			}

			// Expects the character root prefab to carry an SQTweenPosition; only the curve preset
			// differs between vibrate and jump.
			var tween = CharacterObjects[characterIndex].GetComponent<SQTweenPosition>();
			tween.CurvePreset = SQTweenPosition.AnimationCurvePreset.Vibrate;

			tween.Run();
		}

		public void JumpCharacter(int characterIndex)
		{
			if (!CharacterObjects.ContainsKey(characterIndex))
			{
				return;
			}

			var tween = CharacterObjects[characterIndex].GetComponent<SQTweenPosition>();
			tween.CurvePreset = SQTweenPosition.AnimationCurvePreset.Jump;

			tween.Run();
		}

		#endregion

		#region Fade event

		/// <summary>
		/// Fading the scene in takes the overlay from opaque to transparent and then hides it;
		/// FadeOut does the reverse and leaves the overlay opaque.
		/// </summary>
		public Coroutine FadeIn(float duration, int colorIndex)
		{
			return StartCoroutine(FadeImage(OrverlayImage, duration, false, colorIndex));
		}

		public Coroutine FadeOut(float duration, int colorIndex)
		{
			return StartCoroutine(FadeImage(OrverlayImage, duration, true, colorIndex));
		}


		private IEnumerator FadeImage(Image target, float duration, bool fromZero, int colorIndex = 0)
		{
			float startTime = 0;

			Color targetColor;

			// Index 0 is white, 1 black and 2 red; any other index falls back to white.
			switch (colorIndex)
			{
				case 0:
					targetColor = Color.white;
					break;
				case 1:
					targetColor = Color.black;
					break;
				case 2:
					targetColor = Color.red;
					break;
				default:
					targetColor = Color.white;
					break;
			}

			// The target is switched on first so the fade is visible even if it was hidden.
			target.gameObject.SetActive(true);

			float currentAlpha = 0;

			while (startTime < duration)
			{
				if (fromZero)
				{
					currentAlpha = Mathf.Lerp(0, 1, startTime / duration);
				}
				else
				{
					currentAlpha = Mathf.Lerp(1, 0, startTime / duration);
				}

				target.color = new Color(targetColor.r, targetColor.g, targetColor.b, currentAlpha);

				yield return null;

				startTime += Time.deltaTime;
			}

			// After the loop the alpha is set to its exact end value, since the last lerp step
			// stops short of it; a zero or negative duration skips the loop and comes straight
			// here.
			if (fromZero)
			{
				currentAlpha = 1;
			}
			else
			{
				currentAlpha = 0;
				target.gameObject.SetActive(false);
			}

			target.color = new Color(targetColor.r, targetColor.g, targetColor.b, currentAlpha);
		}

		#endregion

		public void SetChoices(List<string> choices)
		{
			// Expand width
			var preferedWidth = Mathf.Min((((RectTransform)transform).sizeDelta.x - 30) / 2, 600);

			// Cell width is half the panel width less 30, capped at 600: a 1000-wide panel gives
			// 485 per cell, and a 1400-wide one gives 600.
			var layout = SelectionPanel.GetComponent<GridLayoutGroup>();
			layout.cellSize = new Vector2(preferedWidth, layout.cellSize.y);

			// inactive all choices
			for (int i = 0; i < this.ChoiceTexts.Length; i++)
			{
				// Every slot is hidden first so that slots left over from a longer previous list
				// do not stay visible.
				this.ChoiceTexts[i].transform.parent.gameObject.SetActive(false);
			}

			for (int i = 0; i < choices.Count; i++)
			{
				// Only the first four choices have slots.
				if (i > 3)
				{
					return;
				}

				this.ChoiceTexts[i].text = choices[i].Replace(PLAYER_NAME_TAG, GameManager.GetPlayer().name);
				this.ChoiceTexts[i].transform.parent.gameObject.SetActive(true);
			}

			this.SelectionPanel.SetActive(true);
		}

		public void ShowDecideName()
		{
			// DecidedName is set when the popup invokes this callback, and it stays true for the
			// life of this component.
			TutorialDecideNamePopup.Show(transform, () => {
				this.DecidedName = true;
			});
		}
	}
}
