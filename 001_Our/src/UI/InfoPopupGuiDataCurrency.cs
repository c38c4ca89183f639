/*
 * Currency info popup that adds two figures to the shared header and description: the storage
 * capacity and the vault-protected amount for one soft currency. The currency type comes from the
 * CurrencyData payload. The amounts are read from the player data handler at rebuild time, so they
 * show current values rather than figures stored in the data.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
    public class InfoPopupGuiDataCurrency : InfoPopupGuiDataBase
    {
        private const string TAG = "InfoPopupGuiDataCurrency: ";

        /// <summary>
        /// Only adds the currency type; the header, description and sprite come from DataBase.
        /// </summary>
        [Serializable]
        public class CurrencyData : DataBase
        {
            [SerializeField]
            public SoftCurrencyType _CurrencyType;
        }        

        [SerializeField]
        [RequiredComponentID(typeof(Text), useChildIfNotFound: true)]
        protected string _StorageCapacityLabelComponentID = "storage_capacity_label";

        [SerializeField]
        [RequiredComponentID(typeof(Text), useChildIfNotFound: true)]
        protected string _ProtectedByVaultLabelComponentID = "protected_by_vault_label";

        /// <summary>
        /// Serialized so its formatting options can be set in the inspector; used for both numbers.
        /// </summary>
        [SerializeField]
        IntegerValueUIFormatter _CurrencyValueFormatter = new IntegerValueUIFormatter();

        Text _StorageCapacityLabel;

        Text _ProtectedByVaultLabel;

        private void UpdateComponentsWithID()
        {
            _StorageCapacityLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_StorageCapacityLabelComponentID);
            _ProtectedByVaultLabel = NewComponentsWithID.GetRegisteredComponent<Text>(_ProtectedByVaultLabelComponentID);
        }

        public override bool CheckDataValidity(object data)
        {
            return (data != null && data.GetType().IsChildOfOrEqual(typeof(CurrencyData)));
        }

        /// <summary>
        /// Both dictionaries are indexed by the payload's currency type, so each opening shows the
        /// limits for that currency only.
        /// </summary>
        protected override void RebuildGUI()
        {
            base.RebuildGUI();

            SoftCurrencyType currencyType = (Data as CurrencyData)._CurrencyType;

            PlayerDataHandler playerDataHandler = GameData.Get().PlayerDataHandler;
            _StorageCapacityLabel.text = _CurrencyValueFormatter.Format(playerDataHandler.MaxSoftCurrency[currencyType]);
            _ProtectedByVaultLabel.text = _CurrencyValueFormatter.Format(playerDataHandler.ProtectedSoftCurrency[currencyType]);
        }

        /// <summary>
        /// Resolves its own labels before base.Awake resolves the shared widgets.
        /// </summary>
        protected void Awake()
        {
            UpdateComponentsWithID();
            base.Awake();
        }
    }
}
