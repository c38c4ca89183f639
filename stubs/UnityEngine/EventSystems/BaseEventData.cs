// Stand-in for the Unity engine's UnityEngine.EventSystems event data (BaseEventData, PointerEventData, RaycastResult).
namespace UnityEngine.EventSystems
{
	public class BaseEventData
	{
		readonly EventSystem m_EventSystem;

		public BaseEventData(EventSystem eventSystem) { m_EventSystem = eventSystem; }

		public bool used { get; private set; }
		public void Use() { used = true; }
		public void Reset() { used = false; }

		public GameObject selectedObject { get; set; }
	}

	public struct RaycastResult
	{
		public GameObject gameObject;
		public float distance;
		public Vector2 screenPosition;
		public bool isValid { get { return gameObject != null; } }
	}

	public class PointerEventData : BaseEventData
	{
		public enum InputButton { Left = 0, Right = 1, Middle = 2 }

		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { useDragThreshold = true; eligibleForClick = true; }

		public int pointerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
		public Vector2 pressPosition { get; set; }
		public InputButton button { get; set; }
		public int clickCount { get; set; }
		public bool eligibleForClick { get; set; }
		public bool dragging { get; set; }
		public bool useDragThreshold { get; set; }
		public GameObject pointerPress { get; set; }
		public GameObject pointerDrag { get; set; }
		public RaycastResult pointerCurrentRaycast { get; set; }
		public RaycastResult pointerPressRaycast { get; set; }
	}
}
