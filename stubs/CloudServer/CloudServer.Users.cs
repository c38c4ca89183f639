// Stands in for the game's cloud server (not part of this project): its user service. Accounts ("type:userId", as
// the library's LinkedAccountInfo sends them) belong to numbered users; signing in opens a session, a string of
// digits. Tokens are not checked (there is no sign-in provider to check them with). Replies:
// {"code":<GCRetCode>,"msg":<text>,"data":{...}}.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

public partial class CloudServer
{
	private const int OK = 0, DUPLICATE_REQUEST = 111, NOT_AUTHORISED = -403, NOT_FOUND = -404, TOKEN_INVALID = -499;

	private readonly Dictionary<string, uint> _Accounts = new Dictionary<string, uint>();
	private readonly Dictionary<uint, string> _UserNames = new Dictionary<uint, string>();
	private readonly Dictionary<string, uint> _Sessions = new Dictionary<string, uint>();
	private readonly Random _Random = new Random();
	private uint _LastUserID = 0;

	private string HandleUser(ushort msgID, uint userID, JObject message)
	{
		string account = (string)message["type"] + ":" + (string)message["userId"];
		uint sessionUser = SessionUser(message);
		switch (msgID)
		{
			case 1: // create
				if (_Accounts.ContainsKey(account))
					return UserReply(DUPLICATE_REQUEST, "User already exists.");
				return UserReply(OK, "Ok", new JObject { ["uid"] = NewUser(account) });
			case 3: // create or authenticate
				if (!_Accounts.ContainsKey(account))
					NewUser(account);
				goto case 2;
			case 2: // authenticate
				if (!_Accounts.TryGetValue(account, out uint user))
					return UserReply(NOT_FOUND, "User does not exist.");
				string session = _Random.Next(100000000, 1000000000).ToString();
				_Sessions[session] = user;
				return UserReply(OK, "Ok", new JObject { ["uid"] = user, ["sess"] = session });
			case 4: // delete the user the account belongs to
				if (!_Accounts.TryGetValue(account, out user) || user != userID)
					return UserReply(NOT_AUTHORISED, "Not authorised to delete user.");
				foreach (string key in _Accounts.Where(a => a.Value == user).Select(a => a.Key).ToList())
					_Accounts.Remove(key);
				foreach (string key in _Sessions.Where(s => s.Value == user).Select(s => s.Key).ToList())
					_Sessions.Remove(key);
				_UserNames.Remove(user);
				return UserReply(OK, "Ok");
			case 5: // link
				if (!_UserNames.ContainsKey(userID))
					return UserReply(NOT_AUTHORISED, "Not signed-in.");
				if (_Accounts.ContainsKey(account))
					return UserReply(DUPLICATE_REQUEST, "Account already linked.");
				_Accounts[account] = userID;
				return UserReply(OK, "Ok");
			case 6: // unlink
				if (!_Accounts.TryGetValue(account, out user) || user != userID)
					return UserReply(NOT_FOUND, "Account not linked.");
				_Accounts.Remove(account);
				return UserReply(OK, "Ok");
		}
		if (sessionUser == 0 && msgID <= 10)
			return UserReply(TOKEN_INVALID, "Invalid session.");
		switch (msgID)
		{
			case 7: // set user name
				_UserNames[sessionUser] = (string)message["u"];
				return UserReply(OK, "Ok");
			case 8: // get user name
				return UserReply(OK, "Ok", new JObject { ["u"] = _UserNames[sessionUser] });
			case 9: // query session
			case 10: // refresh session
				return UserReply(OK, "Ok");
		}
		return null;
	}

	private uint NewUser(string account)
	{
		_Accounts[account] = ++_LastUserID;
		_UserNames[_LastUserID] = null;
		return _LastUserID;
	}

	/// <summary>
	/// The user of the message's "_sess" (sent as a string or a bare number), 0 for none.
	/// </summary>
	private uint SessionUser(JObject message)
	{
		string session = (string)message["_sess"];
		return session != null && _Sessions.TryGetValue(session, out uint user) ? user : 0;
	}

	private static string UserReply(int code, string msg, JObject data = null)
	{
		JObject reply = new JObject { ["code"] = code, ["msg"] = msg };
		if (data != null)
			reply["data"] = data;
		return ToText(reply);
	}
}
