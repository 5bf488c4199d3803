/*
 * Drives one gacha roll button. Initialize fills the labels from a GachaModel.Gacha and wires the
 * click to ConfirmRoll, whose callback is the roll action built by RollGacha. UpdateButton and
 * SetFreeTexts choose which free-roll texts and badge to show, and may start a CountDownTimer that
 * Update ticks until it ends. The roll action checks the balance and opens a recommendation popup
 * if it is short. Otherwise it locks the back key, shows loading, hands this button to GachaUIView
 * and sends packet 703.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using System;

namespace Saga
{
	public class GachaButton : MonoBehaviour
	{
		[SerializeField]
		public int buttonId;
		[SerializeField]
		private Text rollingCountText;
		[SerializeField]
		private Text contentAmount;
		[SerializeField]
		private Image contentImage;
		[SerializeField]
		private Text freeCountDownText;
		[SerializeField]
		private Text freeCountPerText;
		[SerializeField]
		private GameObject RollBadge;

		/// <summary>
		/// Filled once, on the first Initialize. A non-empty dictionary skips the loop, so later
		/// calls never re-add keys, which Add would reject as duplicates.
		/// </summary>
		private Dictionary<Text,string> defaultTexts = new Dictionary<Text, string>();

		/// <summary>
		/// Set only while a wait-for-free countdown runs. Update polls it every frame and clears it
		/// when it finishes.
		/// </summary>
		private CountDownTimer nextFreeRemainTimer = null;

		private Button buttonComponent = null;

		/// <summary>
		/// Public so other code can run the same roll. The click listener also calls through this
		/// field when clicked, so replacing it changes what a click does.
		/// </summary>
		public UnityAction onClickForRetry;

		private void Awake()
		{
			buttonComponent = GetComponent<Button>();
		}

		private void Update()
		{
			if( nextFreeRemainTimer != null )
			{
				// Dropping the timer makes this branch run once. The countdown hides and the
				// button switches to the free-chance text.
				if( nextFreeRemainTimer.IsFinished() )
				{
					nextFreeRemainTimer = null;

					freeCountDownText.gameObject.SetActive(false);

					contentAmount.text = I18n.Instance.t("free_chance", "gacha");
					freeCountPerText.gameObject.SetActive(true);
				}
				else
				{
					freeCountDownText.gameObject.SetActive(true);
					freeCountDownText.text = string.Format(I18n.Instance.t("free_count_down_text", "gacha"), nextFreeRemainTimer.FormatAjustHourMinSec(0));
					freeCountPerText.gameObject.SetActive(false);
				}
			}
		}

		public void Initialize(int _gachaCategoryId, GachaModel.Gacha _gacha)
		{
			//変化しない文言だけ最初期に保存する
			if( defaultTexts.Count == 0 )
			{
				foreach( var text in new Text[] { freeCountDownText, freeCountPerText } )
				{
					if( text == null ){ continue; }

					text.gameObject.SetActive( false );
					defaultTexts.Add( text, text.text );
				}
			}

			rollingCountText.text = string.Format( I18n.Instance.t("counter_text", "gacha"), _gacha.master.rollingCount );

			UpdateButton(_gacha);

			this.onClickForRetry = RollGacha( _gachaCategoryId, _gacha );

			// Clearing first stops repeated Initialize calls from stacking listeners, which would
			// fire several rolls per click.
			buttonComponent.onClick.RemoveAllListeners();
			buttonComponent.onClick.AddListener(() =>
			{
				ConfirmRoll(_gacha,() => { this.onClickForRetry(); });
			});
		}

		public void UpdateButton(GachaModel.Gacha _gacha)
		{
			if( _gacha.IsFree() )
			{
				SetFreeTexts(_gacha);
			}
			else
			{
				if( freeCountDownText ){ freeCountDownText.gameObject.SetActive(false); }
				if( freeCountPerText ){ freeCountPerText.gameObject.SetActive(false); }

				if (RollBadge)
				{
					RollBadge.SetActive(false);
				}

				// A paid state must not keep an old timer, or Update would later overwrite
				// contentAmount with the free text.
				nextFreeRemainTimer = null;
			}

			SetContentData( _gacha );
		}

		/// <summary>
		/// When freeCountDownText exists, the badge ends in the state set by the second block,
		/// because it runs last and overrides the first.
		/// </summary>
		private void SetFreeTexts(GachaModel.Gacha _gacha)
		{
			if ( freeCountPerText )
			{
				if( _gacha.IsLimitedFreeCount() )
				{
					//フリーの回数が決まっている場合はcounterを非表示
					freeCountPerText.gameObject.SetActive(false);
					if (RollBadge)
					{
						RollBadge.SetActive(false);
					}
				}
				else
				{
					freeCountPerText.gameObject.SetActive(true);
					freeCountPerText.text = GetFreeCountText( _gacha.master.contentType, _gacha.master.freeCount, _gacha.counter.freeCount );

					nextFreeRemainTimer = null;

					if (RollBadge)
					{
						RollBadge.SetActive(true);
					}
				}
			}

			if( freeCountDownText )
			{
				if( _gacha.IsWaitFree() )
				{
					nextFreeRemainTimer = new CountDownTimer( _gacha.counter.nextFreeRemainTime );
					freeCountDownText.gameObject.SetActive(true);

					if (RollBadge)
					{
						RollBadge.SetActive(false);
					}
				}
				else
				{
					freeCountDownText.gameObject.SetActive(false);
					nextFreeRemainTimer = null;

					if (RollBadge)
					{
						RollBadge.SetActive(true);
					}
				}
			}
		}

		/// <summary>
		/// For example, contentType 1 with masterCount 5 and freeCount 2 puts 3 and 5 into the mana
		/// text. Type 2 puts only 3 into its text. Any other type returns an empty string.
		/// </summary>
		private string GetFreeCountText( int _contentType, int masterCount, int freeCount )
		{
			var text = string.Empty;

			switch( _contentType )
			{
				case 1://resource_type:1 => mana
					text = I18n.Instance.t("free_count_per_text_mana", "gacha");
					text = string.Format(text, (masterCount - freeCount),masterCount );
					break;
				case 2://resource_type:2 => gem
					text = I18n.Instance.t("free_count_per_text", "gacha");
					text = string.Format(text, (masterCount - freeCount) );
					break;
			}

			return text;
		}

		private void SetContentData( GachaModel.Gacha _gacha )
		{
			if( _gacha.IsFree() && _gacha.IsRollableFree() )
			{
				contentAmount.text = I18n.Instance.t("free_chance", "gacha");
			}
			else
			{
				contentAmount.text = string.Format("{0:#,#}", _gacha.master.contentAmount );
			}

			var path = Utility.GetContentResourcePath( _gacha.master.contentType );
			// Only content types with a resource path change the icon. The sprite comes from the
			// Image on the loaded prefab.
			if( path != null )
			{
				var prefab = Resources.Load<GameObject>( path );
				contentImage.sprite = prefab.GetComponent<Image>().sprite;
			}
		}

		private UnityAction RollGacha( int _gachaCategoryId, GachaModel.Gacha _gacha )
		{
			return () =>//ガシャボタン
			{
				Transform UIRootTransform = GameObject.Find("UIRoot").transform;

				//不足していたらポップアップ出して返却
				if( ! ValidContentAmount( _gacha ) )
				{
					// Only types 2 and 1 get a popup. A short balance for any other type returns
					// silently.
					if( _gacha.master.contentType == 2 )//resource_type:2 => gem
					{
						var popup = RecommendPopup.Show();
						popup.SetContents(RecommendPopup.Type.GEM);
						popup.SetTransformParent(UIRootTransform);
					}
					if( _gacha.master.contentType == 1 )//resource_type:1 => mana
					{
						var popup = RecommendPopup.Show();
						popup.SetContents(RecommendPopup.Type.MANA);
						popup.SetTransformParent(UIRootTransform);
					}

					return;
				}

				// These steps run before the request is sent, so the locked back key, the loading
				// screen and the registration with GachaUIView are all in place first.
				SceneManager.Instance.EnableBackKeyEvent(false);
				LoadingManager.Instance.ShowLoading(1);
				UIRootTransform.GetComponent<GachaUIView>().ReadyGachaResult(this);
				Network.Instance.GameServer.Send2( PacketMessage.Create(
					703,
					new Dictionary<string,object>()
					{
						{"gacha_category_id",_gachaCategoryId},
						{"gacha_id",_gacha.gachaId},
						{"button_id",_gacha.buttonId},
					},
					30
				));
			};
		}

		public static bool ValidContentAmount( GachaModel.Gacha _gacha )
		{
			if( _gacha.IsFree() && _gacha.IsRollableFree() )
			{
				return true;
			}

			// For example, holding 300 against a price of 500 gives -200 and fails, while holding
			// exactly 500 passes.
			var contentAmount = Utility.GetPlayerContentAmount( _gacha.master.contentType, _gacha.master.contentId );

			if( contentAmount - _gacha.master.contentAmount < 0 )
			{
				return false;
			}
			else
			{
				return true;
			}
		}

		/// <summary>
		/// A rollable free state costs 0, which ConfirmRoll uses to pick the free confirm text.
		/// </summary>
		public static int GetContentPrice( GachaModel.Gacha _gacha )
		{
			if( _gacha.IsFree() && _gacha.IsRollableFree() )
			{
				return 0;
			}
			else
			{
				return _gacha.master.contentAmount;
			}
		}

		public static void ConfirmRoll( GachaModel.Gacha _gacha, Action _callback )
		{
			SoundPlayer.Instance.PlayButtonOK();

			int amount = GetContentPrice( _gacha );

			Transform UIRootTransform = GameObject.Find("UIRoot").transform;

// At the equipment limit, or when a non-free roll costs more than the balance, the callback runs
// at once without a confirm popup.
if (LimitChecker.IsEquipmentLimit())
{
	_callback();
}
			else
			if (
				(_gacha.master.contentType == 2 && amount > GameManager.GetPlayer().gem && !_gacha.IsRollableFree()) //ジュエル消費ガチャ
				||
				(_gacha.master.contentType == 1 && amount > GameManager.GetPlayer().mana && !_gacha.IsRollableFree())) //マナ消費ガチャ
			{
				_callback();
			}
			//ジュエル消費
			else
			if( _gacha.master.contentType == 2 )
			{
				var text = string.Empty;

				if( amount > 0 )
				{
					text = I18n.Instance.t("confirm_play_gacha", "gacha");
				}
				else
				{
					text = I18n.Instance.t("confirm_play_gacha_free", "gacha");
				}
				ConfirmUseResourcePopup.Show( 2, amount, text , UIRootTransform, () => { _callback(); } );
			}
			//マナ消費
			else
			if( _gacha.master.contentType == 1 )
			{
				var text = string.Empty;

				if( amount > 0 )
				{
					text = I18n.Instance.t("confirm_play_gacha_mana", "gacha");
				}
				else
				{
					text = I18n.Instance.t("confirm_play_gacha_free", "gacha");
				}
				ConfirmUseResourcePopup.Show( 1, amount, text, UIRootTransform, () => { _callback(); } );
			}
			else
			{
				// Content types other than 1 and 2 roll with no confirmation.
				_callback();
			}
		}
	}
}
