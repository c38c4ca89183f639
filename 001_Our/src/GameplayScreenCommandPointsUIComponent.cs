/*
 * Shows the combat scene's current command points as a whole number in the Text on the same
 * GameObject and keeps it current by subscribing to the controller's change event in Start and
 * unsubscribing in OnDestroy. On each change it also copies the value into a status bar found
 * among its parents, when one exists.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Our {
public class GameplayScreenCommandPointsUIComponent : MonoBehaviour {
	private const string  TAG = "GameplayScreenCommandPointsUIComponent: ";
	
	//-----------------------------------------------------------
	// Members
	
	private Text _CachedText;

	public GameplayScreenCommandPointsUIComponent() {
	}
	
	//-----------------------------------------------------------
	// Methods

	void Start () {
		_CachedText = GetComponent<Text>();
		CombatSceneController cachedCSC = CombatSceneController.Get();
		_CachedText.text = ((int)cachedCSC.CurrentCommandPoints).ToString();
		
		cachedCSC.OnCommandPointsChanged += OnCommandPointsChanged;
	}
	
	private void OnCommandPointsChanged(CombatSceneController csc) {
		_CachedText.text = ((int) csc.CurrentCommandPoints).ToString();
		
		Our.UI.StatusBarIntegerValueIndicatorUI statusBarComponent = GetComponentInParent<Our.UI.StatusBarIntegerValueIndicatorUI>();
		if(statusBarComponent != null)
		{
			// Sets the parent status bar to the current command points.
			statusBarComponent.Value = (int) csc.CurrentCommandPoints;
		}
	}
	
	private void OnDestroy() {
		CombatSceneController cachedCSC = CombatSceneController.Get();

		// The controller can be absent when this object is destroyed, so the handler is removed
		// only if one is found.
		if(cachedCSC != null)
			cachedCSC.OnCommandPointsChanged -= OnCommandPointsChanged;
	}
}
}
