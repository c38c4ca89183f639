/*
 * Runs one selectable avatar tile in the commander screen's grid. Awake looks up the button, icon,
 * frame and checker images by their registered IDs, hides the checker, and sends clicks to
 * SelectAvatar. One static field records which tile is selected across all instances. Selecting a
 * tile hides the previous tile's checker, shows its own, starts the icon transition and invokes
 * _OnAvatarSelected. SetAvatarData must run before OnAvatarItemUpdate, because the update decodes
 * the stored hash to set availability. It also marks the tile as selected when that hash matches
 * the current profile picture.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Our
{
    [RequireComponent(typeof(NewRequiredComponentsWithID))]
    public class CommanderScreenAvatarButtonComponent : MonoBehaviour
    {
        private const string TAG = "CommanderScreenAvatarButtonComponent: ";

        public delegate void OnAvatarSelectedDelegate(CommanderScreenAvatarButtonComponent avatar);

        [RequiredComponentID(typeof(Button))]
        [SerializeField]
        private string _AvatarButtonID = "avatar_button";
        protected Button _AvatarButton;

        [RequiredComponentID(typeof(Image))]
        [SerializeField]
        private string _AvatarIconID = "avatar_icon";
        protected Image _AvatarIcon;

        [SerializeField]
        [RequiredComponentID(typeof(Image))]
        private string _AvatarFrameID = "avatar_frame";
        protected Image _AvatarFrame;

        [RequiredComponentID(typeof(Image))]
        [SerializeField]
        private string _AvatarCheckerID = "avatar_checker";
        protected Image _AvatarChecker;

        protected string _AvatarHash;

        [SerializeField]
        protected Material _DisabledMaterial;
        /// <summary>
        /// Static, so every tile shares it: it holds the one tile whose checker SelectAvatar treats
        /// as shown. OnDestroy clears it when that tile is destroyed.
        /// </summary>
        protected static CommanderScreenAvatarButtonComponent _SelectedAvatar = null;

        /// <summary>
        /// Starts as an empty lambda, so SelectAvatar can invoke it without a null check while the
        /// tile is alive. CommanderScreen adds its handler with +=.
        /// </summary>
        public OnAvatarSelectedDelegate _OnAvatarSelected = (CommanderScreenAvatarButtonComponent a) => { };

        public string AvatarHash
        {
            get
            {
                return _AvatarHash;
            }
        }

        private void Awake()
        {
            _AvatarButton = NewRequiredComponentsWithID.GetRegisteredComponent<Button>(this, _AvatarButtonID);
            _AvatarIcon = NewRequiredComponentsWithID.GetRegisteredComponent<Image>(this, _AvatarIconID);
            _AvatarFrame = NewRequiredComponentsWithID.GetRegisteredComponent<Image>(this, _AvatarFrameID);

            _AvatarChecker = NewRequiredComponentsWithID.GetRegisteredComponent<Image>(this, _AvatarCheckerID);
            // The checker starts hidden. Only SelectAvatar and OnAvatarItemUpdate turn it on.
            _AvatarChecker.gameObject.SetActive(false);

            _AvatarButton.onClick.AddListener(OnAvatarButtonClicked);
        }

        private void OnDestroy()
        {
            _AvatarButton.onClick.RemoveAllListeners();
            // Nulling the delegate drops the references to every subscriber that was added with
            // +=.
            _OnAvatarSelected = null;

            // If the destroyed tile were left in the static field, the next SelectAvatar on
            // another tile would touch the destroyed tile's checker.
            if (_SelectedAvatar == this)
            {
                _SelectedAvatar = null;
            }
        }

        public void SelectAvatar()
        {
            // Re-selecting the current tile returns early, so the animation and the callback do
            // not run again.
            if(_SelectedAvatar == this)
            {
                return;
            }

            if(_SelectedAvatar == null)
            {
                _SelectedAvatar = this;
                _AvatarChecker.gameObject.SetActive(true);
                PlaySelectedAnim();

                _OnAvatarSelected(this);
            }
            else
            {
                // The previous tile's checker is hidden before the static field moves to this
                // tile, so one checker at a time is shown through this path.
                _SelectedAvatar._AvatarChecker.gameObject.SetActive(false);

                _SelectedAvatar = this;
                _AvatarChecker.gameObject.SetActive(true);
                PlaySelectedAnim();

                _OnAvatarSelected(this);
            }
        }

        public void OnAvatarItemUpdate()
        {
            // Availability is re-derived from _AvatarHash on every update, so the hash must
            // already have been set by SetAvatarData.
            var data = GameData.Get().PlayerDataHandler.CommanderProfilePictureHandler.DecodeDataFromString(_AvatarHash);
            SetAvatarAvailable(data.PrerequisitesMet);

            string currentPictureHash = GameData.Get().PlayerDataHandler.CommanderProfilePictureHandler.GetCurrentProfilePictureHash();
            // This only marks the selection and shows the checker. It plays no animation and does
            // not invoke _OnAvatarSelected, so matching the stored picture does not set the
            // profile picture again.
            if(currentPictureHash == _AvatarHash)
            {
                _SelectedAvatar = this;
                _AvatarChecker.gameObject.SetActive(true);
            }
        }

        private void PlaySelectedAnim()
        {
            // The selected animation enables an optional transition component on the icon. If the
            // icon has none, nothing plays.
            TutorialUITransitionsBase transitions = _AvatarIcon.GetComponent<TutorialUITransitionsBase>();
            if (transitions != null)
            {
                transitions.enabled = true;
            }
        }

        public bool IsAvatarSelected()
        {
            return _SelectedAvatar == this;
        }

        public void SetAvatarData(SpriteReference icon, SpriteReference frame, string hash)
        {
            icon.LoadAsyncToImage(_AvatarIcon);
            frame.LoadAsyncToImage(_AvatarFrame);

            // Later calls use the hash both to decode availability and to compare against the
            // current profile picture.
            _AvatarHash = hash;
        }

        public void SetAvatarAvailable(bool available)
        {
            _AvatarButton.interactable = available;
            if(available)
            {
                // Clearing the material lets each Image fall back to its default UI material. This
                // undoes the disabled look set in the other branch.
                _AvatarIcon.material = null;
                _AvatarFrame.material = null;
            }
            else
            {
                _AvatarIcon.material = _DisabledMaterial;
                _AvatarFrame.material = _DisabledMaterial;
            }
        }

        private void OnAvatarButtonClicked()
        {
            SelectAvatar();
        }
    }
}
