/*
 * Provides the socket lifecycle shared by the three sessions: Connect always disconnects first,
 * reads the stored account id and creates the socket, and subclasses then attach their events.
 * Handlers registered through RegisterEventHandler receive every message the subclass forwards.
 * For subclasses that use LinkSession, IsConnected needs both an open socket and a good packet 5
 * reply.
 */
using System;

namespace Saga
{
	public abstract class SessionBase : ISession
	{
		/// <summary>
		/// These values match the SERVER_TYPE field that the subclasses put in their synthetic
		/// close messages.
		/// </summary>
		public enum SERVER_TYPE
		{
			GAME = 1,
			CONNECT_BATTLE = 2,
			AUTH = 3,
		}

		protected SocketClient socket;
		protected bool isLinkSession = false;

		public delegate void EventHandler(IMessage _msg);
		protected EventHandler handler;

		protected string accountId = string.Empty;

		public SessionBase()
		{
		}

		private void NetworkConnectionErrorMessage()
		{
			MessageBox.Show(
				I18n.Instance.t("error_connection_back_title", Constant.TableName.ERROR),
				delegate(object _sender, MessageBoxConst.MsgBoxResult _result)
				{
					SceneManager.Instance.LoadScene(SceneManager.SceneId.START);
				}
			);
		}

		public virtual void Connect(string _url)
		{
			// Dispatches to the subclass override, so the subclass's cache and extra state are
			// cleared before every new connection.
			this.Disconnect();

			this.accountId = EncryptedPlayerPrefs.GetString(Constant.PlayerPrefsKeyName.ENC_ACCOUNT_ID, string.Empty);

			if (string.IsNullOrEmpty(_url)) {
				this.NetworkConnectionErrorMessage();
				return;
			}

			this.socket = new SocketClient(_url);

			if (this.socket == null) {
				this.NetworkConnectionErrorMessage();
			}
		}

		public virtual void Disconnect()
		{
			if (this.socket != null) {
				this.socket.Close();
			}
			this.socket = null;
			this.isLinkSession = false;
		}

		public virtual void Send(IMessage _msg)
		{
			if (this.socket == null) {
				return;
			}
			this.socket.Send(_msg);
		}

		public virtual void Send2(IMessage _msg)
		{
			if (this.socket == null) {
				return;
			}
			this.socket.Send2(_msg);
		}

		public virtual bool IsConnected()
		{
			if (this.socket != null) {
				// Both conditions must hold, so an open socket whose packet 5 reply has not
				// arrived, or failed, still counts as disconnected.
				return this.socket.IsConnected && this.isLinkSession;
			}
			return false;
		}

		public virtual void BackgroundPause(bool _isPause)
		{
			// Callers must make sure a socket exists; Network checks IsConnected first.
			this.socket.IsBackgroundPaused = _isPause;
		}

		public void RegisterEventHandler(EventHandler _handler)
		{
			this.handler += _handler;
		}

		public void UnregisterEventHandler(EventHandler _handler)
		{
			this.handler -= _handler;
		}

		public void LinkSession(IMessage _msg)
		{
			// Only packet 5 affects the link. A failed reply leaves isLinkSession false and raises
			// Network's IsLinkSessionFail.
			if (_msg.PacketType == 5) {
				if (_msg.IsStateOK) {
					this.isLinkSession = true;
				} else {
					Network.Instance.IsLinkSessionFail = true;
				}
			}
		}
	}
}
