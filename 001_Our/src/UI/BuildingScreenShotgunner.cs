using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
	/// <summary>
	/// Defines class to manipulate shotgunner building screen.
	/// </summary>
	public class BuildingScreenShotgunner : SoldierBuildingScreenBase
	{
		//-------------------------------------------------------------
		// Constants.
		//-------------------------------------------------------------

		private const string TAG = "BuildingScreenShotgunner: ";

		//-------------------------------------------------------------
		// Fields - Non serialized.
		//-------------------------------------------------------------
		
		private static BuildingScreenShotgunner _Instance;

		//-------------------------------------------------------------
		// Methods.
		//-------------------------------------------------------------

		protected override void OnRegisterComponentsWithID()
		{
			// Empty extension point for shotgunner-only ID registrations.
			base.OnRegisterComponentsWithID();
		}

		/// <summary>
		/// Rebuilds UI based on current player data.
		/// </summary>
		protected override void RebuildGUI()
		{
			// Rebuild general gui.
			base.RebuildGUI();
		}

		/// <summary>
		/// Gets instance of shotgunner building screen instance.
		/// </summary>
		/// <returns>Instance.</returns>
		public static BuildingScreenShotgunner Get()
		{
			// Null until a shotgunner screen has run Awake.
			return _Instance;
		}

		/// <summary>
		/// Gets instance of soldier data.
		/// </summary>
		/// <value>Soldier data.</value>
		public override SoldierDataHandlerBase SoldierData
		{
			// Read from GameData on every access, never cached.
			get { return GameData.Get().ShotgunnerDataHandler; }
		}

		/// <summary>
		/// Gets type of building represented by this screen.
		/// </summary>
		/// <value>Building type.</value>
		public override MilitaryBaseBuilding MilitaryBaseBuilding
		{
			get { return MilitaryBaseBuildingShotgunner.Get(); }
		}

		/// <summary>
		/// Raises the awake event.
		/// </summary>
		protected override void Awake()
		{
			// First shotgunner screen wins; a duplicate logs and returns before base.Awake, so it
			// is never registered.
			if(_Instance == null)
			{
				_Instance = this;
			}
			else
			{
				Debug.LogError(TAG + "Instance already exists on GameObject: " + gameObject.name);
				return;
			}

			base.Awake();
		}
	}
}
