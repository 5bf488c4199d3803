/*
 * Loops an Image through its sprites, advancing one step every interval seconds and wrapping back
 * to the first; with zero or one sprite it stays still.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
	public class FlipAnimation : MonoBehaviour
	{
		public List<Sprite> sprites = new List<Sprite>();
		public float interval;

		public int SpriteCount
		{
			get
			{
				return this.sprites.Count;
			}
		}

		protected float counter;
		protected int index;
		protected Image image;

		private void Awake()
		{
			this.image = this.GetComponent<Image>();
			// Starting the counter at interval makes the first Update advance at once, showing
			// sprites[1].
			this.counter = this.interval;
		}

		private void Update()
		{
			if (this.sprites.Count <= 1)
			{
				return;
			}

			this.counter += Time.deltaTime;

			if (this.counter >= this.interval)
			{
				// Resetting to 0 drops any overshoot, so slow frames stretch the cycle.
				this.counter = 0f;
				this.index++;

				if (this.index >= this.sprites.Count)
				{
					this.index = 0;
				}

				this.image.sprite = this.sprites[this.index];
			}
		}

		public virtual void AddSprite(Sprite _image)
		{
			this.sprites.Add(_image);

			if (this.sprites.Count <= 1)
			{
				// The first sprite added is shown at once, since Update does not cycle a single
				// sprite.
				this.image.sprite = _image;
			}
		}

		public virtual void RemoveSprite(Sprite _image)
		{
			this.sprites.Remove(_image);

			// Update stops cycling at one sprite, so the one left is shown now.
			if (this.sprites.Count == 1)
			{
				this.index = 0;
				this.image.sprite = this.sprites[0];
			}
		}

		public bool ContainsSprite(Sprite _image)
		{
			return this.sprites.Contains(_image);
		}
	}
}
