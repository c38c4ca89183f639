/*
 * Ties a world-space object to a UI element on the HUD screen. On first enable it creates a holder
 * under HUDScreen, adds a HUDWorldToScreenTransform pointing back at this anchor, and places a UI
 * prefab instance inside the holder. Each frame the anchor moves to its pivot plus a stored offset
 * and caches two world points spanning its scale. The screen-side transform reads these points
 * through GetWorldSpaceRect to size and place the UI. Enabling, disabling and destroying the
 * anchor show, hide and destroy the holder with it.
 */
using Gamajun;
using UnityEngine;

namespace Our.UI
{
	//------------------------------------------------------------------------

    public class HUDWorldSpaceAnchor : MonoBehaviour
	{
        private const string TAG = "HUDWorldSpaceAnchor: ";
        
        /// <summary>
        /// When true, HUDWorldToScreenTransform clamps the UI position to the canvas, shrunk by
        /// CanvasBoundsOffset.
        /// </summary>
        [Tooltip("If selected, this component will be drawn outside of canvas bounds.")]
        public bool _ClampToCanvasBounds = false;

        [Tooltip("Canvas size is decreased by this ammount of pixels.")]
        [SerializeField]
        protected Vector2 _CanvasBoundsOffset = new Vector2(0.0f, 0.0f);

        [SerializeField]
        protected Vector3 _PivotOffset = Vector3.zero;

        [SerializeField]
        protected GameObject _UIPrefab = null;

        protected GameObject _UIPrefabInstance;
        [SerializeField]
        protected GameObject _AlternativePivot = null;

        [SerializeField]
        protected int _SortOrderPriority = 0;  //Higher priority indicators will be drawn on top 
        protected bool _EditorEditingStarted = false;
        protected Transform _ScreenSpaceTransform = null;

        /// <summary>
        /// Two world points: the position minus and plus the scale along the camera's screen
        /// diagonal. UpdateWorldPlanePosition refreshes them in Update and when gizmos draw.
        /// </summary>
        private Vector3[] _CachedWorldPlanePoints = new Vector3[2];

        //-------------------------------------------------------------------------

        public Vector2 CanvasBoundsOffset
        {
            get
            {
                // The serialized offset is multiplied per axis by the anchor's localScale, so an
                // offset of (10, 0) on an anchor scaled 2 gives (20, 0).
                return new Vector2(_CanvasBoundsOffset.x * transform.localScale.x, _CanvasBoundsOffset.y * transform.localScale.y);
            }
        }

        public GameObject UIPrefabInstance
        {
            get
            {
                return _UIPrefabInstance;
            }
        }
						
		public int SortOrderPriority
		{
			get
			{
				return _SortOrderPriority;
			}
		}
		
		//-------------------------------------------------------------------------

        protected virtual void Awake()
        {
            if (_UIPrefab == null)
            {
                Debug.LogError(TAG + "HUD prefab is not set on: " + gameObject.name);
            }
        }

        //-------------------------------------------------------------------------

        private void OnEnable()
        {
            // The holder is created once, on the first enable. HUDScreen's Awake must already have
            // run, because the holder is parented to HUDScreen.Get().
            if (_ScreenSpaceTransform == null)
            {
                _ScreenSpaceTransform = CreateScreenSpaceTranformObject();

                _UIPrefabInstance = GameObject.Instantiate(_UIPrefab) as GameObject;

                // Passing false keeps the prefab's local layout instead of preserving its world
                // position.
                _UIPrefabInstance.transform.SetParent(_ScreenSpaceTransform, false);
            }
            else
            {
                _ScreenSpaceTransform.gameObject.SetActive(true);
            }
        }

        private void OnDisable()
        {
            if (_ScreenSpaceTransform != null)
            {
                _ScreenSpaceTransform.gameObject.SetActive(false);
            }
        }

        //-------------------------------------------------------------------------
        /// returns null if no anchor is attached, its prefab instance doesn't exist yet
        /// or no component is matching
        public static T GetHudComponent<T>(GameObject anchorObject) where T : MonoBehaviour
        {
            HUDWorldSpaceAnchor anchorComp = anchorObject.GetComponent<HUDWorldSpaceAnchor>();

            if (anchorComp != null && anchorComp._UIPrefabInstance != null)
            {
                return anchorComp._UIPrefabInstance.GetComponentInChildren<T>(true);
            }
            return null;
        }


        /// <summary>
        /// Unlike the static overload, this assumes the prefab instance exists, which holds only
        /// after the first OnEnable.
        /// </summary>
        public T GetHudComponent<T>(string ID) where T : Component
        {
            return _UIPrefabInstance.GetComponentWithID<T>(ID);
        }


        public T GetHudComponent<T>() where T : MonoBehaviour
        {
            return _UIPrefabInstance.GetComponentInChildren<T>(true);
        }

        //-------------------------------------------------------------------------

        protected virtual void Start()
        {
        }

        public void StartOffsetEditing()
        {
            _EditorEditingStarted = true;
        }

        public void StopOffsetEditing()
        {
            _EditorEditingStarted = false;
        }

        public bool IsEditorOffsetEditingEnabled()
        {
            return _EditorEditingStarted;
        }

        //-------------------------------------------------------------------------

        private Transform CreateScreenSpaceTranformObject()
        {
            if (HUDScreen.Get() == null)
            {
                Debug.LogError(TAG + "Dynamic HUD screen doesn't exist in scene, HUD will not be shown for: " + gameObject.name);
            }

            
			// Computed before the holder is added, so this anchor's own holder is not among the
			// children scanned.
			int siblingIdx = GetSiblingIdxFromPriority(_SortOrderPriority);
            
			GameObject screenTransformObject = new GameObject("screen_transform_" + gameObject.name);
            screenTransformObject.transform.SetParent(HUDScreen.Get().transform, false);
            screenTransformObject.transform.Reset();
			// Sibling order sets draw order, with later siblings drawn over earlier ones.
			screenTransformObject.transform.SetSiblingIndex(siblingIdx);

			HUDWorldToScreenTransform worldToScreenTransform = screenTransformObject.AddComponent<HUDWorldToScreenTransform>();
            worldToScreenTransform.WorldSpaceAnchor = this;
            return screenTransformObject.transform;
        }
		
		
		/// <summary>
		/// Scans HUDScreen's children from last to first, skipping any without a
		/// HUDWorldToScreenTransform, and returns the slot just after the last holder whose
		/// priority is at most Priority. With holder priorities 0, 0, 5 and Priority 2, the scan
		/// passes the 5 at index 2, stops at index 1 and returns 2, which places the new holder
		/// before the 5. If no holder qualifies it returns 0.
		/// </summary>
		protected int GetSiblingIdxFromPriority(int Priority)
		{
			Transform HUDScreenTransform = HUDScreen.Get().transform;
        
			for (int i = HUDScreenTransform.childCount - 1; i >= 0; i--)
			{
				Transform childTransform = HUDScreenTransform.GetChild(i);
				HUDWorldToScreenTransform childTransformInstance = childTransform.GetComponent<HUDWorldToScreenTransform>();

				if (childTransformInstance != null && childTransformInstance.SortOrderPriority <= Priority)
				{
					return i + 1;
				}
			}

			return 0;
		}

        protected virtual void Update()
        {
            if (_AlternativePivot != null)
            {
                // With an alternative pivot the anchor first jumps to that pivot's position, then
                // UpdateWorldPlanePosition applies the offset.
                transform.position = GetPivotPosition(_AlternativePivot.transform);
            }

            UpdateWorldPlanePosition();
        }

        protected virtual void OnDestroy()
        {
            if (_ScreenSpaceTransform != null)
            {
                Destroy(_ScreenSpaceTransform.gameObject);
            }

            if (_UIPrefabInstance != null)
            {
                Destroy(_UIPrefabInstance);
            }
        }       

        private void OnDrawGizmosSelected()
        {
            UpdateWorldPlanePosition();

            Gizmos.color = new Color(0.0f, 1.0f, 1.0f, 0.25f);
            Gizmos.DrawIcon(transform.position, "hud_anchor");

            Camera cam = Camera.main;

            if (cam != null)
            {
                Transform camTransform = cam.transform;
                // The matrix uses the camera's right, up and back vectors as axes, centered
                // between the cached points. The cube below is therefore drawn as a flat square
                // facing the camera, with a side equal to the distance between the points.
                Matrix4x4 mat = new Matrix4x4();
                mat.SetColumn(0, camTransform.right);
                mat.SetColumn(1, camTransform.up);
                mat.SetColumn(2, -camTransform.forward);
                mat.SetColumn(3, (_CachedWorldPlanePoints[0] + _CachedWorldPlanePoints[1]) * 0.5f);
                Gizmos.matrix = mat;

                Vector3 scale = Vector3.one * Vector3.Distance(_CachedWorldPlanePoints[0], _CachedWorldPlanePoints[1]);
                scale.z = 0.001f;

                Gizmos.color = new Color(0.0f, 0.0f, 0.0f, 0.25f);
                Gizmos.DrawCube(Vector3.zero, scale);

                Gizmos.color = new Color(1.0f, 0.1f, 0.1f, 1.0f);

                Gizmos.DrawWireCube(Vector3.zero, scale);
            }
            else
            {
                Gizmos.color = Color.red;
                Gizmos.DrawWireSphere(transform.position, transform.localScale.x);

                // Without a main camera, only the anchor and the two cached points are marked.
                Vector3 scale = Vector3.one * 0.125f;

                Gizmos.DrawCube(_CachedWorldPlanePoints[0], scale);
                Gizmos.DrawCube(_CachedWorldPlanePoints[1], scale);
            }
        }

        //------------------------------------------------------------------------

        private void UpdateWorldPlanePosition()
        {
            Transform pivot = transform.parent;

            if (pivot == null)
            {
                Debug.LogError(TAG + "Anchor must be a child of another GameObject!");
            }

            if (_AlternativePivot != null)
            {
                pivot = _AlternativePivot.transform;
            }

            // While editing, the anchor is moved by hand and the offset is read back from its
            // position. After editing stops, the anchor stays where it was left.
            if (_EditorEditingStarted)
            {
                //Update only the offset
                _PivotOffset = transform.position - GetPivotPosition(pivot);
            }
            else
            {
                //Update only position
                Vector3 offsetPosition = GetPivotPosition(pivot) + _PivotOffset;
                if (offsetPosition != transform.position)
                {
                    transform.position = offsetPosition;
                }
            }

            // Projecting two screen corners at distance 1 from the main camera gives the screen's
            // diagonal direction in world space. The cached points sit at the position minus and
            // plus the scale along that direction, so the distance between them grows with the
            // scale.
            Vector3 cameraLefBottomPoint = Camera.main.ScreenToWorldPoint(new Vector3(0, 0, 1));
            Vector3 cameraTopRightPoint = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 1));
            Vector3 rectNormal = (cameraTopRightPoint - cameraLefBottomPoint).normalized;

            _CachedWorldPlanePoints[0] = transform.position - Vector3.Scale(transform.localScale, rectNormal);
            _CachedWorldPlanePoints[1] = transform.position + Vector3.Scale(transform.localScale, rectNormal);
        }

        private Vector3 GetPivotPosition(Transform pivot)
        {
            // A renderer on the alternative pivot overrides the passed pivot. A
            // SkinnedMeshRenderer uses its local bounds center added to its world position, and
            // any other renderer uses its world bounds center. Without a renderer, the pivot's own
            // position is used.
            if (_AlternativePivot != null && _AlternativePivot.GetComponent<Renderer>() != null)
            {
                SkinnedMeshRenderer renderer = _AlternativePivot.GetComponent<Renderer>() as SkinnedMeshRenderer;
                if (renderer != null)
                {
                    return renderer.localBounds.center + renderer.transform.position;
                }
                return _AlternativePivot.GetComponent<Renderer>().bounds.center;
            }
            return pivot.position;
        }

        /// <summary>
        /// Returns the points as last cached, so they reflect the most recent Update or gizmo draw.
        /// </summary>
        public void GetWorldSpaceRect(out Vector3 leftBottom, out Vector3 rightTop)
        {
            leftBottom = _CachedWorldPlanePoints[0];
            rightTop = _CachedWorldPlanePoints[1];
        }
	}
}
