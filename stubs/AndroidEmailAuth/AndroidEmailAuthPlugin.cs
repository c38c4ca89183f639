// Stand-in for the Android e-mail sign-in plugin (AndroidEmailAuthPlugin: the Google accounts on the device and the
// one last used to sign in). There is no Android device here: Get() is null until a test or the host gives the
// debug accounts with SetDeviceAccounts; it never makes up an account.
using System.Collections.Generic;

public class AndroidEmailAuthPlugin
{
	private static AndroidEmailAuthPlugin _Instance;

	private readonly List<string> _Emails;
	private string _LastUsedAuthEmail;

	private AndroidEmailAuthPlugin(List<string> emails)
	{
		_Emails = emails;
	}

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

	/// <summary>The stand-in's control: the accounts of the device (null: no plugin, Get() is null).</summary>
	public static void SetDeviceAccounts(params string[] emails)
	{
		_Instance = emails == null ? null : new AndroidEmailAuthPlugin(new List<string>(emails));
	}
}
