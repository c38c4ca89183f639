/*
 * Holds the purchase configurations used for building upgrades: one for paying in soft currency
 * and four for hard-currency cases. These are instant upgrade, instant finish, and two cases that
 * also finish another building that is upgrading. All values come from the Inspector and are
 * exposed through read-only properties. Get returns the single instance that registered itself in
 * Awake. The first instance to wake is the shared one; any later instance logs an error, is never
 * registered, and stays on its GameObject.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace Our.UI {
	public class UpgradeBuildingConfiguration : MonoBehaviour {
		private const string TAG = "UpgradeBuildingConfiguration: ";
		/// <summary>
		/// Null until the first instance runs Awake, so Get called before that returns null.
		/// </summary>
		private static UpgradeBuildingConfiguration _Instance;
		[NestedField]
		[Tooltip( "Configuration for purchase when user wants to upgrade building for soft currency." )]
		[SerializeField]
		private SoftCurrencyPurchaseConfigurationRef _SoftCurrencyUpgradePurchaseConfiguration = default(SoftCurrencyPurchaseConfigurationRef);
		/// <summary>
		/// FormerlySerializedAs makes Unity load data stored under the listed name into this field,
		/// so saved Inspector values carry over.
		/// </summary>
		[NestedField]
		[SerializeField]
		[FormerlySerializedAs("_InstantUpgradePurchaseConfigurationNew")]
		[Tooltip( "Configuration for purchase window when user wants to instantly upgrade building for hard currency. Don't set cost; it will be updated from current level configuration." )]
		private HardCurrencyPurchaseConfigurationRef _InstantUpgradePurchaseConfiguration = default(HardCurrencyPurchaseConfigurationRef);
		[Tooltip( "Configuration for purchase window when user wants to instantly finish upgrade building for hard currency. Don't set cost; it will be updated from current level configuration." )]
		[FormerlySerializedAs("_InstantFinishUpgradePurchaseConfigurationNew")]
		[NestedField]
		[SerializeField]
		private HardCurrencyPurchaseConfigurationRef _InstantFinishUpgradePurchaseConfiguration = default(HardCurrencyPurchaseConfigurationRef);
		[Tooltip( "Configuration for purchase window when user wants to instantly upgrade building for hard currency while another building is upgrading. This purchase will instantly finish both. Don't set cost; it will be updated from current level configuration." )]
		[NestedField]
		[SerializeField]
		[FormerlySerializedAs("_InstantFinishAndUpgradeAnotherBuildingPurchaseConfigurationNew")]
		private HardCurrencyPurchaseConfigurationRef _InstantFinishAndUpgradeAnotherBuildingPurchaseConfiguration = default(HardCurrencyPurchaseConfigurationRef);
		[Tooltip( "Configuration for purchase window when user wants upgrade building while another building is upgrading. This purchase will instantly finish other building Don't set cost; it will be updated from current level configuration." )]
		[SerializeField]
		[NestedField]
		[FormerlySerializedAs("_UpgradeAndInstantUpgradeAnotherBuildingPurchaseConfigurationNew")]
		private HardCurrencyPurchaseConfigurationRef _UpgradeAndInstantUpgradeAnotherBuildingPurchaseConfiguration = default(HardCurrencyPurchaseConfigurationRef);

		/// <summary>
		/// The properties only return the stored values; they neither copy nor check them.
		/// </summary>
		public SoftCurrencyPurchaseConfigurationRef SoftCurrencyUpgradePurchaseConfiguration {
			get {
				return this._SoftCurrencyUpgradePurchaseConfiguration;
			}
		}

		public HardCurrencyPurchaseConfigurationRef InstantUpgradePurchaseConfiguration {
			get {
				return this._InstantUpgradePurchaseConfiguration;
			}
		}

		public HardCurrencyPurchaseConfigurationRef InstantFinishUpgradePurchaseConfiguration {
			get {
				return this._InstantFinishUpgradePurchaseConfiguration;
			}
		}

		public HardCurrencyPurchaseConfigurationRef InstantFinishAndUpgradeAnotherBuildingPurchaseConfiguration {
			get {
				return this._InstantFinishAndUpgradeAnotherBuildingPurchaseConfiguration;
			}
		}

		public HardCurrencyPurchaseConfigurationRef UpgradeAndInstantUpgradeAnotherBuildingPurchaseConfiguration {
			get {
				return this._UpgradeAndInstantUpgradeAnotherBuildingPurchaseConfiguration;
			}
		}

		/// <summary>
		/// Returns the first instance that ran Awake, or null if none has.
		/// </summary>
		public static UpgradeBuildingConfiguration Get() {
			return _Instance;
		}

		protected void Awake() {
			// Registration is first come, first served, so which scene object wins depends on
			// Awake order.
			if (_Instance == null) {
				_Instance = this;
			} else {
				// The object name in the log helps find the duplicate; the return only ends Awake
				// early.
				Debug.LogError( "UpgradeBuildingConfiguration: " + "Instance already exists on GameObject: " + this.gameObject.name );

				return;
			}
		}
	}
}
