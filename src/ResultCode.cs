namespace Saga
{
	/// <summary>
	/// State codes of replies. Replies carry them as int, so compare with a cast.
	/// </summary>
	public enum ResultCode
	{
		/// <summary>The request succeeded.</summary>
		OK = 1,
		/// <summary>The request succeeded.</summary>
		SUCCESS = 1,
		/// <summary>The player has too little mana for the request.</summary>
		INSUFFICIENT_MANA = 203,
	}
}
