// Stands in for the game server's crusade battles: start (1103) and end (1104). The crusade screen
// (no main class in the client) gives the battle its opponents; the server keeps the player's
// crusade progress, the stage a battle must be fought at, and checks the end against the clear key
// handed out at the start: 1103 sends the key RC4-encrypted with the session's shared key, 1104's
// payload comes encrypted with the key itself.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace GameServer
{
	internal static class CrusadeBattleHandlers
	{
		/// <summary>
		/// 1103 {progress} -> {enc_ck: base64(RC4(shared key, clear key))}; 2 unless progress is
		/// the stage the player is at.
		/// </summary>
		[Packet(1103)]
		private static Dictionary<string, object> CrusadeStart(Session _session, Dictionary<string, object> _request)
		{
			Player player = _session.Player;
			if (_request.GetInt("progress") != player.CrusadeProgress) {
				return QuestHandlers.Error(2, "the crusade is at stage " + player.CrusadeProgress);
			}
			player.CrusadeClearKey = Convert.ToHexString(RandomNumberGenerator.GetBytes(8)).ToLowerInvariant();
			return new Dictionary<string, object> { { "enc_ck", Cipher.Rc4EncryptToBase64(_session.Account.SharedKey, player.CrusadeClearKey) } };
		}

		/// <summary>
		/// 1104 {enc_data: base64(RC4(clear key, JSON {judge (1 won), player_damages,
		/// enermy_damages}))} -> {}: a win moves the crusade to its next stage; 2 without a battle
		/// or with a payload the key does not open.
		/// </summary>
		[Packet(1104)]
		private static Dictionary<string, object> CrusadeEnd(Session _session, Dictionary<string, object> _request)
		{
			Player player = _session.Player;
			if (player.CrusadeClearKey == null) {
				return QuestHandlers.Error(2, "no crusade battle in progress");
			}
			Dictionary<string, object> data;
			try {
				data = Json.Parse(Cipher.Rc4DecryptFromBase64(Encoding.ASCII.GetBytes(player.CrusadeClearKey), _request.GetString("enc_data", string.Empty))) as Dictionary<string, object>;
			}
			catch (Exception) {
				data = null;
			}
			if (data == null || !data.ContainsKey("judge")) {
				return QuestHandlers.Error(2, "the crusade result does not open with its key");
			}
			player.CrusadeClearKey = null;
			if (data.GetInt("judge") == 1) {
				player.CrusadeProgress++;
			}
			return new Dictionary<string, object>();
		}
	}
}
