/*
 * Runs the commander profile screen. It shows the player's name, level, experience, account ID,
 * rename cost and current avatar, and hosts a grid of selectable avatar tiles. Opening the screen
 * refreshes the texts and avatar, builds the grid only the first time, then runs a callback chain
 * that lets each tile re-check its availability and selection. Picking a tile stores its hash as
 * the profile picture and redraws the header avatar. Rename loads the name screen, charges hard
 * currency and, on success, closes this screen and opens that one. Opening a shop screen also
 * closes this one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Our;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Our.UI
{
    [RequireComponent(typeof(NewRequiredComponentsWithID))]
    public class CommanderScreen : BaseUnityUIScreen, IRestrictiveScreen
    {

        private const string TAG = "CommanderScreen: ";

        [SerializeField]
        [RequiredComponentID(typeof(Image))]
        private string _AvatarIconID = "player_avatar_icon";

        [SerializeField]
        [RequiredComponentID(typeof(Image))]
        private string _AvatarFrameID = "player_avatar_frame";

        protected Image _AvatarIcon;
        protected Image _AvatarFrame;

        [RequiredComponentID(typeof(Button))]
        [SerializeField]
        private string _CloseButtonID = "close_button";

        [RequiredComponentID(typeof(Button))]
        [SerializeField]
        private string _CloseAreaButtonID = "close_area_button";

        [RequiredComponentID(typeof(Button))]
        [SerializeField]
        private string _RenameButtonID = "rename_button";

        [RequiredComponentID(typeof(Text))]
        [SerializeField]
        private string _PlayerNameTextID = "player_name";

        [RequiredComponentID(typeof(Text))]
        [SerializeField]
        private string _PlayerLevelTextID = "player_level";

        [SerializeField]
        [RequiredComponentID(typeof(Text))]
        private string _RenameCostTextID = "rename_cost";

        [RequiredComponentID(typeof(RectTransform))]
        [SerializeField]
        private string _RenameCostInfoRootID = "rename_cost_info_root";
        private RectTransform _RenameCostInfoRoot;

        [SerializeField]
        [RequiredComponentID(typeof(Text))]
        private string _PlayerAccountTextID = "player_account_id";

        [SerializeField]
        [RequiredComponentID(typeof(Text))]
        private string _PlayerLevelProgressTextID = "player_level_progress";

        [SerializeField]
        [RequiredComponentID(typeof(RectTransform))]
        private string _AvatarScrollrectItemsRootID = "avatar_scrollrect_items_root";

        private RectTransform _AvatarScrollrectItemsRoot;

        [RequiredComponentID(typeof(GridLayoutGroup))]
        [SerializeField]
        private string _AvatarGridLayoutID = "avatar_grid_layout";

        private GridLayoutGroup _AvatarGridLayout;

        /// <summary>
        /// Two grid layouts are configured; the one used depends on whether premium profile
        /// pictures are unlocked.
        /// </summary>
        [SerializeField]
        private AvatarLayoutConfig _StandardAvatarLayoutConfig;

        [SerializeField]
        private AvatarLayoutConfig _PremiumAvatarLayoutConfig;

        [SerializeField]
        protected GameObject _AvatarScrollItemPrefab;
        /// <summary>
        /// Multicast delegate that collects each tile's OnAvatarItemUpdate. ReBuildAvatarList fills
        /// it, and OpenScreenInternal invokes it.
        /// </summary>
        protected Action _AvatarItemsUpdateCallback;
        /// <summary>
        /// Set after the first build, so later openings refresh the existing tiles instead of
        /// instantiating new ones.
        /// </summary>
        private bool _AvatarListBuilt = false;

        public static RuntimeScreenReference<CommanderScreen> Get()
        {
            return RuntimeScreenReference<CommanderScreen>.DefaultId();
        }

        private bool IsPremiumUnlocked
        {
            get
            {
                return GameData.Get().PlayerDataHandler.IsPremiumProfilePictureUnlocked;
            }
        }

        protected override void Awake()
        {
            base.Awake();

            // The close button and the close area share one handler.
            UnityGuiUtils.BindButton(this, _CloseButtonID, OnCloseButtonClicked);
            UnityGuiUtils.BindButton(this, _CloseAreaButtonID, OnCloseButtonClicked);
            UnityGuiUtils.BindButton(this, _RenameButtonID, OnRenameButtonClicked);

            _AvatarScrollrectItemsRoot = NewRequiredComponentsWithID.GetRegisteredComponent<RectTransform>(this, _AvatarScrollrectItemsRootID);
            _AvatarGridLayout = NewRequiredComponentsWithID.GetRegisteredComponent<GridLayoutGroup>(this, _AvatarGridLayoutID);

            _RenameCostInfoRoot = NewRequiredComponentsWithID.GetRegisteredComponent<RectTransform>(this, _RenameCostInfoRootID);

            _AvatarIcon = NewRequiredComponentsWithID.GetRegisteredComponent<Image>(this, _AvatarIconID);
            _AvatarFrame = NewRequiredComponentsWithID.GetRegisteredComponent<Image>(this, _AvatarFrameID);
        }
        protected override void OnDestroy()
        {
            // Unbinds the three buttons bound in Awake.
            UnityGuiUtils.UnBindButton(this, _CloseButtonID);
            UnityGuiUtils.UnBindButton(this, _CloseAreaButtonID);
            UnityGuiUtils.UnBindButton(this, _RenameButtonID);
        }

        protected override void OpenScreenInternal()
        {
            // Runs first because UpdateScreenUI builds the avatar list on the first opening. That
            // build fills _AvatarItemsUpdateCallback before it is invoked two steps below.
            UpdateScreenUI();
            base.OpenScreenInternal();
            _AvatarItemsUpdateCallback();
            // Subscribed only while the screen is open; CloseScreenInternal removes the handler.
            _OnAnyScreenOpened += OnAnyScreenOpened;
        }

        protected override void CloseScreenInternal()
        {
            _OnAnyScreenOpened -= OnAnyScreenOpened;
            base.CloseScreenInternal();
        }

        protected void UpdateAvatarLayout(bool premium)
        {
            // A true premium flag picks the premium config, otherwise the standard one. The grid's
            // cell size and spacing are copied from that config.
            AvatarLayoutConfig cfg = (premium) ? _PremiumAvatarLayoutConfig : _StandardAvatarLayoutConfig;
            _AvatarGridLayout.cellSize = cfg._CellSize;
            _AvatarGridLayout.spacing = cfg._ItemSpacing;
        }

        private void UpdateScreenUI()
        {
            // "OFFLINE" stays when there is no cloud or the user is not authenticated. "INVALID"
            // replaces an authenticated but empty user ID.
            string accountId = "OFFLINE";
            if (Cloud.Get() != null && Cloud.Get().IsAuthenticated())
            {
                accountId = Cloud.Get().AuthenticatedUser.UserID;
                if(String.IsNullOrEmpty(accountId)) 
                {
                    accountId = "INVALID";
                }
            }

            UnityGuiUtils.SetText(this, _PlayerNameTextID, GameData.Get().PlayerDataHandler.GetUserName());
            UnityGuiUtils.SetText(this, _PlayerLevelTextID, GameData.Get().PlayerDataHandler.Level.ToString());
            UnityGuiUtils.SetText(this, _PlayerAccountTextID, accountId);

            int lvlExpBegin;
            int lvlExp;
            GameData.Get().PlayerDataHandler.GetCurrentLevelExperienceRange(out lvlExpBegin, out lvlExp);
            int playerExp = GameData.Get().PlayerDataHandler.Experience;
            // Shows the player's experience against lvlExp. For example, 350 and 500 give the text
            // "350 / 500".
            UnityGuiUtils.SetText(this, _PlayerLevelProgressTextID, string.Empty + playerExp + " / " + lvlExp);

            int nameChangeHardCurrencyCost = GameData.Get().PlayerDataHandler.GetUserNameChangeCost();
            // The cost text is white when the player can spend that much hard currency, and red
            // otherwise.
            if (GameData.Get().PlayerDataHandler.CanSpendHardCurrency(nameChangeHardCurrencyCost))
            {
                UnityGuiUtils.SetText(this, _RenameCostTextID, nameChangeHardCurrencyCost.ToString(), Color.white);
            }
            else
            {
                UnityGuiUtils.SetText(this, _RenameCostTextID, nameChangeHardCurrencyCost.ToString(), Color.red);
            }

            UpdateCommanderScreenAvatar();

            // The cost info is hidden when the rename cost is zero or less.
            _RenameCostInfoRoot.gameObject.SetActive(nameChangeHardCurrencyCost > 0);
            ReBuildAvatarList();
        }

        private void OnAnyScreenOpened(ScreenBase screen)
        {
            // The cast result is tested as a truth value, so only an opened ShopScreen closes this
            // screen.
            if (screen as ShopScreen)
            {
                CloseScreen();
            }
        }

        private void ReBuildAvatarList()
        {
            // Later openings skip the build. The existing tiles are refreshed through
            // _AvatarItemsUpdateCallback instead.
            if (_AvatarListBuilt)
            {
                return;
            }

            // The grid layout and the picture list both use the premium flag as it is at build
            // time.
            UpdateAvatarLayout(IsPremiumUnlocked);

            List<CommanderProfilePicture.ProfilePictureData> profilePictures = GameData.Get().PlayerDataHandler.CommanderProfilePictureHandler.GetAllProfilePictures(IsPremiumUnlocked);
            foreach (CommanderProfilePicture.ProfilePictureData avatarData in profilePictures)
            {
                GameObject avatarItemObject = UnityEngine.Object.Instantiate(_AvatarScrollItemPrefab);
                CommanderScreenAvatarButtonComponent avatarItemComponent = avatarItemObject.GetComponent<CommanderScreenAvatarButtonComponent>();
                if (avatarItemComponent == null)
                {
                    Debug.LogError(TAG + "CommanderScreenAvatarButtonComponent is missing on prefab: " + _AvatarScrollItemPrefab.name);
                }

                // Passing false keeps the prefab's local size and position under the grid root.
                avatarItemComponent.transform.SetParent(_AvatarScrollrectItemsRoot, false);
                avatarItemComponent.SetAvatarData(avatarData.Icon, avatarData.Frame, avatarData.Hash);
                avatarItemComponent.SetAvatarAvailable(avatarData.PrerequisitesMet);
                // Each tile reports its selection to OnAvatarSelected, and its update method joins
                // the chain that runs on every opening.
                avatarItemComponent._OnAvatarSelected += OnAvatarSelected;
                _AvatarItemsUpdateCallback += avatarItemComponent.OnAvatarItemUpdate;
            }

            _AvatarListBuilt = true;
        }

        private void UpdateCommanderScreenAvatar()
        {
            var avatar = GameData.Get().PlayerDataHandler.CommanderProfilePictureHandler.GetCurrentProfilePicture();

            // The current picture's frame and icon are loaded into the header images.
            SpriteReference iconSpriteRef = avatar.Frame;
            iconSpriteRef.LoadAsyncToImage(_AvatarFrame);

            var avatarSpriteRef = avatar.Icon;
            avatarSpriteRef.LoadAsyncToImage(_AvatarIcon);
        }

        private void OnAvatarSelected(CommanderScreenAvatarButtonComponent avatar)
        {
            // The picture is stored by the tile's hash. On false, the header keeps its previous
            // avatar and an error is logged.
            bool success = GameData.Get().PlayerDataHandler.CommanderProfilePictureHandler.SetProfilePicture(avatar.AvatarHash);
            if(success)
            {
                UpdateCommanderScreenAvatar();
            }
            else
            {
                Debug.LogError(TAG + "Commander profile picture hash is broken!");
            }
        }
        private void OnRenameButtonClicked()
        {
            // The name screen is loaded first; the rename cost is charged only once that load
            // reports back.
            WriteYourNameScreen.Get().LoadAsync(OnWriteYourNameScreenLoaded);
        }

        private void OnWriteYourNameScreenLoaded(ScreenBase screen)
        {
            WriteYourNameScreen writeYourNameScreen = screen as WriteYourNameScreen;
            // A failed load means no purchase is attempted.
            if (writeYourNameScreen == null)
            {
                Debug.LogError(TAG + "WriteYourName screen is not existant in current scene, can't set name!");
            }
            else
            {
                int nameChangeHardCurrencyCost = GameData.Get().PlayerDataHandler.GetUserNameChangeCost();
                GamePurchaseManager.Get().PurchaseForHardCurrency(nameChangeHardCurrencyCost, OnPurchaseForHCFinished);
            }
        }

        private void OnPurchaseForHCFinished(bool result)
        {
            // A false result leaves this screen open and the name screen closed.
            if (result)
            {
                // This screen closes before the name screen is asked to open.
                OnCloseButtonClicked();
                WriteYourNameScreen.Get().OpenScreenAsync();
            }
        }

        private void OnCloseButtonClicked()
        {
            CloseScreen();
        }

        /// <summary>
        /// Cell size and spacing that UpdateAvatarLayout copies into the grid.
        /// </summary>
        [Serializable]
        private struct AvatarLayoutConfig
        {
            public Vector2 _CellSize;
            public Vector2 _ItemSpacing;
        }
    }

}
