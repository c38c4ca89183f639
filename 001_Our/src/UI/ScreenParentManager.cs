/*
 * Places spawned screens under a configured parent RectTransform and stretches them to fill it.
 * The parent is chosen by the parent name in the screen's LoadedScreenProperties component. When
 * that name is not found, the lookup falls back to the first unnamed entry, then to the first
 * entry, and finally to this object's own transform.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
    public class ScreenParentManager : MonoBehaviour
    {
        #region Constants -> Private

        private const string TAG = "ScreenParentManager: ";

        #endregion // Constants -> Private

        #region Structs -> Private

        [Serializable]
        struct ScreenParent
        {
            public string _Name;
            public RectTransform _Parent;
        }

        #endregion // Structs -> Private

        #region Fields -> Serialized

        [Tooltip("Parent game objects for loaded screens. Make an element without name for default parent.")]
        [SerializeField] List<ScreenParent> _ScreenParents = new List<ScreenParent>();

        #endregion // Fields -> Serialized

        #region Methods -> Public

        /// <summary>
        /// A screen without LoadedScreenProperties looks up the empty name, which matches an entry
        /// whose name is an empty string.
        /// </summary>
        public void OnScreenAdded(ScreenBase screen)
        {
            LoadedScreenProperties properties = screen == null ? null : screen.GetComponent<LoadedScreenProperties>();
            int parentIndex = FindScreenParentIndex(properties == null ? string.Empty : properties.Properties._ScreenParentName);

            if (parentIndex.IsValidIndex()) {
                ScreenParent parent = _ScreenParents[parentIndex];
                // With false, the screen keeps its local position, rotation and scale instead of
                // its world values; after that the anchors are stretched to the new parent.
                screen.transform.SetParent(parent._Parent, false);
            }
            else {
                screen.transform.SetParent(transform, false);
            }

            screen.transform.GetRectTransform().SetAnchorsToFillParent();
        }

        public void OnScreenRemoved(ScreenBase screen)
        {

        }

        #endregion // Methods -> Public

        #region Methods -> Private

        /// <summary>
        /// Example: with parents named "Popup" and "" and a request for "Menu", nothing matches, an
        /// error is logged, and index 1, the unnamed entry, is returned. With no unnamed entry,
        /// index 0 is used, and -1 comes back only when the list is empty.
        /// </summary>
        private int FindScreenParentIndex(string screenParentName)
        {
            int index = -1;

            for (int idx = 0; !index.IsValidIndex() && idx < _ScreenParents.Count; idx++) {
                ScreenParent parent = _ScreenParents[idx];

                if (parent._Name == screenParentName) {
                    index = idx;
                }
            }

            if (!index.IsValidIndex()) {
                Debug.LogError(TAG + "Couldn't find screen parent \"{0}\"!".Format_(screenParentName), this);

                for (int idx = 0; !index.IsValidIndex() && idx < _ScreenParents.Count; idx++) {
                    if (_ScreenParents[idx]._Name.IsEmptyOrNull()) {
                        index = idx;
                    }
                }

                if (!index.IsValidIndex()) {
                    Debug.LogError("ScreenParentManager: There is no default screen parent!", this);

                    if (_ScreenParents.Count > 0) {
                        index = 0;
                    }
                }
            }

            return index;
        }

        #endregion // Methods -> Private
    }
}
