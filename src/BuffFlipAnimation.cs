/*
 * Cycles buff icons on an image and shows a percentage for the icon currently on screen. Values
 * are summed per sprite name. The same icon added twice appears once with the combined value, and
 * it leaves the cycle only when its total returns to zero.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

namespace Saga
{
	public class BuffFlipAnimation : FlipAnimation
	{
		Text text;

		public BattleConst.EffectParamsType effectParamsType;

		Dictionary<string, int> values = new Dictionary<string, int>();
	 
		public BuffFlipAnimation()
		{ 
			
		}
	
		void Awake()
		{
			image = GetComponent<Image>();
			text = GetComponentInChildren<Text>();
			// Starting the counter at the full interval makes the first cycling Update switch
			// sprites at once.
			counter = interval;
		}

		void Update()
		{
			// With one sprite or none there is nothing to cycle; the text for a lone sprite is set
			// by AddSprite or RemoveSprite instead.
			if (sprites.Count <= 1) return;
	 
			counter += Time.deltaTime;
	 
			if (counter >= interval)
			{
				counter = 0f;
				index++;

				if (index >= sprites.Count)
				{
					index = 0;
				}
	 
				image.sprite = sprites[index];

				if (values.ContainsKey(image.sprite.name))
				{
					text.gameObject.SetActive(true);

					DispString(values[image.sprite.name]);
				}
				else if (text != null)
				{
					text.gameObject.SetActive(false);
				}
			}
		}

		public void AddSprite(Sprite _image, int _value)
		{

			if (values.ContainsKey(_image.name))
			{
				values[_image.name] += _value;
			}
			else
			{	
				base.AddSprite(_image);
				values.Add(_image.name, _value);
			}

			// Update does not cycle a single entry, so its value is shown here.
			if (values.Count == 1)
			{
				DispString(values[_image.name]);
			}
		}


		public void RemoveSprite(Sprite _image, int _value)
		{

			if (values.ContainsKey(_image.name))
			{
				values[_image.name] -= _value;


				// The sprite leaves the cycle only when its total is exactly zero.
				if (values[_image.name] == 0)
				{
					base.RemoveSprite(_image);
					values.Remove(_image.name);

					if (values.Count == 1)
					{
						foreach (int remaining in values.Values)
						{
							DispString(remaining);
						}
					}
					else if (values.Count == 0)
					{
						text.text = string.Empty;
					}
				}
				else if (values.Count == 1)
				{
					DispString(values[_image.name]);
				}
			}
		}

		private void DispString(int _value)
		{
			// PASSIVE values are capped at 50 from above only, while TEMPORARY values are clamped
			// to -50..50. The minus sign is then dropped, so TEMPORARY -70 shows 50% and PASSIVE
			// -70 shows 70%.
			if( (effectParamsType == BattleConst.EffectParamsType.PASSIVE) && (_value > 50) )
			{
				_value = 50; 
			}

			if( (effectParamsType == BattleConst.EffectParamsType.TEMPORARY))
			{
				if( _value > 50 )
				{
					_value = 50;
				}
				else if ( _value < -50 )
				{
					_value = -50;
				}
			}

			text.text = _value.ToString().Replace("-", string.Empty) + "%";
		}
	}
}
