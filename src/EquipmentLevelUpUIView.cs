/*
 * Shows the result panel for one equipment item after a blacksmith action. For enhancement it
 * animates the experience gauge from the before item's rate to the after item's, raising the level
 * text and playing the level-up effect each time the gauge wraps; for evolution it shows the max
 * level before and after instead. Initialize stores both items, builds up to four parameter rows
 * from paramBase, and sets the skill and rate text. Update then drives the nested
 * ResultExpGaugeAnimation each frame until it ends, and SkipAnimationEnd can jump it straight to
 * the end.
 */
namespace Saga
{
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.UI;

	public class EquipmentLevelUpUIView : MonoBehaviour
	{
		#region SerializeFields

		/** レベル等の文字列. */
		[SerializeField]
		private Text textLevel;

		/** 次のレベルまでの文字列. */
		[SerializeField]
		private Text textExpRate;

		/** ゲージ長がレベルアップ分に応じて変化するため、横幅計算用. */
		[SerializeField]
		private RectTransform rectGauge;

		/** コピー用のパラメータ. */
		[SerializeField]
		private EquipmentLevelUpParamUIView paramBase;

		/** スキル名文字列. */
		[SerializeField]
		private Text textSkillName;

		/** スキルレベル文字列. */
		[SerializeField]
		private StyledText textSkillLevel;

		/** スキルレベルアップサイン. */
		[SerializeField]
		private GameObject goSkillLevelUp;

		/** レベルアップサイン. */
		[SerializeField]
		private GameObject goLevelUp;

		/** 強化用ルートブロック. */
		[SerializeField]
		private GameObject goForEnhance;

		/** 進化用ルートブロック. */
		[SerializeField]
		private GameObject goForEvolution;

		/** 進化のレベル上昇前. */
		[SerializeField]
		private Text textMaxLevelBefore;

		/** 進化のレベル上昇後. */
		[SerializeField]
		private Text textMaxLevelAfter;

		/** レートゲージ光エフェクト位置調整用. */
		[SerializeField]
		private Transform trnGaugeFlash;
		#endregion

		#region Fields

		/** マスクオリジナルサイズ. */
		private float maskGaugeWidthOriginal = 0;

		/// <summary>
		/// Saved by Initialize; EVOLUTION selects the max-level block and no gauge animation.
		/// </summary>
		private BlacksmithEffectUIView.TYPE type;

		/** レベルアップアニメ. */
		private Animator animLevelUp;

		/** Before. */
		private Equipment beforeEquipment;

		/** After. */
		private Equipment afterEquipment;

		/** 経験値獲得アニメ. */
		private ResultExpGaugeAnimation gaugeAnimation;

		/// <summary>
		/// Rows cloned from paramBase, destroyed and rebuilt on each Initialize.
		/// </summary>
		private List<EquipmentLevelUpParamUIView> levelUpParams = new List<EquipmentLevelUpParamUIView>();
		#endregion

		#region PUblic Method

		public bool SkipAnimationEnd( BlacksmithEffectUIView.TYPE _type )
		{
			// 進化時は常にスキップ済みとする
			if (_type == BlacksmithEffectUIView.TYPE.EVOLUTION)
			{
				return true;
			}
			// True after jumping a running gauge to its end; false when there is no animation or
			// it has already finished.
			return gaugeAnimation != null ? gaugeAnimation.SkipGauge() : false;
		}
		#endregion

		#region Private Methods

		/// <summary>
		/// 更新.
		/// </summary>
		private void Update()
		{
			// アニメーション中なら更新
			if (gaugeAnimation != null && !gaugeAnimation.end)
			{
				gaugeAnimation.update();
			}
		}

		/// <summary>
		/// 初期化.
		/// </summary>
		public void Initialize(Equipment _beforeEquipment, Equipment _afterEquipment, BlacksmithEffectUIView.TYPE _type, float _expRate = 1)
		{
			// The full width is captured only on the first call, while the field is still 0.
			// SetExpBar later shrinks rectGauge, so a later read would return the shrunken width.
			if (this.maskGaugeWidthOriginal == 0f)
			{
				maskGaugeWidthOriginal = rectGauge.rect.width;
			}

			// 種別によって表示を変更する
			this.type = _type;

			animLevelUp = GetComponent<Animator>();

			// セットアップ.
			this.beforeEquipment = _beforeEquipment;
			this.afterEquipment = _afterEquipment;

			// 非表示.
			goLevelUp.SetActive(false);

			if (this.type != BlacksmithEffectUIView.TYPE.EVOLUTION)
			{
				// 強化
				gaugeAnimation = new ResultExpGaugeAnimation();
				gaugeAnimation.Initialize(this);

				// The gauge starts at the before item's rate, and the animation then moves it
				// toward the after item's rate.
				float toWidthRate = this.beforeEquipment.levelUpGaugeRate;
				this.SetExpBar(toWidthRate);
				goForEnhance.SetActive(true);
				goForEvolution.SetActive(false);
			}
			else
			{
				// 進化
				gaugeAnimation = null;
				goForEnhance.SetActive(false);
				goForEvolution.SetActive(true);
				textMaxLevelBefore.text = this.beforeEquipment.maxLevel.ToString();
				textMaxLevelAfter.text = this.afterEquipment.maxLevel.ToString();

			}

			SetLevel(beforeEquipment.level);

			// RemoveAt followed by --i keeps i at 0, so every row is destroyed and the list is
			// emptied.
			for (var i = 0; i != levelUpParams.Count; ++i)
			{
				Destroy(levelUpParams[i].gameObject);
				levelUpParams.RemoveAt(i);
				--i;
			}

			// パラメータのコピーを作る
			paramBase.gameObject.SetActive(true);
			// Shows at most four rows, so keys beyond the fourth are not shown. The template is
			// activated only so that its clones start active, and it is hidden again afterwards.
			for (var i = 0; i < 4; ++i)
			{
				if (i < beforeEquipment.displayParameterKeys.Count)
				{
					EquipmentLevelUpParamUIView child = (EquipmentLevelUpParamUIView)Instantiate(paramBase);
					child.transform.SetParent(paramBase.transform.parent, false);
					child.Initialize(
						I18n.Instance.t(beforeEquipment.displayParameterKeys[i], string.Empty),
						beforeEquipment.GetDisplayParameter(i),
						afterEquipment.GetDisplayParameter(i)
					);
					levelUpParams.Add(child);
				}
			}
			paramBase.gameObject.SetActive(false);

			// スキルがあるかどうか
			if (afterEquipment.skillLevel != 0)
			{
				// A nonzero skill level on the after item means it has a skill; the level turns
				// red at maxSkillLevel and navy below it.
				textSkillName.text = afterEquipment.skill.skillName;
				textSkillLevel.text = afterEquipment.skillLevel.ToString();
				textSkillLevel.gameObject.SetActive(true);
				textSkillLevel.SetColor(afterEquipment.skillLevel == afterEquipment.maxSkillLevel ? StyledText.COLORS.RED : StyledText.COLORS.NAVY);
			}
			else
			{
				// The skill name is cleared and the level text is hidden; both are set again
				// when the panel is reused for an item with a skill.
				textSkillName.text = string.Empty;
				textSkillLevel.gameObject.SetActive(false);
			}

			// The skill level-up sign shows only when the after item's skill level is higher.
			goSkillLevelUp.SetActive(beforeEquipment.skillLevel < afterEquipment.skillLevel);

			// 経験値倍率表示.
			if (_expRate > 1)
			{
				// The multiplier line appears only for rates above 1, so the default of 1 hides
				// it.
				textExpRate.text =
					string.Format(
						I18n.Instance.t("equipment_exp_rate", "blacksmith"),
						_expRate
					);
				textExpRate.gameObject.SetActive(true);
			}
			else
			{
				textExpRate.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// レベルアップ演出.
		/// </summary>
		protected void ShowLevelUp()
		{
			goLevelUp.SetActive(true);
			// Uses the Animator fetched in Initialize, so this works only after Initialize.
			animLevelUp.SetTrigger("LevelUp");
		}

		/// <summary>
		/// ゲージセット.
		/// </summary>
		protected void SetExpBar(float _rate)
		{
			// The width scales with the rate, and the flash follows the gauge's end. For a
			// 200-wide gauge at rate 0.25, the width is 50 and the flash x is 50 - 100 = -50; the
			// flash runs from -100 at rate 0 to 100 at rate 1.
			rectGauge.sizeDelta = new Vector2(maskGaugeWidthOriginal * _rate, rectGauge.sizeDelta.y);
			trnGaugeFlash.localPosition = new Vector2(maskGaugeWidthOriginal * _rate - maskGaugeWidthOriginal / 2f, trnGaugeFlash.localPosition.y);
		}

		/// <summary>
		/// レベルテキストセット.
		/// </summary>
		protected void SetLevel(int _level)
		{
			// The level is written into the localized "lv_with_param" pattern with string.Format.
			textLevel.text = string.Format(I18n.Instance.t("lv_with_param", string.Empty), _level);
		}

		/// <summary>
		/// ゲージエフェクト表示切り替え.
		/// </summary>
		protected void EnableGaugeEffect(bool _bool)
		{
			// ゲージのキャップが表示されてないと動いてるように見えない.
			trnGaugeFlash.gameObject.SetActive(_bool);
		}

		/// <summary>
		/// 表示.
		/// </summary>
		public void Show()
		{
			transform.SetParent(transform.parent, false);
			gameObject.SetActive(true);
		}

		/// <summary>
		/// 非表示.
		/// </summary>
		public void Hide()
		{
			gameObject.SetActive(false);
		}
		#endregion

		#region private class

		/// <summary>
		/// ゲージアニメーションクラス.
		/// </summary>
		private class ResultExpGaugeAnimation
		{
			#region Fields

			private int currentLevel;

			/// <summary>
			/// Target rate within the final level, taken from the after item.
			/// </summary>
			private float toRate;

			private float rate;

			private float gaugeSpeed;

			private EquipmentLevelUpUIView uiView;
			#endregion

			#region Properties

			public bool end
			{
				get; private set;
			}
			#endregion

			#region Public Methods

			/// <summary>
			/// Reads beforeEquipment and afterEquipment, so the owning Initialize assigns them
			/// before calling this.
			/// </summary>
			public void Initialize(EquipmentLevelUpUIView _uiView)
			{
				uiView = _uiView;

				currentLevel = uiView.beforeEquipment.level;
				toRate = uiView.afterEquipment.levelUpGaugeRate;
				rate = uiView.beforeEquipment.levelUpGaugeRate;
				var levelDif = uiView.afterEquipment.level - uiView.beforeEquipment.level;

				// Gauge units per second; at 4/3, a full bar from 0 to 1 takes 0.75 seconds.
				gaugeSpeed = 4f / 3f;
			}

			public void update()
			{
				uiView.EnableGaugeEffect(true);
				rate += Time.deltaTime * gaugeSpeed;
				// Ends only once the final level is reached and the rate has met its target. The
				// rate is clamped to toRate so the bar stops exactly there.
				if (currentLevel == uiView.afterEquipment.level && rate >= toRate)
				{
					uiView.EnableGaugeEffect(false);
					rate = toRate;
					end = true;
				}
				else if (rate >= 1)
				{
					// The % 1 keeps the overshoot. From level 3 at 0.95, a step of 0.1 gives 1.05,
					// which becomes 0.05 at level 4, with the level-up effect, text and sound.
					rate = rate % 1;
					currentLevel++;
					uiView.ShowLevelUp();
					uiView.SetLevel(currentLevel);
					SoundPlayer.Instance.PlaySE(SoundPlayer.SE.LEVELUP_SE01);
				}
				uiView.SetExpBar(rate);
			}

			public bool SkipGauge()
			{
				// End時はスキップできない
				if (end)
				{
					// Returns false once ended, so a second skip reports that nothing was done.
					return false;
				}
				// 以下はスキップ動作
				uiView.EnableGaugeEffect(false);

				// レベルアップを通常より先に表示しないためにしておく
				if (currentLevel != uiView.afterEquipment.level)
				{
					uiView.ShowLevelUp();
				}

				// 念のため
				currentLevel = uiView.afterEquipment.level;
				rate = toRate;
				end = true;

				uiView.SetExpBar(rate);
				uiView.SetLevel(currentLevel);

				return true;
			}
			#endregion
		}
		#endregion
	}
}
