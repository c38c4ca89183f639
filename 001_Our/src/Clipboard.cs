/*
 * Reads and writes the system clipboard through GUIUtility's static systemCopyBuffer property,
 * which it finds by reflection. When that property cannot be found, Store and Load fall back to a
 * static string kept inside this process.
 */
using UnityEngine;

using System.Reflection;


namespace Our
{
  public class Clipboard : MonoBehaviour
  {
    #region Public members.

    public static void Store(string value)
    {
      var property = GetSystemCopyBufferProperty();
      if (property == null)
      {
        _CustomBuffer = value;
        return;
      }
      property.SetValue(null, value, null);
    }

    public static string Load()
    {
      var property = GetSystemCopyBufferProperty();
      if (property == null)
      {
        return _CustomBuffer;
      }
      string value = (string)property.GetValue(null, null);
      return value;
    }

    #endregion // Public members.


    #region Private members.

    /// <summary>
    /// The PropertyInfo is cached after the first successful lookup. A failed lookup leaves the
    /// field null, so every later call searches again.
    /// </summary>
    private static PropertyInfo GetSystemCopyBufferProperty()
    {
      if (_SystemCopyBufferProperty == null)
      {
        var type = typeof(GUIUtility);
        // Static members are searched, whether public or non-public.
        _SystemCopyBufferProperty = type.GetProperty("systemCopyBuffer", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
      }
      
      return _SystemCopyBufferProperty;
    }

    #endregion // Private members.


    #region Variables.

    private const string TAG = "Clipboard: ";

    private static PropertyInfo _SystemCopyBufferProperty = null;
    /// <summary>
    /// The fallback buffer starts empty and is shared by every caller of Store and Load while the
    /// property stays unavailable.
    /// </summary>
    private static string _CustomBuffer = string.Empty;

    #endregion // Variables.
  }
}
