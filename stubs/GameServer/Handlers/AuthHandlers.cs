// Stands in for the auth server's login handshake: 105 version check, 101 hello, 102 key exchange, 103 information.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace GameServer
{
	/// <summary>
	/// The login handshake, as Authentication.cs drives it.
	/// </summary>
	internal static class AuthHandlers
	{
		/// <summary>The account id the client sends when it has none.</summary>
		private const string EMPTY_ACCOUNT_ID = "ffffffff-ffff-ffff-ffff-ffffffffffff";

		/// <summary>
		/// 105 {platform_id, version, debug_use_admin_assets} -> {res_addr, res_hash}, or 110 for a
		/// client version this server does not accept. No auth_addr: the client would reconnect.
		/// </summary>
		[Packet(105, ServerRole.Auth)]
		private static Dictionary<string, object> VersionCheck(Session _session, Dictionary<string, object> _request)
		{
			if (!_session.Settings.AcceptedClientVersions.Contains(_request.GetInt("version"))) {
				return new Dictionary<string, object> { { "state_code", 110 } };
			}
			return new Dictionary<string, object> {
				{ "res_addr", _session.Servers.ResourceUrl },
				{ "res_hash", _session.Servers.Bundles.ResHash },
			};
		}

		/// <summary>
		/// 101 {time_zone} -> {}. The time zone is kept for a first login, whose 103 has none.
		/// </summary>
		[Packet(101, ServerRole.Auth)]
		private static Dictionary<string, object> Hello(Session _session, Dictionary<string, object> _request)
		{
			_session.TimeZone = _request.GetString("time_zone", string.Empty);
			return new Dictionary<string, object>();
		}

		/// <summary>
		/// 102 {rsa_public_key: PEM} -> {shared_key: base64(RSA-OAEP-SHA1(K))} with a new random RC4 key K.
		/// </summary>
		[Packet(102, ServerRole.Auth)]
		private static Dictionary<string, object> KeyExchange(Session _session, Dictionary<string, object> _request)
		{
			string pem = _request.GetString("rsa_public_key");
			if (string.IsNullOrEmpty(pem)) {
				return new Dictionary<string, object> { { "state_code", 2 }, { "error", "no rsa_public_key" } };
			}
			byte[] sharedKey = Cipher.NewSharedKey();
			byte[] encrypted = Cipher.RsaEncrypt(pem, sharedKey);
			_session.SharedKey = sharedKey;
			return new Dictionary<string, object> {
				{ "shared_key", Convert.ToBase64String(encrypted) },
			};
		}

		/// <summary>
		/// 103 {__enc__: base64(RC4(K, JSON of account_id, hashcode, player_id, time_zone, device...))}
		/// -> {account_id, hashcode (both base64(RC4(K, value)), named in __enc__), player_id, time_zone,
		/// server_addr, server_port}. A known account id with its hashcode logs that account in; the
		/// empty id gets a new account; an id this server does not know, or a known id with a wrong
		/// hashcode, is refused (state 2: the client's log-in failure). The encrypted account id is what the client stores as
		/// enc_account_id and sends in packet 5, so it becomes the account's link token.
		/// </summary>
		[Packet(103, ServerRole.Auth)]
		private static Dictionary<string, object> Information(Session _session, Dictionary<string, object> _request)
		{
			ServerSettings settings = _session.Settings;
			if (settings.AuthStateCode != 1) {
				return ErrorAnswer(_session, settings.AuthStateCode);
			}

			string enc = _request.GetString("__enc__");
			if (_session.SharedKey == null || string.IsNullOrEmpty(enc)) {
				return new Dictionary<string, object> { { "state_code", 2 }, { "error", "no key exchange or no __enc__" } };
			}
			Dictionary<string, object> param = Json.Parse(Cipher.Rc4DecryptFromBase64(_session.SharedKey, enc)) as Dictionary<string, object>;
			if (param == null) {
				return new Dictionary<string, object> { { "state_code", 2 }, { "error", "__enc__ is not a JSON object" } };
			}

			string accountId = param.GetString("account_id", EMPTY_ACCOUNT_ID);
			string timeZone = param.GetString("time_zone", string.Empty);
			if (string.IsNullOrEmpty(timeZone)) {
				timeZone = _session.TimeZone;
			}

			bool isNew = accountId == EMPTY_ACCOUNT_ID || accountId.Length == 0;
			Account account = isNew ? null : _session.World.FindAccount(accountId);
			if (!isNew && account == null) {
				return new Dictionary<string, object> { { "state_code", 2 }, { "error", "unknown account" } };
			}
			if (account != null && account.Hashcode != param.GetString("hashcode", string.Empty)) {
				return new Dictionary<string, object> { { "state_code", 2 }, { "error", "wrong hashcode for this account" } };
			}
			if (account == null) {
				account = _session.World.CreateAccount(timeZone, settings.BeginnerTutorialUnfinished);
			}
			_session.Account = account;
			account.SharedKey = _session.SharedKey;

			string encAccountId = Cipher.Rc4EncryptToBase64(_session.SharedKey, account.AccountId);
			_session.World.AddLinkToken(encAccountId, account);

			return new Dictionary<string, object> {
				{ "account_id", encAccountId },
				{ "hashcode", Cipher.Rc4EncryptToBase64(_session.SharedKey, account.Hashcode) },
				{ "__enc__", new List<object> { "account_id", "hashcode" } },
				{ "player_id", account.Player.PlayerId },
				{ "time_zone", account.TimeZone },
				{ "server_addr", StandInServers.HOST },
				{ "server_port", _session.Servers.GamePort },
				{ "openfire_addr", StandInServers.HOST },
				{ "openfire_port", _session.Servers.ChatPort },
			};
		}

		/// <summary>
		/// The answer a test asked for: maintenance (19, 20) first pushes the maintenance notice (6)
		/// that StartMain shows; a temporary ban (111) says how long it lasts.
		/// </summary>
		private static Dictionary<string, object> ErrorAnswer(Session _session, int _stateCode)
		{
			Dictionary<string, object> reply = new Dictionary<string, object> { { "state_code", _stateCode } };
			if (_stateCode == 19 || _stateCode == 20) {
				string endDate = _session.Settings.MaintenanceEndDate
					?? DateTime.Now.AddHours(1).ToString("yyyy/MM/dd HH:mm", CultureInfo.InvariantCulture);
				_session.Push(new Dictionary<string, object> {
					{ "packet_type", 6 },
					{ "maintenance_mode", 1 },
					{ "local_maintenance_end_date", endDate },
				});
				reply["local_maintenance_end_date"] = endDate;
			}
			else if (_stateCode == 111) {
				reply["remain_limit_time"] = _session.Settings.BanRemainSeconds;
			}
			return reply;
		}
	}
}
