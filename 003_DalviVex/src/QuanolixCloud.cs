using System;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using LitJson;
using UnityEngine;

namespace DalviVex
{
	/// <summary>
	/// The cloud client. Initialize makes the modules from a configuration; the sign-in state they
	/// share (_userID, _session, _userRef) is kept here. Requests (a HermodrHeader and JSON) are
	/// posted over HTTP one at a time, in order, on a worker thread, and each reply or failure is
	/// handed to the module's delegates on that thread.
	/// Storage replies are {"ok":&lt;content&gt;} or {"err":&lt;text&gt;} followed by a NUL; a lone NUL means
	/// no record.
	/// </summary>
	public static class QuanolixCloud
	{
		private const string TAG = "QuanolixCloud: ";

		/// <summary>
		/// Session value sent while signed out; the server never hands it out.
		/// </summary>
		private const string NO_SESSION = "0";

		private const string OK_MESSAGE_START = "{\"ok\":";
		private const string ERROR_MESSAGE_START = "{\"err\":";

		internal static uint _userID = 0;
		internal static string _session = NO_SESSION;
		internal static string _userRef = null;

		private static UserModule _UserModule = null;
		private static StorageModule _StorageModule = null;
		private static LeaderboardModule _LeaderboardModule = null;

		private static Uri _ServerAddress = null;
		private static HttpClient _HttpClient = null;
		private static ProducerConsumerQueue _Queue = null;

		#region Setup
		/// <summary>
		/// Makes the modules, signed out, and the connection to
		/// _ServerProtocol://_ServerURL:_ServerPort/_ServerSuffix. A _ServerURL with a port of its
		/// own ("host:port") is reached on that port.
		/// </summary>
		public static void Initialize(QuanolixCloudConfiguraion configuration)
		{
			Shutdown();

			Uri url = new Uri(configuration._ServerProtocol + "://" + configuration._ServerURL);
			int port = url.IsDefaultPort ? QuanolixCloudConfiguraion._ServerPort : url.Port;
			_ServerAddress = new UriBuilder(url.Scheme, url.Host, port, QuanolixCloudConfiguraion._ServerSuffix).Uri;
			_HttpClient = new HttpClient();
			_HttpClient.Timeout = TimeSpan.FromMilliseconds(configuration._ServerResponseTimeout);
			_Queue = new ProducerConsumerQueue();

			_userID = 0;
			_session = NO_SESSION;
			_userRef = null;
			_UserModule = new UserModule(configuration._UserModuleConfiguration);
			_StorageModule = new StorageModule();
			_LeaderboardModule = new LeaderboardModule();
		}

		/// <summary>
		/// Stops the worker thread; requests still waiting are dropped.
		/// </summary>
		public static void Shutdown()
		{
			if (_Queue != null)
				_Queue.Halt();
			if (_HttpClient != null)
				_HttpClient.Dispose();
			_Queue = null;
			_HttpClient = null;
			_UserModule = null;
			_StorageModule = null;
			_LeaderboardModule = null;
		}

		public static UserModule GetUserModule()
		{
			return _UserModule;
		}

		public static StorageModule GetStorageModule()
		{
			return _StorageModule;
		}

		public static LeaderboardModule GetLeaderboardModule()
		{
			return _LeaderboardModule;
		}
		#endregion

		#region Requests
		/// <summary>
		/// Header of a storage request: routed to the storage service, carrying the current user.
		/// </summary>
		internal static HermodrHeader GetHeader(ushort msg)
		{
			return new HermodrHeader((ushort)SuperHeader.MessageGroup.CLOUD,
									 (ushort)SuperHeader.CloudMessageID.STORAGE_MODULE,
									 (ushort)CloudOrigin.UNTARGETED,
									 QuanolixCloudID.AppRef, msg, 0, _userID);
		}

		/// <summary>
		/// Sends the framed message on the worker thread. The body of a 200 reply goes to onReply as
		/// text. Any other status goes to onFail as the code of that status with its sign flipped
		/// (403 gives NOT_AUTHORISED, one with no code ERROR), an unreachable server as NO_INTERNET
		/// and no answer within the configured time as SERVER_UNAVAILABLE.
		/// </summary>
		internal static void Post(byte[] data, Action<string> onReply, Action<GCRetCode, string> onFail)
		{
			HttpClient client = _HttpClient;
			Uri address = _ServerAddress;
			if (client == null)
			{
				onFail(GCRetCode.UNINITIALISED, "Cloud not initialised.");
				return;
			}

			_Queue.QueueAction(() =>
			{
				string reply = null;
				GCRetCode code = GCRetCode.ERROR;
				string message = null;
				try
				{
					HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, address);
					request.Content = new ByteArrayContent(data);
					using (HttpResponseMessage response = client.Send(request))
					{
						int status = (int)response.StatusCode;
						if (status == 200)
							reply = Encoding.Default.GetString(response.Content.ReadAsByteArrayAsync().Result);
						else if (Enum.IsDefined(typeof(GCRetCode), -status))
							code = (GCRetCode)(-status);
						message = response.ReasonPhrase;
					}
				}
				catch (Exception e)
				{
					code = e is TaskCanceledException ? GCRetCode.SERVER_UNAVAILABLE : GCRetCode.NO_INTERNET;
					message = e.Message;
				}

				try
				{
					if (reply != null)
						onReply(reply);
					else
						onFail(code, message);
				}
				catch (Exception e)
				{
					Debug.LogError(TAG + "Reply handler failed: " + e);
				}
			});
		}

		internal static void ReturnEvent(EventCallback eventCB, GCRetCode code, string message)
		{
			if (eventCB != null)
				eventCB(code, message);
		}
		#endregion

		#region Records
		internal static bool IsOkMessage(string reply)
		{
			return reply.StartsWith(OK_MESSAGE_START, StringComparison.Ordinal);
		}

		internal static bool IsErrorMessage(string reply)
		{
			return reply.StartsWith(ERROR_MESSAGE_START, StringComparison.Ordinal);
		}

		/// <summary>
		/// The value under "ok": a string as its text, anything else as JSON.
		/// </summary>
		internal static string GetOkMessageContent(string reply)
		{
			JsonData content = JsonMapper.ToObject(reply.TrimEnd('\0'))["ok"];
			return content.IsString ? (string)content : content.ToJson();
		}

		/// <summary>
		/// The text under "err"; any other text (a failure's message) is returned as it is.
		/// </summary>
		internal static string GetErrorMessageContent(string reply)
		{
			if (reply == null || !IsErrorMessage(reply))
				return reply;
			return (string)JsonMapper.ToObject(reply.TrimEnd('\0'))["err"];
		}

		/// <summary>
		/// The text as it stands between the quotes of a JSON string.
		/// </summary>
		internal static string EscapeForJson(string text)
		{
			string quoted = new JsonData(text).ToJson();
			return quoted.Substring(1, quoted.Length - 2);
		}

		/// <summary>
		/// Stored records start with the array the server indexes them by: [type,app] for game
		/// records, [type,app,user] for user records, e.g. "[d,0]" + record. Readers cut it off the
		/// reply again.
		/// </summary>
		internal static string AddIndexesToGameRecord(string record, ushort appRef, char type)
		{
			return "[" + type + "," + appRef + "]" + record;
		}

		internal static string AddIndexesToUserRecord(string record, ushort appRef, char type, uint userID)
		{
			return "[" + type + "," + appRef + "," + userID + "]" + record;
		}

		internal static string RemoveIndexesFromGameRecord(string reply)
		{
			return Regex.Replace(reply, "^(\\{\"ok\":\")\\[\\w,\\d+\\]", "$1");
		}

		internal static string RemoveIndexesFromUserRecord(string reply)
		{
			return Regex.Replace(reply, "^(\\{\"ok\":\")\\[\\w,\\d+,\\d+\\]", "$1");
		}
		#endregion
	}
}
