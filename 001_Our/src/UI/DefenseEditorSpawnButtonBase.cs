using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Our.UI
{
	/// <summary>
	/// A button of the defense editor's palette for one emplacement: dragged from onto the defense
	/// grid, it shows the emplacement on the cell under the pointer and, on release, places it
	/// there when the cell takes it and the command points cover its cost; otherwise the preview
	/// is dropped. As it is, it places turrets, traps and power generators; subclasses place other
	/// kinds.
	/// </summary>
	[RequireComponent(typeof(Image))]
	public class DefenseEditorSpawnButtonBase : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
	{
		#region Constants -> Private

		private const string TAG = "DefenseEditorSpawnButtonBase: ";

		private static readonly Color _DisabledColor = new Color(0.5f, 0.5f, 0.5f, 1.0f);

		#endregion // Constants -> Private

		#region Fields -> Private

		private GameDataHandlerBase _Data;
		private bool _ButtonEnabled = true;
		private bool _Pressed = false;
		private GameObject _Preview;

		#endregion // Fields -> Private

		#region Properties -> Protected

		protected GameDataHandlerBase _ButtonData
		{
			get { return _Data; }
		}

		protected int _AvailableCommandPoints { get; set; }

		#endregion // Properties -> Protected

		#region Methods -> Public

		public virtual void SetButtonData(GameDataHandlerBase buttonData)
		{
			_Data = buttonData;

			EmplacementDataHandlerBase emplacement = buttonData as EmplacementDataHandlerBase;
			if (emplacement != null) {
				GetComponent<Image>().overrideSprite = emplacement.Icon;
				OnCommandPointsChanged(CombatSceneController.Get());
			}
		}

		public void OnPointerDown(PointerEventData data)
		{
			_Pressed = _ButtonEnabled && _Data != null;
		}

		/// <summary>
		/// While the pointer is over the button it is a tap; off it, the preview is made and
		/// follows the pointer from cell to cell.
		/// </summary>
		public void OnDrag(PointerEventData data)
		{
			if (!_Pressed || data.pointerCurrentRaycast.gameObject == gameObject) {
				return;
			}

			if (_Preview == null) {
				_Preview = InstantiateObject(_Data);
				CombatSceneController.Get().SetGUIPlacing(true);
			}

			Vector3 worldPos;
			Quaternion worldRot;
			int groundMask = 1 << LayerMask.NameToLayer("GroundPlane");
			RaycastUtils.TranslateCursorPositionToWorld(MilitaryBaseCameraController.Get().Camera, groundMask, data.position, out worldPos, out worldRot);
			Grid grid = CombatSceneController.Get().ActiveGrid;
			worldPos = GridUtils.ClampWorldPositionToGridBounds(worldPos);
			GridPlaceableObject placeable = _Preview.GetComponent<GridPlaceableObject>();
			_Preview.transform.position = placeable != null
				? grid.SnapToCells(worldPos, placeable.GetGridSizeX(), placeable.GetGridSizeY())
				: grid.GetClosestCell(worldPos).GetWorldPos();
		}

		/// <summary>
		/// A placement spends the emplacement's command points; a refused one costs nothing.
		/// </summary>
		public void OnPointerUp(PointerEventData data)
		{
			_Pressed = false;
			if (_Preview == null) {
				return;
			}

			GameObject preview = _Preview;
			_Preview = null;
			CombatSceneController.Get().SetGUIPlacing(false);

			int cost = GetCommandPointsCost();
			if (CombatSceneController.Get().CurrentCommandPoints < cost || !CheckObjectOnGridPlacement(preview) || !PlaceObjectOnGrid(preview)) {
				Debug.Log(TAG + "Can't place " + preview.name + " there.");
				Destroy(preview);
				return;
			}

			CombatSceneController.Get().DecreaseCommandPoints(cost);
		}

		#endregion // Methods -> Public

		#region Methods -> Protected

		/// <summary>
		/// The emplacement at the player's level, kept disabled until placed, so the preview takes
		/// no grid cells.
		/// </summary>
		protected virtual GameObject InstantiateObject(GameDataHandlerBase handler)
		{
			EmplacementDataHandlerBase emplacement = (EmplacementDataHandlerBase)handler;
			GameObject instance = Instantiate(emplacement.SpawnPrefab);

			TurretBase turret = instance.GetComponent<TurretBase>();
			if (turret != null) {
				turret.SetLevel(emplacement.CurrentLevel);
			}
			TrapBase trap = instance.GetComponent<TrapBase>();
			if (trap != null) {
				trap.SetLevel(emplacement.CurrentLevel);
			}
			PowerGeneratorBase generator = instance.GetComponent<PowerGeneratorBase>();
			if (generator != null) {
				generator.SetLevel(emplacement.CurrentLevel);
			}

			instance.GetComponent<GridPlaceableObject>().enabled = false;
			return instance;
		}

		protected virtual bool CheckObjectOnGridPlacement(GameObject o)
		{
			Grid grid = CombatSceneController.Get().ActiveGrid;
			GridPlaceableObject placeable = o.GetComponent<GridPlaceableObject>();
			Vector3 position = o.transform.position;

			TurretBase turret = placeable as TurretBase;
			if (turret != null) {
				return grid.CheckPlacement(turret, position, turret.GetGridSizeX(), turret.GetGridSizeY());
			}
			PowerGeneratorBase generator = placeable as PowerGeneratorBase;
			if (generator != null) {
				return grid.CheckPlacement(generator, position, generator.GetGridSizeX(), generator.GetGridSizeY());
			}
			TrapBase trap = placeable as TrapBase;
			if (trap != null) {
				return grid.CheckPlacement(trap, position, trap.GetGridSizeX(), trap.GetGridSizeY());
			}
			return false;
		}

		/// <summary>
		/// Enabled, the emplacement takes its cells as it starts.
		/// </summary>
		protected virtual bool PlaceObjectOnGrid(GameObject o)
		{
			o.GetComponent<GridPlaceableObject>().enabled = true;
			return true;
		}

		/// <summary>
		/// Enables the button while the command points cover the emplacement's cost.
		/// </summary>
		protected virtual void OnCommandPointsChanged(CombatSceneController csc)
		{
			_AvailableCommandPoints = (int)csc.CurrentCommandPoints;

			if (_AvailableCommandPoints < GetCommandPointsCost()) {
				DisableImage(GetComponent<Image>());
				DisableButton();
			}
			else {
				EnableImage(GetComponent<Image>());
				EnableButton();
			}
		}

		protected void EnableButton()
		{
			_ButtonEnabled = true;
		}

		protected void DisableButton()
		{
			_ButtonEnabled = false;
		}

		protected void EnableImage(Image image)
		{
			image.color = Color.white;
		}

		protected void DisableImage(Image image)
		{
			image.color = _DisabledColor;
		}

		#endregion // Methods -> Protected

		#region Methods -> Private

		private int GetCommandPointsCost()
		{
			EmplacementDataHandlerBase emplacement = _Data as EmplacementDataHandlerBase;
			return emplacement != null && emplacement.IsEmplacementCreated ? emplacement.PlayersEmplacementProperties._CommandPointsCost : 0;
		}

		#endregion // Methods -> Private

		#region Unity Methods

		protected virtual void Start()
		{
			CombatSceneController controller = CombatSceneController.Get();
			if (controller != null) {
				_AvailableCommandPoints = (int)controller.CurrentCommandPoints;
				controller.OnCommandPointsChanged += OnCommandPointsChanged;
			}
		}

		protected virtual void OnDestroy()
		{
			if (CombatSceneController.Get() != null) {
				CombatSceneController.Get().OnCommandPointsChanged -= OnCommandPointsChanged;
			}
		}

		#endregion // Unity Methods
	}
}
