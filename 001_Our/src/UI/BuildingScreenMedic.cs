using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
	/// <summary>
	/// Defines class to manipulate medic building screen.
	/// </summary>
	public class BuildingScreenMedic : SoldierBuildingScreenBase
	{
		//-------------------------------------------------------------
		// Constants.
		//-------------------------------------------------------------

		private const string TAG = "BuildingScreenMedic: ";

		//-------------------------------------------------------------
		// Fields - Non serialized.
		//-------------------------------------------------------------
		
		private static BuildingScreenMedic _Instance;

		//-------------------------------------------------------------
		// Methods.
		//-------------------------------------------------------------

		protected override void OnRegisterComponentsWithID()
		{
			// Empty extension point for medic-only ID registrations.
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
		/// Gets instance of medic building screen instance.
		/// </summary>
		/// <returns>Instance.</returns>
		public static BuildingScreenMedic Get()
		{
			// Null until a medic screen has run Awake.
			return _Instance;
		}

		/// <summary>
		/// Gets instance of soldier data.
		/// </summary>
		/// <value>Soldier data.</value>
		public override SoldierDataHandlerBase SoldierData
		{
			// Read from GameData on every access, never cached.
			get { return GameData.Get().MedicDataHandler; }
		}

		/// <summary>
		/// Gets type of building represented by this screen.
		/// </summary>
		/// <value>Building type.</value>
		public override MilitaryBaseBuilding MilitaryBaseBuilding
		{
			get { return MilitaryBaseBuildingMedic.Get(); }
		}

		/// <summary>
		/// Raises the awake event.
		/// </summary>
		protected override void Awake()
		{
			// First medic screen wins; a duplicate logs and returns before base.Awake, leaving it
			// unregistered.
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
