/*
 * Settings page for choosing the device type during linking. The native-device button only shows a
 * localized explanation through the message page, whose okay button then opens the account page;
 * the other button asks the link-code display page to start linking with a code. The buttons and
 * the label are found by serialized component IDs in Awake, and back returns to the data-source
 * page.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Our.UI
{
  //
  // Our.UI.SettingsScreenPageLinkDeviceSelectType
  //

  public class SettingsScreenPageLinkDeviceSelectType : SettingsScreenPageBase
  {


    #region variables


    //
    // private
    //

    private const string TAG = "SettingsScreenPageLinkDeviceSelectType: ";

    private Button _NativeDeviceButton;
    private Text _NativeDeviceButtonText;
    private Button _AnotherDeviceButton;


    //
    // serialized
    //

    [SerializeField]
    [RequiredComponentIDAttribute(typeof(Button), true)]
    private string _NativeDeviceButtonComponentID = "native_device_button";
    
    [SerializeField]
    [RequiredComponentIDAttribute(typeof(Text), true)]
    private string _NativeDeviceButtonTextComponentID = "native_device_button_text";
    
    [SerializeField]
    [RequiredComponentIDAttribute(typeof(Button), true)]
    private string _AnotherDeviceButtonComponentID = "another_device_button";


    #endregion

    private void
    UpdateComponentsWithID()
    {
      _NativeDeviceButton =
        NewComponentsWithID.GetRegisteredComponent<Button>(_NativeDeviceButtonComponentID);

      _NativeDeviceButtonText =
        NewComponentsWithID.GetRegisteredComponent<Text>(_NativeDeviceButtonTextComponentID);

      _AnotherDeviceButton =
        NewComponentsWithID.GetRegisteredComponent<Button>(_AnotherDeviceButtonComponentID);
    }


    //
    // MonoBehaviour functions
    //

    protected void
    Awake()
    {
      UpdateComponentsWithID();
      base.Awake();

      _NativeDeviceButton.onClick.AddListener(OnNativeDeviceButtonClicked);
      _AnotherDeviceButton.onClick.AddListener(OnAnotherDeviceButtonClicked);

      // The label is set once in Awake from the localisation table, so it is not refreshed on
      // later openings of the page.
      _NativeDeviceButtonText.text = Localisation.Get().GetString("DEVICE_LINK_ANDROID_DEVICE");
    }


    //
    // public
    //

    public override void
    OnBackButtonClicked()
    {
      base.OnBackButtonClicked();

      OpenPage<SettingsScreenPageLinkDeviceSelectDataSource>();
    }


    //
    // protected
    //

    protected override void
    OnPageOpened()
    {
      base.OnPageOpened();

      SetBackButtonVisible(true);
    }


    //
    // private
    //

    private void
    OnNativeDeviceButtonClicked()
    {
      string description_title =
        Localisation.Get().GetString("DEVICE_LINK_ANDROID_DEVICE_DESCRIPTION_TITLE");
      string description =
        Localisation.Get().GetString("DEVICE_LINK_ANDROID_DEVICE_DESCRIPTION");

      // This page's own title becomes the message title and the localized title becomes the
      // secondary header; okay leads to the account page, and since no back target is given the
      // message page hides its back button.
      SettingsScreenPageMessage.ShowMessage<SettingsScreenPageAccount>(Title,
                                                                       description_title,
                                                                       description);
    }

    private void
    OnAnotherDeviceButtonClicked()
    {
      // Calls into the display-link-code page directly; this handler does not itself call
      // OpenPage.
      SettingsScreen.GetPage<SettingsScreenPageDisplayLinkCode>()
                    .StartLinkingToDeviceWithCode();
    }

  } // class SettingsScreenPageLinkDeviceSelectType

} // namespace Our.UI
