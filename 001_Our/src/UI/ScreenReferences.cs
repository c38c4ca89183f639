/*
 * Asset holding the screen references that ScreenLoader reads. It has two maintenance methods that
 * edit the list and mark the asset dirty when something changes.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Our.UI
{
    public class ScreenReferences : ScriptableObject
    {
        #region Constants -> Private

        private const string TAG = "ScreenReferences: ";

        #endregion // Constants -> Private

        #region Fields -> Public

        [SerializeField] public List<ScreenReference> _ScreenReferences = new List<ScreenReference>();

        #endregion // Fields -> Public

        #region Methods -> Public

        public void UpdateScreenIDs()
        {
            bool dirty = false;

            for (int i = 0; i < _ScreenReferences.Count; i++) {
                ScreenReference screenRef = _ScreenReferences[i];
                // UpdateScreenId is placed before || so it runs for every element, not only until
                // the first change sets dirty.
                dirty = screenRef.UpdateScreenId() || dirty;
                _ScreenReferences[i] = screenRef;
            }

            if (dirty) {
                UnityUtils.SetDirty(this);
            }

            ResourceLoader.Get().UnloadUnusedAssets();
        }

        public void RemoveEmptyReferences()
        {
            // Loads each referenced resource synchronously to test it. Entries whose path gives no
            // ScreenBase are dropped, and unused assets are unloaded afterwards.
            int removedCount = _ScreenReferences.RemoveAll(screenRef => ResourceLoader.Get().LoadResource<ScreenBase>(screenRef.ResourcePath) == null);

            if (removedCount > 0) {
                UnityUtils.SetDirty(this);
            }

            ResourceLoader.Get().UnloadUnusedAssets();
        }

        #endregion // Methods -> Public
    }
}
