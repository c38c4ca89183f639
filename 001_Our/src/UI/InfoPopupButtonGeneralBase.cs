/*
 * Abstract MonoBehaviour for a button that opens an info popup. Awake resolves the button, the
 * default anchor and an optional highlight Text by component ID and registers a click listener. On
 * click, the subclass's data gets the highlight Text attached and is passed with the anchor to the
 * InfoPopupManager singleton. Subclasses decide which data and anchor to supply by overriding
 * InfoPopupData and TargetTransform.
 */
using UnityEngine;
using UnityEngine.UI;


namespace Our.UI
{
    [RequireComponent(typeof(NewRequiredComponentsWithID))]
    public abstract class InfoPopupButtonGeneralBase : MonoBehaviour
    {
        private const string TAG = "InfoPopupButtonGeneralBase: ";

        [SerializeField]
        [RequiredComponentID(typeof(Button), useChildIfNotFound: true)]
        protected string _ButtonComponentID = "info_popup_button";

        [SerializeField]
        [RequiredComponentID(typeof(RectTransform), useChildIfNotFound: true)]
        protected string _TargetTransformComponentID = "info_popup_target_transform";

        /// <summary>
        /// Left empty, no highlight text is looked up and _HighlightText stays null, so the popup
        /// clears its highlighted label.
        /// </summary>
        [SerializeField]
        [RequiredComponentID(typeof(Text), useChildIfNotFound: true)]
        protected string _HighlightTextComponentID = string.Empty;

        Button _Button;

        RectTransform _TargetTransform;

        Text _HighlightText;

        NewRequiredComponentsWithID _NewComponentsWithID;

        /// <summary>
        /// Cached on first use; adds the component if the GameObject lacks it.
        /// </summary>
        protected NewRequiredComponentsWithID NewComponentsWithID
        {
            get
            {
                if (_NewComponentsWithID == null)
                {
                    _NewComponentsWithID = this.gameObject.GetOrAddComponent<NewRequiredComponentsWithID>();
                }

                return _NewComponentsWithID;
            }
        }

        private void UpdateComponentsWithID()
        {
            _Button = NewComponentsWithID.GetRegisteredComponent<Button>(_ButtonComponentID);
            _TargetTransform = NewComponentsWithID.GetRegisteredComponent<RectTransform>(_TargetTransformComponentID);

            if (!_HighlightTextComponentID.IsEmptyOrNull())
            {
                _HighlightText = NewComponentsWithID.GetRegisteredComponent<Text>(_HighlightTextComponentID);
            }
        }

        protected abstract InfoPopupGuiDataBase.DataBase InfoPopupData { get; }

        /// <summary>
        /// Subclasses may override this to pick an anchor per click; the default is the transform
        /// resolved in Awake.
        /// </summary>
        protected virtual RectTransform TargetTransform
        {
            get
            {
                return _TargetTransform;
            }
        }

        protected void Awake()
        {
            UpdateComponentsWithID();

            _Button.onClick.AddListener(OnButtonClicked);
        }

        /// <summary>
        /// The highlight Text is attached to the data object itself before opening, so the popup
        /// can copy that label's text and look during its rebuild.
        /// </summary>
        void OnButtonClicked()
        {
            InfoPopupData._HighlightText = _HighlightText;
            InfoPopupManager.Get().OpenInfoPopupScreen(InfoPopupData, TargetTransform);
        }
    }
}
