/*
 * Sets up the achievement screen. Awake starts an asset bundle load for the shared background and
 * a coroutine that starts a free stamina check, an achievement fetch and a text load. The
 * coroutine waits for all of these and for the base class's readyForStart, then builds the view,
 * starts the home BGM and fades in.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace Saga
{
	public class AchievementMain : SceneMainBase
	{
		private const string TEXT_FILE_NAME = "achievement";

		[SerializeField] AchievementUIView view;
		[SerializeField] Image background;

		public override string GetTutorialName()
		{
			return TEXT_FILE_NAME;
		}

		protected override void Awake()
		{
			base.Awake();

			string bgPath = "Additional/Images/Backgrounds/bg_common";
			Singleton<ResourceManager>.Instance.GetAssetBundle(bgPath, AssetType.SPRITE, false, (_res) => 
			{
				if (background != null)
				{
					background.sprite = Singleton<ResourceManager>.Instance.Fetch<Sprite>(bgPath);
					// Opaque white leaves the loaded sprite's colours unchanged.
					background.color = new Color(1f, 1f, 1f, 1f);
				}
		    }
			);

			StartCoroutine(Initialize());
		}

		private IEnumerator Initialize()
		{
			// フリースタミナのチェック
			var check = new GameMissionChecker();
			check.FreeStaminaCheckStart();

			GameManager.Instance.achievementHolder.GetAchievementFromServer();

			if (!I18n.Instance.IsLoaded(TEXT_FILE_NAME)) {
				I18n.Instance.Load(TEXT_FILE_NAME);
			}

			// Polled once per frame; the checker is disposed only after it reports completion.
			while (!check.IsCompleted || 
				   !GameManager.Instance.achievementHolder.IsInitializedAchievement() ||
				   !I18n.Instance.IsLoaded(TEXT_FILE_NAME) ||
				   readyForStart == false )
			{
				yield return null;
			}

			check.Dispose();

			yield return view.Initialize();

			SoundPlayer.Instance.SetBGM (SoundPlayer.BGM.HOME);

			LoadingManager.Instance.FadeIn (0.2f, false);
		}

		public override void Dispose()
		{
			base.Dispose();
		}

		public override void PressBackButton()
		{
			base.PressBackButton();
			SoundPlayer.Instance.PlayButtonCancel();
		}
	}
}
