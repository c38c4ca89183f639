// Stands in for the game's cloud server (not part of this project): its game service, which answers the game's own
// messages (header destination 4, message id = CloudGameMessage.Type) for the signed-in user of the message's "_sess",
// from what it keeps in memory: each user's save, the defense reports and rewards waiting for the user, the gameplay
// events received, how long the user's base is busy (attacked by another player) and the user's daily quests. Tests
// and the host set that state up with the public methods below.
// Replies: {"code":<GCRetCode>,"msg":<text>,"data":...,"time":<unix seconds>}.
//   1 PostAuth {"ver":[major,minor,build,revision]} -> {clientPermitted, gamePermitted, waitTime, dhistory:[...], dailyQuests}
//   2 SAVEGAME_READ -> the save ({} for a new user)   3 SAVEGAME_WRITE {changed keys} -> merged into the save
//   4 SAVEGAME_LINK {save} -> replaces the save        5 ClaimReward {"_UniqueId"} -> {"_UniqueId"}, or -404
//   6 GameEvents [events] -> {dailyQuests}             7 LEADERBOARD_ENTRIES -> [entries of the board GlobalVictoryPoints]
// Daily quests: once the game's quest data is set (SetDailyQuestsData), each user gets a set a day (at the first post-
// authentication or events of the day): the quests of the pool open to the user's level (the events' "uLvl", else the
// saved CommanderLevel), in a random order, as many as the data gives a player. The events the quest types count move
// the quests on, and the claims ("dqClaimRew", "dqClaimFinRew", "dqDoubleFinRew") are kept; both replies carry the set.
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
	private readonly Dictionary<uint, JObject> _DailyQuests = new Dictionary<uint, JObject>();
	private JToken _DailyQuestsData;
	private int _DailyQuestsFinalRewardHC;

	//! The event that each daily quest type (the game's DailyQuestType, by number) counts.
	private static readonly Dictionary<string, int> _DailyQuestTypeOfEvent = new Dictionary<string, int>
	{
		["emplDest"] = 0, ["soldHeal"] = 1, ["covConst"] = 2, ["buildUp"] = 3, ["solHealBooA"] = 4, ["covConstBooA"] = 4,
		["solSkRet"] = 5, ["covSkRet"] = 5, ["commAbU"] = 6, ["missSucc"] = 7, ["mpComp"] = 8, ["defEdEnd"] = 9,
	};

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

	//! The game's daily quest data (its CloudDailyQuestsData as JSON: the quest pool, the reset time, the quests a
	//! player gets) and the hard currency of the final reward. Without it the server hands out no daily quests.
	public void SetDailyQuestsData(JObject cloudDailyQuestsData, int finalRewardHC)
	{
		lock (_Lock)
		{
			_DailyQuestsData = cloudDailyQuestsData["_Data"];
			_DailyQuestsFinalRewardHC = finalRewardHC;
		}
	}

	public JObject GetSave(uint user)
	{
		lock (_Lock)
			return _Saves.TryGetValue(user, out JObject save) ? (JObject)save.DeepClone() : null;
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
					["dailyQuests"] = DailyQuests(user, data),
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
				JObject dailyQuests = DailyQuests(user, data);
				foreach (JToken gameEvent in (JArray)data)
				{
					_GameEvents[user].Add(gameEvent);
					if (dailyQuests != null)
						CountDailyQuestEvent(dailyQuests, (string)gameEvent["gcEvN"], gameEvent["gcEvD"]);
				}
				return GameReply(OK, "Ok", new JObject { ["dailyQuests"] = dailyQuests });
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

	//! The user's daily quests of the current day, made at the first request of the day; null without quest data.
	private JObject DailyQuests(uint user, JToken request)
	{
		if (_DailyQuestsData == null)
			return null;
		int interval = (int)_DailyQuestsData["_DebugQuestsResetInterval"] > 0 ? (int)_DailyQuestsData["_DebugQuestsResetInterval"] : 86400;
		int resetTime = (int)_DailyQuestsData["_QuestsResetTime"];
		long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		long expireTime = ((now - resetTime) / interval + 1) * interval + resetTime;
		if (_DailyQuests.TryGetValue(user, out JObject quests) && (long)quests["expireTime"] == expireTime)
			return quests;

		int level = (int?)(request as JArray)?.First?["gcEvD"]?["uLvl"]
			?? (_Saves.TryGetValue(user, out JObject save) ? (int?)save.SelectToken("..CommanderLevel") : null) ?? 1;
		JArray pool = (JArray)_DailyQuestsData["_QuestPool"];
		Random random = new Random((int)(user ^ expireTime));
		IEnumerable<int> chosen = Enumerable.Range(0, pool.Count)
			.Where(i => (int)pool[i]["_LevelLimit"]["_MinValue"] <= level && level <= (int)pool[i]["_LevelLimit"]["_MaxValue"])
			.OrderBy(i => random.Next()).Take((int)_DailyQuestsData["_PlayerQuestCount"]);
		return _DailyQuests[user] = new JObject
		{
			["expireTime"] = expireTime,
			["finalRewardHC"] = _DailyQuestsFinalRewardHC,
			["claimedFinalRewardsMask"] = 0,
			["enabledDoubleFinalReward"] = false,
			["quests"] = new JArray(chosen.Select((index, n) => new JObject
			{
				["id"] = n + 1, ["questDescriptionIndex"] = index, ["claimedReward"] = false, ["lastUpdateTime"] = now,
				["completedCount"] = 0, ["rewardType"] = 0, ["rewardValue"] = pool[index]["_BaseRewardValue"],
			})),
		};
	}

	//! A gameplay event moves on the unfinished quests of the type it counts; a claim is kept if it may be made.
	private void CountDailyQuestEvent(JObject dailyQuests, string name, JToken parameters)
	{
		switch (name)
		{
			case "dqClaimFinRew":
				dailyQuests["claimedFinalRewardsMask"] = (int)dailyQuests["claimedFinalRewardsMask"] | 1 << (int)parameters["dqFinRewIdx"];
				return;
			case "dqDoubleFinRew":
				dailyQuests["enabledDoubleFinalReward"] = true;
				return;
		}
		foreach (JObject quest in dailyQuests["quests"])
		{
			JToken description = _DailyQuestsData["_QuestPool"][(int)quest["questDescriptionIndex"]];
			bool finished = (int)quest["completedCount"] >= (int)description["_ActionCountTotal"];
			if (name == "dqClaimRew" && (int)parameters["uDQuestId"] == (int)quest["id"] && finished)
				quest["claimedReward"] = true;
			else if (!finished && _DailyQuestTypeOfEvent.TryGetValue(name, out int type) && type == (int)description["_Type"])
				quest["completedCount"] = (int)quest["completedCount"] + 1;
			else
				continue;
			quest["lastUpdateTime"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		}
	}

	private static string GameReply(int code, string msg, JToken data = null)
	{
		JObject reply = new JObject { ["code"] = code, ["msg"] = msg, ["time"] = (DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds };
		if (data != null)
			reply["data"] = data;
		return ToText(reply);
	}
}
