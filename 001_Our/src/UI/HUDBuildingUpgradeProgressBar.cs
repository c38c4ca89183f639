/*
 * Drives a world-space HUD bar that shows a military base building's upgrade progress and time
 * left. InitComponents, called from Start, finds the bar, the text and the visual root on the
 * HUDWorldSpaceAnchor, finds the building in a parent, and subscribes to its upgrade start and
 * finish events. Those events show or hide the visual root and enable or disable the component, so
 * Update refreshes the bar only during an upgrade. OnDestroy unsubscribes only after
 * initialisation has happened.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
	/// <summary>
	/// HUD Building progress bar for Military Bases upgarde purposes.
	/// </summary>
	[RequireComponent(typeof(HUDWorldSpaceAnchor))]
	public class HUDBuildingUpgradeProgressBar : MonoBehaviour
	{
		private const string TAG = "HUDBuildingUpgradeProgressBar: ";

		protected const string _ProgressBarComponentID = "bar";
		protected const string _RemainingTimeTextComponentID = "time_remaining";
		protected const string _BarVisualRootID = "hud_root";

		private ProgressBarHUDComponent _CachedProgressBar;
		private Text _CachedRemainingTimeText;
		private Transform _CachedBarVisualRoot;
		private MilitaryBaseBuildingBase _CachedBuilding;

		/// <summary>
		/// Set at the end of InitComponents. It guards EnableBar, DisableBar and OnDestroy, so they
		/// never touch the cached references before these exist.
		/// </summary>
		private bool _Initialized;

		private void Start()
		{
			InitComponents();

			if(_CachedBuilding.BaseBuildingData.IsUpgrading)
			{
				EnableBar();
			}
			else
			{
				DisableBar();
			}
		}

		private void Update()
		{
			float remainingSeconds = _CachedBuilding.BaseBuildingData.RemainingSecondsToUpgrade;
			float fullTime = _CachedBuilding.BaseBuildingData.TimeToUpgradeToNextLevel;
			// Progress is time spent over total time: a 100 s upgrade with 25 s left has 75 s
			// spent and gives 0.75, while the text shows the 25 s.
			float spentTime = fullTime - remainingSeconds;

			_CachedProgressBar.SetRelativeProgress(Mathf.Clamp01(spentTime / fullTime));
			// Remaining seconds are truncated before formatting.
			_CachedRemainingTimeText.text = UnityGuiUtils.GetFormattedTimeString((int)remainingSeconds);
		}

		private void OnDestroy()
		{
			if(_Initialized)
			{
				_CachedBuilding._OnUpgradeStarted -= OnBuildingUpgradeStarted;
				_CachedBuilding._OnUpgradeFinished -= OnBuildingUpgradeFinished;
			}
		}

		private void EnableBar()
		{
			if(_Initialized)
			{
				_CachedBarVisualRoot.gameObject.SetActive(true);
				enabled = true;
			}
		}
		
		private void DisableBar()
		{
			if(_Initialized)
			{
				_CachedBarVisualRoot.gameObject.SetActive(false);
				enabled = false;
			}
		}

		private void OnBuildingUpgradeStarted()
		{
			EnableBar();
		}

		private void OnBuildingUpgradeFinished()
		{
			DisableBar();
		}

		private void InitComponents()
		{
			var hudWorldSpaceAnchor = GetComponent<HUDWorldSpaceAnchor>();
			_CachedProgressBar = hudWorldSpaceAnchor.GetHudComponent<ProgressBarHUDComponent>(_ProgressBarComponentID);
			_CachedRemainingTimeText = hudWorldSpaceAnchor.GetHudComponent<Text>(_RemainingTimeTextComponentID);
			_CachedBarVisualRoot = hudWorldSpaceAnchor.GetHudComponent<Transform>(_BarVisualRootID);

			if(_CachedBarVisualRoot == null || _CachedRemainingTimeText == null || _CachedProgressBar == null)
			{
				// This only logs; setup continues with whichever references were found.
				Debug.LogError(TAG + gameObject.name + " has not initialized components on HUD, check HUD prefab");
			}
			
			_CachedBuilding = GetComponentInParent<MilitaryBaseBuildingBase>();

			_CachedBuilding._OnUpgradeStarted += OnBuildingUpgradeStarted;
			_CachedBuilding._OnUpgradeFinished += OnBuildingUpgradeFinished;

			// Set only after the event subscriptions, which is what the check in OnDestroy relies
			// on.
			_Initialized = true;
		}
	}
}
