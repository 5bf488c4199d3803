// Stands in for the member sign-in service (the account-id site the client opens for OAuth): its
// authorize page answers as a member who signs in would, sending the browser back to the app with a
// one-time code for that member; the game and auth servers redeem the code.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Web;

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

		/// <summary>
		/// The authorize page (.../oauth/authorize?...&amp;redirect_uri=...&amp;state=...) once _memberId
		/// signs in: the URL it redirects to, redirect_uri with a new code for the member and the
		/// state. Null for another page, or when nobody signs in (_memberId null).
		/// </summary>
		public string Authorize(string _url, string _memberId)
		{
			Uri uri;
			if (_memberId == null || !Uri.TryCreate(_url, UriKind.Absolute, out uri) || !uri.AbsolutePath.EndsWith("/oauth/authorize", StringComparison.Ordinal)) {
				return null;
			}
			System.Collections.Specialized.NameValueCollection query = HttpUtility.ParseQueryString(uri.Query);
			string redirect = query["redirect_uri"];
			if (string.IsNullOrEmpty(redirect)) {
				return null;
			}
			return redirect + (redirect.Contains('?') ? "&" : "?") + "code=" + this.IssueCode(_memberId) + "&state=" + Uri.EscapeDataString(query["state"] ?? string.Empty);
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
