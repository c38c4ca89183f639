/*
 * Scene singleton that opens the level-up reward screen once the player has a pending level reward
 * and nothing else is in the way. Start subscribes to five events (player level change, currency
 * animation screen closed, restrictive screen state, base mode change, fade screen closed), each
 * of which re-runs the same check, and OnDestroy removes exactly those subscriptions. The check
 * also runs once in Start, so a reward already pending at load is picked up.
 */
using UnityEngine;
using Our;
using Our.UI;

namespace Our
{
	public class LevelUpRewardController : MonoBehaviour
	{
		/////////////////////
		// consts          //
		/////////////////////
		
		private const string TAG = "LevelUpRewardController: ";
		
		/////////////////////
		// implementation  //
		/////////////////////
		
		private static LevelUpRewardController _Instance;
		
		public static LevelUpRewardController Get()
		{
			return _Instance;
		}

		/////////////////////
		// base extension  //
		/////////////////////

		protected void Awake()
		{
			// A second instance logs an error and leaves the first as the one Get returns; it is
			// not destroyed and still subscribes in Start.
			if(_Instance == null)
			{
				_Instance = this;
			}
			else
			{
				Debug.LogError("LevelUpRewardController: Instance already exists on GameObject: " + gameObject.name);
				return ;
			}
		}
		
		protected void Start()
		{
			GameData.Get().PlayerDataHandler._OnLevelChanged += OnPlayerLevelChanged;
			
			//track when currency screen is down
			GainedCurrencyAnimScreen.Get()._OnScreenClosed += OnGainedCurrencyScreenClosed;
			
			//track when restrictive screen is down
			RestrictiveScreensWatcher.Get()._OnStateChanged += OnRestrictiveScreensWatcherStateChanged;
			
			//base building changes
			MilitaryBaseController.Get().OnBaseModeChanged += OnMilitaryBaseModeChanged;
			
			//tutorial stuff
			FadeScreen.Get()._OnScreenClosed += OnFadeScreenClosed;
			
			//check levelup
			CheckPendingPlayerLevelRewards();
		}
		
		protected void OnDestroy()
		{
			// Each removal mirrors a subscription made in Start, so no event keeps calling into a
			// destroyed controller.
			GameData.Get().PlayerDataHandler._OnLevelChanged -= OnPlayerLevelChanged;
			
			GainedCurrencyAnimScreen.Get()._OnScreenClosed -= OnGainedCurrencyScreenClosed;
			
			RestrictiveScreensWatcher.Get()._OnStateChanged -= OnRestrictiveScreensWatcherStateChanged;
			
			MilitaryBaseController.Get().OnBaseModeChanged -= OnMilitaryBaseModeChanged;
			
			FadeScreen.Get()._OnScreenClosed -= OnFadeScreenClosed;
		}
		
		/////////////////////
		// functions       //
		/////////////////////
		
		public void CheckPendingPlayerLevelRewards()
		{
			//any reason to wait?
			bool waitScreenAnim = GainedCurrencyAnimScreen.Get().IsOpenedOrOpening;
			bool waitPop = RestrictiveScreensWatcher.Get().IsRestrictiveScreenOpened;
			bool waitMilitaryBase = (MilitaryBaseController.Get().BaseMode != MilitaryBaseController.MilitaryBaseMode.MilitaryBase);
			bool waitFade = FadeScreen.IsFading || App.IsShuttingDown || TutorialFlowController.TutorialRunning;

			//check level up
			RuntimeScreenReference<LevelUpRewardScreen> screen = LevelUpRewardScreen.Get ();
			// The screen opens only when it is not already loaded and opened or opening, a reward
			// is pending, and the player is in military base mode with no currency animation,
			// restrictive screen, fade, shutdown or running tutorial. Otherwise one of the
			// subscribed events retriggers the check later.
			if(!screen.IsLoadedAndOpenedOrOpening() && GameData.Get().PlayerDataHandler.IsPendingRewardForLevel() && !waitScreenAnim && !waitPop && !waitMilitaryBase && !waitFade)
			{
				LevelUpRewardScreen.Get().OpenScreenAsync();
			}
		}
		
		////////////////////////////////////
		// event reactions
		////////////////////////////////////	

		private void OnPlayerLevelChanged( int newLevel, int oldLevel )
		{	
			CheckPendingPlayerLevelRewards();
		}
		
		private void OnGainedCurrencyScreenClosed()
		{
			CheckPendingPlayerLevelRewards();
		}
		
		private void OnRestrictiveScreensWatcherStateChanged( bool isRestrictiveScreenOpened )
		{
			CheckPendingPlayerLevelRewards();
		}
		
		private void OnMilitaryBaseModeChanged( MilitaryBaseController.MilitaryBaseMode newMode )
		{
			CheckPendingPlayerLevelRewards();
		}
		private void OnFadeScreenClosed()
		{
			CheckPendingPlayerLevelRewards();
		}
	}
}
