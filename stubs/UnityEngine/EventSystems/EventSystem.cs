// Stand-in for the Unity engine's UnityEngine.EventSystems.EventSystem: the current one is the last enabled; no input is polled.
namespace UnityEngine.EventSystems
{
	public class EventSystem : UIBehaviour
	{
		[SerializeField] int m_DragThreshold = 10;

		public static EventSystem current { get; set; }

		public int pixelDragThreshold { get { return m_DragThreshold; } set { m_DragThreshold = value; } }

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
