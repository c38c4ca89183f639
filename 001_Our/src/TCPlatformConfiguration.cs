/*
 * Editor-serialized asset that holds one configuration block per service field and exposes each
 * through a read-only property. Get reaches the asset through the PlatformConfigurationController
 * singleton rather than loading it itself.
 */
using UnityEngine;

namespace Our
{
    public class TCPlatformConfiguration : ScriptableObject
    {
        const string TAG = "TCPlatformConfiguration: ";

        [SerializeField]
        private SupersonicAdsServiceProvider.Configuration _SuperSonic = new SupersonicAdsServiceProvider.Configuration();

        /// <summary>
        /// Configuration is a struct, so RateApp hands out a copy, and changes made to that copy
        /// don't reach the asset.
        /// </summary>
        [SerializeField]
        private RateApplicationController.Configuration _RateApp = new RateApplicationController.Configuration();

        [SerializeField]
        private AnalyticsController.DeltaDnaConfiguration _DeltaDnaAnalytics = new AnalyticsController.DeltaDnaConfiguration();
        
        [SerializeField]
        private AdjustConfiguration _Adjust = new AdjustConfiguration();

        [SerializeField]
        private FacebookConfiguration _Facebook = new FacebookConfiguration();

        [SerializeField]
        private GooglePlayGamesConfiguration _GooglePlayGames = new GooglePlayGamesConfiguration();

        public SupersonicAdsServiceProvider.Configuration SuperSonic
        {
            get { return _SuperSonic; }
        }

        public RateApplicationController.Configuration RateApp
        {
            get { return _RateApp; }
        }

        public AnalyticsController.DeltaDnaConfiguration DeltaDnaAnalytics
        {
            get { return _DeltaDnaAnalytics; }
        }

        public AdjustConfiguration Adjust
        {
            get { return _Adjust; }
        }

        public FacebookConfiguration Facebook
        {
            get { return _Facebook; }
        }

        public GooglePlayGamesConfiguration GooglePlayGames
        {
            get { return _GooglePlayGames; }
        }

        /// <summary>
        /// Needs PlatformConfigurationController to have run Awake and set its instance first;
        /// RateApplicationController reads its Apple ID through this call.
        /// </summary>
        public static TCPlatformConfiguration Get()
        {
            return PlatformConfigurationController.Get().PlatformConfiguration;
        }
    }
}
