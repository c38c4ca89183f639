/*
 * Holds seven inspector-set display configurations for building upgrade unlock indicators (health,
 * armor, damage, capacity, cover capacity, skill and experience gain) and exposes a single scene
 * instance through a static accessor.
 */
using UnityEngine;

namespace Our.UI {
public class BuildingUpgradeUnlockIndicatorsConfiguration : MonoBehaviour {
	//----------------------------------------------------------
	// Members
	
	//required for singleton
	private const string  TAG = "BuildingUpgradeUnlockIndicatorsConfiguration: ";

	//private members
	private static BuildingUpgradeUnlockIndicatorsConfiguration _Instance = null;
	
	
	//Upgrade unlock indicators

	[SerializeField]
	public BuildingUpgradeGUIProperty.Config _HealthUpgradeConfig = new BuildingUpgradeGUIProperty.Config();
	[SerializeField]
	public BuildingUpgradeGUIProperty.Config _ArmorUpgradeConfig = new BuildingUpgradeGUIProperty.Config();
	[SerializeField] 
	public BuildingUpgradeGUIProperty.Config _DamageUpgradeConfig = new BuildingUpgradeGUIProperty.Config();
	[SerializeField] 
	public BuildingUpgradeGUIProperty.Config _CapacityUpgradeConfig = new BuildingUpgradeGUIProperty.Config();
	[SerializeField] 
	public BuildingUpgradeGUIProperty.Config _CoverCapacityUpgradeConfig = new BuildingUpgradeGUIProperty.Config();
	[SerializeField]
	public BuildingUpgradeGUIProperty.Config _SkillUpgradeConfig = new BuildingUpgradeGUIProperty.Config();
	[SerializeField]
	public BuildingUpgradeGUIProperty.Config _ExperienceGainConfig = new BuildingUpgradeGUIProperty.Config();
	
	//----------------------------------------------------------
	// Methods

	public static BuildingUpgradeUnlockIndicatorsConfiguration Get() {
		//mise en place of instance

		if (_Instance == null) {
			// When no instance has registered yet, this falls back to searching the scene, so
			// callers that run before this object's Awake still find it; the result is null if
			// none exists.
			_Instance = (BuildingUpgradeUnlockIndicatorsConfiguration) GameObject.FindObjectOfType(typeof(BuildingUpgradeUnlockIndicatorsConfiguration));
		}

		return _Instance;
	}
	
	protected void Awake () {
		//mise en place of instance
		if (_Instance == null) {
			// The first instance to wake becomes the shared one, and later duplicates only log an
			// error without replacing it.
			_Instance = this;
		} else if (_Instance != this) {
			Debug.LogError(TAG + "Instance already exists on GameObject: " + this.gameObject.name);
			return;
		}
	}
}
}
