using UnityEngine;

namespace Our
{
	/// <summary>
	/// Something that stands on the combat grid and covers GetGridSizeX by GetGridSizeY cells; its
	/// collider is what the pointer picks.
	/// </summary>
	[RequireComponent(typeof(BoxCollider))]
	public abstract class GridPlaceableObject : MonoBehaviour
	{
		/// <summary>
		/// The part that carries the object's visuals and effects: the child marked as such, or the
		/// object itself.
		/// </summary>
		public VisualRoot VisualRoot
		{
			get { return gameObject.GetOrAddComponentInChildren<VisualRoot>(); }
		}

		protected virtual void Awake()
		{
		}

		protected virtual void Start()
		{
		}

		public abstract bool CheckPlacement(GridCell cell);

		/// <summary>
		/// Whether soldiers take cover at it.
		/// </summary>
		public abstract bool IsGridObstacle();

		/// <summary>
		/// Whether it blocks the cells it stands on.
		/// </summary>
		public abstract bool IsGridCollision();

		public abstract int GetGridSizeX();

		public abstract int GetGridSizeY();
	}
}
