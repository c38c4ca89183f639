/*
 * Settings page that asks which device holds the data when linking: one button leads to the
 * link-code entry page, the other to the device-type choice, and back returns to the account page.
 * The buttons are looked up by their serialized component IDs in Awake before the base Awake runs,
 * and the click handlers are attached after both steps.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Our.UI
{
  //
  // Our.UI.SettingsScreenPageLinkDeviceSelectDataSource
  //

  public class
  SettingsScreenPageLinkDeviceSelectDataSource : SettingsScreenPageBase
  {


    #region variables


    //
    // private
    //

    private const string TAG = "SettingsScreenPageLinkDeviceSelectDataSource: ";

    private Button _NewDeviceButton;
    private Button _OldDeviceButton;


    //
    // serialized
    //

    [SerializeField]
    [RequiredComponentIDAttribute(typeof(Button), true)]
    private string _NewDeviceButtonComponentID = "new_device_button";

    [SerializeField]
    [RequiredComponentIDAttribute(typeof(Button), true)]
    private string _OldDeviceButtonComponentID = "old_device_button";


    #endregion

    private void
    UpdateComponentsWithID()
    {
      _NewDeviceButton =
        NewComponentsWithID.GetRegisteredComponent<Button>(_NewDeviceButtonComponentID);

      _OldDeviceButton =
        NewComponentsWithID.GetRegisteredComponent<Button>(_OldDeviceButtonComponentID);
    }


    //
    // MonoBehaviour functions
    //

    protected void
    Awake()
    {
      // The lookup must come first so the button fields are set before listeners are added; the
      // base Awake is called explicitly because this method hides the base one rather than
      // overriding it.
      UpdateComponentsWithID();
      base.Awake();

      _NewDeviceButton.onClick.AddListener(OnNewDeviceButtonClicked);
      _OldDeviceButton.onClick.AddListener(OnOldDeviceButtonClicked);
    }


    //
    // public
    //

    public override void
    OnBackButtonClicked()
    {
      base.OnBackButtonClicked();

      OpenPage<SettingsScreenPageAccount>();
    }


    //
    // protected
    //

    protected override void
    OnPageOpened()
    {
      base.OnPageOpened();

      // Made visible on each open so the player can always step back to the account page.
      SetBackButtonVisible(true);
    }


    //
    // private
    //

    private void
    OnNewDeviceButtonClicked()
    {
      OpenPage<SettingsScreenPageEnterLinkCode>();
    }

    private void
    OnOldDeviceButtonClicked()
    {
      OpenPage<SettingsScreenPageLinkDeviceSelectType>();
    }

  } // class SettingsScreenPageLinkDeviceSelectDataSource

} // namespace Our.UI
