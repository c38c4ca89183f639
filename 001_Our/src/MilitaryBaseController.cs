/*
 * Runs the base scene as a singleton that switches between three modes. Setting BaseMode stores
 * the value and fades out, or goes on at once if the screen is already faded out. The defense grid
 * is then cleared, and after a 0.1 s Invoke the change is announced through OnBaseModeChanged,
 * first fetching or dequeuing a matchmaking opponent when the mode is OpponentDefensePreview. The
 * controller's own BaseModeChanged handler, subscribed in Awake, opens and closes the screens for
 * the new mode and fades back in. Failed or empty matchmaking sets BaseMode back to BaseDefense,
 * which runs the same chain again.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Our.UI;

namespace Our
{
    public class MilitaryBaseController : MonoBehaviour
    {
        private const string TAG = "MilitaryBaseController: ";

        public enum MilitaryBaseMode
        {
            MilitaryBase,
            BaseDefense,
            OpponentDefensePreview
        }

        /// <summary>
        /// The initial value bypasses the setter, so no fade and no OnBaseModeChanged call happen
        /// for it.
        /// </summary>
        private MilitaryBaseMode _BaseMode = MilitaryBaseMode.MilitaryBase;
        public MilitaryBaseMode BaseMode
        {
	        get { return _BaseMode; }
	        set 
            { 
                _BaseMode = value;
                StartBaseModeChangeFade();
            }
        }

        public delegate void OnBaseModeChangedDelegate(MilitaryBaseMode newMode);
        /// <summary>
        /// Starts as an empty delegate so it can be invoked without a null check.
        /// </summary>
        public OnBaseModeChangedDelegate OnBaseModeChanged = delegate {};

        public delegate void OnMatchmakingOpponentFoundDelegate(CloudMatchmakingPlayer opponent);
        /// <summary>
        /// Raised once per opponent taken from the queue, before the mode change is announced.
        /// </summary>
        public OnMatchmakingOpponentFoundDelegate OnMatchmakingOppfound = delegate {};

        /// <summary>
        /// Opponents from the last FindOpponents response, consumed from the front; entering
        /// MilitaryBase or BaseDefense clears it, so the next preview queries the server again.
        /// </summary>
        private List<CloudMatchmakingPlayer> _MatchmakingOpponents = new List<CloudMatchmakingPlayer>();
        private CloudMatchmakingPlayer _CurrentMatchmakingOpponent;

        private static MilitaryBaseController _Instance;

        // The registry of the base's buildings (set in the scene); each building registers there.
        public MilitaryBaseBuildings Buildings;


        public static MilitaryBaseController Get()
        {
            return _Instance;
        }

        /// <summary>
        /// True while the base scene shows the base itself, not the defense editor or an opponent.
        /// </summary>
        public static bool IsInMilitaryBase()
        {
            return _Instance != null && _Instance.BaseMode == MilitaryBaseMode.MilitaryBase;
        }

        private void Awake()
        {
            if (_Instance == null)
            {
                _Instance = this;
            }
            else
            {
                Debug.LogError(TAG + "Instance already exists!");
                // A duplicate returns before subscribing or touching session and save state.
                return;
            }

            OnBaseModeChanged += BaseModeChanged;

            if (CloudGameController.Get() != null)
                CloudGameController.Get().KeepSessionAlive(false);
            
            // Enable server data save on military base screen
            GameSaveController.Get().SetWriteToCloudStorageEnabled(true);
            GameSaveController.Get().StartSaveTimer();

            // Back in the base: the rating prompt that a completed mission or the sign-in asked for.
            if (RateApplicationController.Get().ShouldDisplayRateMeScreen)
                RateUsPopupScreen.Get().OpenScreenAsync();
        }

	    private void BaseModeChanged(MilitaryBaseMode newMode)
        {
            if (newMode == MilitaryBaseMode.MilitaryBase)
            {
                MilitaryBaseControllScreen.Get().OpenScreen();
                MilitaryBaseActionButtonsScreen.Get().OpenScreen();
                DefenseEditorStatusBarScreen.Get().CloseScreen();

                PlayerStatusBarScreen.Get().OpenScreen();
                DefenseEditorEditScreen.Get().CloseScreen();
                DefenseEditorPreviewOpponentScreen.Get().CloseScreen();

                _CurrentMatchmakingOpponent = null;
                _MatchmakingOpponents.Clear();
            }
            else if (newMode == MilitaryBaseMode.BaseDefense)
            {
                MilitaryBaseControllScreen.Get().OpenScreen();
                PlayerStatusBarScreen.Get().CloseScreen();

                // Open screens
                DefenseEditorStatusBarScreen.Get().OpenScreen();
                DefenseEditorEditScreen.Get().OpenScreen();
                DefenseEditorPreviewOpponentScreen.Get().CloseScreen();

                _CurrentMatchmakingOpponent = null;
                _MatchmakingOpponents.Clear();
            }
            else if (newMode == MilitaryBaseMode.OpponentDefensePreview)
            {
                // Shows the opponent that OnMatchmakingOpponentFound picked just before this event
                // was raised.
                DefenseEditorPreviewOpponentScreen.Get().OpenScreen(_CurrentMatchmakingOpponent);
                DefenseEditorStatusBarScreen.Get().CloseScreen();
                PlayerStatusBarScreen.Get().CloseScreen();
                DefenseEditorEditScreen.Get().CloseScreen();
                MilitaryBaseControllScreen.Get().CloseScreen();
                SettingsScreen.Get().CloseScreen();
            }

            // Runs for every mode, after the mode-specific screens.
            MilitaryBaseBuildingBase.DeactivateBuildingUI();

            // Start fade in
            FadeScreen.StartFadeIn(null, true);
        }

        private void StartBaseModeChangeFade()
        {
            // When already faded out, the change continues synchronously inside the setter.
            if(FadeScreen.IsFadedOut)
            {
                // We are already faded out, start the mode change immediately
                OnBaseModeFadeOutFinished();
            }
            else
            {
                // Start fade OUT and the base state change when faded out
                FadeScreen.FadeDelegates fade = new FadeScreen.FadeDelegates();
                fade.OnFadeOut += OnBaseModeFadeOutFinished;
                FadeScreen.StartFadeOut(fade, true);
            }
        }

        private void OnBaseModeFadeOutFinished()
        {
            // The grid is cleared before any mode change, and the 0.1 s delay lets that clearing
            // take effect first.
            DefenseGrid.ClearGridEmplacements();

            // Delay briefly so the change for cleared defense grid can happen 
            // before further base mode change happens!
            this.Invoke("OnBaseModeReadyToModeChange", 0.1f);
        }

        private void OnBaseModeReadyToModeChange()
        { 
            // If the selected start battle mode requires enemy user data,
            // find the MP opponent...
            //
            if(_BaseMode == MilitaryBaseMode.OpponentDefensePreview)
            {
                // Cached opponents are used before querying again: after a response of three, the
                // first preview takes one and leaves two, and setting the preview mode again takes
                // the next without a server call.
                if(_MatchmakingOpponents.Count < 1)
                {
                    Debug.Log(TAG + "Looking for matchmaking opponents...");
                    CloudMultiplayer.Get().FindOpponents(MatchmakingFindOpponentsResponse);
                }
                else
                {
                    OnMatchmakingOpponentFound();
                    OnBaseModeChanged(_BaseMode);
                }
            }
            else
            {
                OnBaseModeChanged(_BaseMode);
            }
        }

        /// <summary>
        /// Both failure paths go through the BaseMode setter, so reverting to BaseDefense fades out
        /// and clears the grid like any other change.
        /// </summary>
        private void MatchmakingFindOpponentsResponse(DalviVex.GCRetCode code, List<CloudMatchmakingPlayer> players)
        {
            if (code != DalviVex.GCRetCode.OK)
            {
                MessageBoxScreen.ShowMessage(Localisation.Get().GetString("MATCHMAKING_FAILED"), MessageBoxScreen.MessageIconType.Warning);
                Debug.LogError(TAG + "Matchmaking failed!");

                //Revert to base defense mode
                BaseMode = MilitaryBaseMode.BaseDefense;
            }
            else
            {
                if (players.Count == 0)
                {
                    MessageBoxScreen.ShowMessage(Localisation.Get().GetString("NO_OPPONENT_FOUND_TRY_LATER"), MessageBoxScreen.MessageIconType.Warning);

                    //Revert to base defense mode
                    BaseMode = MilitaryBaseMode.BaseDefense;
                }
                else
                {
                    // The response list itself becomes the queue and is then shrunk by RemoveAt.
                    _MatchmakingOpponents = players;

                    // Load and display opponent defense
                    OnMatchmakingOpponentFound();
                    OnBaseModeChanged(_BaseMode);
                }
            }
        }

        private void OnMatchmakingOpponentFound()
        {
            // Both callers make sure the list is non-empty: one checks Count first, and the other
            // calls this only when players is not empty.
            _CurrentMatchmakingOpponent = _MatchmakingOpponents[0];
            _MatchmakingOpponents.RemoveAt(0);
            OnMatchmakingOppfound(_CurrentMatchmakingOpponent);

            Debug.Log(TAG + "Matchmaking succeeded!");
        }

        private void OnDestroy()
        {
            // Unsubscribes the handler added in Awake.
            OnBaseModeChanged -= BaseModeChanged;
            _CurrentMatchmakingOpponent = null;
            _MatchmakingOpponents = null;
        }
    }
}
