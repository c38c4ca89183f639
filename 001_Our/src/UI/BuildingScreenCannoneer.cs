using UnityEngine;

namespace Our.UI
{
	/// <summary>
	/// Defines class to manipulate cannoneer building screen.
	/// </summary>
	public class BuildingScreenCannoneer : SoldierBuildingScreenBase
	{
		//-------------------------------------------------------------
		// Constants.
		//-------------------------------------------------------------

		private const string TAG = "BuildingScreenCannoneer: ";

		//-------------------------------------------------------------
		// Fields - Non serialized.
		//-------------------------------------------------------------
		
		private static BuildingScreenCannoneer _Instance;

		//-------------------------------------------------------------
		// Methods.
		//-------------------------------------------------------------

		protected override void OnRegisterComponentsWithID()
		{
			// This override adds nothing yet; it keeps a place for cannoneer-only ID
			// registrations.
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
		/// Gets instance of cannoneer building screen instance.
		/// </summary>
		/// <returns>Instance.</returns>
		public static BuildingScreenCannoneer Get()
		{
			// Null until an instance has run Awake, and null again only if nothing else is ever
			// assigned; callers should expect null before the screen is loaded.
			return _Instance;
		}

		/// <summary>
		/// Gets instance of soldier data.
		/// </summary>
		/// <value>Soldier data.</value>
		public override SoldierDataHandlerBase SoldierData
		{
			// Resolved on every access, so the screen always reads the handler GameData holds at
			// that moment.
			get { return GameData.Get().CannoneerDataHandler; }
		}

		/// <summary>
		/// Gets type of building represented by this screen.
		/// </summary>
		/// <value>Building type.</value>
		public override MilitaryBaseBuilding MilitaryBaseBuilding
		{
			get { return MilitaryBaseBuildingCannoneer.Get(); }
		}

		/// <summary>
		/// Raises the awake event.
		/// </summary>
		protected override void Awake()
		{
			// Only the first cannoneer screen to wake becomes the instance; a duplicate logs an
			// error and returns before base.Awake, so it is never registered and gets no
			// listeners.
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
