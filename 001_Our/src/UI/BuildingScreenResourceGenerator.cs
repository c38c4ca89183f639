using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
	/// <summary>
	/// Defines class to manipulate resource generator building screen.
	/// </summary>
	public class BuildingScreenResourceGenerator : BuildingScreenBase
	{
		//-------------------------------------------------------------
		// Constants.
		//-------------------------------------------------------------
				
		private const string TAG = "BuildingScreenResourceGenerator: ";

		//-------------------------------------------------------------
		// Fields - Non serialized.
		//-------------------------------------------------------------
		
		private static BuildingScreenResourceGenerator _Instance;
		
		//-------------------------------------------------------------
		// Methods.
		//-------------------------------------------------------------
		
		protected override void OnRegisterComponentsWithID()
		{
			// Empty extension point for resource generator ID registrations.
			base.OnRegisterComponentsWithID();
		}
		
		/// <summary>
		/// Gets instance of resource generator building screen instance.
		/// </summary>
		/// <returns>Instance.</returns>
		public static BuildingScreenResourceGenerator Get()
		{
			// Null until a resource generator screen has run Awake.
			return _Instance;
		}

		/// <summary>
		/// Gets instance of resource generator building data.
		/// </summary>
		/// <value>resource generator building data.</value>
		public override BuildingDataHandlerBase BuildingDataBase
		{
			// Not a soldier building, so the building data comes straight from GameData.
			get { return GameData.Get().ResourceGeneratorDataHandler; }
		}

		/// <summary>
		/// Gets type of building represented by this screen.
		/// </summary>
		/// <value>Building type.</value>
		public override MilitaryBaseBuilding MilitaryBaseBuilding
		{
			get { return MilitaryBaseBuildingResourceGenerator.Get(); }
		}

		/// <summary>
		/// Raises the awake event.
		/// </summary>
		protected override void Awake()
		{
			// First resource generator screen wins; a duplicate logs and skips base.Awake, so it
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
