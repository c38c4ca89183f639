/*
 * Works like GroundUICollider but has its own type, delegate and static instance, so both can
 * exist in one scene without either one logging a duplicate error.
 */
namespace Our {
    using UnityEngine;
    using UnityEngine.EventSystems;

    public class GroundUIColliderDefenseEditor : MonoBehaviour, IPointerClickHandler {
        private const string TAG = "GroundUIColliderDefenseEditor: ";

        #region delegates
        public delegate void GroundColliderClickedDelegate();
        #endregion

        #region Getter
        static GroundUIColliderDefenseEditor _Instance;

        public static GroundUIColliderDefenseEditor Get() {
            return _Instance;
        }
        #endregion

        #region public variables
        public GroundColliderClickedDelegate _OnGroundColliderClicked;
        #endregion

        private void Awake() {
            // Singelton handling
            if (_Instance == null) {
                _Instance = this;
            } else {
                // A second instance of this type logs an error and leaves the stored instance
                // unchanged.
                Debug.LogError(StringExtensions.Format_("{0}Instance already exists on GameObject: {1}", TAG, gameObject.name));
                return;
            }
        }

        public void OnPointerClick(PointerEventData data) {
            // Called directly, so a handler has to be assigned before any click arrives.
            _OnGroundColliderClicked();
        }
    }
}
