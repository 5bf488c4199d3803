// The project's own RC4 stream cipher, used for the shared-key fields of the login and battle packets.
using System.Text;

namespace Saga
{
	/// <summary>
	/// RC4 stream cipher over UTF-8 text. Every Encrypt or Decrypt call starts a fresh key stream from
	/// the key, so one instance can encrypt or decrypt several independent fields.
	/// </summary>
	public class RC4
	{
		private static readonly Encoding strictUtf8 = new UTF8Encoding(false, true);

		private byte[] key;

		/// <summary>
		/// Sets the key (1 to 256 bytes). A null or empty key leaves the cipher without a key, and
		/// Encrypt and Decrypt then throw KeyNotException.
		/// </summary>
		public void SetKey(byte[] _key)
		{
			this.key = (_key == null || _key.Length == 0) ? null : (byte[])_key.Clone();
		}

		/// <summary>
		/// Encrypts the UTF-8 bytes of a text.
		/// </summary>
		public byte[] Encrypt(string _text)
		{
			return this.Apply(Encoding.UTF8.GetBytes(_text ?? string.Empty));
		}

		/// <summary>
		/// Decrypts to UTF-8 text. Bytes that are not valid UTF-8 after decryption mean the key is
		/// wrong, and throw KeyNotException.
		/// </summary>
		public string Decrypt(byte[] _data)
		{
			byte[] plain = this.Apply(_data ?? new byte[0]);
			try {
				return strictUtf8.GetString(plain);
			}
			catch (DecoderFallbackException) {
				throw new KeyNotException("RC4: the key does not decrypt this data");
			}
		}

		private byte[] Apply(byte[] _data)
		{
			if (this.key == null) {
				throw new KeyNotException("RC4: no key set");
			}

			// Key scheduling.
			byte[] s = new byte[256];
			for (int i = 0; i < 256; i++) {
				s[i] = (byte)i;
			}
			int j = 0;
			for (int i = 0; i < 256; i++) {
				j = (j + s[i] + this.key[i % this.key.Length]) & 0xff;
				byte t = s[i];
				s[i] = s[j];
				s[j] = t;
			}

			// Key stream, XORed over the data.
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
