// Stands in for the game's cloud server (not part of this project): the multiplayer messages of its game service
// (header destination 4), for the signed-in user of the message's "_sess". It pairs the user with another user it
// knows whose save holds a defense, and settles the attack on that defense:
//   8 MATCHMAKING_FIND_OPPONENTS -> [{gateLevel, workshopLevel, defenses, emplacementLevels}]: the next such user after
//     the one offered last (none: []); the server keeps it as the user's opponent
//   9 MULTIPLAYER_END_GAME {"result":"WON"|"LOST","game":{objcount, dstrcount, gatedmg, time}} -> the battle result
//     {coins, scrap, stars, vpoints, max, limit2, limit3}; the victory points are added to the user's score on the
//     GlobalVictoryPoints board; the opponent gets the battle as a defense report at its next post-authentication;
//     -404 when the user has no opponent
// Loot: LOOT_COINS and LOOT_SCRAP for each destroyed lootable emplacement; a won attack earns a star, one more from a
// quarter and one more from three quarters of them destroyed, and VICTORY_POINTS_PER_STAR a star.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

public partial class CloudServer
{
	private const int LOOT_COINS = 50, LOOT_SCRAP = 20, VICTORY_POINTS_PER_STAR = 10;

	//! The save keys the opponent's data is read under.
	private const string DEFENSES_SAVE_KEY = "DefenseGrid/PlayerDefenses", GATE_LEVEL_SAVE_KEY = "Gate/BuildingLevel",
		WORKSHOP_LEVEL_SAVE_KEY = "Workshop/BuildingLevel";
	private static readonly Regex EMPLACEMENT_LEVEL_SAVE_KEY = new Regex("^Emplacement/(.+)/Level$");

	private readonly Dictionary<uint, uint> _Opponents = new Dictionary<uint, uint>();

	private string HandleMultiplayer(ushort msgID, JObject message)
	{
		uint user = SessionUser(message);
		if (user == 0)
			return GameReply(TOKEN_INVALID, "Invalid session.");

		if (msgID == 8)
		{
			List<uint> defenders = _Saves.Keys.Where(u => u != user && !string.IsNullOrEmpty(SaveValue(u, DEFENSES_SAVE_KEY))).OrderBy(u => u).ToList();
			if (defenders.Count == 0)
				return GameReply(OK, "Ok", new JArray());
			uint last = _Opponents.TryGetValue(user, out uint previous) ? previous : 0;
			uint opponent = defenders.FirstOrDefault(u => u > last);
			_Opponents[user] = opponent = opponent != 0 ? opponent : defenders[0];

			JObject levels = new JObject();
			foreach (JProperty value in SaveData(opponent).Properties())
			{
				Match level = EMPLACEMENT_LEVEL_SAVE_KEY.Match(value.Name);
				if (level.Success)
					levels[level.Groups[1].Value] = (int)value.Value;
			}
			return GameReply(OK, "Ok", new JArray(new JObject
			{
				["gateLevel"] = int.TryParse(SaveValue(opponent, GATE_LEVEL_SAVE_KEY), out int gate) ? gate : 0,
				["workshopLevel"] = int.TryParse(SaveValue(opponent, WORKSHOP_LEVEL_SAVE_KEY), out int workshop) ? workshop : 0,
				["defenses"] = SaveValue(opponent, DEFENSES_SAVE_KEY),
				["emplacementLevels"] = levels,
			}));
		}

		if (!_Opponents.TryGetValue(user, out uint defender))
			return GameReply(NOT_FOUND, "No opponent.");
		_Opponents.Remove(user);

		JToken data = message["data"];
		bool won = (string)data["result"] == "WON";
		int lootable = (int)data["game"]["objcount"], destroyed = (int)data["game"]["dstrcount"];
		float limit2 = lootable * 0.25f, limit3 = lootable * 0.75f;
		int stars = won ? 1 + (destroyed >= limit2 ? 1 : 0) + (destroyed >= limit3 ? 1 : 0) : 0;
		int coins = destroyed * LOOT_COINS, scrap = destroyed * LOOT_SCRAP;

		History(defender).Add(new JObject { ["attacker"] = user.ToString(), ["victory"] = !won, ["lostCoins"] = coins, ["lostScrap"] = scrap });
		Dictionary<ulong, ulong> board = _Boards[VICTORY_POINTS_BOARD];
		board[user] = (board.TryGetValue(user, out ulong score) ? score : 0) + (ulong)(stars * VICTORY_POINTS_PER_STAR);
		return GameReply(OK, "Ok", new JObject
		{
			["coins"] = coins, ["scrap"] = scrap, ["stars"] = stars, ["vpoints"] = stars * VICTORY_POINTS_PER_STAR,
			["max"] = lootable, ["limit2"] = limit2, ["limit3"] = limit3,
		});
	}

	//! The save's values by key (the save holds them under "Data"), none for a user without a save.
	private JObject SaveData(uint user)
	{
		return _Saves.TryGetValue(user, out JObject save) && save["Data"] is JObject data ? data : new JObject();
	}

	private string SaveValue(uint user, string key)
	{
		return (string)SaveData(user)[key];
	}
}
