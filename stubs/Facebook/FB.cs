// Stand-in for the Facebook Unity SDK's static entry point FB (the legacy global API). No network: initialising
// always succeeds, and a log-in signs in only the debug user that a test or the host gives with SetDebugUser;
// without one the log-in ends as cancelled. It never makes up an account.
public delegate void InitDelegate();

public delegate void FacebookDelegate(FBResult result);

public static class FB
{
	private static string _DebugUserId;
	private static string _DebugAccessToken;

	public static bool IsInitialized { get; private set; }
	public static bool IsLoggedIn { get; private set; }
	public static string UserId { get; private set; }
	public static string AccessToken { get; private set; }

	public static void Init(InitDelegate onInitComplete)
	{
		IsInitialized = true;
		if (onInitComplete != null) onInitComplete();
	}

	public static void Login(string scope, FacebookDelegate callback)
	{
		string error = null;
		if (!IsInitialized) error = "FB.Init has not been called";
		else if (_DebugUserId == null) error = "cancelled";
		if (error == null)
		{
			IsLoggedIn = true;
			UserId = _DebugUserId;
			AccessToken = _DebugAccessToken;
		}
		if (callback != null) callback(new FBResult(error));
	}

	public static void Logout()
	{
		IsLoggedIn = false;
		UserId = null;
		AccessToken = null;
	}

	/// <summary>The stand-in's control: the account the next log-in signs in (null: none). Signs out and forgets the SDK's initialisation.</summary>
	public static void SetDebugUser(string userId, string accessToken)
	{
		_DebugUserId = userId;
		_DebugAccessToken = accessToken;
		IsInitialized = false;
		Logout();
	}
}
