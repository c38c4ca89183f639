/*
 * Root settings page with four buttons: two open external pages through Application.OpenURL using
 * serialized URLs, and two move to the account and credits pages inside the settings screen.
 * Buttons are fetched by component ID in Awake before the base Awake runs, and the click handlers
 * are attached after that.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Our.UI
{
  //
  // Our.UI.SettingsScreenPageMain
  //

  public class
  SettingsScreenPageMain : SettingsScreenPageBase
  {


    #region variables


    //
    // private
    //

    private const string TAG = "SettingsScreenPageMain: ";

    private Button _TermOfUseButton;
    private Button _AccountsButton;
    private Button _CreditsButton;
    private Button _HelpButton;


    //
    // serialized
    //

    [SerializeField]
    [RequiredComponentIDAttribute(typeof(Button), true)]
    private string _TermOfUseButtonComponentID = "term_of_use_button";

    [SerializeField]
    [RequiredComponentIDAttribute(typeof(Button), true)]
    private string _AccountsButtonComponentID = "accounts_button";

    [SerializeField]
    [RequiredComponentIDAttribute(typeof(Button), true)]
    private string _CreditsButtonComponentID = "credits_button";

    [SerializeField]
    [RequiredComponentIDAttribute(typeof(Button), true)]
    private string _HelpButtonComponentID = "help_button";

    /// <summary>
    /// Both URLs are serialized, so each scene or prefab instance can point the two link buttons
    /// elsewhere without code changes.
    /// </summary>
    [SerializeField]
    private string _TermOfUseUrl = string.Empty;

    [SerializeField]
    private string _HelpUrl = string.Empty;


    #endregion

    private void
    UpdateComponentsWithID()
    {
      _TermOfUseButton =
        NewComponentsWithID.GetRegisteredComponent<Button>(_TermOfUseButtonComponentID);

      _AccountsButton =
        NewComponentsWithID.GetRegisteredComponent<Button>(_AccountsButtonComponentID);

      _CreditsButton =
        NewComponentsWithID.GetRegisteredComponent<Button>(_CreditsButtonComponentID);

      _HelpButton =
        NewComponentsWithID.GetRegisteredComponent<Button>(_HelpButtonComponentID);
    }


    //
    // MonoBehaviour functions
    //

    protected void
    Awake()
    {
      // The lookups must finish before listeners are attached, or the button fields would still be
      // null when AddListener runs.
      UpdateComponentsWithID();
      base.Awake();

      _TermOfUseButton.onClick.AddListener(OnTermOfUseButtonClicked);
      _AccountsButton.onClick.AddListener(OnAccountsButtonClicked);
      _CreditsButton.onClick.AddListener(OnCreditsButtonClicked);
      _HelpButton.onClick.AddListener(OnHelpButtonClicked);
    }


    //
    // events
    //

    private void
    OnTermOfUseButtonClicked()
    {
      // Hands the URL to the platform's handler; nothing here checks whether it opened.
      Application.OpenURL(_TermOfUseUrl);
    }

    private void
    OnAccountsButtonClicked()
    {
      // Handled inside the settings screen, unlike the two URL buttons.
      OpenPage<SettingsScreenPageAccount>();
    }

    private void
    OnCreditsButtonClicked()
    {
      OpenPage<SettingsScreenPageCredits>();
    }

    private void
    OnHelpButtonClicked()
    {
      Application.OpenURL(_HelpUrl);
    }

  } // class SettingsScreenPageMain

} // namespace Our.UI
