/*
 * Holds shop settings delivered from the server: a theme, plus per-SKU bonus percentages and badge
 * flags looked up by game SKU code. Because of the opt-in JsonObject setting, only members marked
 * JsonProperty are serialized.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Our
{
    [JsonObject(MemberSerialization.OptIn)]
    public class DynamicServerDataHandler : GameDataHandlerBase
    {
        [Serializable]
        public class IAPData
        {
            [JsonProperty, SerializeField] public int _BonusPercentage;
            [JsonProperty, SerializeField] public bool _ShowBestValue;
            [JsonProperty, SerializeField] public bool _ShowDiscount;
            [JsonProperty, SerializeField] public string _GameSKU = "EMPTY";
        }

        public enum IAPShopThemes
        {
            Default,
            Christmas
        }
        
        private const string TAG = "DynamicServerDataHandler: ";

        /// <summary>
        /// Read through IAPShopTheme. It stays Default, the enum's zero value, unless data sets it.
        /// </summary>
        [JsonProperty, SerializeField]
        protected IAPShopThemes _IAPShopTheme;

        [JsonProperty, SerializeField]
        protected List<IAPData> _IAPDynamicData = new List<IAPData>();

        public override string GameDataTypeID
        {
            get { return "DynamicServerData"; }
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        public override bool ForceSyncFromServer()
        {
            return true;
        }

        /// <summary>
        /// Returns the first entry whose _GameSKU equals the code exactly, or null. The public
        /// getters below turn null into 0 or false, so an unknown SKU shows no bonus, best-value
        /// badge or discount.
        /// </summary>
        protected virtual IAPData GetIAPDataForSKU(string SKUGameCode)
        {
            int index = _IAPDynamicData.FindIndex((IAPData IAP) =>
            {
                return IAP._GameSKU == SKUGameCode;
            });

            if (index >= 0)
                return _IAPDynamicData[index];

            return null;
        }

        public int GetBonusPercentageForSKU(string SKUGameCode)
        {
            IAPData data = GetIAPDataForSKU(SKUGameCode);
            if (data != null)
                return data._BonusPercentage;

            return 0;
        }

        public bool IsSKUMarkedAsBestValue(string SKUGameCode)
        {
            IAPData data = GetIAPDataForSKU(SKUGameCode);

            return data != null && data._ShowBestValue;
        }

        public bool IsSKUMarkedAsDiscounted(string SKUGameCode)
        {
            IAPData data = GetIAPDataForSKU(SKUGameCode);

            return data != null && data._ShowDiscount;
        }

        public IAPShopThemes IAPShopTheme
        {
            get { return _IAPShopTheme; }
        }
    }
}
