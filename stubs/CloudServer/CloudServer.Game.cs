// Stands in for the game's cloud server (not part of this project): its game service, which answers the game's own
// messages (header destination 4, message id = CloudGameMessage.Type) for the signed-in user of the message's "_sess",
// from what it keeps in memory: each user's save, the defense reports and rewards waiting for the user, the gameplay
// events received, and how long the user's base is busy (attacked by another player). Tests and the host set that
// state up with the public methods below. Replies: {"code":<GCRetCode>,"msg":<text>,"data":...,"time":<unix seconds>}.
//   1 PostAuth {"ver":[major,minor,build,revision]} -> {clientPermitted, gamePermitted, waitTime, dhistory:[...]}
//   2 SAVEGAME_READ -> the save ({} for a new user)   3 SAVEGAME_WRITE {changed keys} -> merged into the save
//   4 SAVEGAME_LINK {save} -> replaces the save        5 ClaimReward {"_UniqueId"} -> {"_UniqueId"}, or -404
//   6 GameEvents [events] -> {}                        7 LEADERBOARD_ENTRIES -> [entries of the board GlobalVictoryPoints]
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

public partial class CloudServer
{
	private const string VICTORY_POINTS_BOARD = "GlobalVictoryPoints";

	private Version _MinimumClientVersion = new Version(0, 0, 0, 0);
	private readonly Dictionary<uint, JObject> _Saves = new Dictionary<uint, JObject>();
	private readonly Dictionary<uint, JArray> _DefenseHistory = new Dictionary<uint, JArray>();
	private readonly Dictionary<uint, List<string>> _Rewards = new Dictionary<uint, List<string>>();
	private readonly Dictionary<uint, DateTime> _BaseBusyUntil = new Dictionary<uint, DateTime>();
	private readonly Dictionary<uint, JArray> _GameEvents = new Dictionary<uint, JArray>();

	//! Clients older than this are refused at post-authentication.
	public void SetMinimumClientVersion(Version version)
	{
		lock (_Lock)
			_MinimumClientVersion = version;
	}

	//! A defense of the user's base, reported (once) at the user's next post-authentication.
	public void AddDefenseReport(uint user, string attacker, bool victory, int lostCoins, int lostScrap)
	{
		lock (_Lock)
			History(user).Add(new JObject { ["attacker"] = attacker, ["victory"] = victory, ["lostCoins"] = lostCoins, ["lostScrap"] = lostScrap });
	}

	//! A reward the user may claim once.
	public void AddReward(uint user, string uniqueId)
	{
		lock (_Lock)
		{
			if (!_Rewards.ContainsKey(user))
				_Rewards[user] = new List<string>();
			_Rewards[user].Add(uniqueId);
		}
	}

	//! Another player is attacking the user's base for this long: the user may not play meanwhile.
	public void SetBaseBusy(uint user, int seconds)
	{
		lock (_Lock)
			_BaseBusyUntil[user] = DateTime.UtcNow.AddSeconds(seconds);
	}

	public JObject GetSave(uint user)
	{
		lock (_Lock)
			return _Saves.TryGetValue(user, out JObject save) ? (JObject)save.DeepClone() : null;
	}

	public JArray GetGameEvents(uint user)
	{
		lock (_Lock)
			return _GameEvents.TryGetValue(user, out JArray events) ? (JArray)events.DeepClone() : new JArray();
	}

	private string HandleGame(ushort msgID, JObject message)
	{
		uint user = SessionUser(message);
		if (user == 0)
			return GameReply(TOKEN_INVALID, "Invalid session.");

		JToken data = message["data"];
		switch (msgID)
		{
			case 1: // post-authentication
				Version version = new Version((int)data["ver"][0], (int)data["ver"][1], (int)data["ver"][2], (int)data["ver"][3]);
				double wait = _BaseBusyUntil.TryGetValue(user, out DateTime busyUntil) ? (busyUntil - DateTime.UtcNow).TotalSeconds : 0;
				JObject postAuth = new JObject
				{
					["clientPermitted"] = version >= _MinimumClientVersion,
					["gamePermitted"] = wait <= 0,
					["waitTime"] = (int)Math.Ceiling(Math.Max(wait, 0)),
					["dhistory"] = History(user),
				};
				if (wait <= 0)
					_DefenseHistory.Remove(user);
				return GameReply(OK, "Ok", postAuth);
			case 2: // save read
				return GameReply(OK, "Ok", _Saves.TryGetValue(user, out JObject save) ? save : new JObject());
			case 3: // save write: the keys changed since the last write
				if (!_Saves.ContainsKey(user))
					_Saves[user] = new JObject();
				_Saves[user].Merge(data, new JsonMergeSettings { MergeArrayHandling = MergeArrayHandling.Replace });
				return GameReply(OK, "Ok");
			case 4: // save link: the whole save
				_Saves[user] = (JObject)data;
				return GameReply(OK, "Ok");
			case 5: // claim a reward
				string uniqueId = (string)data["_UniqueId"];
				if (!_Rewards.TryGetValue(user, out List<string> rewards) || !rewards.Remove(uniqueId))
					return GameReply(NOT_FOUND, "No such reward.");
				return GameReply(OK, "Ok", new JObject { ["_UniqueId"] = uniqueId });
			case 6: // gameplay events
				if (!_GameEvents.ContainsKey(user))
					_GameEvents[user] = new JArray();
				foreach (JToken gameEvent in (JArray)data)
					_GameEvents[user].Add(gameEvent);
				return GameReply(OK, "Ok", new JObject());
			case 7: // leaderboard entries, best first
				Dictionary<ulong, ulong> scores = _Boards.TryGetValue(VICTORY_POINTS_BOARD, out Dictionary<ulong, ulong> board) ? board : new Dictionary<ulong, ulong>();
				JArray entries = new JArray(scores.OrderByDescending(s => s.Value).ThenBy(s => s.Key).Select((s, rank) => new JObject
				{
					["_UserID"] = s.Key.ToString(),
					["_UserName"] = _UserNames.TryGetValue((uint)s.Key, out string name) ? name : null,
					["_Rank"] = rank + 1,
					["_Score"] = s.Value,
					["_CommanderLevel"] = _Saves.TryGetValue((uint)s.Key, out JObject playerSave) ? (int?)playerSave.SelectToken("..CommanderLevel") ?? 0 : 0,
					["_IsMe"] = s.Key == user,
				}));
				return GameReply(OK, "Ok", entries);
		}
		return null;
	}

	private JArray History(uint user)
	{
		if (!_DefenseHistory.ContainsKey(user))
			_DefenseHistory[user] = new JArray();
		return _DefenseHistory[user];
	}

	private static string GameReply(int code, string msg, JToken data = null)
	{
		JObject reply = new JObject { ["code"] = code, ["msg"] = msg, ["time"] = (DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds };
		if (data != null)
			reply["data"] = data;
		return ToText(reply);
	}
}
