// Stands in for the member sign-in service (the account-id site the client opens for OAuth): it
// is not rebuilt; a test plays the member who signs in on its page and gets the one-time code that
// the page hands back to the app.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace GameServer
{
	public sealed class MemberSignIn
	{
		private readonly Dictionary<string, string> codes = new Dictionary<string, string>();
		private readonly object gate = new object();

		/// <summary>The member signs in on the site: a new one-time authorization code for them.</summary>
		public string IssueCode(string _memberId)
		{
			string code = Convert.ToHexString(RandomNumberGenerator.GetBytes(8)).ToLowerInvariant();
			lock (this.gate) {
				this.codes[code] = _memberId;
			}
			return code;
		}

		/// <summary>The member of a code, once; null for an unknown or used code.</summary>
		public string Redeem(string _code)
		{
			lock (this.gate) {
				string memberId;
				if (_code == null || !this.codes.TryGetValue(_code, out memberId)) {
					return null;
				}
				this.codes.Remove(_code);
				return memberId;
			}
		}
	}

	/// <summary>Accounts linked to sign-in members (the data that moves to a new device).</summary>
	public sealed partial class Account
	{
		/// <summary>The sign-in member this account is linked to; null when not linked.</summary>
		public string MemberId { get; set; }

		/// <summary>A member whose code was redeemed (2101) but whose link is not registered yet (2103).</summary>
		public string PendingMemberId { get; set; }
	}
}
