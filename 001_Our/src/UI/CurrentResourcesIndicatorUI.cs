/*
 * A soft currency indicator whose behaviour is all inherited from its base class.
 */
using UnityEngine;

namespace Our.UI
{
    public class CurrentResourcesIndicatorUI : PlayerStatusBarSoftCurrencyIndicatorBase
    {
        private const string TAG = "CurrentResourcesIndicatorUI: ";
    }
}
