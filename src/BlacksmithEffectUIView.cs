using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Saga
{
	/// <summary>
	/// Blacksmith result effect: the used materials go into the target, the kind of success is
	/// shown, then the level-up panel compares the equipment before and after. A tap skips each
	/// step; the panel also closes by itself, and then the finish callback runs.
	/// </summary>
	public class BlacksmithEffectUIView : MonoBehaviour
	{
		/// <summary>
		/// Kinds of result.
		/// </summary>
		public enum TYPE
		{
			ENHANCE_SUCCESS,
			ENHANCE_GREAT_SUCCESS,
			ENHANCE_ULTRA_SUCCESS,
			EVOLUTION,
		}

		/// <summary>Seconds of the material effect before the result.</summary>
		private const float EFFECT_SECONDS = 1.0f;
		/// <summary>Seconds the result stays after the gauge has ended, unless tapped.</summary>
		private const float RESULT_SECONDS = 3.0f;

		[SerializeField] private Transform materialsRoot;
		[SerializeField] private Transform targetRoot;
		[SerializeField] private GameObject goEnhanceSuccess;
		[SerializeField] private GameObject goEnhanceGreatSuccess;
		[SerializeField] private GameObject goEnhanceUltraSuccess;
		[SerializeField] private GameObject goEvolution;
		[SerializeField] private GameObject[] goStars;
		[SerializeField] private Text textSuccessRate;
		[SerializeField] private EquipmentLevelUpUIView levelUpView;

		private TYPE type;
		private Action finishAction;
		private Action backgroundAction;
		private bool isTapped;
		private List<GameObject> icons = new List<GameObject>();

		/// <summary>
		/// Hides the effect and drops any pending action.
		/// </summary>
		public void Reset()
		{
			this.StopAllCoroutines();
			this.ClearIcons();
			this.finishAction = null;
			this.backgroundAction = null;
			this.levelUpView.Hide();
			this.gameObject.SetActive(false);
		}

		/// <summary>
		/// _action runs while the effect covers the screen, once the result is shown.
		/// </summary>
		public void SetBackgroundAction(Action _action)
		{
			this.backgroundAction = _action;
		}

		/// <summary>
		/// Plays the effect of _type for _before becoming _after with the materials of master ids
		/// _materialEquipmentIds. _successRate is the exp rate in percent (100 is normal) and
		/// _star the star count reached; _finishAction runs when the effect closes.
		/// </summary>
		public void Show(Equipment _before, Equipment _after, List<int> _materialEquipmentIds, TYPE _type, Action _finishAction, int _successRate, int _star)
		{
			this.StopAllCoroutines();
			this.ClearIcons();
			this.type = _type;
			this.finishAction = _finishAction;
			this.gameObject.SetActive(true);

			this.goEnhanceSuccess.SetActive(false);
			this.goEnhanceGreatSuccess.SetActive(false);
			this.goEnhanceUltraSuccess.SetActive(false);
			this.goEvolution.SetActive(false);
			for (int i = 0; i < this.goStars.Length; i++)
			{
				this.goStars[i].SetActive(i < _star);
			}
			this.textSuccessRate.text = (_successRate > 100) ? _successRate + "%" : string.Empty;

			EquipmentIcon target = EquipmentHelper.CreateIcon(_after, EquipmentIcon.DefineParts.SIMPLE_ICON, false);
			target.transform.SetParent(this.targetRoot, false);
			this.icons.Add(target.gameObject);
			foreach (int equipmentId in _materialEquipmentIds)
			{
				EquipmentIcon material = EquipmentHelper.CreateIcon(equipmentId, EquipmentIcon.DefineParts.SIMPLE_ICON, false);
				material.transform.SetParent(this.materialsRoot, false);
				this.icons.Add(material.gameObject);
			}

			// The effect covers the screen from here on, so the loading overlay of the request
			// goes away.
			LoadingManager.Instance.HideLoading();

			this.StartCoroutine(this.ShowCoroutine(_before, _after, _successRate / 100f));
		}

		/// <summary>
		/// Tap on the effect: skips the running step.
		/// </summary>
		public void OnTap()
		{
			this.isTapped = true;
		}

		private IEnumerator ShowCoroutine(Equipment _before, Equipment _after, float _expRate)
		{
			yield return this.StartCoroutine(this.WaitSecondsOrTap(EFFECT_SECONDS));

			switch (this.type)
			{
				case TYPE.ENHANCE_SUCCESS:
					this.goEnhanceSuccess.SetActive(true);
					break;
				case TYPE.ENHANCE_GREAT_SUCCESS:
					this.goEnhanceGreatSuccess.SetActive(true);
					break;
				case TYPE.ENHANCE_ULTRA_SUCCESS:
					this.goEnhanceUltraSuccess.SetActive(true);
					break;
				case TYPE.EVOLUTION:
					this.goEvolution.SetActive(true);
					break;
			}
			SoundPlayer.Instance.PlaySE(SoundPlayer.SE.LEVELUP_SE03);

			if (this.backgroundAction != null)
			{
				Action action = this.backgroundAction;
				this.backgroundAction = null;
				action();
			}

			this.levelUpView.Initialize(_before, _after, this.type, _expRate);
			this.levelUpView.Show();

			// The first tap ends the gauge at once; once it has ended a tap closes the result.
			float time = 0f;
			this.isTapped = false;
			while (time < RESULT_SECONDS)
			{
				if (this.isTapped)
				{
					this.isTapped = false;
					if (!this.levelUpView.SkipAnimationEnd(this.type))
					{
						break;
					}
					time = 0f;
				}
				time += Time.deltaTime;
				yield return null;
			}
			this.levelUpView.SkipAnimationEnd(this.type);

			Action finish = this.finishAction;
			this.Reset();
			if (finish != null)
			{
				finish();
			}
		}

		private IEnumerator WaitSecondsOrTap(float _seconds)
		{
			this.isTapped = false;
			float time = 0f;
			while (!this.isTapped && time < _seconds)
			{
				time += Time.deltaTime;
				yield return null;
			}
			this.isTapped = false;
		}

		private void ClearIcons()
		{
			for (int i = 0; i < this.icons.Count; i++)
			{
				if (this.icons[i] != null)
				{
					Destroy(this.icons[i]);
				}
			}
			this.icons.Clear();
		}
	}
}
