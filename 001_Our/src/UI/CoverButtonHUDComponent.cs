/*
 * Adds only its own log tag to the inherited soldier button behaviour.
 */
using UnityEngine;

namespace Our.UI
{
    public class CoverButtonHUDComponent : SoldierButtonHUDComponent
    {
        private const string TAG = "CoverButtonHUDComponent: ";
    }
}
