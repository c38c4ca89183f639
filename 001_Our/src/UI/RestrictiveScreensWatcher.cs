/*
 * Keeps one lazily made watcher, built by Get, that tracks which restrictive screens are open. The
 * constructor hooks the static ScreenBase open and close events and seeds its list from the scene.
 * Each handler reads the state before changing the list. NotifyIfChanged then compares it with the
 * state after and raises _OnStateChanged only when it flips.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Our.UI
{
	/// <summary>
	/// Tells whether any IRestrictiveScreen is open, and raises _OnStateChanged when that changes.
	/// </summary>
	public class RestrictiveScreensWatcher
	{
		#region Constants -> Private

		private const string TAG = "RestrictiveScreensWatcher: ";

		#endregion // Constants -> Private

		#region Static Fields -> Private

		static RestrictiveScreensWatcher _Instance = null;

		#endregion // Static Fields -> Private

		#region Fields -> Public

		public Action<bool> _OnStateChanged;

		#endregion // Fields -> Public

		#region Fields -> Private

		/// <summary>
		/// Holds each open restrictive screen once; entries for destroyed screens become Unity-null
		/// and are dropped on the next read of IsRestrictiveScreenOpened.
		/// </summary>
		List<ScreenBase> _OpenedScreens = new List<ScreenBase>();

		#endregion // Fields -> Private

		#region Constructors -> Private

		/// <summary>
		/// Restrictive screens opened before the watcher existed are taken from the scene.
		/// </summary>
		private RestrictiveScreensWatcher()
		{
			ScreenBase._OnAnyScreenOpened += OnAnyScreenOpened;
			ScreenBase._OnAnyScreenClosed += OnAnyScreenClosed;

			foreach (ScreenBase screen in UnityEngine.Object.FindObjectsOfType<ScreenBase>()) {
				if (screen is IRestrictiveScreen && screen.IsOpenedOrOpening) {
					_OpenedScreens.Add(screen);
				}
			}
		}

		#endregion // Constructors -> Private

		#region Properties -> Public

		public bool IsRestrictiveScreenOpened
		{
			get
			{
				// Screens destroyed while open (scene change) no longer count.
				_OpenedScreens.RemoveAll(screen => screen == null);
				return _OpenedScreens.Count > 0;
			}
		}

		#endregion // Properties -> Public

		#region Static Methods -> Public

		public static RestrictiveScreensWatcher Get()
		{
			if (_Instance == null) {
				_Instance = new RestrictiveScreensWatcher();
			}
			return _Instance;
		}

		#endregion // Static Methods -> Public

		#region Methods -> Private

		private void OnAnyScreenOpened(ScreenBase screen)
		{
			// The Contains check stops a screen reported open twice from being counted twice.
			if (screen is IRestrictiveScreen && !_OpenedScreens.Contains(screen)) {
				bool wasOpened = IsRestrictiveScreenOpened;
				_OpenedScreens.Add(screen);
				NotifyIfChanged(wasOpened);
			}
		}

		private void OnAnyScreenClosed(ScreenBase screen)
		{
			bool wasOpened = IsRestrictiveScreenOpened;

			// Remove returns false for screens not in the list, such as non-restrictive ones, so
			// those raise nothing.
			if (_OpenedScreens.Remove(screen)) {
				NotifyIfChanged(wasOpened);
			}
		}

		private void NotifyIfChanged(bool wasOpened)
		{
			bool isOpened = IsRestrictiveScreenOpened;

			// With two restrictive screens open, closing one goes from true to true and raises
			// nothing; closing the last goes from true to false and raises _OnStateChanged(false).
			if (isOpened != wasOpened && _OnStateChanged != null) {
				_OnStateChanged(isOpened);
			}
		}

		#endregion // Methods -> Private
	}
}
