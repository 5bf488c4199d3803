namespace Saga
{
	/// <summary>
	/// State codes of a reply as the holders read them: INITED is "no reply yet"; OK and TIMEOUT
	/// (a client-side time-out) are the common codes; the others are feature states the server
	/// answers with (a character quest whose time is over or whose character is done, a ranking
	/// that is being tallied).
	/// </summary>
	public enum ResponseState
	{
		INITED = 0,
		OK = 1,
		TIMEOUT = 3,
		TEN_MILI_CALC = 2007,
		QUEST_TIME_OUT = 2505,
		QUEST_END_CHARACTER = 2506,
	}
}
