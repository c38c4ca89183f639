using UnityEngine.EventSystems;

namespace Our
{
	/// <summary>
	/// Receives the start of a firm (pressure) touch, sent through ExecuteEvents.
	/// </summary>
	public interface IBeginPressureTouchHandler : IEventSystemHandler
	{
		void OnBeginPressureTouch(PointerEventData eventData);
	}
}
