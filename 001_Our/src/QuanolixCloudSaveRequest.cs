/*
 * Runs one cloud save operation (read, write or link) as a request object with shared retry and
 * busy-state handling. Dispatch checks that the cloud is initialised and signed in, then lets the
 * subclass enqueue a message and dispatch the queue; if that returns OK the request counts as in
 * progress and the busy popup is shown. The reply arrives in GameMessageResponseHandler, which on
 * OK ends the request and passes the data to the subclass's HandleResponse, on NO_INTERNET or
 * SERVER_UNAVAILABLE schedules DispatchInternal again 5 seconds later, and otherwise ends the
 * request, reports the code globally and hands ERROR to HandleResponse. A request object keeps its
 * retry count for its whole lifetime.
 */
using System;
using UnityEngine;
using Our.UI;

namespace Our
{
	public abstract class QuanolixCloudSaveRequest
	{
		private const string TAG = "QuanolixCloudSaveGameRequest: ";

		private const int _MaxRetries = 3;
		private const float _TimeBetweenRetries = 5f;

		/// <summary>
		/// Counts retries already scheduled and is never reset, so a request object's retry budget
		/// is spent only once.
		/// </summary>
		private int _NumRetries = 0;

		/// <summary>
		/// Stays true across scheduled retries, so callers checking it see one continuous
		/// operation.
		/// </summary>
		public bool InProgress { get { return _InProgress; } }

		public bool IsRetrying { get { return _NumRetries > 0; } }

		private bool _InProgress = false;

		public DalviVex.GCRetCode Dispatch()
		{
			// we shouldnt be able to start a dispatch while already in progress
			if (_InProgress == true)
				return DalviVex.GCRetCode.DUPLICATE_REQUEST;

			// Prerequisites are checked only here; retries call DispatchInternal directly and skip
			// this check.
			DalviVex.GCRetCode code = VerifyCloudPrerequisites();
			if (code != DalviVex.GCRetCode.OK)
				return code;

			// send to request to server
			code = DispatchInternal();
			
			// Determine if we are in progress
			SetInProgress(code == DalviVex.GCRetCode.OK);

			// A non-OK result such as NO_DATA leaves the request idle, so it can be dispatched
			// again.
			return code;
		}

		protected abstract DalviVex.GCRetCode DispatchInternal();

		protected abstract void HandleResponse(DalviVex.GCRetCode result, object data = null);

		/// <summary>
		/// Called with the message reply; the failure branch always passes ERROR on, while the
		/// original code goes to the global handler.
		/// </summary>
		protected void GameMessageResponseHandler(CloudGameMessage.Type type, DalviVex.GCRetCode code, object data)
		{
			if (code == DalviVex.GCRetCode.OK)
			{
				Debug.Log(TAG + "QuanolixCloudSaveRequest: Succeeded");

				SetInProgress(false);

				HandleResponse(DalviVex.GCRetCode.OK, data);
			}
			else if (ShouldRetry(code))
			{
				// go back around
				++_NumRetries;
				// InProgress stays true while the retry waits, so new requests on the client are
				// refused as duplicates.
				ActionScheduler.Get().ScheduleAction(() => DispatchInternal(), _TimeBetweenRetries);
			}
			else
			{
				Debug.Log(TAG + "QuanolixCloudSaveRequest: Failed with error code: " + code);

				SetInProgress(false);

				// Tell the world
				Cloud.Get().GlobalEventHandler(code, false);

				// Fail
				HandleResponse(DalviVex.GCRetCode.ERROR);
			}
		}

		DalviVex.GCRetCode VerifyCloudPrerequisites()
		{
			if (!Cloud.Get().IsInitalised())
				return DalviVex.GCRetCode.UNINITIALISED;

			if (!Cloud.Get().IsAuthenticated())
				return DalviVex.GCRetCode.NOT_AUTHORISED;

			return DalviVex.GCRetCode.OK;
		}

		/// <summary>
		/// This retries only on NO_INTERNET and SERVER_UNAVAILABLE. Because the
		/// count is compared with &lt;= 3, a run of these errors gets up to four retries, 5 seconds
		/// apart.
		/// </summary>
		private bool ShouldRetry(DalviVex.GCRetCode code)
		{
			if (_NumRetries <= _MaxRetries && (code == DalviVex.GCRetCode.NO_INTERNET || code == DalviVex.GCRetCode.SERVER_UNAVAILABLE))
				return true;

			return false;
		}

		/// <summary>
		/// Shows or hides the busy popup only on a real change, so repeated calls with the same
		/// value never add extra starts or ends.
		/// </summary>
		void SetInProgress(bool value)
		{
			if (_InProgress != value)
			{
				_InProgress = value;

				if (_InProgress)
				{
					CloudBusyPopupScreen.Get().OnCloudSaveStart();
				}
				else
				{
					CloudBusyPopupScreen.Get().OnCloudSaveEnd();
				}
			}
		}
	}

	/// <summary>
	/// Reads the whole cloud save and wraps the reply as unverified cloud data for the caller to
	/// resolve.
	/// </summary>
	public class QuanolixCloudSaveReadRequest : QuanolixCloudSaveRequest
	{
		OnReadSaveDataDelegate OnReadSaveData;

		public QuanolixCloudSaveReadRequest(OnReadSaveDataDelegate onReadSaveData)
		{
			OnReadSaveData = onReadSaveData;
		}

		protected override DalviVex.GCRetCode DispatchInternal()
		{
			if(IsRetrying)
			{
				Debug.LogWarning("QuanolixCloudSaveReadRequest: Retrying...");
			}

			CloudGameMessage msg = new CloudGameMessage(CloudGameMessage.Type.SAVEGAME_READ, GameMessageResponseHandler);
			msg.Enqueue();
			// Enqueues and dispatches the queue at once; OK only means the message is queued, the
			// real outcome arrives later in GameMessageResponseHandler.
			CloudGameMessageQueue.Dispatch(null);

			return DalviVex.GCRetCode.OK;
		}

		protected override void HandleResponse(DalviVex.GCRetCode result, object data = null)
		{
			if (result == DalviVex.GCRetCode.OK)
			{
				// data.ToString() throws on null, so an OK reply must carry data.
				JsonSaveData unverifiedData = new JsonSaveData(data.ToString(), JsonSaveData.Location.Cloud);
				OnReadSaveData(DalviVex.GCRetCode.OK, unverifiedData);
			}
			else
			{
				OnReadSaveData(result, null);
			}
		}
	}

	/// <summary>
	/// Sends whatever its delegate supplies, asked again on each dispatch and retry; when that is
	/// null or empty it returns NO_DATA and queues no message.
	/// </summary>
	public class QuanolixCloudSaveWriteRequest : QuanolixCloudSaveRequest
	{
		public delegate GameSaveJSONSerializer GetDataToSerializeDelegate();

		GetDataToSerializeDelegate GetDataToSerialize;
		OnSerializeSaveDataDelegate OnSerializeSaveData;

		public QuanolixCloudSaveWriteRequest(GetDataToSerializeDelegate getDataToSerialize, OnSerializeSaveDataDelegate onSerializeSaveData)
		{
			GetDataToSerialize = getDataToSerialize;
			OnSerializeSaveData = onSerializeSaveData;
		}

		protected override DalviVex.GCRetCode DispatchInternal()
		{
			if (IsRetrying)
			{
				Debug.LogWarning("QuanolixCloudSaveWriteRequest: Retrying...");
			}

			GameSaveJSONSerializer dataToSerialize = GetDataToSerialize();
			if (dataToSerialize == null || dataToSerialize.Count() <= 0)
			{
				return DalviVex.GCRetCode.NO_DATA;
			}

			Newtonsoft.Json.Linq.JObject json = dataToSerialize.ToJObject();
			CloudGameMessage msg = new CloudGameMessage(CloudGameMessage.Type.SAVEGAME_WRITE, json, GameMessageResponseHandler);
			msg.Enqueue();
			CloudGameMessageQueue.Dispatch(null);

			return DalviVex.GCRetCode.OK;
		}

		protected override void HandleResponse(DalviVex.GCRetCode result, object data = null)
		{
			OnSerializeSaveData(result);
		}
	}

	/// <summary>
	/// Follows the same flow as the write request but sends the data as a SAVEGAME_LINK message.
	/// </summary>
	public class QuanolixCloudSaveLinkRequest : QuanolixCloudSaveRequest
	{
		public delegate GameSaveJSONSerializer GetDataToSerializeDelegate();

		GetDataToSerializeDelegate GetDataToSerialize;
		OnSerializeSaveDataDelegate OnSerializeSaveData;

		public QuanolixCloudSaveLinkRequest(GetDataToSerializeDelegate getDataToSerialize, OnSerializeSaveDataDelegate onSerializeSaveData)
		{
			GetDataToSerialize = getDataToSerialize;
			OnSerializeSaveData = onSerializeSaveData;
		}

		protected override DalviVex.GCRetCode DispatchInternal()
		{
			if (IsRetrying)
			{
				Debug.LogWarning("QuanolixCloudSaveWriteRequest: Retrying...");
			}

			GameSaveJSONSerializer dataToSerialize = GetDataToSerialize();
			if (dataToSerialize == null || dataToSerialize.Count() <= 0)
			{
				return DalviVex.GCRetCode.NO_DATA;
			}

			Newtonsoft.Json.Linq.JObject json = dataToSerialize.ToJObject();
			CloudGameMessage msg = new CloudGameMessage(CloudGameMessage.Type.SAVEGAME_LINK, json, GameMessageResponseHandler);
			msg.Enqueue();
			CloudGameMessageQueue.Dispatch(null);

			return DalviVex.GCRetCode.OK;
		}

		protected override void HandleResponse(DalviVex.GCRetCode result, object data = null)
		{
			OnSerializeSaveData(result);
		}
	}
}
