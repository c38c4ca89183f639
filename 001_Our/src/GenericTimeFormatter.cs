/*
 * Holds two TimeFormatter settings, one dynamic and one static, that are edited in the inspector.
 * It exposes them through a single scene instance, so any code can format a number of seconds with
 * the static FormatStatic or FormatDynamic calls without holding a reference.
 */
namespace Our {
    using UnityEngine;
    using UnityEngine.Serialization;

    public class GenericTimeFormatter : MonoBehaviour {
        private const string TAG = "GenericTimeFormatter: ";

        #region Getter
        /// <summary>
        /// Set by the first instance to run Awake and null until then, so Get and both Format calls
        /// need that Awake to have happened first.
        /// </summary>
        static GenericTimeFormatter _Instance;

        #region Inspector

        [FormerlySerializedAsAttribute("_TimeFormatter"), SerializeField]
        private TimeFormatter _DynamicTimeFormatter = new TimeFormatter();

        [FormerlySerializedAsAttribute("_TimeFormatter"), SerializeField]
        private TimeFormatter _StaticTimeFormatter = new TimeFormatter();

        #endregion

        #region Properties

        public TimeFormatter DynamicTimeFormatter {
            get {
                return _DynamicTimeFormatter;
            }
        }

        public TimeFormatter StaticTimeFormatter {
            get {
                return _StaticTimeFormatter;
            }
        }

        #endregion

        #region Getters

        public static GenericTimeFormatter Get() {
            return _Instance;
        }

        #region Static

        public static string FormatStatic(float seconds) {
            return Get().StaticTimeFormatter.Format(seconds);
        }

        public static string FormatDynamic(float seconds) {
            return Get().DynamicTimeFormatter.Format(seconds);
        }

        #endregion
        #endregion

        #endregion

        protected void Awake() {
            // Singelton handling
            if (_Instance == null) {
                _Instance = this;
            } else {
                // A later instance only logs this error and does not replace the stored one, so
                // Get keeps returning the first instance.
                Debug.LogError(StringExtensions.Format_("{0}Instance already exists on GameObject: {1}", TAG, gameObject.name));
                return;
            }
        }
    }
}
