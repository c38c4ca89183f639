/*
 * Turns raw per-finger touch pressure into begin and end events. TouchPressureListener is fed one
 * Touch per frame through Update and ignores other fingers. It adds up the time pressure stays at
 * or above MinimumPressure and fires its begin callback once that hold reaches
 * MinimumPressureHoldTime. The end callback fires when pressure drops or the touch ends or is
 * cancelled, but only after a begin. PressureTouchEvents supplies EventFunction delegates so
 * ExecuteEvents can deliver these as begin and end pressure touch calls to UI handlers.
 */
using UnityEngine;
using UnityEngine.EventSystems;


namespace Our
{
	public static class PressureTouchEvents
	{
		/// <summary>
		/// Both fields take the same method group, and the compiler picks the Execute overload
		/// whose handler interface matches each delegate type.
		/// </summary>
		static PressureTouchEvents()
		{
			s_PressureTouchBeginHandler = Execute;
			s_PressureTouchEndHandler = Execute;
		}

		private static readonly ExecuteEvents.EventFunction<IBeginPressureTouchHandler> s_PressureTouchBeginHandler;
		public static ExecuteEvents.EventFunction<IBeginPressureTouchHandler> beginPressureTouchHandler
		{
			get { return s_PressureTouchBeginHandler; }
		}

		private static void Execute(IBeginPressureTouchHandler handler, BaseEventData eventData)
		{
			// ValidateEventData throws if the event data is not a PointerEventData.
			handler.OnBeginPressureTouch(ExecuteEvents.ValidateEventData<PointerEventData>(eventData));
		}
		
		private static readonly ExecuteEvents.EventFunction<IEndPressureTouchHandler> s_PressureTouchEndHandler;
		public static ExecuteEvents.EventFunction<IEndPressureTouchHandler> endPressureTouchHandler
		{
			get { return s_PressureTouchEndHandler; }
		}
		
		private static void Execute(IEndPressureTouchHandler handler, BaseEventData eventData)
		{
			handler.OnEndPressureTouch(ExecuteEvents.ValidateEventData<PointerEventData>(eventData));
		}
	}
	
	
	public class TouchPressureListener
	{
		private const string TAG = "TouchPressureListener: ";
		
		private float _PressureHoldTime;
		private bool _IsPressureTouchActive;
		
		public int FingerId { get; private set; }
		public float MinimumPressure { get; private set; }
		public float MinimumPressureHoldTime { get; private set; }
		
		private OnTouchDelegate _OnTouchBegin;
		private OnTouchDelegate _OnTouchEnd;
		
		public delegate void OnTouchDelegate(TouchPressureListener listener, Touch touch);
		
		
		private GameObject _PointerRelease;
		public GameObject PointerRelease { get { return _PointerRelease; } set { _PointerRelease = value; } }
		
		
		public TouchPressureListener(int fingerId, float minimumPressure, float minimimPressureHoldTime, OnTouchDelegate onTouchBegin, OnTouchDelegate onTouchEnd)
		{
			FingerId = fingerId;
		
			MinimumPressure = minimumPressure;
			MinimumPressureHoldTime = minimimPressureHoldTime;
			
			_OnTouchBegin = onTouchBegin;
			_OnTouchEnd = onTouchEnd;
		}
		
		
		/// <summary>
		/// Call this every frame the finger is down, since the hold time grows by Time.deltaTime on
		/// each call. At 60 frames per second, a 0.2 second hold takes roughly 12 qualifying calls.
		/// </summary>
		public void Update(Touch input)
		{
			if(input.fingerId != FingerId)
				return;
				
			switch(input.phase)
			{
				case TouchPhase.Ended:
				case TouchPhase.Canceled:
					EndTouch(input);
				return;
			}
			
			// Ended and Canceled phases return above, so only live touches reach this point.
			bool isMinimumPressure = input.pressure >= MinimumPressure;
			
			if(!isMinimumPressure)
			{
				// The hold time is reset whenever pressure falls below the threshold, so each firm
				// press starts its hold from zero.
				EndTouch(input);
			}
			else if(isMinimumPressure && !_IsPressureTouchActive)
			{
				// Adding stops once the touch is active, so BeginTouch fires a single time per
				// firm press.
				_PressureHoldTime += Time.deltaTime;
				
				if(_PressureHoldTime >= MinimumPressureHoldTime)
				{
					BeginTouch(input);
				}
			}
		}
		
		private void BeginTouch(Touch touch)
		{
			if(!_IsPressureTouchActive)
			{
				_IsPressureTouchActive = true;
				
				if(_OnTouchBegin != null)
				{
					_OnTouchBegin(this, touch);
				}
			}
		}
		
		/// <summary>
		/// The end callback fires only for a press that reached BeginTouch. Ended and Canceled
		/// touches also come through here and clear the hold time.
		/// </summary>
		private void EndTouch(Touch touch)
		{
			_PressureHoldTime = 0;
			if(_IsPressureTouchActive)
			{
				_IsPressureTouchActive = false;
				
				if(_OnTouchEnd != null)
				{
					_OnTouchEnd(this, touch);
				}
			}
		}
		
		private void Reset()
		{
			_PressureHoldTime = 0;
			_IsPressureTouchActive = false;
		}
	}
}
