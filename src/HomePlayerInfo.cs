/*
 * Shows the player's level, name, avatar and experience gauge on the home screen. Initialize waits
 * for game data and preloaded text, builds the avatar icon and fills every field once; the Change
 * methods do the updating and also serve as the implemented listener callbacks. Tapping the avatar
 * sends request 214, whose reply reaches ReceivePlayerProfile and opens the profile popup.
 * Registering with SceneManager lets Dispose unregister the packet handler.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Saga
{
	public class HomePlayerInfo : MonoBehaviour, System.IDisposable, NotifyHandler.INotifyListener, Player.IChangeSymbolListener, Player.IChangeExpListener
	{
		[SerializeField] private GameObject playerLevel = null;
		[SerializeField] private GameObject playerName = null;
		[SerializeField] private Transform trnAvatar = null;
		[SerializeField] private RectTransform gauge = null;
		private SessionBase.EventHandler packetDispatchHandler = null;
		private AvatarIcon avatarIcon = null;

		private Text playerLevelText;
		private Text playerNameText;

		private void Awake()
		{
			playerLevelText = playerLevel.GetComponent<Text>();
			playerNameText = playerName.GetComponent<Text>();
		}

		private void Start()
		{
			StartCoroutine("Initialize");
		}

		private IEnumerator Initialize()
		{
			// Player data and the preloaded text tables must be ready before the avatar and labels are built.
			while (!GameManager.Instance.IsInitializedGameData || !I18n.Instance.IsPreLoaded())
			{
				yield return null;
			}

			avatarIcon = AvatarHelper.CreateIcon(GameManager.GetPlayer(), ((_icon) =>
			{
				ShowPopupPlayerInformation();
			}));
			avatarIcon.transform.SetParent(trnAvatar, false);
			// The icon is scaled to 64 percent inside the avatar slot.
			avatarIcon.transform.localScale = Vector3.one * 0.64f;
			ChangeCurrentExp(GameManager.GetPlayer().currentExp);
			ChangeLevel(GameManager.GetPlayer().level);
			ChangePlayerName(GameManager.GetPlayer().name);
			ChangeIconId(GameManager.GetPlayer().iconId);
			ChangeIconFrameId(GameManager.GetPlayer().iconFrameId);

			SceneManager.Instance.SetDisposable(this);
		}

		public void ChangeCurrentExp(int _param)
		{
			int toNext = Mathf.Max(GameManager.GetPlayer().toNextExp(0), 0);
			// Gauge width is current exp over exp-to-next, clamped to at most 1 and 0 when either
			// is not positive; for example 50 of 200 gives 0.25, and 250 of 200 gives 1.
			gauge.localScale = new Vector2(System.Math.Min((0 < toNext && 0 < _param) ? (float)_param / toNext : 0.0f, 1.0f), 1.0f);
		}

		public void ChangeToNextExp(int _param)
		{
		}

		public void ChangeLevel(int _param)
		{
			playerLevelText.text = I18n.Instance.t("lv_with_param").Replace("{0}", _param.ToString());
		}

		public void ChangePlayerName(string _param)
		{
			playerNameText.text = _param;
		}

		public void ChangeIconId(int _param)
		{
			if (avatarIcon != null)
			{
				avatarIcon.SetFaceImage(_param);
			}
		}

		public void ChangeIconFrameId(int _param)
		{
			if (avatarIcon != null)
			{
				avatarIcon.SetFrameImage(_param);
			}
		}

		//プロフィールポップアップ立ち上げ
		public void ShowPopupPlayerInformation()
		{
			// The packet handler is created and registered only on the first tap and reused
			// afterwards.
			if (packetDispatchHandler == null)
			{
				packetDispatchHandler = Network.Instance.GetPacketHandler(this);
				Network.Instance.RegisterPacketHandler(packetDispatchHandler);
			}
			
			SoundPlayer.Instance.PlayButtonOK();
			LoadingManager.Instance.ShowLoading(1f);
			// The loading overlay stays up until ReceivePlayerProfile hides it.
			Network.Instance.GameServer.Send2(PacketMessage.Create(214, null, 30));
		}

		//プロフィールポップアップ立ち上げ
		[PacketDispatch(214)]
		public PacketResult ReceivePlayerProfile(IMessage _msg)
		{
			LoadingManager.Instance.HideLoading();

			if (!(_msg.IsStateOK))
			{
				// The overlay is already hidden, so a failed reply only reports the failure
				// result.
				return PacketResult.POPUP_FAILURE_SCENE_RELOAD;
			}

			PlayerInformationPopup popup = PlayerInformationPopup.Show();

			popup.SetContents(_msg.MessageData, base.transform.parent);
			// The popup is placed under the same parent as this info panel.
			popup.transform.SetParent(transform.parent, false);

			return PacketResult.SUCCESS;
		}

		//破棄時にハンドラから解除する
		public void Dispose()
		{
			Network.Instance.UnregisterPacketHandler(packetDispatchHandler);
		}
	}
}
