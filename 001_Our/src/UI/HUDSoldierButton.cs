/*
 * Turns presses on a soldier's world-space HUD button into either a tap or a drag-to-move order.
 * Pointer down, drag and up events from the SoldierButtonHUDComponent found through
 * HUDWorldSpaceAnchor drive the gesture. Down records the press time, the screen point and the
 * parent's world position, and spawns a direction arrow and a range mesh. Drag raycasts the
 * pointer onto the ground plane to move the end point and reshape the arrow. Up classifies the
 * gesture: a quick short tap starts the ability's target selection, a drag under one unit is
 * dropped, and a longer drag with valid placement sends a MoveTo impulse to the nearest grid cell.
 * Each frame, Update moves the range mesh and the shared ability overlay to follow the drag or the
 * soldier.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Our.UI
{
    [RequireComponent(typeof(HUDWorldSpaceAnchor))]
    public class HUDSoldierButton : MonoBehaviour
    {
        /// <summary>
        /// Squared world distance. A gesture under about 2.24 units (square root of 5) counts as a
        /// tap, but only if it also ends within 0.25 s of pointer down.
        /// </summary>
        protected const float    _MaxSqrDragSizeForTap                 = 5.0f;
        /// <summary>
        /// Squared length. A drag shorter than 1 unit is treated as cancelled and issues no move.
        /// </summary>
        protected const float    _MinDragSizeSqr                       = 1.0f; 

        /// <summary>
        /// True only between pointer down and pointer up. While it is set, Update pins the drag
        /// start to the soldier's current position, and the range mesh may follow the drag end.
        /// </summary>
        protected bool       _DrawArrow                                = false;
        protected Vector2    _OnScreenPosStart                        = Vector2.zero;
        protected Vector2    _LastOnScreenPos                         = Vector2.zero;
        /// <summary>
        /// The end is the pointer's ground-plane hit, lifted to the parent's height and clamped to
        /// the grid bounds. After OnButtonDown, start and end are compared to classify the gesture.
        /// </summary>
        protected Vector3    _WorldMovementVecStart                    = Vector3.zero;
        protected Vector3    _CurrentWorldMovementVecEnd               = Vector3.zero;
        protected float      _LabelAlpha                               = 0.0f;
        /// <summary>
        /// Time.timeSinceLevelLoad at pointer down, measured against the 0.25 s tap window.
        /// </summary>
        protected float      _OnButtonDownTime                         = 0.0f;

        public    GameObject _DirectionVisualPrefab                    = null;
        private   GameObject _DirectionVisual                          = null;

        public    GameObject _RangeVisualPrefab                        = null;
        private   GridRangeMeshBuilder _RangeVisual                    = null;
        public    Sprite _RangeVisualIcon;
        /// <summary>
        /// The cell the range mesh was last built around. The mesh is rebuilt only when the nearest
        /// cell differs from this one.
        /// </summary>
        private   GridCell   _RangeVisualSnapCell                      = null;

        private   bool                          _ButtonPressed         = false;

        private const string                    TAG                    = "HUDSoldierButton: ";
        /// <summary>
        /// Static, so every soldier button shares it. Only one press can be active at a time, and
        /// OnButtonDown ignores new presses while it is set.
        /// </summary>
        private static bool                     _IsAnyDragMoveCurrentlyActive = false;

        /// <summary>
        /// The ability handler on the parent or its ancestors. Its Soldier supplies MaxRange for
        /// the range mesh, and its reference is compared with the scene's active ability.
        /// </summary>
        private   SoldierSpecialAbilityHandler  _CachedSpecialAbility = null;
            
        private void Start()
        {
            // The handlers added here are removed in OnDestroy through the same lookup.
            var pointerEvents = HUDWorldSpaceAnchor.GetHudComponent<SoldierButtonHUDComponent>(gameObject);

            if(pointerEvents != null)
            {
                pointerEvents.OnSoldierPointerUp        += OnButtonUp;
                pointerEvents.OnSoldierDrag             += OnDrag;
                pointerEvents.OnSoldierPointerDown      += OnButtonDown;
            }
            
            _CachedSpecialAbility = transform.parent.GetComponentOrInParents<SoldierSpecialAbilityHandler>();
        }

        private void OnEnable()
        {
            // The anchor is enabled and disabled in step with this component.
            GetComponent<HUDWorldSpaceAnchor>().enabled = true;
        }

        private void OnDisable()
        {
            GetComponent<HUDWorldSpaceAnchor>().enabled = false;
        }

        private void OnDestroy()
        {
            var pointerEvents = HUDWorldSpaceAnchor.GetHudComponent<SoldierButtonHUDComponent>(gameObject);

            if(pointerEvents != null)
            {
                pointerEvents.OnSoldierPointerUp -= OnButtonUp;
                pointerEvents.OnSoldierDrag      -= OnDrag;
                pointerEvents.OnSoldierPointerDown -= OnButtonDown;
            }

            // Outside shutdown, the shared grid overlay is cleared only when this soldier's
            // ability is the active one or no ability is active, so another soldier's targeting
            // overlay is kept.
            if(App.IsShuttingDown == false)
            {
                if(IsSpecialAbilityTargettingInstigator() || CombatSceneController.Get().ActiveSpecialAbility == null)
                { 
                    Grid.GetActiveGrid().GetComponent<GridVisualizationLayerSpecialAbility>().StopGridRangeVisualization();
                }
            }
            
            if(_DirectionVisual != null)
            {
                UnityEngine.Object.Destroy(_DirectionVisual.gameObject);
            }

            if(_RangeVisual != null)
            {
                UnityEngine.Object.Destroy(_RangeVisual.gameObject);
            }

            // Releases the shared drag lock if the button is destroyed mid-press; otherwise no
            // other soldier button could start a press.
            if(_ButtonPressed == true)
            {
                _ButtonPressed = false;
                _IsAnyDragMoveCurrentlyActive = false;
            }
        }

        public void OnButtonDown(PointerEventData data)
        {
            // Presses are refused for non-interactable soldiers and while any button holds the
            // drag lock.
            if(GetSoldier().IsInteractable() == false || _IsAnyDragMoveCurrentlyActive == true)
            {
                return;
            }

            // Pressing this soldier cancels another soldier's active ability, but keeps its own if
            // that is the active one.
            if(CombatSceneController.Get().ActiveSpecialAbility != null && CombatSceneController.Get().ActiveSpecialAbility != _CachedSpecialAbility)
            {
                CombatSceneController.Get().ActiveSpecialAbility = null;
            }

            _ButtonPressed = true;
            _IsAnyDragMoveCurrentlyActive = true;

            _OnButtonDownTime = Time.timeSinceLevelLoad;
            _DrawArrow = true;
            _OnScreenPosStart = data.position;

            // The end starts equal to the start, so until the first drag event the movement is
            // zero and the gesture classifies as a tap or a cancel.
            _WorldMovementVecStart          = transform.parent.position;
            _CurrentWorldMovementVecEnd     = _WorldMovementVecStart;

            _DirectionVisual = (GameObject)Instantiate(_DirectionVisualPrefab, _WorldMovementVecStart, Quaternion.identity);
            // The arrow starts at zero scale. UpdateDragVisuals gives it a size once the drag is
            // long enough.
            _DirectionVisual.transform.localScale   = Vector3.zero;

            var grid = CombatSceneController.Get().ActiveGrid;
            // The range mesh is created on the first press and reused while the object still
            // exists.
            if(_RangeVisual == null) 
            {
                var rangeMeshObject = ((GameObject)Instantiate(_RangeVisualPrefab, _WorldMovementVecStart, Quaternion.identity));
                _RangeVisual = rangeMeshObject.GetComponent<GridRangeMeshBuilder>();
                if(_RangeVisual == null)
                {
                    Debug.LogError(TAG + "Range visualization prefab not set correctly, check HUDActor on ");
                    return;
                }
            }
            _RangeVisual.SetMeshVisibility(1.0f);
            // The mesh is built around the cell nearest the soldier, with MaxRange passed for both
            // range arguments.
            _RangeVisualSnapCell = grid.GetClosestCell(_WorldMovementVecStart);

            _RangeVisual.RebuildGridRangeMesh
            (
                _RangeVisualSnapCell,
                _CachedSpecialAbility.Soldier.SoldierDataHandler.CurrentSoldierProperties.MaxRange,
                _CachedSpecialAbility.Soldier.SoldierDataHandler.CurrentSoldierProperties.MaxRange,
                _CachedSpecialAbility
            );
        }

        public void OnButtonUp(PointerEventData data)
        {
            if(_ButtonPressed == false)
            {
                return;
            }

            // The lock and the press flag are cleared before classification, so every release ends
            // the press whichever branch runs.
            _IsAnyDragMoveCurrentlyActive = false;
            _ButtonPressed           = false;
            _LastOnScreenPos        = data.position;
            _DrawArrow               = false;

            // Recomputes the end point from the release position, so classification uses where the
            // pointer was lifted.
            UpdateDragVisuals();

            var cameraManager = CombatSceneController.Get();

            // The tap test runs before the cancel test, since a quick short gesture satisfies
            // both. Example: a release after 0.1 s at 0.5 units (squared 0.25) is a tap; the same
            // distance after 0.5 s is a cancel.
            if(IsTapOnly())
            {
                // When this soldier is a target of the active ability, this branch does nothing;
                // otherwise the tap opens this soldier's own target selection.
                if(IsSpecialAbilityTarget())
                {
                }
                else
                {
                    _CachedSpecialAbility.ActivateTargetSelection();
                }
            }
            else if(IsDragCanceled())
            {
            }
            else
            {
                var grid = cameraManager.ActiveGrid;
                var soldier = GetSoldier();

                // A move is ordered only when the placement check passes and the nearest cell is
                // empty or has a cover point. A failed check snaps the end point back to the
                // start.
                if(GridUtils.CheckSoldierPlacement(soldier, _CurrentWorldMovementVecEnd, false))
                {
                    var closestCell = grid.GetClosestCell(_CurrentWorldMovementVecEnd);

                    if (closestCell.IsEmpty() || closestCell.HasCoverPoint())
                    {
                        soldier.Body.Brain.Impulses.MoveTo(closestCell);
                    }
                    else
                    {
                        Debug.LogWarning(TAG + "Invalid placement!");
                    }
                }
                else
                {
                    _CurrentWorldMovementVecEnd = _WorldMovementVecStart;
                }
            }
                
            // Only the arrow is destroyed here. The range mesh is hidden later by Update once
            // neither the press nor this soldier's ability is active.
            Destroy(_DirectionVisual);
        }

        public void OnDrag(PointerEventData data)
        {
            // Drag events after a refused or finished press are ignored.
            if(_ButtonPressed == false)
            {
                return;
            }

            _LastOnScreenPos = data.position;

            UpdateDragVisuals();
            UpdateCameraMovement();
        }

        private void Update()
        {
            if(_DrawArrow == true)
            {
                // Keeps the drag start on the soldier while it moves during the press.
                _WorldMovementVecStart = transform.parent.position;
            }

            UpdateSpecialAbilityRangeVisuals();
            DrawSoldierLabel();

            if(_ButtonPressed == true) 
            {
                // During a press, placement is checked every frame at the current drag end with
                // the flag set to true, while the release check passes false.
                UpdatedGridPlacement(_CurrentWorldMovementVecEnd);
            }
        }

        protected bool IsDragCanceled()
        {
            // Uses the squared length to avoid a square root. A 0.8 unit drag gives 0.64 < 1 and
            // is cancelled; a 1.2 unit drag gives 1.44 and is not.
            Vector3 movementVec = _CurrentWorldMovementVecEnd - _WorldMovementVecStart;
            float sqrMagnitude = movementVec.sqrMagnitude;

            if(sqrMagnitude < _MinDragSizeSqr)
            {
                return true;
            }
            return false;
        }
            
        protected bool IsTapOnly()
        {
            Vector3 movementVec = _CurrentWorldMovementVecEnd - _WorldMovementVecStart;
            float sqrMagnitude = movementVec.sqrMagnitude;

            // Both conditions must hold: less than 0.25 s since pointer down, and a squared length
            // under 5.
            if(Time.timeSinceLevelLoad - _OnButtonDownTime < 0.25f &&
               sqrMagnitude < _MaxSqrDragSizeForTap)
            {
                return true;
            }
            return false;
        }

        protected void UpdateCameraMovement()
        {
            if(IsTapOnly())
            {
                return;
            }
        }

        protected void UpdatedGridPlacement(Vector3 worldPosition)
        {
            GridUtils.CheckSoldierPlacement(GetSoldier(), worldPosition, true);
        }

        protected void UpdateDragVisuals()
        {
            Quaternion worldRot = Quaternion.identity;
            // The raycast mask is built from the GroundPlane layer index, and the pointer is
            // projected through the main camera onto that plane.
            var layer = 1 << LayerMask.NameToLayer("GroundPlane");
            RaycastUtils.TranslateCursorPositionToWorld(Camera.main, layer, _LastOnScreenPos, out _CurrentWorldMovementVecEnd, out worldRot);
            // The hit height is replaced with the soldier's height, so the movement vector stays
            // horizontal.
            _CurrentWorldMovementVecEnd.y = transform.parent.position.y;

            _CurrentWorldMovementVecEnd = GridUtils.ClampWorldPositionToGridBounds(_CurrentWorldMovementVecEnd);
            Vector3 movementVec = _CurrentWorldMovementVecEnd - _WorldMovementVecStart;
            // Arrow length is 70% of the drag distance, clamped to 0.001..500. A 10 unit drag
            // gives length 7 and scale (7, 1.75, 3.5), and the arrow sits 7 / 1.5 ≈ 4.67 units
            // from the start.
            float length = Mathf.Clamp(movementVec.magnitude * 0.7f, 0.001f, 500.0f);
               
            if(IsTapOnly() || IsDragCanceled())
            {
                // For taps and cancels the arrow collapses to zero scale, but both branches still
                // update its rotation.
                _DirectionVisual.transform.localScale       = new Vector3(0, 0, 0);
                
                _DirectionVisual.transform.rotation         = Quaternion.LookRotation(_CurrentWorldMovementVecEnd - _WorldMovementVecStart, Vector3.up);
                _DirectionVisual.transform.Rotate           (Vector3.up, 90.0f);
            }
            else
            {
                _DirectionVisual.transform.localScale       = new Vector3(length, length * 0.25f, length * 0.5f);
                
                _DirectionVisual.transform.rotation         = Quaternion.LookRotation(_CurrentWorldMovementVecEnd - _WorldMovementVecStart, Vector3.up);
                _DirectionVisual.transform.Rotate           (Vector3.up, 90.0f);
            }

            // Normalize turns a near-zero vector into zero, so a zero-length drag leaves the arrow
            // at the start.
            movementVec.Normalize();
            _DirectionVisual.transform.position = new Vector3(_WorldMovementVecStart.x + movementVec.x * length / 1.5f, _WorldMovementVecStart.y, _WorldMovementVecStart.z + movementVec.z * length / 1.5f);
        }

        private void UpdateSpecialAbilityRangeVisuals()
        {
            // The range mesh follows the drag end only during a press that is neither a tap nor a
            // cancel; otherwise it tracks the ability holder's position.
            if(_DrawArrow && IsTapOnly() == false && IsDragCanceled() == false)
            {
                UpdateSpecialAbilityRangeVisuals(_CurrentWorldMovementVecEnd);
            }
            else
            {
                UpdateSpecialAbilityRangeVisuals(_CachedSpecialAbility.transform.position);
            }
        }
        
        private void UpdateSpecialAbilityRangeVisuals(Vector3 position)
        {
            var cameraManager = CombatSceneController.Get();
            var grid = cameraManager.ActiveGrid;
            var specialAbilityVisualizer = grid.GetComponent<GridVisualizationLayerSpecialAbility>();

            if(_RangeVisual != null)
            {
                var closestCell = grid.GetClosestCell(position);
                // Rebuilding is skipped while the nearest cell stays the same.
                if (closestCell != _RangeVisualSnapCell) 
                {
                    _RangeVisualSnapCell = closestCell;
                    _RangeVisual.RebuildGridRangeMesh
                    (
                        _RangeVisualSnapCell,
                        _CachedSpecialAbility.Soldier.SoldierDataHandler.CurrentSoldierProperties.MaxRange,
                        _CachedSpecialAbility.Soldier.SoldierDataHandler.CurrentSoldierProperties.MaxRange,
                        _CachedSpecialAbility
                    );
                }

                // While this soldier's ability is active or its button is pressed, the overlay is
                // restarted every frame at the snapped cell using the ability's X and Y ranges.
                if(IsSpecialAbilityTargettingInstigator() || _ButtonPressed == true)
                {
                    _RangeVisual.SetMeshVisibility(1.0f);

                    specialAbilityVisualizer.StopGridRangeVisualization();
                    specialAbilityVisualizer.VisualizeSpecialAbilityRange
                    (
                        _RangeVisualSnapCell.GetWorldPos(),
                        _CachedSpecialAbility.SpecialAbility.MaxRangeX,
                        _CachedSpecialAbility.SpecialAbility.MaxRangeY,
                        _RangeVisualIcon
                    );
                }
                else
                {
                    // Only clears the shared overlay when no ability or press currently owns it.
                    if(cameraManager.ActiveSpecialAbility == null && _IsAnyDragMoveCurrentlyActive == false)
                    {
                        specialAbilityVisualizer.StopGridRangeVisualization();
                    }
                    // The mesh is set to zero visibility and flagged to be destroyed once hidden,
                    // which is why OnButtonDown may need to create it again.
                    _RangeVisual.DestroyMeshWhenNotVisible = true;
                    _RangeVisual.SetMeshVisibility(0.0f);
                }
            }
        }

        private bool IsSpecialAbilityTarget()
        {
            return _CachedSpecialAbility.Soldier.IsTargetableByActiveAbility;
        }

        private SoldierBody GetSoldierBody()
        {
            return transform.parent.GetComponentOrInParents<SoldierBody>();
        }

        private bool IsSpecialAbilityTargettingInstigator()
        {
            // A reference comparison: it is true when the active ability is this handler, and also
            // when both are null.
            return _CachedSpecialAbility == CombatSceneController.Get().ActiveSpecialAbility;
        }

        public Soldier GetSoldier()
        {
            // Looked up again on every call rather than cached.
            return transform.parent.GetComponentOrInParents<Soldier>();
        }

        private void DrawSoldierLabel()
        {

        }
    }
}
