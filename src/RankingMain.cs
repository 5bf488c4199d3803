/*
 * Runs the ranking scene. Awake loads the shared background sprite asynchronously and reads the
 * starting tab from the scene data. Initialize then waits until the scene base is ready and the
 * guild text table has loaded, builds the ranking view and fades the screen in.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Saga
{
    /// <summary>
    /// ランキングシーンのメインクラス
    /// </summary>
	public class RankingMain : SceneMainBase
	{
		[SerializeField] private RankingUIView view;
		[SerializeField] private Image background;

		public override string GetTutorialName()
		{
			return "ranking";
		}

		protected override void Awake()
		{
			base.Awake();

			string bgPath = "Additional/Images/Backgrounds/bg_common";
			Singleton<ResourceManager>.Instance.GetAssetBundle(bgPath, AssetType.SPRITE, false, (Object _res) =>
				{
					// The sprite arrives later, so the image may already be gone by then. Once the
					// sprite is in place, the color is set to opaque white.
					if (background != null)
					{
						background.sprite = Singleton<ResourceManager>.Instance.Fetch<Sprite>(bgPath);
						background.color = new Color(1f, 1f, 1f, 1f);
					}
				});

			var tabType = RankingUIView.TypeRankTabGroups.TOTAL_POWER;

			var dic = SceneManager.Instance.LoadSceneData(SceneManager.SceneId.RANKING) as Dictionary<string, object>;
            if (dic != null && dic.ContainsKey("tabType"))
            {
                // The tab is stored as an int under "tabType"; if it is absent, the total power
                // tab opens.
                tabType = (RankingUIView.TypeRankTabGroups)(int)dic["tabType"];
            }

			StartCoroutine(Initialize(tabType));
		}

		IEnumerator Initialize(RankingUIView.TypeRankTabGroups _tabType)
		{
			if (!I18n.Instance.IsLoaded("guild"))
				I18n.Instance.Load("guild");

			while (!readyForStart || !I18n.Instance.IsLoaded("guild"))
			{
				yield return null;
			}

			yield return view.Initialize(_tabType);
			LoadingManager.Instance.FadeIn();
		}

		public override void PressBackButton()
		{
			SoundPlayer.Instance.PlayButtonCancel();
			base.PressBackButton();
		}

		public override void Dispose()
		{
			base.Dispose();
		}
    }
}
