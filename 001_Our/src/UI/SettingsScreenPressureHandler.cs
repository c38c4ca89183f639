/*
 * Pressure-drag root for the settings screen that adds nothing to its base class.
 */
namespace Our.UI {
using UnityEngine;

public class SettingsScreenPressureHandler : PressureDragRootBase
{
    private const string TAG = "SettingsScreenPressureHandler: ";
}
}
