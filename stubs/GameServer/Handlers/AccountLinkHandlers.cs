// Stands in for the game and auth servers' account-id link: an account is linked to a member of
// the sign-in site (2101 code, 2103 register, 2102 check) and a new device takes the linked
// account over with a code (2104, on the auth server after the key exchange).
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	internal static class AccountLinkHandlers
	{
		/// <summary>State of a reply that names a code no member has (or an unlinked member).</summary>
		private const int NO_ACCOUNT = 2104;

		/// <summary>2101 {code} -> state 1 when the code is a member's; the member waits for 2103.</summary>
		[Packet(2101)]
		private static Dictionary<string, object> GetToken(Session _session, Dictionary<string, object> _request)
		{
			string memberId = _session.World.SignIn.Redeem(CodeOf(_request));
			if (memberId == null) {
				return new Dictionary<string, object> { { "state_code", NO_ACCOUNT } };
			}
			_session.Account.PendingMemberId = memberId;
			return new Dictionary<string, object>();
		}

		/// <summary>2103 {} -> links the member of 2101 to this account (a member has one account).</summary>
		[Packet(2103)]
		private static Dictionary<string, object> RegistUser(Session _session, Dictionary<string, object> _request)
		{
			Account account = _session.Account;
			if (account.PendingMemberId == null) {
				return new Dictionary<string, object> { { "state_code", 2 } };
			}
			foreach (Account other in _session.World.Accounts.Where(a => a.MemberId == account.PendingMemberId)) {
				other.MemberId = null;
			}
			account.MemberId = account.PendingMemberId;
			account.PendingMemberId = null;
			return new Dictionary<string, object>();
		}

		/// <summary>2102 {} -> state 1 when this account is linked to a member, else 2104.</summary>
		[Packet(2102)]
		private static Dictionary<string, object> CheckToken(Session _session, Dictionary<string, object> _request)
		{
			return _session.Account.MemberId != null
				? new Dictionary<string, object>()
				: new Dictionary<string, object> { { "state_code", NO_ACCOUNT } };
		}

		/// <summary>
		/// 2104 {code, device...} (auth, after 102) -> the account linked to the code's member:
		/// {account_id, hashcode (base64 of RC4 with the shared key), player_id, time_zone}; 2104
		/// when the code or the member has none.
		/// </summary>
		[Packet(2104, ServerRole.Auth)]
		private static Dictionary<string, object> SyncUser(Session _session, Dictionary<string, object> _request)
		{
			string memberId = _session.World.SignIn.Redeem(CodeOf(_request));
			Account account = memberId == null ? null : _session.World.Accounts.FirstOrDefault(a => a.MemberId == memberId);
			if (account == null || _session.SharedKey == null) {
				return new Dictionary<string, object> { { "state_code", NO_ACCOUNT } };
			}
			return new Dictionary<string, object> {
				{ "account_id", Cipher.Rc4EncryptToBase64(_session.SharedKey, account.AccountId) },
				{ "hashcode", Cipher.Rc4EncryptToBase64(_session.SharedKey, account.Hashcode) },
				{ "player_id", account.Player.PlayerId },
				{ "time_zone", account.TimeZone },
			};
		}

		/// <summary>The client sends the redirect's "code=..." part as it found it; the code is after '='.</summary>
		private static string CodeOf(Dictionary<string, object> _request)
		{
			string code = _request.GetString("code", string.Empty);
			int eq = code.IndexOf('=');
			return eq >= 0 ? code.Substring(eq + 1) : code;
		}
	}
}
