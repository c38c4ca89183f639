/*
 * Shows the army surplus shop item. It accepts only an ArmySurplusShopItemDataHandler and displays
 * the daily hard-currency reward; while the offer is running it shows a day counter and disables
 * the buy button. Update polls the running state every frame and rebuilds the GUI when that state
 * flips, so the button comes back once the run ends.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
    [RequireComponent( typeof( NewRequiredComponentsWithID ) )]
    public class ShopScreenArmySurplusDataGui : ShopScreenItemDataGuiBase
    {
        private const string TAG = "ShopScreenArmySurplusDataGui: ";
        private const bool CheckForErrors = true;

        private Text _RewardText;
        private Transform _EnableWhenRunningParent;
        private Text _CollectingDayText;

        /// <summary>
        /// Running state seen at the last poll; it starts false, so the first running frame
        /// triggers a rebuild.
        /// </summary>
        private bool _LastIsRunning;

        [SerializeField, RequiredComponentID( typeof( Text ), true )]
        protected string _RewardTextComponentID = "reward_text";
        [SerializeField, RequiredComponentID( typeof( Transform ), true )]
        protected string _EnableWhenRunningParentComponentID = "enable_when_running_parent";
        [SerializeField, RequiredComponentID( typeof( Text ), true )]
        protected string _CollectingDayTextComponentID = "collecting_day_text";

        [SerializeField]
        private LocalisedString _RewardString = new LocalisedString( "ARMY_SURPLUS_REWARD" );
        [SerializeField]
        private LocalisedString _CollectingDayString  = new LocalisedString( "ARMY_SURPLUS_COLLECTING_DAY" );

        private void UpdateComponentsWithID()
        {
            _RewardText             = NewComponentsWithID.GetRegisteredComponent< Text >( _RewardTextComponentID );
            _EnableWhenRunningParent = NewComponentsWithID.GetRegisteredComponent< Transform >( _EnableWhenRunningParentComponentID );
            _CollectingDayText     = NewComponentsWithID.GetRegisteredComponent< Text >( _CollectingDayTextComponentID );
        }

        public ArmySurplusShopItemDataHandler ArmySurplusShopItemDataHandler { get { return Data as ArmySurplusShopItemDataHandler; } }

        public override bool CheckDataValidity( object data )
        {
            // Narrower than the base check, so ShopScreen only places the army surplus handler on
            // buttons that carry this component.
            return ( data as ArmySurplusShopItemDataHandler != null );
        }

        protected override void RebuildGUI()
        {
            base.RebuildGUI();

            // Handler data is only read in play mode; in the editor only the base layout is built.
            if ( Application.isPlaying )
            {
                _RewardText.text = _RewardString.Format( ArmySurplusShopItemDataHandler.HCRewardPerDay );

                _EnableWhenRunningParent.gameObject.SetActive( ArmySurplusShopItemDataHandler.IsRunning() );
                SetButtonEnabled( !ArmySurplusShopItemDataHandler.IsRunning() );

                // Runs one poll right away so the day text is filled without waiting for the next
                // frame.
                Update();
            }
        }

        protected void Awake()
        {
            UpdateComponentsWithID();

            // This Awake hides the base one, so it must call base.Awake itself for the base
            // lookups and click wiring to run.
            base.Awake();
        }

        protected void Update()
        {
            var isRunning = ArmySurplusShopItemDataHandler.IsRunning();

            if ( isRunning != _LastIsRunning )
            {
                _LastIsRunning = isRunning;
                RebuildGUI();
            }

            if ( isRunning )
            {
                // Passes the current day and the total days to collect as the two format
                // arguments.
                _CollectingDayText.text = _CollectingDayString.Format( ArmySurplusShopItemDataHandler.CalculateCurrentDay(), ArmySurplusShopItemDataHandler.DaysToCollect );
            }
        }
    }
}
