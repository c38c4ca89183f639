// Stand-in for the Unity engine's UnityEngine.EventSystems event data (BaseEventData, PointerEventData, RaycastResult).
namespace UnityEngine.EventSystems
{
	public class BaseEventData
	{
		/// <summary>
		/// The event system passed in is dropped, whereas Unity's BaseEventData keeps it.
		/// </summary>
		public BaseEventData(EventSystem eventSystem) { }
	}

	public struct RaycastResult
	{
		public GameObject gameObject;
	}

	public class PointerEventData : BaseEventData
	{
		public enum InputButton { Left = 0, Right = 1, Middle = 2 }

		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { useDragThreshold = true; eligibleForClick = true; }

		public int pointerId { get; set; }
		public Vector2 position { get; set; }
		public InputButton button { get; set; }
		public bool eligibleForClick { get; set; }
		public bool useDragThreshold { get; set; }
		public RaycastResult pointerCurrentRaycast { get; set; }
	}
}
