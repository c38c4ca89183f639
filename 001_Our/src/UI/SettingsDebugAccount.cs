/*
 * Keeps the Facebook connection as an int flag (1 or 0) in PlayerPrefs under a fixed key, so it
 * lasts across sessions. Connecting and disconnecting both write the flag and save PlayerPrefs at
 * once. They raise _OnConnectionStateChanged only when the value flips, then report to the
 * caller's callback. No service is contacted here.
 */
using System;
using UnityEngine;

namespace Our.UI
{
	/// <summary>
	/// The account state shown on the settings' account page: whether the player's account is
	/// connected to Facebook, kept on the device. Reached through the settings screen.
	/// </summary>
	[Serializable]
	public class SettingsDebugAccount
	{
		#region Constants -> Private

		private const string TAG = "SettingsDebugAccount: ";

		private const string _ConnectedToFacebookKey = "SettingsDebugAccount/ConnectedToFacebook";

		#endregion // Constants -> Private

		#region Fields -> Public

		public event Action _OnConnectionStateChanged;

		#endregion // Fields -> Public

		#region Properties -> Public

		public bool IsConnectedToFacebook
		{
			// A missing key reads as the default 0, so a fresh install counts as not connected, as
			// does any stored value other than 1.
			get { return PlayerPrefs.GetInt(_ConnectedToFacebookKey, 0) == 1; }
		}

		#endregion // Properties -> Public

		#region Static Methods -> Public

		public static SettingsDebugAccount Get()
		{
			return SettingsScreen.Get().SettingsDebugAccount;
		}

		#endregion // Static Methods -> Public

		#region Methods -> Public

		public void ConnectToFacebook(Action<bool> onFinished)
		{
			SetConnectedToFacebook(true, onFinished);
		}

		public void DisconnectFromFacebook(Action<bool> onFinished)
		{
			SetConnectedToFacebook(false, onFinished);
		}

		#endregion // Methods -> Public

		#region Methods -> Private

		private void SetConnectedToFacebook(bool connected, Action<bool> onFinished)
		{
			// Compared before writing, so a second ConnectToFacebook still saves and calls back
			// but raises no change event.
			bool changed = connected != IsConnectedToFacebook;

			PlayerPrefs.SetInt(_ConnectedToFacebookKey, connected ? 1 : 0);
			PlayerPrefs.Save();

			if (changed && _OnConnectionStateChanged != null) {
				_OnConnectionStateChanged();
			}

			if (onFinished != null) {
				// The result is true on every path; a null callback is simply skipped.
				onFinished(true);
			}
		}

		#endregion // Methods -> Private
	}
}
