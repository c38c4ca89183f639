// Stands in for the game's cloud server (not part of this project): its storage service. Game records are kept per
// application (the header's appID), user records per application and signed-in user, both as the client stored
// them (with its index array in front). Replies: {"ok":<value>} or {"err":<text>}; a missing record is the empty
// reply (a lone NUL).
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

public partial class CloudServer
{
	private readonly SortedDictionary<string, string> _GameRecords = new SortedDictionary<string, string>();
	private readonly Dictionary<string, string> _UserRecords = new Dictionary<string, string>();

	private string HandleStorage(ushort msgID, ushort app, JObject message)
	{
		string key = (string)message["key"];
		string gameKey = app + ":" + key;
		if (msgID == 769) // get game record: no sign-in needed
			return _GameRecords.TryGetValue(gameKey, out string value) ? StorageReply("ok", value) : "";

		uint user = SessionUser(message);
		if (user == 0)
			return StorageReply("err", "Not signed-in.");
		string userKey = app + ":" + user + ":" + key;
		switch (msgID)
		{
			case 772: // scan game records of the application, from "skip" on
				JArray records = new JArray(_GameRecords.Where(r => r.Key.StartsWith(app + ":")).Skip((int)message["skip"])
					.Select(r => new JObject { ["key"] = r.Key.Substring(r.Key.IndexOf(':') + 1), ["value"] = r.Value }));
				return ToText(new JObject { ["ok"] = records });
			case 785: // get user record
				return _UserRecords.TryGetValue(userKey, out string value) ? StorageReply("ok", value) : "";
			case 801: // set game record
				_GameRecords[gameKey] = (string)message["value"];
				return StorageReply("ok", true);
			case 802: // delete game record
				_GameRecords.Remove(gameKey);
				return StorageReply("ok", true);
			case 817: // set user record
				_UserRecords[userKey] = (string)message["value"];
				return StorageReply("ok", true);
			case 818: // delete user record
				_UserRecords.Remove(userKey);
				return StorageReply("ok", true);
		}
		return null;
	}

	private static string StorageReply(string name, JToken value)
	{
		return ToText(new JObject { [name] = value });
	}
}
