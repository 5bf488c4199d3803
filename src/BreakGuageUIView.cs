/*
 * Drives a break gauge slider that eases toward a target fill, along with a blink image and a
 * break effect found next to it. UpdateGuage sets the target. At zero or below it empties the
 * gauge at once and shows the blink and the effect; above zero it hides the blink and starts the
 * break-out coroutine, which plays the effect's closing animation and then hides it. Update moves
 * the slider a little each frame, while UpdateInstantly snaps it.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections;

namespace Saga{
	/// <summary>
	/// Break guage user interface view.
	/// </summary>
	public class BreakGuageUIView : MonoBehaviour {

		// ブレイクゲージ.
		private Slider guage;
		//点滅.
		private Image blink;
		// ブレイクアウトエフェクト.
		private GameObject breakEffect;

		// ブレイクアウトフラグ.
		private bool isBreakOut = false;
				
		/// <summary>
		/// Remaining wait before the slider starts easing; every setter shown resets it to zero.
		/// </summary>
		private float delay;
		private float toScale = 1.0f;


		/// <summary>
		/// Awake this instance.
		/// </summary>
		private void Awake(){
			guage = transform.Find("guage").GetComponent<Slider>();
			blink = transform.Find("blink").GetComponent<Image>();

			GameObject parent = transform.parent.gameObject;
			if(parent != null){
				breakEffect = parent.transform.Find("BreakUIef").gameObject;
				breakEffect.SetActive(false);
			}

			blink.gameObject.SetActive(false);
		}

		/// <summary>
		/// Update this instance.
		/// </summary>
		private void Update(){
			if(delay > 0.0f){
				delay = Mathf.Max(delay - Time.smoothDeltaTime, 0.0f);
			}else{
				// Moves by one fifth of the frame time per frame, so a full 0 to 1 sweep takes
				// about five seconds and 0.8 down to 0.5 about 1.5 seconds; Max and Min stop it
				// from overshooting toScale.
				if(guage.value > toScale){
					guage.value = Mathf.Max(guage.value - (Time.smoothDeltaTime / 5.0f), toScale);
				}else if(guage.value < toScale){
					guage.value = Mathf.Min(guage.value + (Time.smoothDeltaTime / 5.0f), toScale);
				}
			}
		}

		/// <summary>
		/// Blink the specified _interval.
		/// </summary>
		/// <param name="_interval">Interval.</param>
		private IEnumerator Blink(float _interval){

			// Each pass flips alpha between 0 and 1, so the image shows for one interval and hides
			// for the next.
			for(;;){
				float alpha = 1.0f;
				if(blink.color.a > 0.0f)	{
					alpha = 0.0f;
				}

				blink.color = new Color(blink.color.r, blink.color.g, blink.color.b, alpha);

				yield return new WaitForSeconds(_interval);
			}
		}

		/// <summary>
		/// Ex the attack.
		/// </summary>
		private IEnumerator BreakOut(){
			if(breakEffect.activeSelf){
				// ブレイクアウトアニメーション再生.
				breakEffect.GetComponent<Animator>().speed = 1.0f;
				breakEffect.GetComponent<Animator>().SetTrigger("OnBreakOut");

				yield return new WaitForSeconds(2.0f);
			}
			// ブレイクアウト.
			breakEffect.SetActive(false);
			isBreakOut = false;
		}

		/// <summary>
		/// Updates the guage.
		/// </summary>
		/// <param name="_max">Max.</param>
		/// <param name="_current">Current.</param>
		public void UpdateGuage(int _max, int _current){
			if(_current <= 0){
				// ブレイクしたら → なんかしらの演出.

				// ゲージを空にする.
				toScale = 0.0f;
				delay 	= 0.0f;
				guage.value = 0.0f;

				// 点滅する.
				blink.gameObject.SetActive(true);

				// ブレイクアウトエフェクト再生中なら再生速度を上げる.
				if(breakEffect.activeSelf){
					// A break-out that is still running is stopped by name, which works because it
					// was started by name, and the effect is switched back on just below.
					if(isBreakOut){
						StopCoroutine("BreakOut");
						breakEffect.SetActive(false);
						isBreakOut = false;
					}else{
						// Speed grows as the value drops: 0 gives 1.5 and -5 gives 2.0.
						breakEffect.GetComponent<Animator>().speed = 1.0f + ((5 - _current) / 10.0f);
					}
				}

				// ブレイクエフェクトを表示する.
				if(!breakEffect.activeSelf)	breakEffect.SetActive(true);

			}else{
				toScale = (float)_current / (float)_max;
				delay 	= 0.0f;

				blink.gameObject.SetActive(false);

				// ブレイクアウトエフェクト終了.
				if(breakEffect.activeSelf && !isBreakOut){
					isBreakOut = true;
					StartCoroutine("BreakOut");
				}
			}
		}


		/// <summary>
		/// Updates the instantly.
		/// </summary>
		/// <param name="_max">Max.</param>
		/// <param name="_current">Current.</param>
		public void UpdateInstantly(int _max, int _current){
			float rate = (float)_current / (float)_max;

			toScale = rate;
			delay 	= 0.0f;
			guage.value = rate;
		}

	}
}
