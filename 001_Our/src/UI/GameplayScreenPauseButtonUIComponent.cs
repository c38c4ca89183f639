/*
 * Toggles the pause screen on click, closing it when it reports the Opened state and opening it
 * otherwise.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Our.UI
{
public class GameplayScreenPauseButtonUIComponent : MonoBehaviour, IPointerClickHandler {
	private const string TAG = "GameplayScreenPauseButtonUIComponent: ";
	
	public GameplayScreenPauseButtonUIComponent() {
	}
	
	public virtual void OnPointerClick(PointerEventData data) {
		if (IsPauseScreenOpenned()) {
			ClosePauseScreen();
		} else {
			OpenPauseScreen();
		}
	}
	
	private bool IsPauseScreenOpenned()
	{
		// A missing pause screen counts as not opened.
		if(PauseScreen.Get() != null)
			return PauseScreen.Get().CurrentScreenState == ScreenState.Opened;
		
		return false;
	}
	
	private void OpenPauseScreen()
	{
		PauseScreen.Get().OpenScreen();
	}
	
	private void ClosePauseScreen()
	{
		PauseScreen.Get().CloseScreen ();
	}
}
}
