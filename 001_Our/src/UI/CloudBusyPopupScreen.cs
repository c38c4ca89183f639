/*
 * Popup shown while a cloud save runs: OnCloudSaveStart shows a loading symbol and schedules a
 * timeout warning, and OnCloudSaveEnd cancels pending invokes, hides everything and closes the
 * screen. A separate not-signed-in dialog can be shown with a cancel callback, and
 * _SignInDialogOpened keeps that dialog visible and the screen open across save start and end
 * transitions. Child elements are looked up by string IDs registered with
 * NewRequiredComponentsWithID, and the sign-in buttons are bound in Start.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

namespace Our.UI 
{
/// <summary>
/// Used to show a connection loading symbol, and a connection error symbol as simple popup.
/// In addition user input can be disabled while popup is shown.
/// </summary>
[RequireComponent(typeof(NewRequiredComponentsWithID))]
public class CloudBusyPopupScreen : BaseUnityUIScreen {
	//----------------------------------------------------------
	// Members
	
	//required for singleton
	private const string TAG = "CloudBusyPopupScreen: ";
	
	private static CloudBusyPopupScreen _Instance = null;

	/// <summary>
	/// While true, HideAllScreenComponents leaves the sign-in dialog visible and GoToIdleState does
	/// not close the screen.
	/// </summary>
	private bool _SignInDialogOpened = false;
	/// <summary>
	/// Callbacks passed to ShowNotSignedInWarning are combined here, then invoked once and cleared
	/// when the cancel path runs.
	/// </summary>
	private System.Action _CancelCallback = null;
	
	//gui elements

	[Tooltip("Enables this screen 5 seconds after start, second pahse ends after 10 seconds.")]
	[SerializeField]
	protected bool _TestScreen = false;

	[RequiredComponentID(typeof(RectTransform))]
	[SerializeField]
	protected string _LoadingSymbolID = "LoadingSymbol";
	[RequiredComponentID(typeof(RectTransform))]
	[SerializeField]
	protected string _WarningMessageRootID = "WarningMessageRoot";
	
	[RequiredComponentID(typeof(RectTransform))]
	[SerializeField]
	protected string _NotSingedInMessageRoot = "NotSignedInMessageRoot";
	[RequiredComponentID(typeof(Button))]
	[SerializeField]
	protected string _SignInCancelButtonID = "SigninCancelButton";
	[RequiredComponentID(typeof(Button))]
	[SerializeField]
	protected string _SignInButtonID = "SigninButton";


	//Timings

	[Tooltip ("Time in seconds after which the warning popup is shown and user input is disable")]
	[SerializeField]
	protected float _TimeUntilCloudTimeoutWarning = 10.0f;

	//----------------------------------------------------------
	// Methods
	public static CloudBusyPopupScreen Get() {
		// Returns null until an instance has run Awake, because there is no scene search fallback.
		return _Instance;
	}

	protected override void Awake() {
		//mise en place of instance
		if (_Instance == null) {
			_Instance = this;
		} else
		{
			// A duplicate logs and returns before base.Awake, so it never initialises as a screen.
			Debug.LogError(TAG + "Instance already exists on GameObject: " + this.gameObject.name);
			return;
		}
		
		base.Awake();
		
		if (_TestScreen) {
			// In test mode the first call starts loading at 5 s, so with the default 10 s timeout
			// the warning appears at 15 s, and the second call at 25 s restarts the loading phase.
			Invoke ("OnCloudSaveStart", 5.0f);
			Invoke ("OnCloudSaveStart", 5.0f + _TimeUntilCloudTimeoutWarning + 10.0f);
		}
	}
	
	void Start () {
		HideAllScreenComponents();

		UnityGuiUtils.BindButton(this, _SignInButtonID, OnSigninButtonClicked);
		UnityGuiUtils.BindButton(this, _SignInCancelButtonID, OnCancelButtonClicked);
	}
	
	public void OnCloudSaveStart() {
		GoToSimpleLoadingSymbolState();
	}
	
	public void OnCloudSaveEnd() {
		GoToIdleState();	
	}

	public void ShowNotSignedInWarning(System.Action cancelCallback)
	{
		_SignInDialogOpened = true;
		HideAllScreenComponents();
		ShowNotSignedInDialog(true);
		if(cancelCallback != null)
			_CancelCallback += cancelCallback;
	}
	
	private void OnCancelButtonClicked()
	{
		_SignInDialogOpened = false;
		ShowNotSignedInDialog(false);
		if(_CancelCallback != null)
		{
			// The callback is cleared after running, so a second cancel does not invoke it again.
			_CancelCallback();
			_CancelCallback = null;
		}
	}
	
	private void OnSigninButtonClicked()
	{
		_SignInDialogOpened = false;
		ShowNotSignedInDialog(false);
		// Without a cloud controller the cancel path runs instead, so the stored callback still
		// fires.
		if (CloudGameController.Get() != null)
			CloudGameController.Get().RequestAppReload();
		else
			OnCancelButtonClicked();
	}
	
	private void GoToSimpleLoadingSymbolState() {
		HideAllScreenComponents();
		
		ShowSimpleLoadingSymbol();
		OpenScreen();
		
		// CancelInvoke in GoToIdleState is what stops this warning when the save ends before the
		// timeout.
		Invoke ("GoToWarningPopupState", _TimeUntilCloudTimeoutWarning);
	}
	
	private void GoToWarningPopupState() {
		// Switching to the warning hides the loading symbol, so only one of the two is visible.
		HideAllScreenComponents();
		
		ShowCloudTimeoutWarning();
	}
	
	private void GoToIdleState() {
		CancelInvoke();
		
		HideAllScreenComponents();
		if(!_SignInDialogOpened)
			CloseScreen();
	}
	
	private void ShowNotSignedInDialog(bool show)
	{
		// Only opening happens here; hiding the dialog leaves the screen itself open.
		if(show)
			OpenScreen();
		RectTransform notSignedInMessageRoot = NewRequiredComponentsWithID.GetRegisteredComponent<RectTransform>(this, _NotSingedInMessageRoot);
		notSignedInMessageRoot.gameObject.SetActive(show);
	}
	
	private void ShowSimpleLoadingSymbol() {
		RectTransform simpleLoadingSymbolRoot = NewRequiredComponentsWithID.GetRegisteredComponent<RectTransform>(this, _LoadingSymbolID);
		simpleLoadingSymbolRoot.gameObject.SetActive(true);
	}
	
	private void ShowCloudTimeoutWarning() {
		RectTransform warningMessageRoot = NewRequiredComponentsWithID.GetRegisteredComponent<RectTransform>(this, _WarningMessageRootID);
		warningMessageRoot.gameObject.SetActive(true);
	}
	
	private void HideAllScreenComponents() {
		RectTransform simpleLoadingSymbolRoot = NewRequiredComponentsWithID.GetRegisteredComponent<RectTransform>(this, _LoadingSymbolID);
		simpleLoadingSymbolRoot.gameObject.SetActive(false);
		
		RectTransform cloudTimeoutSymbolRoot = NewRequiredComponentsWithID.GetRegisteredComponent<RectTransform>(this, _WarningMessageRootID);
		cloudTimeoutSymbolRoot.gameObject.SetActive(false);
		
		// The sign-in dialog is hidden only when it is not flagged as open, which keeps it visible
		// through save state changes.
		if(!_SignInDialogOpened)
			ShowNotSignedInDialog(false);
	}
}
}
