/*
 * Shows a reward popup with a header, two description lines and a currency display. The caller
 * fills them through SetText and SetCurrency and may assign ClaimReward and OnScreenClosed. Awake
 * looks up the texts and the currency display through a lazily fetched
 * NewRequiredComponentsWithID, and Start binds the claim button. Claiming runs ClaimReward, closes
 * the screen, then runs OnScreenClosed, skipping each callback that is unassigned.
 */
using Our;
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
    [RequireComponent(typeof(NewRequiredComponentsWithID))]
    public class GrattitudePopupScreen : BaseUnityUIScreen
    {
        const string TAG = "GrattitudePopupScreen: ";

        public delegate void ClaimRewardDelegate();
        public delegate void OnScreenClosedDelegate();
        
        /// <summary>
        /// Public fields the caller assigns; either may be null, and the claim handler checks for
        /// that before invoking.
        /// </summary>
        public ClaimRewardDelegate ClaimReward;
        public OnScreenClosedDelegate OnScreenClosed;

        [RequiredComponentID(typeof(Button))]
        [SerializeField]
        protected string _ClaimButton = "claim_button";

        [SerializeField]
        [RequiredComponentID(typeof(Text))]
        protected string _HeaderLabel = "header_label";

        [SerializeField]
        [RequiredComponentID(typeof(CurrencyValuesGUI))]
        protected string _CurrencyValuesGUI = "currency_values";

        [RequiredComponentID(typeof(Text))]
        [SerializeField]
        protected string _TextDescription1 = "text_description1";

        [RequiredComponentID(typeof(Text))]
        [SerializeField]
        protected string _TextDescription2 = "text_description2";

        private CurrencyValuesGUI _CurrencyValues;

        private Text _Header;
        private Text _Description1;
        private Text _Description2;

        private NewRequiredComponentsWithID _NewComponentsWithID;
        /// <summary>
        /// Cached on first access. GetOrAddComponent adds the component if the object lacks it, so
        /// Awake can look up components through it.
        /// </summary>
        protected NewRequiredComponentsWithID NewComponentsWithID
        {
            get
            {
                if (_NewComponentsWithID == null)
                {
                    _NewComponentsWithID = gameObject.GetOrAddComponent<NewRequiredComponentsWithID>();
                }
                return _NewComponentsWithID;
            }
        }

        public static RuntimeScreenReference<GrattitudePopupScreen> Get()
        {
            return RuntimeScreenReference<GrattitudePopupScreen>.DefaultId();
        }

        protected override void Awake()
        {
            base.Awake();
            _CurrencyValues = NewComponentsWithID.GetRegisteredComponent<CurrencyValuesGUI>(_CurrencyValuesGUI);


            _Header = NewComponentsWithID.GetRegisteredComponent<Text>(_HeaderLabel);
            _Description1 = NewComponentsWithID.GetRegisteredComponent<Text>(_TextDescription1);
            _Description2 = NewComponentsWithID.GetRegisteredComponent<Text>(_TextDescription2);
        }

        private void Start()
        {
            UnityGuiUtils.BindButton(this, _ClaimButton, OnClaimButtonClicked);
        }

        private void OnClaimButtonClicked()
        {
            if (ClaimReward != null)
            {
                ClaimReward.Invoke();
            }
            // Closing happens between the two callbacks. ClaimReward runs while the popup is still
            // open, and OnScreenClosed runs after CloseScreen has been called.
            CloseScreen();
            if(OnScreenClosed != null)
            {
                OnScreenClosed.Invoke();
            }
        }

        public void SetText(string labelStr, string description1Str, string description2Str)
        {
            // If any argument is null, none of the three texts change. Empty strings are accepted
            // and applied.
            if (labelStr == null || description1Str == null || description2Str == null)
            {
                return;
            }
            _Header.text = labelStr;
            _Description1.text = description1Str;
            _Description2.text = description2Str;
        }

        public void SetCurrency(int coins, int resources, int hardCurrecny)
        {
            // Coins and resources form the soft currency, and the third value is hard currency.
            // For example, (100, 20, 5) becomes SoftCurrency(100, 20) with 5 hard currency.
            var value = new CurrencyValues(new SoftCurrency(coins, resources), hardCurrecny);
            _CurrencyValues.SetData(value);
        }
    }
}
