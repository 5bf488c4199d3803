// Stands in for the game server's session packets: 5 link session, 4 version check, 9 server time, 2301 tutorial progress.
using System;
using System.Collections.Generic;

namespace GameServer
{
	/// <summary>
	/// What the game server answers right after login.
	/// </summary>
	internal static class GameHandlers
	{
		/// <summary>
		/// 5 {account_id} -> state 1 when account_id is a link token the auth server handed out
		/// (the client's enc_account_id), else 11 (session failure).
		/// </summary>
		[Packet(5, ServerRole.Game | ServerRole.Battle)]
		private static Dictionary<string, object> LinkSession(Session _session, Dictionary<string, object> _request)
		{
			Account account = _session.World.FindByLinkToken(_request.GetString("account_id"));
			if (account == null) {
				return new Dictionary<string, object> { { "state_code", 11 }, { "error", "unknown account" } };
			}
			_session.Account = account;
			return new Dictionary<string, object>();
		}

		/// <summary>
		/// 4 {debug_use_admin_assets} -> {ver_master_version: [accepted client versions],
		/// ver_master_res_hash: [accepted res hashes]}, both native lists.
		/// </summary>
		[Packet(4)]
		private static Dictionary<string, object> CheckVersion(Session _session, Dictionary<string, object> _request)
		{
			List<object> versions = new List<object>();
			foreach (int version in _session.Settings.AcceptedClientVersions) {
				versions.Add(version);
			}
			List<object> hashes = new List<object>();
			if (_session.Settings.AcceptedResHashes != null) {
				hashes.AddRange(_session.Settings.AcceptedResHashes);
			}
			else {
				hashes.Add(_session.Servers.Bundles.ResHash);
			}
			return new Dictionary<string, object> {
				{ "ver_master_version", versions },
				{ "ver_master_res_hash", hashes },
			};
		}

		/// <summary>
		/// 9 {client_time_millis} -> {client_time_millis (echoed), server_time_millis (Unix ms, UTC)}.
		/// </summary>
		[Packet(9)]
		private static Dictionary<string, object> ServerTime(Session _session, Dictionary<string, object> _request)
		{
			return new Dictionary<string, object> {
				{ "client_time_millis", _request.GetLong("client_time_millis") },
				{ "server_time_millis", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() },
			};
		}

		/// <summary>
		/// 2301 {} -> {tutorials: {name: {version, step, phase}}} as a native map: the linked player's
		/// progress of every tutorial (phase 9999 = finished).
		/// </summary>
		[Packet(2301)]
		private static Dictionary<string, object> GetTutorialProgress(Session _session, Dictionary<string, object> _request)
		{
			if (_session.Player == null) {
				return new Dictionary<string, object> { { "state_code", 11 }, { "error", "no linked session" } };
			}
			Dictionary<string, object> tutorials = new Dictionary<string, object>();
			foreach (KeyValuePair<string, TutorialProgress> tutorial in _session.Player.Tutorials) {
				tutorials[tutorial.Key] = new Dictionary<string, object> {
					{ "version", tutorial.Value.Version },
					{ "step", tutorial.Value.Step },
					{ "phase", tutorial.Value.Phase },
				};
			}
			return new Dictionary<string, object> {
				{ "tutorials", tutorials },
			};
		}
	}
}
