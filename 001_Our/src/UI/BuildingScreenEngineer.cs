using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
	/// <summary>
	/// Defines class to manipulate engineer building screen.
	/// </summary>
	public class BuildingScreenEngineer : SoldierBuildingScreenBase
	{
		//-------------------------------------------------------------
		// Constants.
		//-------------------------------------------------------------

		private const string TAG = "BuildingScreenEngineer: ";

		//-------------------------------------------------------------
		// Fields - Non serialized.
		//-------------------------------------------------------------

		private static BuildingScreenEngineer _Instance;

		//-------------------------------------------------------------
		// Methods.
		//-------------------------------------------------------------

		protected override void OnRegisterComponentsWithID()
		{
			// Empty extension point for engineer-only ID registrations.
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
		/// Gets instance of engineer building screen instance.
		/// </summary>
		/// <returns>Instance.</returns>
		public static BuildingScreenEngineer Get()
		{
			// Null until an engineer screen has run Awake.
			return _Instance;
		}

		/// <summary>
		/// Gets instance of soldier data.
		/// </summary>
		/// <value>Soldier data.</value>
		public override SoldierDataHandlerBase SoldierData
		{
			// Read from GameData on every access, never cached.
			get { return GameData.Get().EngineerDataHandler; }
		}

		/// <summary>
		/// Gets type of building represented by this screen.
		/// </summary>
		/// <value>Building type.</value>
		public override MilitaryBaseBuilding MilitaryBaseBuilding
		{
			get { return MilitaryBaseBuildingEngineer.Get(); }
		}

		/// <summary>
		/// Raises the awake event.
		/// </summary>
		protected override void Awake()
		{
			// First engineer screen wins; a duplicate logs and returns before base.Awake, so it
			// stays unregistered and unwired.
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
