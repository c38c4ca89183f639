/*
 * Forwards pointer clicks on a ground object, which the Unity event system delivers, to the
 * handlers assigned to a public delegate, and makes the first instance to awake reachable through
 * Get.
 */
namespace Our {
    using UnityEngine;
    using UnityEngine.EventSystems;

    public class GroundUICollider : MonoBehaviour, IPointerClickHandler {
        private const string TAG = "GroundUICollider: ";

        #region delegates
        public delegate void GroundColliderClickedDelegate();
        #endregion

        #region Getter
        static GroundUICollider _Instance;

        public static GroundUICollider Get() {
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
                Debug.LogError(StringExtensions.Format_("{0}Instance already exists on GameObject: {1}", TAG, gameObject.name));
                return;
            }
        }

        public void OnPointerClick(PointerEventData data) {
            // The delegate is called without a null check, so a handler must be assigned before
            // the first click reaches this object.
            _OnGroundColliderClicked();
        }
    }
}
