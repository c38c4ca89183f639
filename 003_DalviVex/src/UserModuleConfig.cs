/*
 * Holds the flags that decide whether device identifier and model are added to linked-account
 * JSON, plus the values themselves. Public properties wrap abstract getters, and the concrete
 * subclass fills those from Unity's SystemInfo. A debug setting can replace the reported model.
 */
using UnityEngine;
using System;
using LitJson;

namespace DalviVex
{
[Serializable]
public abstract class UserModuleConfigurationBase
{
    [Serializable]
    public class DebugSettings
    {
        public Boolean _TestDeviceModel = false;
        public string _TestDeviceModelName = "";
    }

    public DebugSettings _DebugSettings = new DebugSettings();
    public bool _TrackDeviceIdentifier = false;
    public bool _TrackDeviceModel = false;

    /// <summary>
    /// Unlike DeviceModel, this property has no debug override.
    /// </summary>
    public string DeviceIdentifier
    {
        get
        {
            return DeviceIdentifierInternal;
        }
    }

    public string DeviceModel
    {
        get
        {
            // With the test flag on, _TestDeviceModelName is returned even when empty, and the
            // serializer then omits deviceModel.
            if (_DebugSettings._TestDeviceModel)
            {
                return _DebugSettings._TestDeviceModelName;
            }
            else
            {
                return DeviceModelInternal;
            }
        }
    }


    public abstract string DeviceIdentifierInternal
    {
        get;
    }

    public abstract string DeviceModelInternal
    {
        get;
    }

    protected UserModuleConfigurationBase()
    { }


}

public class UserModuleConfiguration : UserModuleConfigurationBase
{
    public override string DeviceIdentifierInternal
    {
        // Both values are read from SystemInfo on each access and are not cached.
        get { return SystemInfo.deviceUniqueIdentifier ; }
    }

    public override string DeviceModelInternal
    {
        get { return SystemInfo.deviceModel; }
    }
}
}
