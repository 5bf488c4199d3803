// Stands in for the game server's link of an account to a member id (the member site's login
// hands the app a code through the app's URL scheme): 2102 check, 2101 token, 2103 register.
// There is no member site here: the code names the member id itself.
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	internal static class AccountLinkHandlers
	{
		/// <summary>States of the link packets' failures, one per packet.</summary>
		public const int STATE_BAD_CODE = 2101;
		public const int STATE_NOT_LINKED = 2102;
		public const int STATE_NO_TOKEN = 2103;

		private const string CODE_PREFIX = "code=";

		/// <summary>2102 {} -> state 1 when the account is linked to a member id, else 2102.</summary>
		[Packet(2102)]
		private static Dictionary<string, object> CheckToken(Session _session, Dictionary<string, object> _request)
		{
			return new Dictionary<string, object> { { "state_code", _session.Player.LinkedMemberId != null ? 1 : STATE_NOT_LINKED } };
		}

		/// <summary>
		/// 2101 {code: "code=MEMBER"} -> state 1 and the code is kept for 2103; 2101 when the code
		/// is empty or its member id is linked to another account.
		/// </summary>
		[Packet(2101)]
		private static Dictionary<string, object> GetToken(Session _session, Dictionary<string, object> _request)
		{
			string code = _request.GetString("code", string.Empty);
			string memberId = code.StartsWith(CODE_PREFIX) ? code.Substring(CODE_PREFIX.Length) : code;
			bool taken = _session.World.Accounts.Any(a => a.Player != _session.Player && a.Player.LinkedMemberId == memberId);
			if (memberId.Length == 0 || taken) {
				return new Dictionary<string, object> { { "state_code", STATE_BAD_CODE } };
			}
			_session.Player.PendingLinkCode = memberId;
			return new Dictionary<string, object>();
		}

		/// <summary>2103 {} -> state 1: the account is linked to the member id of 2101; 2103 without one.</summary>
		[Packet(2103)]
		private static Dictionary<string, object> RegistUser(Session _session, Dictionary<string, object> _request)
		{
			Player player = _session.Player;
			if (player.PendingLinkCode == null) {
				return new Dictionary<string, object> { { "state_code", STATE_NO_TOKEN } };
			}
			player.LinkedMemberId = player.PendingLinkCode;
			player.PendingLinkCode = null;
			return new Dictionary<string, object>();
		}
	}
}
