using System;
using System.Collections.Generic;
using DalviVex;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Our;
using UnityEngine;

namespace Gamajun.Web
{
	/// <summary>
	/// The messages the server has for all players, read once the cloud is initialised from the
	/// game record "WebMessages": a JSON array of {"_Message":"...","_Critical":true|false}.
	/// Critical ones are shown on the splash before the game starts, general ones go to the
	/// message list. Listeners set before the messages arrive are called when they do; later ones
	/// at once.
	/// </summary>
	public class WebMessages : MonoBehaviour
	{
		private const string TAG = "WebMessages: ";

		private const string _GameDataKey = "WebMessages";

		[JsonObject(MemberSerialization.OptIn)]
		public class Message
		{
			[JsonProperty]
			public string _Message;

			[JsonProperty]
			public bool _Critical;

			private bool _IsNew = true;

			public bool IsNew
			{
				get { return _IsNew; }
			}

			public void SetIsNew(bool isNew)
			{
				if (_IsNew != isNew)
				{
					_IsNew = isNew;

					if (WebMessages.Get() != null && WebMessages.Get()._OnMessageNewStatusChanged != null)
						WebMessages.Get()._OnMessageNewStatusChanged();
				}
			}
		}

		private static WebMessages _Instance;

		public Action _OnMessageNewStatusChanged;

		private Action<Message[]> _OnInitGeneral;
		private Action<Message[]> _OnInitCritical;

		private List<Message> _GeneralMessages = new List<Message>();
		private List<Message> _CriticalMessages = new List<Message>();

		private bool _Requested = false;
		private bool _Initialized = false;

		public static WebMessages Get()
		{
			return _Instance;
		}

		#region MonoBehaviour
		private void Awake()
		{
			if (_Instance == null)
			{
				_Instance = this;
				DontDestroyOnLoad(gameObject);
			}
			else
			{
				Debug.Log(TAG + "Object alredy exists in scene. Destroying duplicate.");
				DestroyImmediate(gameObject);
			}
		}

		private void Update()
		{
			if (!_Requested && Cloud.Get() != null && Cloud.Get().IsInitalised())
			{
				_Requested = true;
				CloudDataRequest.GetGameData(_GameDataKey, OnMessagesRead);
			}
		}
		#endregion

		#region Public Methods
		public void SetOnInitGeneralDelegate(Action<Message[]> onInit)
		{
			_OnInitGeneral += onInit;
			if (_Initialized)
				onInit(_GeneralMessages.ToArray());
		}

		public void RemoveOnInitGeneralDelegate(Action<Message[]> onInit)
		{
			_OnInitGeneral -= onInit;
		}

		public void SetOnInitCriticalDelegate(Action<Message[]> onInit)
		{
			_OnInitCritical += onInit;
			if (_Initialized)
				onInit(_CriticalMessages.ToArray());
		}

		public List<Message> GetAllGeneralMessages()
		{
			return new List<Message>(_GeneralMessages);
		}

		public List<Message> GetAllCriticalMessages()
		{
			return new List<Message>(_CriticalMessages);
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// No record means no messages; a record that cannot be read counts as none too, so the
		/// splash never waits for it.
		/// </summary>
		private void OnMessagesRead(GCRetCode result, string key, string data)
		{
			if (result == GCRetCode.OK)
			{
				try
				{
					foreach (Message message in JArray.Parse(data).ToObject<List<Message>>())
					{
						if (message._Critical)
							_CriticalMessages.Add(message);
						else
							_GeneralMessages.Add(message);
					}
				}
				catch (Exception e)
				{
					Debug.LogError(TAG + "Failed to read the messages: " + e.Message);
				}
			}
			else if (result != GCRetCode.NO_DATA)
			{
				Debug.LogError(TAG + "Failed to get the messages: " + result);
			}

			_Initialized = true;

			if (_OnInitCritical != null)
				_OnInitCritical(_CriticalMessages.ToArray());
			if (_OnInitGeneral != null)
				_OnInitGeneral(_GeneralMessages.ToArray());
		}
		#endregion
	}
}
