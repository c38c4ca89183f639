using System;
using System.Collections.Generic;
using DalviVex;
using Newtonsoft.Json.Linq;

namespace Our
{
	/// <summary>
	/// The multiplayer side of the game service: finding opponents to attack and reporting how an
	/// attack ended. Lazily created; callbacks run on the main thread.
	/// </summary>
	public class CloudMultiplayer
	{
		private const string TAG = "CloudMultiplayer: ";

		private static CloudMultiplayer _Instance = null;

		public enum Result
		{
			WON,
			LOST,
		}

		//! A defense of the player's base while the player was away, as the server reports it.
		public class BattleDefenseInfo
		{
			public string attacker;
			public bool victory;
			public int lostCoins;
			public int lostScrap;
		}

		//! What the server granted for an attack: loot, stars, victory points, and the loot needed
		//! for the second and third star out of the most there was.
		public class BattleResult
		{
			public int coins;
			public int scrap;
			public int stars;
			public int vpoints;
			public int max;
			public float limit2;
			public float limit3;

			public static BattleResult CreateFromJSON(JObject json)
			{
				return json.ToObject<BattleResult>();
			}
		}

		public delegate void FindOpponentsResponseDelegate(GCRetCode code, List<CloudMatchmakingPlayer> players);
		public delegate void EndGameResponseDelegate(GCRetCode code, object data);

		private CloudMultiplayer()
		{
		}

		public static CloudMultiplayer Get()
		{
			return _Instance ?? (_Instance = new CloudMultiplayer());
		}

		public void FindOpponents(FindOpponentsResponseDelegate callback)
		{
			CloudGameMessage message = new CloudGameMessage(CloudGameMessage.Type.MATCHMAKING_FIND_OPPONENTS,
				delegate (CloudGameMessage.Type type, GCRetCode code, object data)
				{
					List<CloudMatchmakingPlayer> players = new List<CloudMatchmakingPlayer>();
					if (code == GCRetCode.OK)
					{
						try
						{
							players = JArray.Parse((string)data).ToObject<List<CloudMatchmakingPlayer>>();
						}
						catch (Exception e)
						{
							Cloud.Get().LogError(TAG + "FindOpponents: " + e.Message);
							code = GCRetCode.ERROR;
						}
					}
					callback(code, players);
				});
			message.Send();
		}

		/// <summary>
		/// The callback gets the server's BattleResult as a JObject on success.
		/// </summary>
		public void EndGame(Result result, JObject gameResult, EndGameResponseDelegate callback)
		{
			JObject json = new JObject(new JProperty("result", result.ToString()), new JProperty("game", gameResult));
			CloudGameMessage message = new CloudGameMessage(CloudGameMessage.Type.MULTIPLAYER_END_GAME, json,
				delegate (CloudGameMessage.Type type, GCRetCode code, object data)
				{
					object battleResult = data;
					if (code == GCRetCode.OK)
					{
						try
						{
							battleResult = JObject.Parse((string)data);
						}
						catch (Exception e)
						{
							Cloud.Get().LogError(TAG + "EndGame: " + e.Message);
							code = GCRetCode.ERROR;
						}
					}
					callback(code, battleResult);
				});
			message.Send();
		}
	}
}
