/*
 * Drives a HUD button that spawns either a friendly soldier or a cover when the player drags from
 * the button onto the ground. SetSpawnPrefab sets the type, cost, cooldown, unit count and icon
 * from a prefab, and a press is accepted only when the cooldown is full and units remain. Dragging
 * off the button creates an inert preview object, and Update keeps moving it to the cursor while
 * the grid checks run in preview mode; dragging back onto the button cancels it. On release the
 * placement is checked for real, then the cover is activated where it stands or the soldier
 * preview is swapped for a spawned soldier, and command points, unit count and cooldown are all
 * updated.
 */
using UnityEngine;
using Quanolix.Utility;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Our.UI
{
    public class GameplayScreenSpawnButtonUIComponent : ButtonCallbackHUDComponent
    {
        private const string TAG = "GameplayScreenSpawnButtonUIComponent: ";
        
        public enum ButtonType { Soldier, Cover }
        
        [HideInInspector]
        public bool _IgnoreUnitsCount = false;
        [HideInInspector]
        public Sprite _Icon = null;
        [HideInInspector]
        public ButtonType _Type = ButtonType.Soldier;
        [HideInInspector]
        public int _CommandPointsCost = 0;
        [HideInInspector]
        public float _Cooldown = 0.0f;
        private int _RemainingUnits;
        public int RemainingUnits
        {
            // With the flag set, a stored count of 0 still reads as 1, so the zero-units checks in
            // GetRelativeCooldown and OnPointerDown never block the press.
            get { return _IgnoreUnitsCount ? Mathf.Max(_RemainingUnits, 1) : _RemainingUnits; }
            // Writes are dropped while ignoring the count, so spawning leaves _RemainingUnits
            // unchanged.
            private set { if(!_IgnoreUnitsCount) {_RemainingUnits = value;} }
        }
        [SerializeField] protected float _ButtonAlphaOnDrag = 0.5f;
        [SerializeField] protected Image _BackgroundIcon = null;
        [SerializeField] protected Text _CPCostText = null;
        [SerializeField] protected Text _RemainingUnitsText = null;
        protected GameObject _SpawnPrefab = null;

        /// <summary>
        /// The preview instance between the start of a drag and FinishPlacing; it is null when
        /// nothing is being placed, and OnPointerUp uses that to tell a plain tap from a placement.
        /// </summary>
        protected GameObject LastSpawnedObject = null;
        /// <summary>
        /// Added to the ray hit height in MoveObjectToProjectedCursorPosition; FinishPlacing resets
        /// it to 0.
        /// </summary>
        protected float LastSpawnedObjectYExtent = 0.0f;

        protected Vector2 _StartTouchPos = Vector2.zero;
        protected Vector2 _LastTouchPos = Vector2.zero;
        /// <summary>
        /// Squared so that it can be compared against squared distances without a square root.
        /// </summary>
        protected float _MaxSqrDragSizeForTap = 0.0f;
        protected bool _ShouldUpdateGridPositioning = false;
        protected bool _IsDragging = false;
        protected float _LastSpawnTime = -1.0f;
        /// <summary>
        /// Set only when OnPointerDown accepts the press, so presses rejected for cooldown or units
        /// also make OnDrag and OnPointerUp do nothing.
        /// </summary>
        protected bool _Pressed = false;
        /// <summary>
        /// Starts at -1, which no real ratio can equal, so the first UpdateColdownVisuals call
        /// always writes the fill amount.
        /// </summary>
        float _LastRelCooldown = -1.0f;

        // Use this for initialization
        void Start()
        {
            // One third of the EventSystem drag threshold, squared on the next line; for example
            // 10 px gives 3.33 and then about 11.1.
            _MaxSqrDragSizeForTap = EventSystem.current.pixelDragThreshold * 0.333f;
            _MaxSqrDragSizeForTap *= _MaxSqrDragSizeForTap;
        }

        // Update is called once per frame
        void Update()
        {
            // Runs before the drag check so the cooldown fill also updates while nothing is being
            // dragged.
            UpdateColdownVisuals();

            // _ShouldUpdateGridPositioning is set once the preview exists in OnDrag and cleared in
            // OnPointerUp, so the preview only follows the cursor between those two points.
            if (_IsDragging && _ShouldUpdateGridPositioning)
            {
                if (_Type == ButtonType.Cover)
                {
                    // Uses the last raw pointer position stored by OnDrag, so the preview keeps
                    // following even on frames without a drag event.
                    MoveObjectToProjectedCursorPosition(_LastTouchPos, LastSpawnedObject);
                    Cover lastSpawnedCover = LastSpawnedObject.GetComponent<Cover>();
                    if(lastSpawnedCover == null)
                    {
                        Debug.LogError(TAG + "Cover component not found on last spawned object!!!");
                        return;
                    }
                    // The final true requests the preview variant of the check, the same call
                    // OnPointerUp makes with false before it commits.
                    GridUtils.CheckCoverPlacement(lastSpawnedCover, lastSpawnedCover.transform.position, true);
                }
                else if (_Type == ButtonType.Soldier)
                {
                    MoveObjectToProjectedCursorPosition(_LastTouchPos, LastSpawnedObject);
                    // A soldier is checked against the single grid cell nearest the preview, not
                    // against its bounds as a cover is.
                    GridCell gridCell = Grid.GetActiveGrid().GetClosestCell(LastSpawnedObject.transform.position);
                    GridUtils.CheckSoldierSpawnPlacement(LastSpawnedObject.GetComponent<Soldier>(), gridCell, true);
                }
            }
        }

        void UpdateColdownVisuals()
        {
            // The fill amount is written only when the ratio changes, so a full, idle button costs
            // no Image update per frame.
            if(GetRelativeCooldown() != _LastRelCooldown)
            {
                _LastRelCooldown = GetRelativeCooldown();
                GetComponent<Image>().fillAmount = _LastRelCooldown;
            }
        }

        float GetRelativeCooldown()
        {
            // no cooldown if not enough CP
            if(CombatSceneController.Get() != null && CombatSceneController.Get().CurrentCommandPoints < _CommandPointsCost)
            {
                // Returning 0 empties the fill and, because OnPointerDown needs a ratio of 1, also
                // blocks the press until enough points are available.
                return 0.0f;
            }
            // Reached only when the count really is 0 with the ignore flag off, since the getter
            // returns at least 1 otherwise.
            if(RemainingUnits == 0)
            {
                return 0.0f;
            }

            // Elapsed time since the last spawn as a fraction of the cooldown: with a 4 s
            // cooldown, a spawn at 10 s and the time now 12 s, the result is 0.5; at 14 s or later
            // it clamps to 1.
            float rawCooldown = (Time.timeSinceLevelLoad - _LastSpawnTime) / _Cooldown;
            float relCooldown = Mathf.Clamp01(rawCooldown);

            return relCooldown;
        }

        //SPAWN PREFAB SETUP PART
        public void SetSpawnPrefab(GameObject prefab)
        {
            if (prefab == null)
            {
                Debug.LogError(TAG + "SpawnPrefab is null!");
                return;
            }

            _SpawnPrefab = prefab;
            Cover cover = _SpawnPrefab.GetComponent<Cover>();
            Soldier soldier = _SpawnPrefab.GetComponent<Soldier>();
            
            //setting up friendly soldier spawn button
            if (soldier != null && soldier.Team == Team.Friendly)
            {
                // A friendly soldier without GUIData returns before any field or icon is set, so
                // the button keeps whatever it had before.
                if (soldier.GUIData == null)
                {
                    Debug.LogWarning(TAG+"GUIData is null on:" + soldier.name);
                    return;
                }
                // Cost and unit count come from the soldier's current data properties, and
                // cooldown and icon from its GUI data.
                _Type = ButtonType.Soldier;
                _Cooldown = soldier.GUIData.CooldownSeconds;
                _CommandPointsCost = soldier.SoldierDataHandler.CurrentSoldierProperties._CommandPointsCost;
                _RemainingUnits = soldier.SoldierDataHandler.RemainingUnits;
                _Icon = soldier.GUIData.HUDIcon;
            }
            //setting up the cover spawn button
            else if (cover)
            {
                // Covers are tested only after the friendly-soldier branch; a prefab that is
                // neither leaves type, cost and icon unchanged but still reaches the cooldown
                // setup below.
                if (cover.GUIData == null)
                {
                    Debug.LogError(TAG + "GUIData is null on:" + cover.name);
                    return;
                }
                _Type = ButtonType.Cover;
                _Cooldown = cover.GUIData.CooldownSeconds;
                _CommandPointsCost = cover.GetCoverGameData.CurrentPlayerCoverProperties._CommandPointsCost;
                _RemainingUnits = cover.GetCoverGameData.RemainingUnits;
                _Icon = cover.GUIData.HUDIcon;
            }

            if (DebugManager.Get().CooldownsEnabled == false)
            {
                // With cooldowns switched off in the debug manager, the wait is forced to 1
                // second.
                _Cooldown = 1.0f;
            }
            // Backdating the last spawn by one full cooldown makes the ratio 1 at level start, so
            // the button is ready at once: at time 0, (0 - (-4)) / 4 = 1.
            _LastSpawnTime = -_Cooldown;
            if(_Icon == null)
            {
                Debug.LogError(TAG + "HUDIcon is NULL on prefab:" + _SpawnPrefab.name);
                return;
            }
            Image image = GetComponent<Image>();
            image.overrideSprite = _Icon;
            _BackgroundIcon.overrideSprite = _Icon;
            // Concatenating with an empty string turns the integer cost into its text.
            _CPCostText.text = string.Empty+_CommandPointsCost;

            UpdateRemainingUnitsGUI();
        }

        public override void OnPointerDown(PointerEventData data)
        {
            // A press needs a full cooldown and at least one unit; otherwise _Pressed stays false
            // and the rest of the gesture is ignored.
            if(GetRelativeCooldown() < 1.0f || RemainingUnits == 0)
            {
                return;
            }

            // _IsDragging is reset so that every accepted press starts a fresh placement.
            _Pressed = true;
            _IsDragging = false;
            base.OnPointerDown(data);
            _StartTouchPos = data.position;
            SetButtonColor(1.0f, 1.0f, 1.0f, _ButtonAlphaOnDrag);
        }

        public override void OnDrag(PointerEventData data)
        {
            // Drags from a press that OnPointerDown rejected are ignored.
            if(!_Pressed) return;
            
            base.OnDrag(data);

            CombatSceneController csc = CombatSceneController.Get();
            Vector2 relativeCursorPosition = UnityGuiUtils.AbsoluteToRelative(data.position);
            relativeCursorPosition.y = 1.0f - relativeCursorPosition.y; // flip

            _LastTouchPos = data.position;

            // While the pointer is still over the button itself the gesture counts as a tap, and
            // any preview already made is destroyed, which lets the player cancel by dragging back
            // onto the button.
            if(IsTapOnly(data))
            {
                if (_IsDragging)
                {
                    // The red tint marks the cancel; the placement state is cleared so a later
                    // drag off the button creates a new preview.
                    SetButtonColor(1.0f, 0.5f, 0.5f, _ButtonAlphaOnDrag);
                    Object.Destroy(LastSpawnedObject);
                    _IsDragging = false;
                    FinishPlacing();
                }
                
                return;
            }


            //dragging
            if (!_IsDragging)
            {
                // This block runs only on the first drag frame off the button, so each press
                // creates exactly one preview.
                _IsDragging = true;
                SetButtonColor(1.0f, 1.0f, 1.0f, _ButtonAlphaOnDrag);

                if (_Type == ButtonType.Cover)
                {
                    StartPlacingCover(csc);
                }
                else if (_Type == ButtonType.Soldier)
                {
                    StartPlacingSoldier(csc);
                }


                // The first placement uses the flipped relative cursor position; later frames in
                // Update pass _LastTouchPos instead.
                MoveObjectToProjectedCursorPosition(relativeCursorPosition, LastSpawnedObject);

               // From here on Update moves the preview and runs the grid checks every frame.
               _ShouldUpdateGridPositioning = true;
            }
        }

        public override void OnPointerUp(PointerEventData data)
        {
            // A release is handled only when the press was accepted.
            if (!_Pressed) return;

            SetButtonColor(1.0f, 1.0f, 1.0f, 1.0f);
            _Pressed = false;
            base.OnPointerUp(data);
            _LastTouchPos = data.position;

            // Cleared before any early return so Update stops moving the preview whatever happens
            // next.
            _ShouldUpdateGridPositioning = false;

            //early out, this godlike shit means that we did nothing on tap opretion
            if (!LastSpawnedObject)
            {
                // No preview exists when the pointer never left the button or the drag was
                // cancelled, so a release after a tap costs nothing.
                return;
            }

            CombatSceneController csc = CombatSceneController.Get();

            //spawning covers !!!!
            if (_Type == ButtonType.Cover)
            {
                Cover lastSpawnedCover = LastSpawnedObject.GetComponent<Cover>();
                if (lastSpawnedCover == null)
                {
                    Debug.LogError(TAG + "Cover component not found on last spawned object!!!");
                    return;
                }
                
                
                // When the active grid is missing, only a warning is logged and the code goes on
                // to the activation steps below without a placement check.
                Grid grid = csc.ActiveGrid;
                if (grid == null)
                {
                    Debug.LogWarning(TAG + "Grid object doesn't exist!");
                }
                //this spawns and sets positions to the cover or destroys unused object in LastSpawnedObject! :))
                else if (GridUtils.CheckCoverPlacement(lastSpawnedCover, lastSpawnedCover.transform.position, false) == true)
                {
                    //this places in the grid
                    GridUtils.PlaceCover(lastSpawnedCover, lastSpawnedCover.transform.position);
                    // The cover's own data use count is updated only when units are tracked and
                    // the scene is not a defence evaluation.
                    if(_IgnoreUnitsCount == false && MultiplayerCombatSceneController.IsDefenseEvaluation() == false)
                    {
                        lastSpawnedCover.GetCoverGameData.OnCoverUsed();
                    }
                }
                else
                {
                    Debug.Log(TAG + "Can't spawn cover, incorrect placement.");

                    Object.Destroy(LastSpawnedObject);
                    FinishPlacing();
                    return;
                }

                // The collider and HUD anchors switched off while previewing are switched back on,
                // because the preview object itself becomes the placed cover.
                LastSpawnedObject.GetComponent<Collider>().enabled = true;
                Quanolix.Utility.GameObjectManager<Cover, CoverManager>.Get().Register(lastSpawnedCover);
                lastSpawnedCover.SetState(Cover.CoverState.PlacedActive);
                SetHUDPreviewObjectsActive(true);

                // Points, units and cooldown are charged only after the placement succeeds; a
                // rejected placement destroys the preview and returns before this.
                csc.DecreaseCommandPoints(_CommandPointsCost);
                // Clamped at 0 so the count never goes negative; with the ignore flag set, the
                // setter discards the value.
                RemainingUnits = Mathf.Max(RemainingUnits - 1, 0);
                UpdateRemainingUnitsGUI();
                
                // Restarting the cooldown here empties the button fill, which then refills over
                // _Cooldown seconds.
                _LastSpawnTime = Time.timeSinceLevelLoad;
                FinishPlacing();

                AnalyticsEventSender.Get().SendCoverDeployed(lastSpawnedCover.GetCoverGameData.GameDataTypeID);
            }
            //soldier spawning!!!!
            else if (_Type == ButtonType.Soldier)
            {
                Grid grid = CombatSceneController.Get().ActiveGrid;
                GridCell gridCell = grid.GetClosestCell(LastSpawnedObject.transform.position);
                // The false argument asks for the committing check rather than the preview check
                // done each frame in Update.
                if (GridUtils.CheckSoldierSpawnPlacement(LastSpawnedObject.GetComponent<Soldier>(), gridCell, false))
                {
                    // The real soldier comes from the original prefab through the soldier manager,
                    // because the preview has all its scripts disabled, and it is then ordered to
                    // walk to the chosen cell.
                    Soldier spawnedObject = GameObjectManager<Soldier, SoldierManager>.Get().SpawnSoldier(_SpawnPrefab, Team.Friendly);
                    spawnedObject.Body.Brain.Impulses.MoveTo(gridCell);
                    
                    // The preview is destroyed only after its cell has been used for the spawn.
                    Object.Destroy(LastSpawnedObject);
                    csc.DecreaseCommandPoints(_CommandPointsCost);
                    csc._SoldiersDeployed++;
                    RemainingUnits = Mathf.Max(RemainingUnits-1, 0);
                    UpdateRemainingUnitsGUI();
                    _LastSpawnTime = Time.timeSinceLevelLoad;
                    FinishPlacing();

                    AnalyticsEventSender.Get().SendSoldierDeployed(spawnedObject.SoldierDataHandler.GameDataTypeID);
                }
                else
                {
                    // A rejected soldier placement destroys the preview and charges nothing, so
                    // the cooldown and units are left as they were.
                    Debug.Log(TAG + "Can't place object. Rejected by grid.");
                    Object.Destroy(LastSpawnedObject);
                    FinishPlacing();
                }
            }
        }

        void SetButtonColor(float r, float g, float b, float a)
        {
            Image image = GetComponent<Image>();
            Color color = image.color;
            color.r = r; color.g = g; color.b = b; color.a = a;
            image.color = color;
        }

        bool IsTapOnly(PointerEventData eventData)
        {
            // True while the raycast under the pointer hits this button's own GameObject,
            // regardless of how far the pointer has moved.
            if (eventData.pointerCurrentRaycast.gameObject == gameObject)
            {
                return true;
            }
            
            return false;
        }

        void SetHUDPreviewObjectsActive(bool active)
        {
            // Looks through the whole preview hierarchy, so it must be called while
            // LastSpawnedObject is set.
            HUDWorldSpaceAnchor[] hudWorldAnchors = LastSpawnedObject.GetComponentsInChildren<HUDWorldSpaceAnchor>();
            foreach(HUDWorldSpaceAnchor anchor in hudWorldAnchors)
            {
                anchor.enabled = active;
            }
        }

        protected void StartPlacingSoldier(CombatSceneController csc)
        {
            GameObject spawnedObject;

            // The soldier preview faces world +X; MoveObjectToProjectedCursorPosition later leaves
            // a soldier's rotation untouched.
            spawnedObject = Instantiate(_SpawnPrefab, Vector3.zero, Quaternion.LookRotation(Vector3.right)) as GameObject;

            csc.SetGUIPlacing(true);

            //disable all scripted behaviour
            MonoBehaviour[] scriptElements = spawnedObject.GetComponents<MonoBehaviour>();
            // Every script on the root is disabled so the preview shows the model without running
            // soldier logic.
            foreach (MonoBehaviour scriptElement in scriptElements)
            {
                scriptElement.enabled = false;
            }

            LastSpawnedObject = spawnedObject;
        
            // The collider is disabled so the preview does not collide while following the cursor.
            spawnedObject.GetComponent<Collider>().enabled = false;
            Collider soldierCollider = LastSpawnedObject.GetComponent<Collider>();
            if (soldierCollider)
            {
                soldierCollider.enabled = false;
            }
            NavMeshAgent navMeshAgent = LastSpawnedObject.GetComponent<NavMeshAgent>();
            if (navMeshAgent)
            {
                navMeshAgent.enabled = false;
            }
            SetHUDPreviewObjectsActive(false);
        }

        protected void StartPlacingCover(CombatSceneController csc)
        {
            // Cover previews spawn unrotated and take the ground rotation from the raycast as they
            // move.
            LastSpawnedObject = Instantiate(_SpawnPrefab, Vector3.zero, Quaternion.identity) as GameObject;
            if (LastSpawnedObject == null)
            {
                return;
            }
            Cover cover = LastSpawnedObject.GetComponent<Cover>();
            if (cover == null)
            {
                Debug.LogError(TAG + "Cover component doesn't exist on: " + _SpawnPrefab.name);
                LastSpawnedObject = null;
                return;
            }
            csc.SetGUIPlacing(true);
            // The cover stays in the Spawned state while being previewed and is set to
            // PlacedActive only in OnPointerUp after a valid placement.
            cover.SetState(Cover.CoverState.Spawned);
            Collider coverCollider = LastSpawnedObject.GetComponent<Collider>();
            if (coverCollider)
            {
                coverCollider.enabled = false;
            }
            SetHUDPreviewObjectsActive(false);
        }

        protected void FinishPlacing()
        {
            // Clearing the reference makes the next release without a new preview return early in
            // OnPointerUp.
            LastSpawnedObject = null;
            LastSpawnedObjectYExtent = 0.0f;
            CombatSceneController.Get().SetGUIPlacing(false);
        }

        protected void MoveObjectToProjectedCursorPosition(Vector2 relCursorPos, GameObject o)
        {
            Vector3 worldPosition = Vector3.zero;
            Quaternion worldRotation = Quaternion.identity;

            // Builds a mask with a single bit for the GroundPlane layer, so the cursor ray only
            // hits the ground.
            int layerMask = 1 << LayerMask.NameToLayer("GroundPlane");

            RaycastUtils.TranslateCursorPositionToWorld(
                Camera.main, layerMask, relCursorPos,
                out worldPosition, out worldRotation);

            //vertical correction
            worldPosition = new Vector3(worldPosition.x, worldPosition.y + LastSpawnedObjectYExtent, worldPosition.z);

            // The collider is read from LastSpawnedObject, not from the o parameter, so this
            // clamping step relies on the two being the same object.
            BoxCollider unitCollider = LastSpawnedObject.GetComponent<BoxCollider>();
            if (unitCollider != null)
            {
                // The collider is enabled for a moment because a disabled collider reports empty
                // bounds, which would spoil the clamping.
                unitCollider.enabled = true;
                //clamp to grid
                Bounds placingBounds = unitCollider.bounds;

                placingBounds.center = worldPosition;
                placingBounds = GridUtils.ClampBoundsToGridGUIBounds(placingBounds);
                
                Vector3 clampedPos = placingBounds.center;
                // The collider's local X/Z offset is taken off so that the collider, not the
                // pivot, stays inside the grid bounds; with a clamped X of 5 and a collider X
                // offset of 0.5, the pivot ends up at 4.5.
                worldPosition = new Vector3(clampedPos.x - unitCollider.center.x, placingBounds.center.y, placingBounds.center.z - unitCollider.center.z);
                
                // Disabled again so the preview does not collide while it is being placed.
                LastSpawnedObject.GetComponent<Collider>().enabled = false;
            }

            o.transform.position = worldPosition;
            // Soldiers keep their spawn rotation; only covers are aligned to the ground rotation
            // from the raycast.
            if(o.GetComponent<Soldier>() == null)
            {
                o.transform.rotation = worldRotation;
            }
        }

        void UpdateRemainingUnitsGUI()
        {
            // A negative count is shown as blank text rather than as a number.
            _RemainingUnitsText.text = ((RemainingUnits>=0) ? RemainingUnits.ToString() : string.Empty);
        }
    }
}
