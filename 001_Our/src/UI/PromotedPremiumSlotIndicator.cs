/*
 * A premium slot indicator that makes the base visibility-and-cost configuration publicly
 * callable.
 */
using UnityEngine;

namespace Our.UI
{
    public class PromotedPremiumSlotIndicator : PromotedSlotIndicatorBase
    {
        private const string TAG = "PromotedPremiumSlotIndicator: ";
    
        public void Configure(bool visible, int purchaseCost)
        {
            base.Configure(visible, purchaseCost);
        }
    }
}
