/*
 * Keeps a HUD holder on the canvas sized and positioned over its world-space anchor each frame.
 * Awake records the holder's starting rect diagonal as the reference size. It then resets the rect
 * to a fixed 150 by 150 square anchored at the bottom left, so later positions are measured from
 * that corner. Update rescales from the anchor's projected world rect, then positions the holder
 * using that scale, both measured against the UIRoot rect. The anchor must be assigned by
 * HUDWorldSpaceAnchor before Update runs.
 */
using Gamajun;
using UnityEngine;

namespace Our.UI
{
	//------------------------------------------------------------------------

    [RequireComponent(typeof(RectTransform))]
    public class HUDWorldToScreenTransform : MonoBehaviour
	{
        private const string TAG = "HUDWorldToScreenTransform: ";

        //-------------------------------------------------------------------------

        protected static Vector2 _HUDUISIZE = new Vector2(150.0f, 150.0f);

        protected HUDWorldSpaceAnchor _WorldSpaceAnchor;

        private float _CachedDefaultPixelSize = 1.0f;

        //-------------------------------------------------------------------------

        public HUDWorldSpaceAnchor WorldSpaceAnchor
        {
            get { return _WorldSpaceAnchor; }
            set { _WorldSpaceAnchor = value; }
        }
        public int SortOrderPriority
        {
            get
            {
                if (WorldSpaceAnchor == null)
                {
                    return 0;
                }
                else
                {
                    return WorldSpaceAnchor.SortOrderPriority;
                }
            }
        }

		
		//-------------------------------------------------------------------------

        protected virtual void Awake()
        {
            RectTransform rectTransform = (RectTransform)transform;
            Rect rect = rectTransform.rect;
            // Reference on-screen length for a scale of 1. With a 100 by 100 starting rect it is
            // about 141.4.
            _CachedDefaultPixelSize = Mathf.Sqrt(rect.width * rect.width + rect.height * rect.height);

            rectTransform.sizeDelta = _HUDUISIZE;

            rectTransform.anchorMin = Vector2.zero;
            rectTransform.anchorMax = Vector2.zero;
            // With anchors and pivot at zero, anchoredPosition is the offset of the holder's
            // bottom-left corner from the parent's bottom-left corner.
            rectTransform.pivot = Vector2.zero;
        }

        protected virtual void Start()
		{
            if (_WorldSpaceAnchor == null)
            {
                Debug.LogError(TAG + " Was NOT SPAWNED by dynamic HUD ACTOR, this component can't be placed in scene: " + gameObject.name);
            }
		}

        protected virtual void Update()
        {
            // Scale is updated first because the position step subtracts half of the scaled size.
            UpdateOnScreenScale(Camera.main);
            UpdateOnScreenPosition(Camera.main);
        }

        protected virtual void OnDestroy()
        {
   
        }

        //-------------------------------------------------------------------------
        // Exposed for convenience
        public Vector2 GetCanvasPosition()
        {
            Vector2 position = this.GetCenteredPosition();
            Rect canvasRect = GetCanvasRect();
            // Shifts the center so that the middle of the canvas becomes the origin.
            position.x -= canvasRect.width * 0.5f;
            position.y -= canvasRect.height * 0.5f;
            return position;
        }
        public Vector2 GetCenteredPosition()
        {
            Vector2 position = transform.localPosition;
            // Adds half the scaled 150-unit size to the bottom-left local position to get the
            // holder's center.
            position.x += (_HUDUISIZE.x * (0.5f * transform.localScale.x));
            position.y += (_HUDUISIZE.y * (0.5f * transform.localScale.y));
            return position;
        }
        public Vector2 GetRelativeCanvasPosition()
        {
            Vector2 position = GetCenteredPosition();
            Rect canvasRect = GetCanvasRect();
            // Divides by the canvas size so that 0 to 1 spans the canvas.
            position.x /= canvasRect.width;
            position.y /= canvasRect.height;
            return position;
        }
        public Rect GetCanvasRect()
        {
            return ((RectTransform)UIRoot.Get().transform).rect;
        }

        //-------------------------------------------------------------------------

        protected void UpdateOnScreenScale(Camera cam)
		{
            Vector3 spaceStart, spaceEnd;
            WorldSpaceAnchor.GetWorldSpaceRect(out spaceStart, out spaceEnd);

            //Calc the size of the anchor on a screen
            Vector2 bl = cam.WorldToViewportPoint(spaceStart);
            Vector2 tr = cam.WorldToViewportPoint(spaceEnd);

            Rect panelRect = UIRoot.Get().transform.GetComponent<RectTransform>().rect;
            bl.x *= panelRect.width;
            bl.y *= panelRect.height;
            tr.x *= panelRect.width;
            tr.y *= panelRect.height;

            // Both points are projected to viewport space and multiplied by the canvas size, so
            // their distance is the anchor's rect length in canvas units. If that length is 141.4
            // and the reference size is 141.4, the scale is 1.
            float onScreenSize = Vector2.Distance(bl, tr);
            float newScale = (onScreenSize / _CachedDefaultPixelSize);

            transform.localScale = new Vector3(newScale, newScale, newScale);
		}
			
        protected void UpdateOnScreenPosition(Camera cam)
        {
            //panelu na koji treba da se stalno postavlja
            Rect panelRect = UIRoot.Get().transform.GetComponent<RectTransform>().rect;

            //rect HUD-a koji se pomera
            Rect hudRect = transform.GetComponent<RectTransform>().rect;

            //Calc the x,y pos of the anchor on the screen
            Vector3 hudPosition = cam.WorldToViewportPoint(WorldSpaceAnchor.transform.position);
            
            // Subtracting half the scaled size centers the holder on the anchor, since its pivot
            // is the bottom-left corner.
            hudPosition.x = hudPosition.x * panelRect.width - hudRect.width * transform.localScale.x * 0.5f;
            hudPosition.y = hudPosition.y * panelRect.height - hudRect.height * transform.localScale.y * 0.5f;
            
            if (WorldSpaceAnchor._ClampToCanvasBounds)
            {
                float xHalfSize = _HUDUISIZE.x * 0.5f * transform.localScale.x;
                float yHalfSize = _HUDUISIZE.y * 0.5f * transform.localScale.y;

                float xBoundsOffset = WorldSpaceAnchor.CanvasBoundsOffset.x;
                float yBoundsOffset = WorldSpaceAnchor.CanvasBoundsOffset.y;

                // The limits let half the HUD extend past each edge, minus the offset. For a
                // 1920-wide canvas at scale 1 with no offset, x stays between -75 and 1845, which
                // keeps the HUD center on the canvas.
                hudPosition.x = Mathf.Clamp(hudPosition.x, -xHalfSize + xBoundsOffset, panelRect.width - xHalfSize - xBoundsOffset);
                hudPosition.y = Mathf.Clamp(hudPosition.y, -yHalfSize + yBoundsOffset, panelRect.height - yHalfSize - yBoundsOffset);
            }

            transform.GetComponent<RectTransform>().anchoredPosition = hudPosition;
        }
	}
}
