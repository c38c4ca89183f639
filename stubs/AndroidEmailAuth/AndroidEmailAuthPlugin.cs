// Stand-in for the Android e-mail sign-in plugin (AndroidEmailAuthPlugin: the Google accounts on the device and the
// one last used to sign in). There is no Android device here: Get() is null; it never makes up an account.
using System.Collections.Generic;

public class AndroidEmailAuthPlugin
{
	private static AndroidEmailAuthPlugin _Instance;

	private readonly List<string> _Emails;
	private string _LastUsedAuthEmail;

	public static AndroidEmailAuthPlugin Get()
	{
		return _Instance;
	}

	public List<string> GetAllEmails()
	{
		return new List<string>(_Emails);
	}

	public string GetLastUsedAuthEmail()
	{
		return _LastUsedAuthEmail;
	}

	public void SetLastUsedAuthEmail(string email)
	{
		_LastUsedAuthEmail = email;
	}
}
