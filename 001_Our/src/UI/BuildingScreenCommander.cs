using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
	/// <summary>
	/// Defines class to manipulate commander building screen.
	/// </summary>
	public class BuildingScreenCommander : BuildingScreenBase
	{
		//-------------------------------------------------------------
		// Constants.
		//-------------------------------------------------------------
				
		private const string TAG = "BuildingScreenCommander: ";

		//-------------------------------------------------------------
		// Fields - Non serialized.
		//-------------------------------------------------------------
		
		private static BuildingScreenCommander _Instance;
		
		//-------------------------------------------------------------
		// Methods.
		//-------------------------------------------------------------
		
		protected override void OnRegisterComponentsWithID()
		{
			// Empty extension point for commander-only ID registrations.
			base.OnRegisterComponentsWithID();
		}
		
		/// <summary>
		/// Gets instance of commander building screen instance.
		/// </summary>
		/// <returns>Instance.</returns>
		public static BuildingScreenCommander Get()
		{
			return _Instance;
		}

		/// <summary>
		/// Gets instance of commander building data.
		/// </summary>
		/// <value>Commander building data.</value>
		public override BuildingDataHandlerBase BuildingDataBase
		{
			// Commander is not a soldier building, so it derives from BuildingScreenBase and
			// supplies the building data directly.
			get { return GameData.Get().CommanderDataHandler; }
		}

		/// <summary>
		/// Gets type of building represented by this screen.
		/// </summary>
		/// <value>Building type.</value>
		public override MilitaryBaseBuilding MilitaryBaseBuilding
		{
			get { return MilitaryBaseBuildingCommander.Get(); }
		}

		/// <summary>
		/// Raises the awake event.
		/// </summary>
		protected override void Awake()
		{
			// First commander screen wins; a later duplicate logs and skips base.Awake, so it
			// never joins the screen list or wires its buttons.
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
