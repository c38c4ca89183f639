// Stands in for the game's cloud server (not part of this project): its kept state. KeepState(file) reads the users,
// accounts, game and user records, boards, saves, defense reports, rewards, gameplay events and daily quests from a
// plain JSON file (when there is one) and writes them to it after each request, so that they outlast the process, as
// the real server's database does. Sessions and the opponents found are not kept: each start signs in anew.
// Without KeepState (the tests) the state stays in memory only.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public partial class CloudServer
{
	private string _StateFile;

	//! Reads the state kept in the file (none: a new server) and writes it there after each request.
	public void KeepState(string file)
	{
		lock (_Lock)
		{
			_StateFile = file;
			if (!File.Exists(file))
				return;
			JObject state = ParseMessage(File.ReadAllText(file));
			JsonSerializer serializer = JsonSerializer.Create(new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
			foreach (KeyValuePair<string, object> part in StateParts())
				if (state[part.Key] is JObject value)
					using (JsonReader reader = value.CreateReader())
						serializer.Populate(reader, part.Value);
			_LastUserID = (uint?)state["lastUserID"] ?? 0;
		}
	}

	//! Called under _Lock.
	private void WriteState()
	{
		if (_StateFile == null)
			return;
		JObject state = JObject.FromObject(StateParts());
		state["lastUserID"] = _LastUserID;
		File.WriteAllText(_StateFile, state.ToString(Formatting.Indented));
	}

	//! The kept collections by their name in the file; game records are "<appID>:<key>", user records
	//! "<appID>:<user>:<key>", each value as the client stored it (its index array in front).
	private Dictionary<string, object> StateParts()
	{
		return new Dictionary<string, object>
		{
			["accounts"] = _Accounts, ["userNames"] = _UserNames, ["gameRecords"] = _GameRecords, ["userRecords"] = _UserRecords,
			["boardDescriptions"] = _BoardDescriptions, ["boards"] = _Boards, ["saves"] = _Saves, ["defenseHistory"] = _DefenseHistory,
			["rewards"] = _Rewards, ["baseBusyUntil"] = _BaseBusyUntil, ["gameEvents"] = _GameEvents, ["dailyQuests"] = _DailyQuests,
		};
	}
}
