using UnityEngine.EventSystems;

namespace Our
{
	/// <summary>
	/// Receives the end of a firm (pressure) touch, sent through ExecuteEvents.
	/// </summary>
	public interface IEndPressureTouchHandler : IEventSystemHandler
	{
		void OnEndPressureTouch(PointerEventData eventData);
	}
}
