/*
 * Offers to buy stamina with gems, or explains the purchase limit when LimitChecker reports it
 * reached. The caller calls Create and then SetContents, which caches the shop and player and
 * builds one of two layouts from Resources. The purchase layout shows the amount and price and
 * starts a once-per-second coroutine that counts down to the next stamina recovery. Buy opens a
 * gem recommendation popup when gems fall short; otherwise it charges through the shop and closes
 * once the shop's request finishes. The limit layout offers a close button and a jump to the quest
 * map.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
	public class ConfirmStaminaChargePopup : Popup
	{
		private StaminaShop staminaShop;
		private Player player;
		
		// ----------------------------------------------
		// publicメソッド

		public static ConfirmStaminaChargePopup Create() {
			ConfirmStaminaChargePopup popup = Create(600, 450, (GameObject _gameObject) => {
				return _gameObject.AddComponent<ConfirmStaminaChargePopup>();
			})
				as ConfirmStaminaChargePopup;
			return popup;
		}

		public void SetContents( StaminaShop _staminaShop )
		{
			staminaShop = _staminaShop;
			player = GameManager.GetPlayer();

			if ( !LimitChecker.IsStaminaLimit() ) {
				SetContentChargeStamina();
			} else {
				SetContentChargeLimit();
			}
		}

		// ----------------------------------------------
		// privateメソッド
		
		private void SetContentChargeStamina() {
			GameObject load = (GameObject)Instantiate(Resources.Load<GameObject>("UI/Popup/ConfirmStaminaCharge"));
			load.transform.SetParent(contents.transform, false);

			load.transform.Find("TextBody").GetComponent<Text>().text = string.Format(I18n.Instance.t("confirm_buy_stamina"), staminaShop.recoverStaminaNum);
			load.transform.Find("Consumed/Text").GetComponent<Text>().text = staminaShop.price.ToString();
			StartCoroutine(UpdateStaminaStatusText(load));
            load.transform.Find("ButtonCancel").GetComponent<Button>().onClick.AddListener(() => {
                Hide();
                SoundPlayer.Instance.PlayButtonCancel();
            });
			load.transform.Find("ButtonBuy").GetComponent<Button>().onClick.AddListener(() => {
				ChargeStamina();
				SoundPlayer.Instance.PlayButtonOK();
			});

			return;
		}

		private IEnumerator UpdateStaminaStatusText(GameObject content) {
			Text textAdditional = content.transform.Find("TextAdditional").GetComponent<Text>();

			// Starts at a full interval, which no modulo result can exceed, so the first pass
			// never adjusts stamina.
			int remainTime = GameManager.GetPlayer().staminaRecoverInterval;
			while(GameManager.GetPlayer().stamina < GameManager.GetPlayer().staminaMax) {
				// Seconds left until the next single recovery: the rounded-up time to full
				// recovery, modulo the interval. For example, with an interval of 300 and 1250
				// seconds to full, this is 50 and the text reads 00:50.
				int currentRemainTime = (int)(Math.Ceiling((GameManager.GetPlayer().staminaRecoverEndTime - TimeUtil.UtcNow).TotalSeconds) % GameManager.GetPlayer().staminaRecoverInterval);
				// A larger value than last time means the countdown wrapped and a point was
				// recovered, so stamina is recomputed from the time still needed. Continuing the
				// example, at 1199 seconds left this gives 299, diff is ceil(1199 / 300) = 4, and
				// stamina becomes max minus 4.
				if (currentRemainTime > remainTime) {
					int diff = (int)Math.Ceiling((float)Math.Ceiling((GameManager.GetPlayer().staminaRecoverEndTime - TimeUtil.UtcNow).TotalSeconds) / (float)GameManager.GetPlayer().staminaRecoverInterval);
					GameManager.GetPlayer().SetStamina(GameManager.GetPlayer().staminaMax - diff);
				}
				remainTime = currentRemainTime;
				
				string remainTimeString = string.Format( "{0:D2}", remainTime / 60 ) + ":" + string.Format( "{0:D2}", remainTime % 60 );
				textAdditional.text = string.Format( I18n.Instance.t("until_stamina_recovery"), remainTimeString );
				yield return new WaitForSeconds(1);
			}
			
			textAdditional.text = I18n.Instance.t("stamina_is_full");

		}


		private void SetContentChargeLimit() {
			GameObject load = (GameObject)Instantiate(Resources.Load<GameObject>("UI/Popup/ConfirmStaminaChargeLimit"));
			load.transform.SetParent(contents.transform, false);

			load.transform.Find("Buttons/ButtonOK").GetComponent<Button>().onClick.AddListener( () => {
				Hide();
                SoundPlayer.Instance.PlayButtonCancel();
            });

			load.transform.Find("Buttons/ButtonQuest").GetComponent<Button>().onClick.AddListener(() => {
                SceneManager.Instance.LoadScene(SceneManager.SceneId.QUEST_MAP);
                SoundPlayer.Instance.PlayButtonOK();
			});

			bool isViewQuest = false;

			load.transform.Find("TextBody").GetComponent<Text>().text = I18n.Instance.t("confirm_limit_stamina");
			load.transform.Find("TextAdditional").GetComponent<Text>().text = I18n.Instance.t("confirm_limit_stamina_detail");
			isViewQuest = true;

			load.transform.Find("Buttons/ButtonQuest").gameObject.SetActive(isViewQuest);
		}

		private void ChargeStamina() {
			// When gems fall short, a gem recommendation popup opens under this popup's parent and
			// this popup stays open.
			if (player.gem < staminaShop.price) {
				RecommendPopup recommendPopup = RecommendPopup.Show(600, 350);
				recommendPopup.SetContents(RecommendPopup.Type.GEM, null);
				recommendPopup.SetTransformParent(transform.parent);
			} else {
				StartCoroutine(ChargeStaminaProgress());
			}
		}

		private IEnumerator ChargeStaminaProgress() {
			LoadingManager.Instance.ShowLoading();

			staminaShop.ChargeStamina();
			// Polls once per frame until the shop clears its waiting flag; the popup then closes,
			// and the loading overlay is removed afterwards.
			while ( staminaShop.waiting ) {
				yield return null;
			}
			Hide();

			LoadingManager.Instance.HideLoading();
		}
	}
}
