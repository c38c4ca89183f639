/*
 * A button that reports firm presses alongside normal clicks. A pressure begin on an idle,
 * interactable button moves it to the pressed state, and a pointer up or pressure end moves it to
 * ended. The click that follows resets it to idle and fires _OnPressureClick in place of the base
 * click. SetPressureState raises _OnBeginPressureTouch on entering the pressed state and
 * _OnEndPressureTouch on leaving it. Only left-button events take part.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Our.UI
{
	public class PressureButton : ButtonWithExposedState, IEventSystemHandler, IBeginPressureTouchHandler, IEndPressureTouchHandler
	{
		private const string TAG = "PressureButton: ";
	
		[System.Serializable]
		public class ButtonEvent : UnityEvent {}
		
		private enum PressureState
		{ None, IsPressurePressed,EndedPressurePress, CancelledPressurePress }

		private PressureState CurrentPressureState { get { return _PressureState; } }
		
		private PressureState _PressureState;
		
		/// <summary>
		/// These events are NonSerialized, so they do not appear in the Inspector and listeners
		/// must be added in code.
		/// </summary>
		[System.NonSerialized]
		public ButtonEvent _OnBeginPressureTouch = new ButtonEvent();
		[System.NonSerialized]
		public ButtonEvent _OnEndPressureTouch = new ButtonEvent();
		
		[System.NonSerialized]
		public ButtonEvent _OnPressureClick = new ButtonEvent();
		
		public override void OnPointerClick(PointerEventData eventData)
		{
			// Any non-idle state consumes the click, so base.OnPointerClick is skipped once a
			// pressure press has begun.
			if(CurrentPressureState != PressureState.None)
			{
				if(IsInterestedEvent(eventData))
				{
					bool isPressurePressed = CurrentPressureState == PressureState.IsPressurePressed || 
											 CurrentPressureState == PressureState.EndedPressurePress;
									
					SetPressureState(PressureState.None);
					
					if(isPressurePressed)
					{
						if(CanSendEvents())
							_OnPressureClick.Invoke();
					}
				}
			}
			else
			{
				base.OnPointerClick(eventData);
			}
		}
		
		public override void OnSubmit(BaseEventData eventData)
		{
			base.OnSubmit(eventData);
		}
		
		public override void OnPointerDown(PointerEventData eventData)
		{
			base.OnPointerDown(eventData);
			
			if(IsInterestedEvent(eventData))
			{
				// A fresh press starts idle. If the button was still in the pressed state, this
				// change fires _OnEndPressureTouch.
				SetPressureState(PressureState.None);
			}
		}
		
		public override void OnPointerUp(PointerEventData eventData)
		{
			base.OnPointerUp(eventData);
			
			if(IsInterestedEvent(eventData))
			{
				if(CurrentPressureState == PressureState.IsPressurePressed)
				{
					SetPressureState(PressureState.EndedPressurePress);
				}
			}
		}
		
		public void OnBeginPressureTouch(PointerEventData eventData)
		{
			if(IsInterestedEvent(eventData))
			{
				if(CanSendEvents() && CurrentPressureState == PressureState.None)
				{
					SetPressureState(PressureState.IsPressurePressed);
				}
			}
		}
		
		public void OnEndPressureTouch(PointerEventData eventData)
		{
			if(IsInterestedEvent(eventData))
			{
				if(CurrentPressureState == PressureState.IsPressurePressed)
				{
					SetPressureState(PressureState.EndedPressurePress);
				}
			}
		}
		
		private void SetPressureState(PressureState pressureState)
		{
			if(CurrentPressureState != pressureState)
			{
				PressureState previousPressureState = CurrentPressureState;
				_PressureState = pressureState;
				

				// The previous state is checked first, so a change from pressed straight to idle
				// or ended raises only the end event.
				if(previousPressureState == PressureState.IsPressurePressed)
				{
					_OnEndPressureTouch.Invoke();
				}
				else if(CurrentPressureState == PressureState.IsPressurePressed)
				{
					_OnBeginPressureTouch.Invoke();
				}
			}
		}
		
		protected bool IsInterestedEvent(PointerEventData eventData)
		{
			return eventData.button == PointerEventData.InputButton.Left;
		}
		
		protected bool CanSendEvents()
		{
			return IsActive() && IsInteractable();
		}
	}
}
