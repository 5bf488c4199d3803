// The project's own RSA key exchange helper: the client's key pair for the login handshake and the shared key it receives.
using System.Security.Cryptography;

namespace Saga
{
	/// <summary>
	/// Holds the client's RSA key pair (2048 bits) for the login key exchange, and the shared RC4 key
	/// that the auth server sends back encrypted with the public key (RSA-OAEP with SHA-1).
	/// </summary>
	public static class RSAUtils
	{
		private const int KEY_SIZE = 2048;

		/// <summary>
		/// The key pair, or null until CreatePublicAndPrivateKeyPair has made one.
		/// </summary>
		public static RSA RsaKeyPair { get; private set; }

		/// <summary>
		/// The public key as PEM ("BEGIN PUBLIC KEY", SubjectPublicKeyInfo), or null without a key pair.
		/// </summary>
		public static string PublicKeyPem { get; private set; }

		/// <summary>
		/// The RC4 key shared with the servers after the key exchange.
		/// </summary>
		public static byte[] SharedKey { get; set; }

		public static void ClearKeyPair()
		{
			RSA old = RsaKeyPair;
			RsaKeyPair = null;
			PublicKeyPem = null;
			if (old != null) {
				old.Dispose();
			}
		}

		/// <summary>
		/// Makes a new key pair. It completes before returning; callers that poll RsaKeyPair see it at once.
		/// </summary>
		public static void CreatePublicAndPrivateKeyPair()
		{
			RSA rsa = RSA.Create(KEY_SIZE);
			PublicKeyPem = rsa.ExportSubjectPublicKeyInfoPem();
			RsaKeyPair = rsa;
		}

		/// <summary>
		/// Decrypts data that was encrypted with the public key (RSA-OAEP, SHA-1).
		/// </summary>
		public static byte[] Decrypt(byte[] _data)
		{
			RSA rsa = RsaKeyPair;
			if (rsa == null) {
				throw new KeyNotException("RSAUtils: no key pair");
			}
			return rsa.Decrypt(_data, RSAEncryptionPadding.OaepSHA1);
		}
	}
}
