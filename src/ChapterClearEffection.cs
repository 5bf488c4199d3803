/*
 * Shows the chapter-clear effect on the quest map. A tap is ignored until effectionTime seconds
 * have passed since Start; after that the tap destroys the effect, moves the view to its next page
 * and re-enables the back key.
 */
using UnityEngine;

namespace Saga
{
	public class ChapterClearEffection : MonoBehaviour 
	{
		private QuestMapUIView view;				  // クエストマップビュー
		private float startedTime;					  // 開始時間
		[SerializeField] private float effectionTime = 2.0f;	  // 演出時間

		/// @cond
		void Start () 
		{
			startedTime = Time.timeSinceLevelLoad;
		}
		/// @endcond

		/// <summary>
		/// <para>チャプタークリア演出初期化</para>
		/// </summary>
		/// <param name="_view">画面更新クラス</param>
		public void Initialize(QuestMapUIView _view)
		{
			// This must be called before a tap gets past the time check, because OnClick then
			// calls view.GoToNextPage.
			view = _view;
		}

		/// <summary>
		/// <para>チャプタークリア演出タップ時処理</para>
		/// </summary>
		public void OnClick()
		{
			// 演出時間を経過していなければスキップ
			if(Time.timeSinceLevelLoad - startedTime < effectionTime)return;

			Destroy(gameObject);
			view.GoToNextPage();
			SceneManager.Instance.EnableBackKeyEvent(true);
		}

		/// <summary>
		/// <para>チャプタークリア効果音再生</para>
		/// </summary>
		public void PlayClearSE()
		{
			SoundPlayer.Instance.PlaySE(SoundPlayer.SE.LEVELUP_SE02, gameObject );
		}
	}
}
