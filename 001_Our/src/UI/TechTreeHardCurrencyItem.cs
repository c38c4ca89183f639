/*
 * Tech tree entry whose data is a boxed int amount of hard currency, shown as its number, so 250
 * is displayed as "250".
 */
namespace Our.UI {
using UnityEngine;
using UnityEngine.UI;

    public class TechTreeHardCurrencyItem : TechTreeItemBase {
        private const string TAG = "TechTreeHardCurrencyItem: ";

        public int Value
        {
            get
            {
                return (Data as int?).Value;
            }
        }

        public override bool CheckDataValidity(object data)
        { 
            // True only when data is a boxed int; null or any other type gives false.
            return (data as int?).HasValue;
        }

        protected override void RebuildGUI()
        {
            if (Data != null)
            {
                SetDescription(Value.ToString());
            }
        }
    }
}
