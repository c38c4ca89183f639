// Stand-in for the Unity engine's UnityEngine.UI.GridLayoutGroup: holds cell size and spacing; no layout is computed.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class GridLayoutGroup : UIBehaviour
	{
		[SerializeField] protected Vector2 m_CellSize = new Vector2(100f, 100f);
		[SerializeField] protected Vector2 m_Spacing = Vector2.zero;

		public Vector2 cellSize { get { return m_CellSize; } set { m_CellSize = value; } }
		public Vector2 spacing { get { return m_Spacing; } set { m_Spacing = value; } }
	}
}
