/*
 * Runs the party formation scene. Awake creates the notification handler. Start shows the
 * serialized formation, registers it as a listener and starts a coroutine that waits for the
 * formation to finish setting up before fading in the loading screen. Party holder packets are
 * forwarded to every registered packet handler.
 */
namespace Saga
{
	using UnityEngine;
	using System.Collections;
	using System.Collections.Generic;

	/// <summary>
	/// 編成シーンを表すクラスです
	/// </summary>
	public class PartyMain : SceneMainBase
	{
		[SerializeField]
		PartyFormation formation;

		#region construct

		/// <summary>
		/// コンストラクタです
		/// </summary>
		public PartyMain()
		{
		}

		/// <summary>
		/// 通知システムです
		/// </summary>
		public NotifyHandler notify { get; private set; }

		#endregion // construct

		#region implements

		/// <summary>
		/// チュートリアルの名前を返します
		/// </summary>
		public override string GetTutorialName()
		{
			return "party";
		}

		#endregion // implements

		/// <summary>
		/// 生成処理です
		/// </summary>
		protected override void Awake()
		{
			base.Awake();
			this.notify = new NotifyHandler();
		}

		/// <summary>
		/// 破棄される時の処理です
		/// </summary>
		public override void Dispose()
		{
			base.Dispose();
			// The formation is told about the scene change before the notification handler is
			// disposed.
			if (this.formation != null) this.formation.ChangeSceneAction();
			this.notify.Dispose();
			this.notify = null;
		}

		/// <summary>
		/// アンドロイドでの戻るボタンが呼ばれたときの処理です
		/// </summary>
		public override void PressBackButton()
		{
			// The formation handles the back press first, then the scene always goes home.
			if (this.formation != null) this.formation.PressBackButton();
			this.PressHomeButton();
		}


		private bool isInitialized = false;

		/// <summary>
		/// 開始前の処理です
		/// </summary>
		protected override void Start()
		{
			base.Start();
			this.formation.gameObject.SetActive(true);
			this.notify.AddListener(this.formation);
			// Started by name, so it can also be stopped by name.
			this.StartCoroutine("Initialize");
		}

		IEnumerator Initialize()
		{
			// 編成のインスタンス生成完了まで待機
			while (!this.formation.IsInitialized)
			{
				yield return null;
			}

			// Deactivating and reactivating fires OnDisable and OnEnable again on the formation's
			// components.
			this.formation.gameObject.SetActive(false);
			this.formation.gameObject.SetActive(true);

			// One frame passes before the 0.2 second fade-in starts.
			yield return null;

			// ロード画面のフェードイン
			LoadingManager.Instance.FadeIn(0.2f);
		}

		protected override void Update()
		{
			base.Update();
		}

		/// <summary>
		/// パーティーホルダー情報が更新された
		/// </summary>
		[PacketDispatch((int)MessageDefines.PartyHolderBind)]
		public PacketResult ReceiveReserveFixed(IMessage _msg)
		{
			// Each listener implementing IReceivePacketHandler gets the message; SUCCESS is
			// returned whatever they do.
			this.notify.Notify<IReceivePacketHandler>(_listener =>
			{
				_listener.NotifyReceivePacket(_msg);
			});

			return PacketResult.SUCCESS;
		}
	}
}
