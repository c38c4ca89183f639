/*
 * Exposes this object's SpriteRenderer, which RequireComponent ensures exists. It looks the
 * renderer up with GetComponent on first access and caches it; the null check fetches it again
 * whenever the cache is null.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Our
{
    [ RequireComponent( typeof( SpriteRenderer ) ) ]
    public class MilitaryBaseBuildingAdditionalGuiSprite : MonoBehaviour
    {
        private const string TAG = "MilitaryBaseBuildingAdditionalGuiSprite: ";

        private SpriteRenderer _SpriteRenderer;


        public SpriteRenderer SpriteRenderer
        {
            get
            {
                if( this._SpriteRenderer == null )
                {
                    this._SpriteRenderer = GetComponent< SpriteRenderer >();
                }

                return this._SpriteRenderer;
            }
        }
    }
}
