using System;
using System.Collections.Generic;

namespace Our
{
	/// <summary>
	/// Messages that must reach the server one after another, such as the save reads and writes.
	/// Dispatch sends them in the order they were enqueued, each after the previous one has been
	/// answered. Used on the main thread.
	/// </summary>
	public static class CloudGameMessageQueue
	{
		private const string TAG = "CloudGameMessageQueue: ";

		private static readonly List<CloudGameMessage> _Messages = new List<CloudGameMessage>();

		private static bool _Dispatching = false;
		private static Action _OnDispatched;

		internal static void Enqueue(CloudGameMessage message)
		{
			_Messages.Add(message);
		}

		/// <summary>
		/// Starts sending the enqueued messages; onDispatched runs once the last has been answered.
		/// While a dispatch runs, the messages enqueued meanwhile go with it.
		/// </summary>
		public static void Dispatch(Action onDispatched)
		{
			_OnDispatched += onDispatched;

			if (!_Dispatching)
			{
				_Dispatching = true;
				SendNext();
			}
		}

		/// <summary>
		/// Sends everything still enqueued at once, without waiting for answers: the app is about to
		/// be paused and may not come back to send the rest.
		/// </summary>
		public static void FlushEnqueuedMessages()
		{
			while (_Messages.Count > 0)
			{
				CloudGameMessage message = _Messages[0];
				_Messages.RemoveAt(0);
				message.Send();
			}
		}

		//! The cloud client has shut down: what was enqueued or sent will never be answered.
		internal static void Clear()
		{
			_Messages.Clear();
			_Dispatching = false;
			_OnDispatched = null;
		}

		private static void SendNext()
		{
			if (_Messages.Count == 0)
			{
				_Dispatching = false;
				Action onDispatched = _OnDispatched;
				_OnDispatched = null;
				if (onDispatched != null)
					onDispatched();
				return;
			}

			CloudGameMessage message = _Messages[0];
			_Messages.RemoveAt(0);
			message._OnAnswered = SendNext;
			message.Send();
		}
	}
}
