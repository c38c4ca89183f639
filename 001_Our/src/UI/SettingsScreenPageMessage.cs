/*
 * Generic message page of the settings screen. Callers build a Message, or use the static helpers,
 * which fill the title and text fields and record the page to open on okay; ShowMessage stores it
 * on the page and then opens the page. SetMessage turns the stored page types into callbacks, and
 * RebuildGUI shows only the text blocks that have content and shows the okay and back buttons only
 * when a callback for them exists. The message is dropped when the page closes, so each opening
 * needs a fresh SetMessage first.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Our.UI
{

  //
  // Our.UI.SettingsScreenPageMessage
  //

  public class
  SettingsScreenPageMessage : SettingsScreenPageBase
  {


    #region variables


    //
    // private
    //

    private const string TAG = "SettingsScreenPageMessage: ";

    private Text _SecondaryHeaderText;
    private Text _UpperMessageText;
    private Text _WarningText;
    private Text _LowerMessageText;

    private Transform _SecondaryHeaderContainer;
    private Transform _UpperMessageContainer;
    private Transform _WarningContainer;
    private Transform _LowerMessageContainer;

    /// <summary>
    /// The message being shown; null until SetMessage runs and again after the page closes.
    /// </summary>
    private Message _Message;


    //
    // serialized
    //

    [RequiredComponentIDAttribute(typeof(Text), true)]
    [SerializeField]
    private string _SecondaryHeaderTextComponentID = "secondary_header_text";

    [SerializeField]
    [RequiredComponentIDAttribute(typeof(Text), true)]
    private string _UpperMessageTextComponentID = "upper_message_text";

    [SerializeField]
    [RequiredComponentIDAttribute(typeof(Text), true)]
    private string _WarningTextComponentID = "warning_text";

    [RequiredComponentIDAttribute(typeof(Text), true)]
    [SerializeField]
    private string _LowerMessageTextComponentID = "lower_message";

    [RequiredComponentIDAttribute(typeof(Transform), true)]
    [SerializeField]
    private string _SecondaryHeaderContainerComponentID = "secondary_header_container";

    [SerializeField]
    [RequiredComponentIDAttribute(typeof(Transform), true)]
    private string _UpperMessageContainerComponentID = "upper_message_container";

    [RequiredComponentIDAttribute(typeof(Transform), true)]
    [SerializeField]
    private string _WarningContainerComponentID = "warning_container";

    [SerializeField]
    [RequiredComponentIDAttribute(typeof(Transform), true)]
    private string _LowerMessageContainerComponentID = "lower_message_container";


    #endregion


    /// <summary>
    /// Message data: text for each block, optional okay and back callbacks, and optional page types
    /// that SetMessage turns into extra callbacks opening those pages.
    /// </summary>
    public class
    Message
    {
      public string            _Title;
      public string            _SecondaryHeader;
      public string            _UpperMessage;
      public string            _WarningMessage;
      public string            _LowerMessage;

      /// <summary>
      /// Callers may set these directly; page switches from the two Type fields are appended to
      /// them by SetMessage.
      /// </summary>
      public OnButtonClickedDelegate _OnBackButtonClicked;
      public OnButtonClickedDelegate _OnOkayButtonClicked;
      
      public Type              _PageOpenOnBackButtonClicked;
      public Type              _PageOpenOnOkayButtonClicked;

      public delegate void OnButtonClickedDelegate();
    }


    //
    // public variables
    //

    public override string Title
    {
      get
      {
        // Falls back to the page's base title when no message is set or its title is empty or
        // null.
        if (_Message != null && !_Message._Title.IsEmptyOrNull())
        {
          return _Message._Title;
        }
        return base.Title;
      }
    }


    //
    // static functions
    //

    static public void
    ShowMessage(Message message)
    {
      // The message is set before the page opens so OnPageOpened can rebuild from it; if the page
      // is already open, SetMessage rebuilds at once.
      SettingsScreen settings_screen = SettingsScreen.Get();

      SettingsScreenPageMessage page = settings_screen.GetPage<SettingsScreenPageMessage>();
      page.SetMessage(message);

      settings_screen.OpenPage<SettingsScreenPageMessage>();
    }

    static public void
    ShowMessage<NextPage>(string title,
                          string message)
      where NextPage : SettingsScreenPageBase
    {
      Message the_message = new Message();
      the_message._Title = title;
      the_message._UpperMessage = message;
      // Only the okay target is set, so on this message the back button is hidden.
      the_message._PageOpenOnOkayButtonClicked = typeof(NextPage);

      ShowMessage(the_message);
    }

    static public void
    ShowMessage<NextPage>(string title,
                          string secondaryTitle,
                          string message)
      where NextPage : SettingsScreenPageBase
    {
      Message the_message = new Message();
      the_message._Title = title;
      the_message._SecondaryHeader = secondaryTitle;
      the_message._UpperMessage = message;
      the_message._PageOpenOnOkayButtonClicked = typeof(NextPage);

      ShowMessage(the_message);
    }

    static public void
    ShowWarning<NextPage>(string title,
                          string message)
      where NextPage : SettingsScreenPageBase
    {
      Message the_message = new Message();
      the_message._Title = title;
      the_message._WarningMessage = message;
      the_message._PageOpenOnOkayButtonClicked = typeof(NextPage);

      ShowMessage(the_message);
    }

    static public void
    ShowWarning<NextPage>(string title,
                          string upperMessage,
                          string warningMessage,
                          string lowerMessage)
      where NextPage : SettingsScreenPageBase
    {
      Message the_message = new Message();
      the_message._Title = title;
      the_message._UpperMessage = upperMessage;
      the_message._WarningMessage = warningMessage;
      the_message._LowerMessage = lowerMessage;
      the_message._PageOpenOnOkayButtonClicked = typeof(NextPage);

      ShowMessage(the_message);
    }


    //
    // public functions
    //

    public void
    SetMessage(Message message)
    {
      _Message = message;

      // Using += keeps any callback the caller set and runs the page switch after it; the lambdas
      // read the _Message field at click time, and passing the same Message again appends another
      // switch.
      if (_Message._PageOpenOnBackButtonClicked != null)
      {
        _Message._OnBackButtonClicked +=
          () => { OpenPage(_Message._PageOpenOnBackButtonClicked); };
      }

      if (_Message._PageOpenOnOkayButtonClicked != null)
      {
        _Message._OnOkayButtonClicked +=
          () => { OpenPage(_Message._PageOpenOnOkayButtonClicked); };
      }

      // While the page is closed the rebuild waits for OnPageOpened instead.
      if (IsOpened)
      {
        RebuildGUI();
      }
    }

    public override void
    OnOkayButtonClicked()
    {
      base.OnOkayButtonClicked();
      // Relies on RebuildGUI making the okay button visible only when this callback is set.
      _Message._OnOkayButtonClicked();
    }

    public override void
    OnBackButtonClicked()
    {
      base.OnBackButtonClicked();
      // Like okay, this is reached through the back button, which RebuildGUI shows only when the
      // callback is set.
      _Message._OnBackButtonClicked();
    }

    private void
    UpdateComponentsWithID()
    {
      _SecondaryHeaderText =
        NewComponentsWithID.GetRegisteredComponent<Text>(_SecondaryHeaderTextComponentID);

      _UpperMessageText =
        NewComponentsWithID.GetRegisteredComponent<Text>(_UpperMessageTextComponentID);

      _WarningText =
        NewComponentsWithID.GetRegisteredComponent<Text>(_WarningTextComponentID);

      _LowerMessageText =
        NewComponentsWithID.GetRegisteredComponent<Text>(_LowerMessageTextComponentID);

      _SecondaryHeaderContainer =
        NewComponentsWithID.GetRegisteredComponent<Transform>(_SecondaryHeaderContainerComponentID);

      _UpperMessageContainer =
        NewComponentsWithID.GetRegisteredComponent<Transform>(_UpperMessageContainerComponentID);

      _WarningContainer =
        NewComponentsWithID.GetRegisteredComponent<Transform>(_WarningContainerComponentID);

      _LowerMessageContainer =
        NewComponentsWithID.GetRegisteredComponent<Transform>(_LowerMessageContainerComponentID);
    }

    protected void
    Awake()
    {
      UpdateComponentsWithID();
      // Component lookup runs before the base Awake, in the same order as the other settings
      // pages.
      base.Awake();
    }

    protected override void
    OnPageOpened()
    {
      base.OnPageOpened();

      RebuildGUI();
    }

    protected override void
    OnPageClosed()
    {
      base.OnPageClosed();

      // Clearing the message means a stale one is never shown again; RebuildGUI needs SetMessage
      // to run before the next open.
      _Message = null;
    }

    private void
    RebuildGUI()
    {
      // Each of the four text blocks goes through the same show-or-hide rule in UpdateTextGUI.
      UpdateTextGUI(_SecondaryHeaderText,
                    _SecondaryHeaderContainer,
                    _Message._SecondaryHeader);

      UpdateTextGUI(_UpperMessageText,
                    _UpperMessageContainer,
                    _Message._UpperMessage);

      UpdateTextGUI(_WarningText,
                    _WarningContainer,
                    _Message._WarningMessage);

      UpdateTextGUI(_LowerMessageText,
                    _LowerMessageContainer,
                    _Message._LowerMessage);

      // Button visibility follows the callbacks, so a message with neither callback shows no okay
      // or back button; both are re-enabled on every rebuild.
      SetOkayButtonVisible(_Message._OnOkayButtonClicked != null);
      SetOkayButtonEnabled(true);

      SetBackButtonVisible(_Message._OnBackButtonClicked != null);
      SetBackButtonEnabled(true);
    }

    private void
    UpdateTextGUI(Text text,
                  Transform textContainer,
                  string message)
    {
      // An empty or null block hides its whole container and clears the text, so no empty block
      // stays visible.
      if (message.IsEmptyOrNull())
      {
        textContainer.gameObject.SetActive(false);
        text.text = string.Empty;
      }
      else
      {
        textContainer.gameObject.SetActive(true);
        text.text = message;
      }
    }
  } // class SettingsScreenPageMessage

} // namespace Our.UI
