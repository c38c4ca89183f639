// Stands in for the game's cloud server (not part of this project): its leaderboard service. Boards are set up with
// AddBoard, besides the game's GlobalVictoryPoints board, which the server holds from the start (the multiplayer battles
// add to it); each keeps one score per user id. Ranks count from 0, highest score first (equal scores by id).
// Replies: {"ok":true,...} with numbers as strings, or {"ok":false,"err":<text>}.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

public partial class CloudServer
{
	private readonly SortedDictionary<string, string> _BoardDescriptions = new SortedDictionary<string, string> { [VICTORY_POINTS_BOARD] = "Victory points" };
	private readonly Dictionary<string, Dictionary<ulong, ulong>> _Boards = new Dictionary<string, Dictionary<ulong, ulong>> { [VICTORY_POINTS_BOARD] = new Dictionary<ulong, ulong>() };

	public void AddBoard(string name, string description)
	{
		lock (_Lock)
		{
			_BoardDescriptions[name] = description;
			if (!_Boards.ContainsKey(name))	// a board kept from an earlier start keeps its scores
				_Boards[name] = new Dictionary<ulong, ulong>();
		}
	}

	private string HandleLeaderboard(ushort msgID, JObject message)
	{
		string name = (string)message["name"];
		if (msgID == 1006) // list of boards, as "name:description"
			return ToText(new JObject { ["ok"] = true, ["boards"] = new JArray(_BoardDescriptions.Select(b => new JObject { ["name"] = b.Key + ":" + b.Value })) });
		if (msgID == 1008) // board
			return ToText(new JObject { ["ok"] = true, ["exists"] = _Boards.ContainsKey(name) });
		if (!_Boards.TryGetValue(name, out Dictionary<ulong, ulong> scores))
			return ToText(new JObject { ["ok"] = false, ["err"] = "No such leaderboard." });

		List<KeyValuePair<ulong, ulong>> ranked = scores.OrderByDescending(s => s.Value).ThenBy(s => s.Key).ToList();
		switch (msgID)
		{
			case 1001: // add or replace the id's score
				scores[(ulong)message["id"]] = (ulong)message["score"];
				return ToText(new JObject { ["ok"] = true });
			case 1002: // ranks begin .. begin + num - 1
				JArray range = new JArray(ranked.Skip((int)message["begin"]).Take((int)message["num"])
					.Select(s => new JObject { ["id"] = s.Key.ToString(), ["score"] = s.Value.ToString() }));
				return ToText(new JObject { ["ok"] = true, ["scores"] = range });
			case 1003: // rank and score of the id
				int rank = ranked.FindIndex(s => s.Key == (ulong)message["id"]);
				if (rank < 0)
					return ToText(new JObject { ["ok"] = false, ["err"] = "No score for this user." });
				return ToText(new JObject { ["ok"] = true, ["rank"] = rank.ToString(), ["score"] = ranked[rank].Value.ToString() });
			case 1004: // clear
				scores.Clear();
				return ToText(new JObject { ["ok"] = true });
			case 1005: // number of scores
				return ToText(new JObject { ["ok"] = true, ["num"] = scores.Count.ToString() });
		}
		return null;
	}
}
