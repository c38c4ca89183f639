using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
	/// <summary>
	/// Defines class to manipulate riffleman building screen.
	/// </summary>
	public class BuildingScreenRiffleman : SoldierBuildingScreenBase
	{
		//-------------------------------------------------------------
		// Constants.
		//-------------------------------------------------------------

		private const string TAG = "BuildingScreenRiffleman: ";

		//-------------------------------------------------------------
		// Fields - Non serialized.
		//-------------------------------------------------------------
		
		private static BuildingScreenRiffleman _Instance;

		//-------------------------------------------------------------
		// Methods.
		//-------------------------------------------------------------

		protected override void OnRegisterComponentsWithID()
		{
			// Empty extension point for riffleman-only ID registrations.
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
		/// Gets instance of riffleman building screen instance.
		/// </summary>
		/// <returns>Instance.</returns>
		public static BuildingScreenRiffleman Get()
		{
			// Null until a riffleman screen has run Awake.
			return _Instance;
		}

		/// <summary>
		/// Gets instance of soldier data.
		/// </summary>
		/// <value>Soldier data.</value>
		public override SoldierDataHandlerBase SoldierData
		{
			// The class is spelled Riffleman but the GameData handler is RiflemanDataHandler; both
			// names must stay as they are.
			get { return GameData.Get().RiflemanDataHandler; }
		}

		/// <summary>
		/// Gets type of building represented by this screen.
		/// </summary>
		/// <value>Building type.</value>
		public override MilitaryBaseBuilding MilitaryBaseBuilding
		{
			get { return MilitaryBaseBuildingRifleman.Get(); }
		}

		/// <summary>
		/// Raises the awake event.
		/// </summary>
		protected override void Awake()
		{
			// First riffleman screen wins; a duplicate logs and returns before base.Awake, so it
			// stays unregistered.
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
