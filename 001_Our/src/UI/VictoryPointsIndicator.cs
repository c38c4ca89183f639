/*
 * Shows the player's victory points through a StatusBarIntegerValueIndicatorUI, and can fade that
 * indicator with an AlphaScreenTransition when restrictive screens open or close. The value is set
 * from PlayerDataHandler when the screen becomes visible, and again on each victory-points change
 * while it stays visible. The transition and its restriction handling exist only when a transition
 * ID is configured. When a transition ends at zero alpha, the indicator object is switched off,
 * and HandleRestrictions switches it back on before playing.
 */
using UnityEngine;
using Our;
using UnityEngine.UI;
using Our.UI;

namespace Our.UI
{
[RequireComponent(typeof(NewRequiredComponentsWithID))]
public class VictoryPointsIndicator : ScreenComponentBase
{
	private const string TAG = "VictoryPointsIndicator: ";
	private const bool CheckForErrors = true;

    #region Interface
    [RequiredComponentIDAttribute(typeof(StatusBarIntegerValueIndicatorUI), true)]
    [SerializeField]
    protected string _VictoryPointsIndicatorComponentID = "victory_points_indicator";

    [RequiredComponentIDAttribute(typeof(AlphaScreenTransition), true)]
    [SerializeField]
    protected string _VictoryPointsIndicatorTransitionComponentID = "victory_points_indicator_transition";
    #endregion

    #region Unity events
    protected void Awake()
	{
		UpdateComponentsWithID();
		
		base.Awake();
	}
	
	protected void Start()
	{
		base.Start();

        // Both subscriptions depend on the transition existing, which lets HandleRestrictions and
        // OnIndicatorTransitionFinished use it without null checks.
        if(_VictoryPointsIndicatorTransition != null)
        {
            _VictoryPointsIndicatorTransition._OnFinished += OnIndicatorTransitionFinished;

            RestrictiveScreensWatcher.Get()._OnStateChanged += HandleRestrictions;
        }
    }
	
	protected void OnDestroy()
	{
		base.OnDestroy();
        // Runs even if Start never subscribed, since removing a delegate that was never added
        // leaves the event unchanged.
        RestrictiveScreensWatcher.Get()._OnStateChanged -= HandleRestrictions;
    }
	
	protected override void OnScreenBecameVisible()
    {
        base.OnScreenBecameVisible();
		
		GameData.Get().PlayerDataHandler._OnVictoryPointsChanged += OnVictoryPointsChanged;
		
		UpdateGUI();
        // Skips the value animation, so the indicator jumps straight to the current points after
        // being hidden.
        _VictoryPointsIndicator.FastForwardAnimation();
    }
    
    protected override void OnScreenBecameInvisible()
    {
        base.OnScreenBecameInvisible();
        
		GameData.Get().PlayerDataHandler._OnVictoryPointsChanged -= OnVictoryPointsChanged;
	}
	#endregion
	
    protected void HandleRestrictions(bool isRestrictiveScreenOpened)
    {
        // Reactivates the object first, because OnIndicatorTransitionFinished may have disabled it
        // after an earlier transition ended at zero alpha.
        _VictoryPointsIndicatorTransition.gameObject.SetActive(true);
        if (isRestrictiveScreenOpened)
        {
            _VictoryPointsIndicatorTransition.PlayReverse();
        }
        else
        {
            _VictoryPointsIndicatorTransition.PlayForward();
        }
    }

	private void UpdateGUI()
	{
		_VictoryPointsIndicator.Value = GameData.Get().PlayerDataHandler.VictoryPoints;
	}
	
	private void OnVictoryPointsChanged(int newVictoryPoints, int oldVictoryPoints)
	{
		// Both event arguments are ignored; the value is read again from PlayerDataHandler.
		UpdateGUI();
	}

    private void OnIndicatorTransitionFinished()
    {
        // Approximately allows for float error in the final alpha. A transition that ends with any
        // visible alpha leaves the object active.
        if (Mathf.Approximately(_VictoryPointsIndicatorTransition.CanvasGroup.alpha, 0f))
        {
            _VictoryPointsIndicatorTransition.gameObject.SetActive(false);
        }
    }

	private void UpdateComponentsWithID()
	{
        _VictoryPointsIndicator = NewComponentsWithID.GetRegisteredComponent<StatusBarIntegerValueIndicatorUI>(_VictoryPointsIndicatorComponentID);
        // An empty transition ID leaves the transition null, which turns off all restriction
        // handling.
        if (!_VictoryPointsIndicatorTransitionComponentID.IsEmptyOrNull())
        {
            _VictoryPointsIndicatorTransition = NewComponentsWithID.GetRegisteredComponent<AlphaScreenTransition>(_VictoryPointsIndicatorTransitionComponentID);
        }
    }
	#region Data
    private StatusBarIntegerValueIndicatorUI _VictoryPointsIndicator = null;
    private AlphaScreenTransition _VictoryPointsIndicatorTransition = null;
    #endregion
}
}
