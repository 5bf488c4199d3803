// The project's own light obfuscation for saved settings (EncryptedPlayerPrefs): a XOR with a fixed key, its own inverse.
namespace Saga
{
	/// <summary>
	/// XORs bytes with a fixed repeating key. Applying it twice gives the input back, so the same call
	/// encrypts and decrypts.
	/// </summary>
	public static class EncryptLight
	{
		private static readonly byte[] KEY = {
			0x5a, 0x13, 0xc7, 0x29, 0x8e, 0x61, 0xf4, 0x3b,
			0xa2, 0x0d, 0x76, 0xe9, 0x44, 0xb8, 0x1f, 0xd5,
		};

		public static byte[] encrypt(byte[] _data)
		{
			if (_data == null) {
				return null;
			}
			byte[] result = new byte[_data.Length];
			for (int i = 0; i < _data.Length; i++) {
				result[i] = (byte)(_data[i] ^ KEY[i % KEY.Length]);
			}
			return result;
		}
	}
}
