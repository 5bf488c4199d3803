/*
 * Animates an Image by swapping sprites at framesPerSeconds, using the sprites list or, when it is
 * empty, sprites loaded from Resources by imageFilename at Start. Setting IsPlaying to true shows
 * the only sprite or starts the frame loop, which runs while both isAutoPlay and IsPlaying hold.
 * Left clicks on an active image call each registered click listener with this view.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// スプライトを切り替えることにより、アニメーションを可能とするクラスです
/// </summary>
namespace Saga
{
	[RequireComponent(typeof(Image))]
	public class EmoticonUIView : MonoBehaviour, IPointerClickHandler
	{
		/// <summary>
		/// Shared one-pixel texture created on first use and returned when the image has no main
		/// texture.
		/// </summary>
		private static Texture2D alphaTexture;

		/// <summary>
		/// 画像のファイル名（sprites未設定時のみ可）
		/// </summary>
		public string imageFilename;
		/// <summary>
		/// 画像情報郡
		/// </summary>
		public List<Sprite> sprites = null;
		/// <summary>
		/// フレーム制御の間隔
		/// フレーム/秒
		/// </summary>
		public float framesPerSeconds = 10f;
		/// <summary>
		/// 自動で再生を行うのかどうか
		/// true 自動で再生を行う
		/// false 自動で再生を行わない
		/// </summary>
		public bool isAutoPlay = true;
		public bool isSyncPlay;

		public bool IsPlaying {
			get
			{
				return this.isPlaying;
			}
			set
			{
				this.isPlaying = value;

				// A single sprite is shown once; two or more start the frame loop.
				if (isPlaying && sprites != null)
				{
					if(this.sprites.Count == 1)
					{
						this.image.sprite = this.sprites[0];
					}
					else if (sprites.Count > 1)
					{
						StartCoroutine(PlayAnimation());	
					}
				}
			}
		}

		public RectTransform ImageRectTransform {
			get {
				return this.image.rectTransform;
			}
		}

		public Texture ImageMainTexture {
			get {
				return this.image.mainTexture == null ? EmoticonUIView.AlphaTexture : this.image.mainTexture;
			}
		}

		public static Texture2D AlphaTexture {
			get {
				if (alphaTexture == null) {
					alphaTexture = new Texture2D(1, 1);
					alphaTexture.SetPixel(1, 1, new Color(0.0f, 0.0f, 0.0f, 0.0f));
					alphaTexture.Apply();
				}
				return alphaTexture;
			}
		}

		public int CurrentFrame {
			get {
				return currentFrame;
			}
			set {
				// Clamped to 0..Count, then Count wraps to 0: with three sprites, frame 2 plus one
				// gives 0.
				currentFrame = Mathf.Clamp(value, 0, this.sprites.Count);
				if(currentFrame >= this.sprites.Count)
				{
					currentFrame = 0;
				}
			}
		}

		private int currentFrame = 0;
		private Image image;
		private bool isPlaying = true;

		private List<System.Action<EmoticonUIView>> OnClickEvent = new List<System.Action<EmoticonUIView>>();

		private void Awake()
		{
			this.image = this.GetComponent<Image>();
		}
		
		private void Start()
		{
			if(this.sprites == null || this.sprites.Count == 0)
			{
				StartCoroutine("LoadEmoticonSprites");
			}
		}

		private IEnumerator LoadEmoticonSprites()
		{
			if(this.sprites == null || this.sprites.Count < 1)
			{
				Sprite[] spriteList = Resources.LoadAll<Sprite>(this.imageFilename);
				this.sprites.AddRange(spriteList);
			}
			yield return sprites;
			if (sprites != null && sprites.Count > 0 && this.isSyncPlay)
			{
				// With isSyncPlay, the loop starts from a random frame.
				this.currentFrame = Random.Range(0, sprites.Count);
			}

			if(IsPlaying)
			{
				IsPlaying = true;
			}
		}

		private void OnEnable()
		{
			// Coroutines stop when the object is disabled, so playback restarts here if it was on.
			if(IsPlaying)
			{
				IsPlaying = true;
			}
		}

		public void AddClickListener(System.Action<EmoticonUIView> _action)
		{
			// Null and duplicate listeners are ignored.
			if(_action != null && !OnClickEvent.Contains(_action))
			{
				OnClickEvent.Add(_action);
			}
		}

		public void RemoveClickListener(System.Action<EmoticonUIView> _action)
		{
			if(_action != null && OnClickEvent.Contains(_action))
			{
				OnClickEvent.Remove(_action);
			}
		}

		private void Press()
		{
			if(!this.image.IsActive())
			{
				return;
			}
			for(int i = 0; i < OnClickEvent.Count; i++)
			{
				System.Action<EmoticonUIView> listener = OnClickEvent[i];
				if(listener != null)
				{
					listener(this);
				}
			}
		}

		private IEnumerator PlayAnimation()
		{
			// The frame is advanced before it is drawn, so the first sprite shown is the one after
			// currentFrame; at 10 frames per second each step waits 0.1 seconds.
			while(this.isAutoPlay && this.IsPlaying)
			{
				this.CurrentFrame++;
				this.image.sprite = this.sprites[CurrentFrame];
				yield return new WaitForSeconds(1f / (float)this.framesPerSeconds);
			}
		}

		public void ChangePlaying(int _frame)
		{
			// Out-of-range frames are ignored; a valid one stops the loop and shows that sprite.
			if (_frame >= 0 && _frame < this.sprites.Count)
			{
				IsPlaying = false;
				this.image.sprite = this.sprites[ _frame ];
			} 
		}

		private void OnDestroy()
		{
			IsPlaying = false;
		}

		public void OnPointerClick(PointerEventData _eventData)
		{
			// Only the left button triggers listeners.
			if(_eventData.button != PointerEventData.InputButton.Left)
			{
				return;
			}

			Press();
		}
	}
}
