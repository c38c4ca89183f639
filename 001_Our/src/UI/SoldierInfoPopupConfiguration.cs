/*
 * Scene singleton holding the popup payload for each of six soldier properties (health, damage,
 * armor, movement speed, range, command points), set in the inspector. Callers fetch it through
 * Get and pass one of these payloads to the soldier property popup.
 */
using UnityEngine;
using UnityEngine.Serialization;


namespace Our.UI
{
    public class SoldierInfoPopupConfiguration : MonoBehaviour
    {
        private const string TAG = "SoldierInfoPopupConfiguration: ";

        static SoldierInfoPopupConfiguration _Instance;

        [SerializeField]
        public InfoPopupGuiDataSoldierProperty.SoldierPropertyData _Health = new InfoPopupGuiDataSoldierProperty.SoldierPropertyData();

        [SerializeField]
        public InfoPopupGuiDataSoldierProperty.SoldierPropertyData _Damage = new InfoPopupGuiDataSoldierProperty.SoldierPropertyData();

        [SerializeField]
        public InfoPopupGuiDataSoldierProperty.SoldierPropertyData _Armor = new InfoPopupGuiDataSoldierProperty.SoldierPropertyData();

        [SerializeField]
        public InfoPopupGuiDataSoldierProperty.SoldierPropertyData _MovementSpeed = new InfoPopupGuiDataSoldierProperty.SoldierPropertyData();

        [SerializeField]
        public InfoPopupGuiDataSoldierProperty.SoldierPropertyData _Range = new InfoPopupGuiDataSoldierProperty.SoldierPropertyData();

        [SerializeField]
        public InfoPopupGuiDataSoldierProperty.SoldierPropertyData _CommandPoints = new InfoPopupGuiDataSoldierProperty.SoldierPropertyData();

        /// <summary>
        /// Falls back to a scene search when Awake has not run yet, so early callers still get the
        /// instance; returns null if none exists in the scene.
        /// </summary>
        public static SoldierInfoPopupConfiguration Get()
        {
            if (_Instance == null)
            {
                _Instance = FindObjectOfType<SoldierInfoPopupConfiguration>();
            }

            return _Instance;
        }

        /// <summary>
        /// A second instance logs an error and is not used; Get keeps returning the first one.
        /// </summary>
        protected void Awake()
        {
            if (_Instance == null)
            {
                _Instance = this;
            }
            else
            {
                Debug.LogError(TAG + "Instance already exists on GameObject: " + gameObject.name);
                return;
            }
        }
    }
}
