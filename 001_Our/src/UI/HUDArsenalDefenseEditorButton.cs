/*
 * Attaches to an emplacement (turret, power generator or trap) in the defense editor and turns
 * pointer gestures on its world-space HUD button into editing actions. Start subscribes to the HUD
 * component's press, click, drag and pickup-gesture events, and to the power-grid change delegate.
 * A pickup gesture stretches the emplacement's visual and, on success, raises it. During a drag,
 * Update moves the emplacement one grid cell at a time and re-registers its grid occupancy;
 * releasing it outside the grid, or on a cell where placement failed, destroys it. A first click
 * opens the info screen, range mesh and delete button, and a second click destroys the
 * emplacement.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using SyraTia;
using Quanolix.Utility;

namespace Our.UI
{
    [RequireComponent(typeof(HUDWorldSpaceAnchor))]
    public class HUDArsenalDefenseEditorButton : MonoBehaviour
    {
        private const string TAG = "HUDArsenalDefenseEditorButton: ";

        // High level controls
        private bool _IsDragging = false;
        /// <summary>
        /// Set when the pickup gesture succeeds and the visual is raised by 0.5; cleared when the
        /// drag stops and the visual is lowered again, so each raise is matched by one lower.
        /// </summary>
        private bool _IsPickedUp = false;
        [SerializeField]
        protected GameObject _RangeVisualPrefab = null;
        /// <summary>
        /// Static, so every button of this type shares one range mesh. It is created on the first
        /// ShowEmplacementRanges and reused after that, being only hidden and shown.
        /// </summary>
        static private GridRangeMeshBuilder _RangeVisual = null;
        private GridPlaceableObject _CachedEmplacementObject = null;
        private ArsenalButtonHUDComponent _CachedHUDComponent = null;
        /// <summary>
        /// Y scale of the VisualRoot taken at Start. The pickup stretch animation is computed
        /// relative to this value.
        /// </summary>
        private float _OriginalScale = 1.0f;
        private bool _ShowingInfoPanel = false;
        /// <summary>
        /// Screen position of the latest drag event. Update reads it every frame to find the cell
        /// under the pointer, even when no new drag event arrived.
        /// </summary>
        private Vector2 _LastDragOnScreenPos = Vector3.zero;
        /// <summary>
        /// Cell the emplacement currently occupies. Update compares its X/Y indices with the cell
        /// under the pointer to detect a move.
        /// </summary>
        private GridCell _CurrentCell = null;
        /// <summary>
        /// Tracks whether the emplacement holds a valid grid occupancy. AddArsenalToGrid sets it
        /// from CheckPlacement and DestroyArsenal clears it; a drag that ends while it is false
        /// destroys the emplacement.
        /// </summary>
        private bool _PlacedOnGrid = true;

        // Map Drawer functions
        private Grid Grid { get { return CombatSceneController.Get().ActiveGrid; } }

        void Start()
        {
        if (MilitaryBaseController.Get() == null)
        {
        gameObject.SetActive(false);
        }

            _CachedHUDComponent = HUDWorldSpaceAnchor.GetHudComponent<ArsenalButtonHUDComponent>(gameObject);
            if (_CachedHUDComponent != null)
            {
                _CachedHUDComponent.OnArsenalDragStart += OnArsenalDragStarted;
                _CachedHUDComponent.OnButtonDrag += OnDrag;
                _CachedHUDComponent.OnArsenalDragStop += OnArsenalDragStopped;
                _CachedHUDComponent.OnButtonClick += OnArsenalButtonClicked;
                _CachedHUDComponent.OnButtonDown += OnArsenalButtonPressed;
                _CachedHUDComponent.OnPickupGestureSucceeded += OnPickupSucceeded;
                _CachedHUDComponent.OnPickupGestureFailed += OnPickupFailed;
                _CachedHUDComponent.OnPickupGestureProgress += OnPickupProgress;
            }
            // The emplacement is found on this object or its parents. Visual lookup, grid
            // occupancy and destruction all go through this reference.
            _CachedEmplacementObject = transform.GetComponentInParents<GridPlaceableObject>();
            VisualRoot visual = _CachedEmplacementObject.GetComponentInChildren<VisualRoot>(false);
            if (visual != null)
            {
                // Only Y is recorded because UpdateScaleAnimation changes only the Y scale.
                _OriginalScale = visual.transform.localScale.y;
            }
            _CurrentCell = Grid.GetClosestCell(_CachedEmplacementObject.transform.position);
            // The indicator is set once here and then refreshed on every power-grid state change.
            UpdateBatteryIndicator();
            CombatSceneDelegates.Get().GridOnPowerGridStateChanged += UpdateBatteryIndicator;
        }

        void OnDestroy()
        {
            // Removes the scene-wide delegate subscription so a destroyed button is not called
            // back.
            CombatSceneDelegates.Get().GridOnPowerGridStateChanged -= UpdateBatteryIndicator;
            if (_CachedHUDComponent != null)
            {
                _CachedHUDComponent.OnArsenalDragStart -= OnArsenalDragStarted;
                _CachedHUDComponent.OnButtonDrag -= OnDrag;
                _CachedHUDComponent.OnArsenalDragStop -= OnArsenalDragStopped;
                _CachedHUDComponent.OnPickupGestureSucceeded -= OnPickupSucceeded;
                _CachedHUDComponent.OnPickupGestureFailed -= OnPickupFailed;
                _CachedHUDComponent.OnPickupGestureProgress -= OnPickupProgress;
            }
            if (App.IsShuttingDown)
            {
                _IsDragging = false;
            }
        }

        /// <summary>
        /// Moves only the VisualRoot child by a world-space offset. The emplacement's own transform
        /// and grid occupancy stay unchanged, so the lift applied on pickup is purely visual.
        /// </summary>
        private void TransformObject(Vector3 offset)
        {
            VisualRoot visual = _CachedEmplacementObject.GetComponentInChildren<VisualRoot>(false);
            if (visual == null)
            {
                return;
            }
            Vector3 newPos = visual.transform.position;
            newPos += offset;
            visual.transform.position = newPos;
        }

        /// <summary>
        /// Stretches the visual's Y scale by up to 50%. For example, an original scale of 2 with
        /// animPos 0.4 gives 2 + (0.4 * 0.5) * 2 = 2.4, and animPos 0 restores the original scale.
        /// </summary>
        private void UpdateScaleAnimation(float animPos)
        {
            VisualRoot visual = _CachedEmplacementObject.GetComponentInChildren<VisualRoot>(false);
            if(visual == null)
            {
                return;
            }
            Vector3 newScale = visual.transform.localScale;
            newScale.y = _OriginalScale + ((animPos * 0.5f) * _OriginalScale);
            visual.transform.localScale = newScale;
        }

        private void OnPickupFailed()
        {
            UpdateScaleAnimation(0.0f);
        }

        private void OnPickupProgress(float progress)
        {
            // Progress is ignored once picked up, so the raised visual keeps the scale reset on
            // success.
            if (!_IsPickedUp)
            {
                UpdateScaleAnimation(progress);
            }
        }

        private void OnPickupSucceeded()
        {
            _IsPickedUp = true;
            // Particles spawn at the visual's position, or at the emplacement root if no
            // VisualRoot is found.
            ParticleEffect effect = EffectsManager.Get().SpawnParticleEffect<ParticleEffect>(DefenseEditorController.Get().EmplacementPickupParticles);
            VisualRoot visual = _CachedEmplacementObject.GetComponentInChildren<VisualRoot>(false);
            if (visual != null)
            {
                effect.transform.position = visual.transform.position;
            }
            else
            {
                Debug.LogWarning(TAG + "VisualRoot not found on emplacement: " + _CachedEmplacementObject.name);
                effect.transform.position = _CachedEmplacementObject.transform.position;
            }
            UpdateScaleAnimation(0.0f);
            // Lifts the visual half a unit. OnArsenalDragStopped lowers it by the same amount.
            TransformObject(new Vector3(0.0f, 0.5f, 0.0f));
        }

        /// <summary>
        /// Grid occupancy is only re-registered when the pointer crosses into a different cell, not
        /// on every drag event.
        /// </summary>
        void Update()
        {
            // Update the grid for AABBs when the arsenal has moved grid cells
            if (_IsDragging)
            {
                bool outOfBounds = false;
                GridCell cell = GetGridCellUnderPointer(_LastDragOnScreenPos, out outOfBounds);
                // The cell is clamped to the grid bounds, so it is always a real cell even when
                // the pointer has left the grid.
                if ( (cell.CellIndexX != _CurrentCell.CellIndexX) || (cell.CellIndexY != _CurrentCell.CellIndexY) )
                {
                    // The removal must happen before the move, because RemoveArsenalFromGrid uses
                    // the emplacement's current transform position to find the cells to free.
                    RemoveArsenalFromGrid();
                    _CurrentCell = cell;
                    _CachedEmplacementObject.transform.position = cell.GetWorldPos();
                    // Re-adding runs CheckPlacement again, which updates _PlacedOnGrid for the new
                    // cell.
                    AddArsenalToGrid();
                }
            }
        }

        /// <summary>
        /// The raycast hits only the GroundPlane layer, using the military-base camera.
        /// </summary>
        private Vector3 GetWorldSpaceCursorPosition(Vector2 screenPos)
        {
            // raycast from what the cursor points at
            int groundMask = 1 << LayerMask.NameToLayer("GroundPlane");
            Vector3 worldPos = Vector3.zero;
            Quaternion worldRot = Quaternion.identity;
            RaycastUtils.TranslateCursorPositionToWorld(MilitaryBaseCameraController.Get().Camera, groundMask, screenPos, out worldPos, out worldRot);
            return worldPos;
        }

        private GridCell GetGridCellUnderPointer(Vector2 screenPos, out bool outOfBounds)
        {
            Vector3 worldPos = GetWorldSpaceCursorPosition(screenPos);
            // The bounds test uses the unclamped point. Clamping afterwards means callers get both
            // a valid cell and a flag telling whether the pointer left the grid.
            outOfBounds = Grid.IsOutOfBounds(worldPos);
            worldPos = GridUtils.ClampWorldPositionToGridBounds(worldPos);
            return Grid.GetClosestCell(worldPos);
        }
        public void OnArsenalDragStarted(PointerEventData data)
        {
            // Repeated drag-start events are ignored while a drag is active.
            if (_IsDragging)
            {
                return;
            }
            DefenseEditorEmplacementInfoScreen.Get().CloseScreen();
            _IsDragging = true;
            // The cell is re-read from the parent's position, and the pointer position is seeded,
            // so Update has valid data before the first OnDrag event.
            _CurrentCell = Grid.GetClosestCell(transform.parent.position);
            _LastDragOnScreenPos = data.position;

        }
        public void OnArsenalButtonPressed(PointerEventData data)
        {
        }

        void HideEmplacementRanges()
        {
            if (_RangeVisual != null)
            {
                _RangeVisual.gameObject.SetActive(false);
            }
        }
 
        /// <summary>
        /// Creates the shared range mesh on first use at the current cell. If the prefab lacks a
        /// GridRangeMeshBuilder, it logs an error and returns with _RangeVisual still null, so the
        /// next call instantiates the prefab again.
        /// </summary>
        void ShowEmplacementRanges()
        {
            if (_RangeVisual == null)
            {
                GameObject instance = Instantiate(_RangeVisualPrefab, _CurrentCell.GetWorldPos(), Quaternion.identity) as GameObject;
                _RangeVisual = instance.GetComponent<GridRangeMeshBuilder>();
                if (_RangeVisual == null)
                {
                    Debug.LogError(TAG + "Range visualization prefab not set correctly.");
                    return;
                }
            }
            _RangeVisual.gameObject.SetActive(true);
            int maxRange = GetEmplacementMaxGridRange();
            // The same value is passed as both the maximum and the minimum range.
            int minRange = maxRange;
            _RangeVisual.SetMeshVisibility(1.0f);
            _RangeVisual.RebuildGridRangeMesh(_CurrentCell, maxRange, minRange, null);
        }
        public void OnArsenalButtonClicked(PointerEventData data)
        {
            // The first click closes any other emplacement's info screen, opens this one and
            // rebuilds the shared range mesh around this cell. A click while the panel is showing
            // tears the UI down and then destroys the emplacement.
            if(_ShowingInfoPanel == false)
            {
                DefenseEditorEmplacementInfoScreen.Get().CloseScreen();
                OpenInfoScreen();
                HideEmplacementRanges();
                ShowEmplacementRanges();
                _CachedHUDComponent.ShowDeleteButton();
                _ShowingInfoPanel = true;
            }
            else
            {
                _CachedHUDComponent.HideDeleteButton();
                HideEmplacementRanges();
                DefenseEditorEmplacementInfoScreen.Get().CloseScreen();
                _ShowingInfoPanel = false;
                DestroyArsenal();
            }
        }

        public void OnArsenalDragStopped(PointerEventData data)
        {
            // Reached when a press ends without a drag having started. Only the partial pickup
            // stretch is undone.
            if (_IsDragging == false)
            {
                UpdateScaleAnimation(0.0f);
                return; 
            }
            _IsDragging = false;
            if(_IsPickedUp)
            {
                TransformObject(new Vector3(0.0f, -0.5f, 0.0f));
                _IsPickedUp = false;
            }
            // preserve last known position
            _LastDragOnScreenPos = data.position;
            bool outOfBounds = false;
            // The returned cell is discarded; only the out-of-bounds flag is needed here.
            GetGridCellUnderPointer(_LastDragOnScreenPos, out outOfBounds);
            // This uses the same condition that makes OnDrag show the delete warning, so the
            // warning predicts destruction on release.
            if (outOfBounds || _PlacedOnGrid == false)
            {
                DestroyArsenal();
            }
        }

        /// <summary>
        /// Only records the pointer and toggles the delete warning. The actual cell-by-cell moving
        /// happens in Update.
        /// </summary>
        public void OnDrag(PointerEventData data)
        {
            // preserve last known position
            _LastDragOnScreenPos = data.position;
            bool outOfBounds = false;
            GetGridCellUnderPointer(data.position, out outOfBounds);
            if (outOfBounds || _PlacedOnGrid == false)
            {
                _CachedHUDComponent.ShowDeleteWarning();
            }
            else
            {
                _CachedHUDComponent.HideDeleteWarning();
            }
        }
        /// <summary>
        /// Does nothing and returns false when the emplacement has no valid occupancy. Otherwise it
        /// tries turret, then generator, then trap, and frees the footprint at the current
        /// transform position.
        /// </summary>
        private bool RemoveArsenalFromGrid()
        {
            if (_PlacedOnGrid == false)
            {
                return false;
            }
            TurretBase turret = _CachedEmplacementObject as TurretBase;
            if (turret != null)
            {
                Grid.RemoveOccupier(turret, turret.transform.position, turret.GetGridSizeX(), turret.GetGridSizeY());
                return true;
            }
            PowerGeneratorBase generator = _CachedEmplacementObject as PowerGeneratorBase;
            if (generator != null)
            {
                Grid.RemoveOccupier(generator, generator.transform.position, generator.GetGridSizeX(), generator.GetGridSizeY());
                return true;
            }
            TrapBase trap = _CachedEmplacementObject as TrapBase;
            if (trap != null)
            {
                Grid.RemoveOccupier(trap, trap.transform.position, trap.GetGridSizeX(), trap.GetGridSizeY());
                return true;
            }
            return false;
        }
        /// <summary>
        /// Clears _PlacedOnGrid before the immediate destroy call of the matching type. An
        /// emplacement of any other type is left untouched.
        /// </summary>
        private void DestroyArsenal()
        {
            TurretBase turret = _CachedEmplacementObject as TurretBase;
            if (turret != null)
            {
                _PlacedOnGrid = false;
                turret.DestroyTurretImmediate();
            }
            else
            {
                PowerGeneratorBase generator = _CachedEmplacementObject as PowerGeneratorBase;
                if (generator != null)
                {
                    _PlacedOnGrid = false;
                    generator.DestroyGeneratorImmediate();
                }
                else
                {
                    TrapBase trap = _CachedEmplacementObject as TrapBase;
                    if (trap != null)
                    {
                        _PlacedOnGrid = false;
                        trap.DestroyTrapImmediate();
                    }
                }
            }
        }

        public void UpdateBatteryIndicator()
        {
            // Only turrets can show the no-energy warning; the power level is recomputed before it
            // is checked. Generators and traps always hide the warning.
            TurretBase turret = _CachedEmplacementObject as TurretBase;
            if (turret != null)
            {
                turret.ComputePowerLevel();
                if (turret.HasPower() == false)
                {
                    _CachedHUDComponent.ShowNoEnegyWarning();
                    return;
                }
            }
            _CachedHUDComponent.HideNoEnegyWarning();
        }
        private void OnInfoScreenClosed()
        {
            // The handler unsubscribes itself, so each OpenInfoScreen subscription is removed
            // once. Clearing _ShowingInfoPanel makes the next click reopen the panel instead of
            // destroying the emplacement.
            DefenseEditorEmplacementInfoScreen.Get()._OnScreenClosing -= OnInfoScreenClosed;
            HideEmplacementRanges();
            _CachedHUDComponent.HideDeleteButton();
            _ShowingInfoPanel = false;
        }
        private int GetEmplacementMaxGridRange()
        {
            TurretBase turret = _CachedEmplacementObject as TurretBase;
            if (turret != null)
            {
                return turret.CachedTurretProperties.MaxRange;
            }
            PowerGeneratorBase generator = _CachedEmplacementObject as PowerGeneratorBase;
            if (generator != null)
            {
                // A generator's range is half its X extent, floored; for example, _RangeX 5 gives
                // floor(2.5) = 2. Any other non-turret type gets 0.
                return Mathf.FloorToInt(generator.CachedGeneratorProperties._RangeX * 0.5f);
            }
            return 0;
        }

        private void OpenInfoScreen()
        {
            //  open up the info screen
            bool rightFacing = false;
            Vector3 viewPos = CameraControllerBase.Get().Camera.WorldToViewportPoint(transform.position);
            // An emplacement in the left half of the viewport (for example x = 0.3) gets a
            // right-facing panel; one at x 0.5 or more gets a left-facing one.
            if (viewPos.x < 0.5f)
            {
                rightFacing = true;
            }
            TurretBase turret = _CachedEmplacementObject as TurretBase;
            if (turret != null)
            {
                // Turrets also pass their current power level. Any type that is not a turret,
                // generator or trap opens the screen with no data.
                DefenseEditorEmplacementInfoScreen.Get().OpenScreen(turret.CachedDataHandler, turret.PowerLevel, rightFacing);
            }
            else
            {
                PowerGeneratorBase generator = _CachedEmplacementObject as PowerGeneratorBase;
                if (generator != null)
                {
                    DefenseEditorEmplacementInfoScreen.Get().OpenScreen(generator.CachedDataHandler, rightFacing);
                }
                else
                {
                    TrapBase trap = _CachedEmplacementObject as TrapBase;
                    if (trap != null)
                    {
                        DefenseEditorEmplacementInfoScreen.Get().OpenScreen(trap.CachedDataHandler, rightFacing);
                    }
                    else
                    {
                        DefenseEditorEmplacementInfoScreen.Get().OpenScreen();
                    }
                }
            }
            // Subscribed after opening, so OnInfoScreenClosed runs when this screen closes.
            DefenseEditorEmplacementInfoScreen.Get()._OnScreenClosing += OnInfoScreenClosed;
        }
        private bool AddArsenalToGrid()
        {
            TurretBase turret = _CachedEmplacementObject as TurretBase;
            if (turret != null)
            {
                // _PlacedOnGrid is cleared first and set true only if CheckPlacement passes at the
                // current transform position. A failed check therefore leaves the emplacement
                // without occupancy, which marks it for destruction on release.
                _PlacedOnGrid = false;
                if (Grid.CheckPlacement(turret, turret.transform.position, turret.GetGridSizeX(), turret.GetGridSizeY()) == true)
                {
                    Grid.AddOccupier(turret, turret.transform.position, turret.GetGridSizeX(), turret.GetGridSizeY());
                    _PlacedOnGrid = true;
                }
                // Power lines and the battery indicator are refreshed whether or not placement
                // succeeded.
                PowerGeneratorManager.Get().UpdatePowerLines(turret);
                UpdateBatteryIndicator();
                return _PlacedOnGrid;
            }
            PowerGeneratorBase generator = _CachedEmplacementObject as PowerGeneratorBase;
            if (generator != null)
            {
                _PlacedOnGrid = false;
                if (Grid.CheckPlacement(generator, generator.transform.position, generator.GetGridSizeX(), generator.GetGridSizeY()) == true)
                {
                    Grid.AddOccupier(generator, generator.transform.position, generator.GetGridSizeX(), generator.GetGridSizeY());
                    _PlacedOnGrid = true;
                }
                PowerGeneratorManager.Get().UpdatePowerLines(generator);
                return _PlacedOnGrid;
            }
            TrapBase trap = _CachedEmplacementObject as TrapBase;
            if (trap != null)
            {
                _PlacedOnGrid = false;
                if (Grid.CheckPlacement(trap, trap.transform.position, trap.GetGridSizeX(), trap.GetGridSizeY()) == true)
                {
                    Grid.AddOccupier(trap, trap.transform.position, trap.GetGridSizeX(), trap.GetGridSizeY());
                    _PlacedOnGrid = true;
                }
                return _PlacedOnGrid;
            }
            // For an unknown type this returns false and leaves _PlacedOnGrid unchanged.
            return false;
        }
    }
}
