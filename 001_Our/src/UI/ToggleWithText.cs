/*
 * Wraps a UI Toggle and its Text label, exposing their value and text, and forwards the toggle's
 * changes to _OnValueChanged.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
  public class ToggleWithText : MonoBehaviour
  {
    #region Public members.

    public bool Value
    {
      get { return _Toggle.isOn; }
      // Setting isOn to a new value fires the Toggle's onValueChanged event, so changes made from
      // code also reach _OnValueChanged.
      set { _Toggle.isOn = value; }
    }

    public string Text
    {
      get { return _Text.text; }
      set { _Text.text = value; }
    }

    #endregion // Public members.


    #region MonoBehaviour members.

    protected void Awake()
    {
      // The listener is added in Awake, so changes made before Awake are not forwarded.
      _Toggle.onValueChanged.AddListener(OnValueChanged);
    }

    #endregion // MonoBehaviour members.


    #region Private members.

    private void OnValueChanged(bool value)
    {
      if (_OnValueChanged != null)
      {
        _OnValueChanged(value);
      }
    }

    #endregion // Private members.


    #region Variables.

    private const          string TAG           = "ToggleWithText: ";
    private const          bool   CheckForErrors = true;
    public                 System.Action<bool> _OnValueChanged;
    [SerializeField] private Toggle _Toggle;
    [SerializeField] private Text   _Text;

    #endregion // Variables.
  }
}
