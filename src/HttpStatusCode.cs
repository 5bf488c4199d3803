namespace Saga
{
	/// <summary>
	/// HTTP-style state codes that a reply can carry.
	/// </summary>
	public static class HttpStatusCode
	{
		/// <summary>The request was fine but there is nothing to report.</summary>
		public const int NO_CONTENT = 204;
	}
}
