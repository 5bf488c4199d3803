/*
 * Builds and drives one player's panel in a connected battle: a name plate, an avatar icon, a
 * four-part life gauge and an emoticon balloon. Create instantiates the prefab and is the entry
 * point, because Initialize looks up every child by path and fills the gauge array and the balloon
 * reference that AddEmoticon, UpdateLife and SetLife then use. The local player gets the main name
 * plate, a 0.6 icon and a hidden life gauge, while other players get the alternate plate, a 0.5
 * icon and a shifted balloon. The emoticon animation follows the balloon view's pattern but peaks
 * at 1 and settles at 0.8.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
	public class PlayerUIView : MonoBehaviour
	{
		public string playerName = string.Empty;

		public int playerId;

		public int placement;

		/// <summary>
		/// Indices 0 to 3 hold the red, red effect, green and green effect bars, in the order
		/// Initialize fills them.
		/// </summary>
		private LifeGuageEffect[] lifeGuages;

		private int level = 1;

		private GameObject emoticonBalloon;

		private EmoticonUIView emoticonView;

		private Image emoticonImage;

		private Image balloonImage;

		/// <summary>
		/// The component is added when the loaded prefab lacks it, so Initialize always has a
		/// target.
		/// </summary>
		public static PlayerUIView Create(int _playerId, string _name, int _level, int _iconId, int _frameId, bool _isLocal, int _placement)
		{
			GameObject gameObject = Object.Instantiate(Resources.Load<GameObject>("ConnectBattle/PlayerUIView"));
			PlayerUIView playerUIView = gameObject.GetComponent<PlayerUIView>();
			if (playerUIView == null)
			{
				playerUIView = gameObject.AddComponent<PlayerUIView>();
			}
			playerUIView.Initialize(_playerId, _name, _level, _iconId, _frameId, _isLocal, _placement);
			return playerUIView;
		}

		private void Initialize(int _playerId, string _name, int _level, int _iconId, int _frameId, bool _isLocal, int _placement)
		{
			playerId = _playerId;
			placement = _placement;
			playerName = _name;
			if (_isLocal)
			{
				base.transform.Find("PlayerName/Text").GetComponent<StyledText>().text = playerName;
				base.transform.Find("PlayerName").gameObject.SetActive(true);
				base.transform.Find("OtherPlayerName").gameObject.SetActive(false);
				AvatarIcon avatarIcon = AvatarHelper.CreateIcon(_iconId, _frameId, 0, null, null);
				if (avatarIcon != null)
				{
					avatarIcon.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
					avatarIcon.transform.SetParent(base.transform.Find("IconEmitter").transform, false);
				}
			}
			else
			{
				base.transform.Find("OtherPlayerName/Text").GetComponent<StyledText>().text = playerName;
				base.transform.Find("OtherPlayerName").gameObject.SetActive(true);
				base.transform.Find("PlayerName").gameObject.SetActive(false);
				AvatarIcon avatarIcon2 = AvatarHelper.CreateIcon(_iconId, _frameId, 0, null, null);
				if (avatarIcon2 != null)
				{
					avatarIcon2.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
					avatarIcon2.transform.SetParent(base.transform.Find("IconEmitter").transform, false);
				}
			}
			// The gauges are looked up for the local player too, before their parent is hidden
			// just below, so the array is filled whatever the player type.
			lifeGuages = new LifeGuageEffect[4];
			lifeGuages[0] = base.transform.Find("OtherPlayerLife/ValueRed").GetComponent<LifeGuageEffect>();
			lifeGuages[1] = base.transform.Find("OtherPlayerLife/ValueRedEffect").GetComponent<LifeGuageEffect>();
			lifeGuages[2] = base.transform.Find("OtherPlayerLife/ValueGreen").GetComponent<LifeGuageEffect>();
			lifeGuages[3] = base.transform.Find("OtherPlayerLife/ValueGreenEffect").GetComponent<LifeGuageEffect>();
			if (_isLocal)
			{
				base.transform.Find("OtherPlayerLife").gameObject.SetActive(false);
			}
			emoticonBalloon = base.transform.Find("BalloonIcon").gameObject;
			if (!_isLocal)
			{
				// Non-local panels move the balloon to a fixed offset, and the local panel keeps
				// the prefab position.
				emoticonBalloon.transform.localPosition = new Vector3(130f, 12f, 0f);
			}
			emoticonBalloon.SetActive(false);
		}

		/// <summary>
		/// Any running animation is stopped and the previous emoticon is destroyed first, and
		/// passing null only clears the balloon.
		/// </summary>
		public void AddEmoticon(EmoticonUIView _view)
		{
			base.StopCoroutine("ShowEmoticon");
			emoticonBalloon.SetActive(false);
			if (emoticonView != null)
			{
				Object.Destroy(emoticonView.gameObject);
				emoticonView = null;
			}
			if (_view != null)
			{
				emoticonView = _view;
				emoticonBalloon.SetActive(true);
				emoticonImage = emoticonView.GetComponent<Image>();
				emoticonImage.color = new Color(1f, 1f, 1f, 0f);
				balloonImage = emoticonBalloon.GetComponent<Image>();
				balloonImage.color = new Color(1f, 1f, 1f, 0f);
				emoticonBalloon.transform.localScale = new Vector3(0f, 0f, 0f);
				_view.ImageRectTransform.SetParent(emoticonBalloon.transform, false);
				_view.ImageRectTransform.anchoredPosition = new Vector2(22f, -4f);
				_view.ImageRectTransform.eulerAngles = new Vector3(0f, 0f, 0f);
				base.StartCoroutine("ShowEmoticon");
			}
		}

		private IEnumerator ShowEmoticon()
		{
			float startTime = Time.time;
			Color alpha = new Color(0f, 0f, 0f, 0.2f);
			Vector3 scale = new Vector3(0.2f, 0.2f, 0.2f);
			while (Time.time - startTime < 0.1f)
			{
				emoticonImage.color += alpha;
				balloonImage.color += alpha;
				if (emoticonImage.color.a > 1f)
				{
					emoticonImage.color = new Color(1f, 1f, 1f, 1f);
					balloonImage.color = new Color(1f, 1f, 1f, 1f);
				}
				emoticonBalloon.transform.localScale += scale;
				// The pop caps at 1, and the second phase settles at 0.8, so this balloon rests
				// below its natural size.
				if (emoticonBalloon.transform.localScale.x > 1f)
				{
					emoticonBalloon.transform.localScale = new Vector3(1f, 1f, 1f);
				}
				yield return null;
			}
			startTime = Time.time;
			while (Time.time - startTime < 0.1f)
			{
				emoticonImage.color = new Color(1f, 1f, 1f, 1f);
				balloonImage.color = new Color(1f, 1f, 1f, 1f);
				emoticonBalloon.transform.localScale -= scale;
				if (emoticonBalloon.transform.localScale.x < 0.8f)
				{
					emoticonBalloon.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
				}
				yield return null;
			}
			yield return new WaitForSeconds(1.5f);
			startTime = Time.time;
			while (Time.time - startTime < 0.3f)
			{
				emoticonImage.color -= alpha;
				balloonImage.color -= alpha;
				if (emoticonImage.color.a < 0f)
				{
					emoticonImage.color = new Color(1f, 1f, 1f, 0f);
					balloonImage.color = new Color(1f, 1f, 1f, 0f);
				}
				yield return null;
			}
			emoticonBalloon.SetActive(false);
			if (emoticonView != null)
			{
				Object.Destroy(emoticonView.gameObject);
				emoticonView = null;
			}
		}

		/// <summary>
		/// The solid bars (0 and 2) get the plain ratio and the effect bars (1 and 3) get the same
		/// ratio with an extra 0.5 argument; for example, 30 of 120 life gives 0.25 on all four.
		/// Float division does not throw, so a _max of 0 yields NaN or infinity.
		/// </summary>
		public void UpdateLife(int _max, int _current)
		{
			float num = (float)_current / (float)_max;
			lifeGuages[0].SetScale(num);
			lifeGuages[2].SetScale(num);
			lifeGuages[1].SetScale(num, 0.5f);
			lifeGuages[3].SetScale(num, 0.5f);
		}

		/// <summary>
		/// Unlike UpdateLife, this also sets the fill amount on all four bars. At or below one
		/// fifth of max (integer division, so for max 120 that means current &lt;= 24), the red
		/// bars become fully transparent, the green bar opaque and the green effect 0.2 alpha;
		/// above that threshold the alphas are left as they are.
		/// </summary>
		public void SetLife(int _max, int _current)
		{
			float num = (float)_current / (float)_max;
			if (_current <= _max / 5)
			{
				Image component = lifeGuages[0].GetComponent<Image>();
				component.color = new Color(component.color.r, component.color.g, component.color.b, 0f);
				component = lifeGuages[1].GetComponent<Image>();
				component.color = new Color(component.color.r, component.color.g, component.color.b, 0f);
				component = lifeGuages[2].GetComponent<Image>();
				component.color = new Color(component.color.r, component.color.g, component.color.b, 1f);
				component = lifeGuages[3].GetComponent<Image>();
				component.color = new Color(component.color.r, component.color.g, component.color.b, 0.2f);
			}
			lifeGuages[0].SetScale(num);
			lifeGuages[0].SetFillAmount(num);
			lifeGuages[1].SetScale(num);
			lifeGuages[1].SetFillAmount(num);
			lifeGuages[2].SetScale(num);
			lifeGuages[2].SetFillAmount(num);
			lifeGuages[3].SetScale(num);
			lifeGuages[3].SetFillAmount(num);
		}
	}
}
