// Stands in for the auth server's side of the key exchange: RSA-OAEP (SHA-1) to the client's public key, and RC4 with the shared key.
using System;
using System.Security.Cryptography;
using System.Text;

namespace GameServer
{
	/// <summary>
	/// The server side of the login cipher. Each RC4 call starts a fresh key stream from the key, as the
	/// client's RC4 class does; RC4 fields travel as base64 of RC4 over UTF-8 text.
	/// </summary>
	public static class Cipher
	{
		/// <summary>The length of the shared RC4 key that 102 sends.</summary>
		public const int SHARED_KEY_BYTES = 16;

		public static byte[] NewSharedKey()
		{
			return RandomNumberGenerator.GetBytes(SHARED_KEY_BYTES);
		}

		/// <summary>Encrypts with a PEM public key ("BEGIN PUBLIC KEY" or "BEGIN RSA PUBLIC KEY"), RSA-OAEP with SHA-1.</summary>
		public static byte[] RsaEncrypt(string _publicKeyPem, byte[] _data)
		{
			using (RSA rsa = RSA.Create()) {
				rsa.ImportFromPem(_publicKeyPem);
				return rsa.Encrypt(_data, RSAEncryptionPadding.OaepSHA1);
			}
		}

		public static string Rc4EncryptToBase64(byte[] _key, string _text)
		{
			return Convert.ToBase64String(Rc4(_key, Encoding.UTF8.GetBytes(_text)));
		}

		public static string Rc4DecryptFromBase64(byte[] _key, string _base64)
		{
			return new UTF8Encoding(false, true).GetString(Rc4(_key, Convert.FromBase64String(_base64)));
		}

		public static byte[] Rc4(byte[] _key, byte[] _data)
		{
			if (_key == null || _key.Length == 0) {
				throw new InvalidOperationException("RC4 needs a key: no key exchange (102) on this session");
			}
			byte[] s = new byte[256];
			for (int i = 0; i < 256; i++) {
				s[i] = (byte)i;
			}
			int j = 0;
			for (int i = 0; i < 256; i++) {
				j = (j + s[i] + _key[i % _key.Length]) & 0xff;
				byte t = s[i];
				s[i] = s[j];
				s[j] = t;
			}
			byte[] result = new byte[_data.Length];
			int x = 0;
			int y = 0;
			for (int n = 0; n < _data.Length; n++) {
				x = (x + 1) & 0xff;
				y = (y + s[x]) & 0xff;
				byte t = s[x];
				s[x] = s[y];
				s[y] = t;
				result[n] = (byte)(_data[n] ^ s[(s[x] + s[y]) & 0xff]);
			}
			return result;
		}
	}
}
