// The project's own exception for a missing or wrong cipher key (thrown by RC4 and RSAUtils, caught in Authentication).
using System;

namespace Saga
{
	/// <summary>
	/// Thrown when data cannot be decrypted because the key is not set, or is not the key the data
	/// was encrypted with.
	/// </summary>
	public class KeyNotException : Exception
	{
		public KeyNotException(string _message) : base(_message)
		{
		}
	}
}
