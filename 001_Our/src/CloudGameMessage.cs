using System;
using System.IO;
using DalviVex;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Utilities.Concurrency;

namespace Our
{
	/// <summary>
	/// One request of the game's own to the game service of the cloud: sign-in checks, saves,
	/// rewards, events, leaderboards, matchmaking. It goes out through the cloud client, framed by a
	/// HermodrHeader whose message id is the type, with the session and the payload as JSON:
	/// {"_sess":"...","data":...}. The reply is {"code":&lt;GCRetCode&gt;,"msg":"...","data":...,
	/// "time":&lt;server unix time&gt;}; the response delegate gets the code and the reply's data as
	/// JSON text (a string as its text, null when absent), on the main thread.
	/// </summary>
	public class CloudGameMessage
	{
		private const string TAG = "CloudGameMessage: ";

		//! Header destination that selects the game service on the server.
		private const ushort GAME_SERVICE = 4;

		public enum Type
		{
			PostAuth = 1,
			SAVEGAME_READ = 2,
			SAVEGAME_WRITE = 3,
			SAVEGAME_LINK = 4,
			ClaimReward = 5,
			GameEvents = 6,
			LEADERBOARD_ENTRIES = 7,
			MATCHMAKING_FIND_OPPONENTS = 8,
			MULTIPLAYER_END_GAME = 9,
		}

		public delegate void GameMessageResponseDelegate(Type type, GCRetCode code, object data);

		private Type _Type;
		private JToken _Data;
		private GameMessageResponseDelegate _OnResponse;

		//! Set by CloudGameMessageQueue; runs after the response delegate.
		internal System.Action _OnAnswered;

		#region Constructors
		public CloudGameMessage(Type type, GameMessageResponseDelegate onResponse)
		{
			Init(type, null, onResponse);
		}

		public CloudGameMessage(Type type, JObject data, GameMessageResponseDelegate onResponse)
		{
			Init(type, data, onResponse);
		}

		public CloudGameMessage(Type type, JArray data, GameMessageResponseDelegate onResponse)
		{
			Init(type, data, onResponse);
		}

		private void Init(Type type, JToken data, GameMessageResponseDelegate onResponse)
		{
			_Type = type;
			_Data = data;
			_OnResponse = onResponse;
		}
		#endregion

		#region Public Methods
		public void Send()
		{
			JObject message = new JObject(new JProperty("_sess", QuanolixCloud._session), new JProperty("data", _Data));

			HermodrHeader header = new HermodrHeader((ushort)SuperHeader.MessageGroup.CLOUD, GAME_SERVICE,
				(ushort)CloudOrigin.UNTARGETED, QuanolixCloudID.AppRef, (ushort)_Type, 0, QuanolixCloud._userID);

			QuanolixCloud.Post(header.AppendMessage(message.ToString(Formatting.None)), OnReply, OnFailure);
		}

		//! Leaves the message to CloudGameMessageQueue, which sends it with the others.
		public void Enqueue()
		{
			CloudGameMessageQueue.Enqueue(this);
		}
		#endregion

		#region Private Methods
		private void OnReply(string reply)
		{
			GCRetCode code;
			string data = null;
			try
			{
				JObject json;
				using (JsonTextReader reader = new JsonTextReader(new StringReader(reply.TrimEnd('\0'))) { DateParseHandling = DateParseHandling.None })
					json = JObject.Load(reader);

				code = (GCRetCode)(int)json["code"];

				JToken content = json["data"];
				if (content != null && content.Type != JTokenType.Null)
					data = content.Type == JTokenType.String ? (string)content : content.ToString(Formatting.None);

				if (json["time"] != null)
					Cloud.Get().OnServerTime((double)json["time"]);
			}
			catch (Exception e)
			{
				Cloud.Get().LogError(TAG + _Type + ": Invalid response from server: " + e.Message);
				code = GCRetCode.ERROR;
			}

			Respond(code, data);
		}

		private void OnFailure(GCRetCode code, string message)
		{
			Respond(code, message);
		}

		private void Respond(GCRetCode code, string data)
		{
			if (code != GCRetCode.OK)
				Cloud.Get().Log(TAG + _Type + " answered " + code + ": " + data);

			ThreadingHelper.Get().QueueOnMainThread(() =>
				{
					if (_OnResponse != null)
						_OnResponse(_Type, code, data);
					if (_OnAnswered != null)
						_OnAnswered();
				});
		}
		#endregion
	}
}
