// Stand-in for the "Suiro" native plug-in (vendor unknown) that the start scene gives its
// environment, locale and user to: nothing is sent; the values are recorded.
using System.Collections.Generic;

public class SuiroPlugin
{
	private static readonly SuiroPlugin instance = new SuiroPlugin();

	/// <summary>Every id given to sendUserInfo, in order.</summary>
	public readonly List<string> SentUserInfo = new List<string>();

	public static SuiroPlugin Instance
	{
		get { return instance; }
	}

	/// <summary>The value last given to setEnvProd (true: production).</summary>
	public bool EnvProd { get; private set; }

	/// <summary>The value last given to setLocale (null before).</summary>
	public string Locale { get; private set; }

	public void setEnvProd(bool _isProduction)
	{
		this.EnvProd = _isProduction;
	}

	public void setLocale(string _locale)
	{
		this.Locale = _locale;
	}

	public void sendUserInfo(string _userId)
	{
		this.SentUserInfo.Add(_userId);
	}
}
