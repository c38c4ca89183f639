/*
 * Screen holding the building action tools, kept as a single instance that Get returns. It follows
 * RestrictiveScreensWatcher: it closes when a restrictive screen opens, and reopens when none is
 * open, but only if a building is currently active.
 */
using UnityEngine;

namespace Our.UI
{
	/// <summary>
	/// Screen that provides tools for building actions such as upgrade etc.
	/// </summary>
	public class MilitaryBaseBuildingActions : BaseUnityUIScreen
	{
		private const string TAG = "MilitaryBaseBuildingActions: ";

		private static MilitaryBaseBuildingActions _Instance;

		public static MilitaryBaseBuildingActions Get()
		{
			return _Instance;
		}

		protected override void Awake()
		{
			// A second instance logs an error and returns before base.Awake, which leaves the
			// first instance registered.
			if (_Instance != null)
			{
				Debug.LogError(TAG + "Instance already exists on GameObject: " + gameObject.name);
				return;
			}
			else
			{
				_Instance = this;
			}

			base.Awake();
		}

		protected void Start()
		{
			RestrictiveScreensWatcher.Get()._OnStateChanged += HandleRestrictions;
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			RestrictiveScreensWatcher.Get()._OnStateChanged -= HandleRestrictions;
		}

		/// <summary>
		/// The flag comes from the watcher and tells whether a restrictive screen is now open.
		/// </summary>
		private void HandleRestrictions(bool isRestrictiveScreenOpened)
		{
			if (isRestrictiveScreenOpened)
			{
				CloseScreen();
			}
			else if (MilitaryBaseBuildingBase.CurrentlyActiveBuilding != null)
			{
				OpenScreen();
			}
		}
	}
}
