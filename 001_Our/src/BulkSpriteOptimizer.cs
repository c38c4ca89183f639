/*
 * Batch-edits the direct children of this object against the camera found by the MainCamera tag.
 * One pass copies the camera's rotation onto each child. The other moves each child along the
 * camera's view direction onto the first collider it hits. Both passes look the camera up again on
 * every call.
 */
using UnityEngine;

namespace Our
{
    public class BulkSpriteOptimizer : MonoBehaviour
    {
        private const string TAG = "BulkSpriteOptimizer: ";


        public void FixSpriteRotations()
        {
            Camera cam = GetCamera();
            
            for( int i = 0; i < transform.childCount; i++ )
            {
                Transform child = transform.GetChild( i );

                RotateSpriteToCamera( cam, child );
            }
        }


        public void SnapSpritesToGround( int layerMask )
        {
            Camera cam = GetCamera();

            // Cast a ray on each sprite instance object and change position to hit point
            for( int i = 0; i < transform.childCount; i++ )
            {
                Transform child = transform.GetChild( i );

                RaycastHit hit;
                // The ray starts at the child and follows the camera's forward axis with no length
                // limit, so only surfaces beyond the sprite as seen from the camera are found.
                // Children with no hit keep their position.
                if( Physics.Raycast( child.position, cam.transform.forward, out hit, float.MaxValue, layerMask ) )
                {
                    // Backing off 0.1 units toward the camera leaves the sprite just in front of
                    // the surface it hit.
                    child.position = hit.point - cam.transform.forward * 0.1f;
                }
            }
        }


        void RotateSpriteToCamera( Camera cam, Transform t )
        {
            Vector3 camRotation = cam.transform.eulerAngles;

            t.eulerAngles = camRotation;
        }


        /// <summary>
        /// Returns null after a warning when no object has the tag; a tagged object without a
        /// Camera also yields null, silently.
        /// </summary>
        Camera GetCamera()
        {
            Camera cam = null;

            GameObject camGO = GameObject.FindWithTag( "MainCamera" );

            if( camGO != null )
            {
                cam = camGO.GetComponent< Camera >();
            }
            else
            {
                Debug.LogWarning( TAG + "Camera not found on object with TAG 'MainCamera' !" );
            }

            return cam;
        }
    }
}
