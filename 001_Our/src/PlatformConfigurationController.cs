using UnityEngine;
using com.adjust.sdk;

namespace Our
{
    // Singleton class that (i) deserializes the platform configuration, and (ii) memorizes during its runtime; this is the object
    // that should be accessed to obtain the runtime platform configuration
    public class PlatformConfigurationController : MonoBehaviour
    {
        private const string TAG = "PlatformConfigurationController: ";

        private static PlatformConfigurationController _Instance;

        [ExpandedAssetReferenceAttribute]
        [SerializeField]
        private TCPlatformConfiguration _PlatformConfiguration;

        [SerializeField]
        private Adjust _Adjust;

        [SerializeField]
        private AdjustGameplayEventLoggerClient _AdjustEventLogger;

        public TCPlatformConfiguration PlatformConfiguration
        {
            get { return _PlatformConfiguration; }
        }

        public static PlatformConfigurationController Get()
        {
            return _Instance;
        }

        /// <summary>
        /// The first instance becomes the singleton and is the only one that sets up Adjust.
        /// </summary>
        protected void Awake()
        {
            if (_Instance == null)
                _Instance = this;
            else
            {
                // Only this component is destroyed, not its GameObject.
                GameObject.Destroy(this);
                return; // Prevents initializing another instance of the Adjust object
            }

            // Initializes the Adjust object with its values
            PlatformConfiguration.Adjust.Initialize(_Adjust, _AdjustEventLogger);
        }
    }
}
