/*
 * A component, at most one per GameObject, that holds serialized ScreenProperties and exposes them
 * to code as read-only.
 */
using System;

using UnityEngine;


namespace Our
{
  [DisallowMultipleComponent]
  public class LoadedScreenProperties : MonoBehaviour
  {
    #region Structures.

    [Serializable]
    public struct ScreenProperties
    {
      public string _ScreenParentName;
    }

    #endregion // Structures.


    #region Public members.

    /// <summary>
    /// ScreenProperties is a struct, so this returns a copy. Changing the returned value does not
    /// change the component's data.
    /// </summary>
    public ScreenProperties Properties
    {
      get { return _Properties; }
    }

    #endregion // Public members.


    #region Variables.

    private const string TAG = "LoadedScreenProperties: ";
    [SerializeField] private ScreenProperties _Properties = new ScreenProperties();

    #endregion // Variables.
  }
}
