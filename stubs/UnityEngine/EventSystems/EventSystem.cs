// Stand-in for the Unity engine's UnityEngine.EventSystems.EventSystem: the current one is the last enabled; no input is polled,
// and a raycast finds the object the held pointer went down on.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public class EventSystem : UIBehaviour
	{
		[SerializeField] int m_DragThreshold = 10;

		public static EventSystem current { get; set; }

		public int pixelDragThreshold { get { return m_DragThreshold; } set { m_DragThreshold = value; } }

		//! Nothing is laid out: a raycast at the point where the held pointer went down (Engine.Drag) finds the object it
		//! went down on, and elsewhere nothing.
		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			if (Input._Pressed != null && (Vector3)eventData.position == Input._PressPosition)
				raycastResults.Add(new RaycastResult { gameObject = Input._Pressed });
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			current = this;
		}

		protected override void OnDisable()
		{
			if (current == this) current = null;
			base.OnDisable();
		}
	}
}
