/*
 * Scriptable asset whose only content is one public Sprite field, so a sprite can be referenced as
 * an asset.
 */
using UnityEngine;

namespace Our
{
    public class SpriteAssetReference : ScriptableObject
    {
        #region Constants -> Private

        const string TAG = "SpriteAssetReference: ";

        #endregion // Constants -> Private

        #region Fields -> Public

        public Sprite _Sprite;

        #endregion // Fields -> Public
    }
}
