/*
 * Shows bursts of currency icons flying from given start points to the currency icons on the
 * player status bar. AnimateCurrency and the AnimateSoftCurrency overloads open the screen and
 * build one CurrencyBurst for each currency with a positive amount. Each burst takes indicators
 * from a per-currency pool and freezes the status bar's displayed value for that currency. A burst
 * counts its indicators' finish callbacks: the first callback unfreezes the value, and the last
 * one removes the burst, after which CheckScreenState closes the screen once no bursts remain.
 * Awake sets a single static instance, which Get returns; the freeze helpers reach the status bar
 * through PlayerStatusBarScreen.Get.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
	[RequireComponent(typeof(NewRequiredComponentsWithID))]
	public class GainedCurrencyAnimScreen : BaseUnityUIScreen
	{
		#region Consts

		private const string TAG = "GainedCurrencyAnimScreen: ";

		#endregion

		#region Classes

		/// <summary>
		/// A group of indicators for one currency that shares one frozen amount and one finish
		/// notification.
		/// </summary>
		private class CurrencyBurst
		{
			#region Events

			/// <summary>
			/// Invoked once the burst is done: immediately in StartAnimation when the burst has no
			/// indicators, otherwise when the last indicator finishes.
			/// </summary>
			public Action<CurrencyBurst> _OnCurrencyBurstFinished;

			#endregion

			#region Properties

			public List<GainedCurrencyAnimIndicator> _Indicators = new List<GainedCurrencyAnimIndicator>();

			/// <summary>
			/// Amounts passed to FreezeCurrency and later to UnfreezeCurrency, so the same value is
			/// released as was held; every currency except the burst's own is zero.
			/// </summary>
			private SoftCurrency _FrozenSoftCurrency = new SoftCurrency();
			private int _FrozenHardCurrency;

			private int _FinishedAnimations;

			#endregion

			#region Methods

			/// <summary>
			/// Resets the finish counter and starts each indicator's explode phase; a burst with no
			/// indicators unfreezes and reports completion at once, since no finish callback would
			/// ever arrive.
			/// </summary>
			public void StartAnimation()
			{
				_FinishedAnimations = 0;
				_Indicators.ForEach(i => i.AnimateExplode());

				if(_Indicators.Count == 0)
				{
					UnfreezeCurrency();
					if(_OnCurrencyBurstFinished != null)
						_OnCurrencyBurstFinished(this);
				}
			}

			/// <summary>
			/// Hard-currency variant: the soft amounts are replaced with an empty SoftCurrency and
			/// the hard amount is stored.
			/// </summary>
			public void FreezeCurrency(int hardCurrency)
			{
				_FrozenSoftCurrency = new SoftCurrency();
				_FrozenHardCurrency = hardCurrency;

				FreezeCurrency();
			}
			/// <summary>
			/// Soft-currency variant: the hard amount is zeroed and only the given soft type is
			/// set.
			/// </summary>
			public void FreezeCurrency(SoftCurrencyType softCurrencyType, int softCurrency)
			{
				_FrozenSoftCurrency = new SoftCurrency();
				_FrozenHardCurrency = 0;
				_FrozenSoftCurrency[softCurrencyType] = softCurrency;

				FreezeCurrency();
			}

			/// <summary>
			/// Freezes the hard value indicator and the indicator for each SoftCurrencyType index
			/// from 0 to SoftCurrency.Count minus 1, including those whose frozen amount is zero.
			/// </summary>
			private void FreezeCurrency()
			{
				GainedCurrencyAnimScreen.GetHCValueIndicator().FreezeValue(_FrozenHardCurrency);
				
				for(int i = 0; i < SoftCurrency.Count; ++i)
				{
					SoftCurrencyType softCurrencyType = (SoftCurrencyType)i;
					GainedCurrencyAnimScreen.GetSCValueIndicator(softCurrencyType).FreezeValue(_FrozenSoftCurrency[softCurrencyType]);
				}
			}

			private void UnfreezeCurrency()
			{
				GainedCurrencyAnimScreen.GetHCValueIndicator().UnfreezeValue(_FrozenHardCurrency);
				
				for(int i = 0; i < SoftCurrency.Count; ++i)
				{
					SoftCurrencyType softCurrencyType = (SoftCurrencyType)i;
					GainedCurrencyAnimScreen.GetSCValueIndicator(softCurrencyType).UnfreezeValue(_FrozenSoftCurrency[softCurrencyType]);
				}
			}

			/// <summary>
			/// Hides the finished icon, which returns it to its pool because GetIndicator reuses
			/// inactive objects. The first arrival unfreezes the status bar value, and the arrival
			/// that makes the count equal the indicator total reports the burst finished. With 5
			/// indicators, unfreezing happens on the 1st arrival and completion on the 5th; with 1
			/// indicator, both happen in the same call.
			/// </summary>
			public void OnIndicatorAnimationFinished(GainedCurrencyAnimIndicator icon)
			{
				icon.gameObject.SetActive(false);
				_FinishedAnimations++;

				if(_FinishedAnimations == 1)
				{
					UnfreezeCurrency();
				}
				if(_FinishedAnimations == _Indicators.Count)
				{
					if(_OnCurrencyBurstFinished != null)
						_OnCurrencyBurstFinished(this);
				}
			}

			#endregion
		}

		/// <summary>
		/// Serializable array wrapper, so the inspector can list one soft-currency handler for each
		/// SoftCurrencyType.
		/// </summary>
		[Serializable]
		private class CurrencyIndicatorsHandlerList : ArrayWrapperBase<CurrencyIndicatorsHandler> {}

		/// <summary>
		/// Pool of indicator instances for one currency, created from a prefab; a pool member
		/// counts as free while its GameObject is inactive.
		/// </summary>
		[Serializable]
		private class CurrencyIndicatorsHandler
		{
			#region Properties

			/// <summary>
			/// Pool size and the maximum number of icons per burst; InitializeCurrencyBurst clamps
			/// each requested amount to this value.
			/// </summary>
			[SerializeField]
			public int _MaxIndicators = 15;
			[SerializeField]
			public GainedCurrencyAnimIndicator _IndicatorPrefab;

			[HideInInspector]
			[SerializeField]
			public List<GainedCurrencyAnimIndicator> _Indicators = new List<GainedCurrencyAnimIndicator>();
			
			#endregion

			#region Methods

			/// <summary>
			/// Drops entries whose objects were destroyed, so later searches never touch them.
			/// </summary>
			public void PrepareIndicators()
			{
				_Indicators.RemoveAll(i => (i == null));
			}
			
			/// <summary>
			/// Rebuilds the pool to exactly _MaxIndicators. All indicators are hidden first;
			/// activating each one returned by GetIndicator makes the loop use up the existing free
			/// ones and then create new ones until the count is reached. Extras beyond the limit
			/// are destroyed from the end. In edit mode every indicator is initialized with null
			/// arguments and left visible for preview; in play mode all of them end up hidden and
			/// therefore free.
			/// </summary>
			public void InitializeIndicators(Transform parent)
			{
				_Indicators.RemoveAll(i => (i == null));
				_Indicators.ForEach(i => i.gameObject.SetActive(false));

				while(_Indicators.Count < _MaxIndicators)
				{
					GetIndicator().gameObject.SetActive(true);
				}
				while(_Indicators.Count > _MaxIndicators)
				{
					DestroyImmediate(_Indicators.Last().gameObject);
					_Indicators.RemoveLast();
				}

				if(!Application.isPlaying)
				{
					_Indicators.ForEach(i => i.Initialize(null, null, null));
				}
				_Indicators.ForEach(i => i.transform.SetParent(parent, false));
				_Indicators.ForEach(i => i.gameObject.SetActive(!Application.isPlaying));
			}

			/// <summary>
			/// Returns the first inactive indicator, or instantiates the prefab and adds the new
			/// one to the pool. The caller must activate the result; otherwise the next call
			/// returns the same object.
			/// </summary>
			public GainedCurrencyAnimIndicator GetIndicator()
			{
				GainedCurrencyAnimIndicator indicator = _Indicators.Find(i => !i.gameObject.activeSelf);
				if(indicator == null)
				{
					GameObject newObj = OurPrefabUtils.Instatiate(_IndicatorPrefab.gameObject) as GameObject;
					indicator = newObj.GetComponent<GainedCurrencyAnimIndicator>();

					_Indicators.Add(indicator);
				}
				return indicator;
			}

			#endregion
		}

		#endregion

		#region Fields

		[SerializeField]
        [RequiredComponentIDAttribute(typeof(Transform), isRequired:true)]
		private string _IndicatorsParentComponentID = "indicators_parent";

		[SerializeField]
		private CurrencyIndicatorsHandler _HardCurrencyIndicatorsHandler = new CurrencyIndicatorsHandler();
		[SerializeField]
		[EnumBasedArray(typeof(SoftCurrencyType))]
		private CurrencyIndicatorsHandlerList _SoftCurrencyIndicatorsHandler = new CurrencyIndicatorsHandlerList();

		/// <summary>
		/// Bursts still in flight; the screen stays open while any remain, and a new request that
		/// finds the list empty opens the screen first.
		/// </summary>
		[SerializeField]
		private List<CurrencyBurst> _CurrencyBursts = new List<CurrencyBurst>();

        /// <summary>
        /// Set by the first Awake; later instances log an error and leave it unchanged.
        /// </summary>
        private static GainedCurrencyAnimScreen _Instance;
		
		private Transform _IndicatorsParent;

		[NonSerialized]
		private NewRequiredComponentsWithID _NewComponentsWithID;

		#endregion

		#region Properties

		protected NewRequiredComponentsWithID NewComponentsWithID
		{
			get
			{
				if(_NewComponentsWithID == null)
				{
					_NewComponentsWithID = gameObject.GetOrAddComponent<NewRequiredComponentsWithID>();
				}
				return _NewComponentsWithID;
			}
		}

		#endregion

		#region Methods

		private void UpdateComponentsWithID()
		{
			_IndicatorsParent = NewComponentsWithID.GetRegisteredComponent<Transform>(_IndicatorsParentComponentID);
		}

		public static GainedCurrencyAnimScreen Get()
		{
			return _Instance;
		}

		#region Providers

		/// <summary>
		/// These providers return null when no status bar screen exists, so a burst's end target
		/// can be null.
		/// </summary>
		private static PlayerStatusBarCurrencyIndicatorBase GetHardCurrencyIndicator()
		{
			PlayerStatusBarScreen screen = PlayerStatusBarScreen.Get();
			return ((screen != null) ? screen.GetHardCurrencyIndicator() : null);
		}
	    private static PlayerStatusBarCurrencyIndicatorBase GetSoftCurrencyIndicator(SoftCurrencyType scType)
	    {
			PlayerStatusBarScreen screen = PlayerStatusBarScreen.Get();
			return ((screen != null) ? screen.GetSoftCurrencyIndicator(scType) : null);
		}

		
		private static Transform GetTargetForHC()
		{
			PlayerStatusBarCurrencyIndicatorBase indicator = GetHardCurrencyIndicator();
			return ((indicator != null) ? indicator.GetCurrencyIconParent() : null);
		}
		private static Transform GetTargetForSC(SoftCurrencyType scType)
		{
			PlayerStatusBarCurrencyIndicatorBase indicator = GetSoftCurrencyIndicator(scType);
			return ((indicator != null) ? indicator.GetCurrencyIconParent() : null);
		}
	    
		/// <summary>
		/// Value indicators whose displayed number CurrencyBurst freezes and unfreezes around a
		/// burst.
		/// </summary>
		private static StatusBarIntegerValueIndicatorUI GetHCValueIndicator()
		{
			return GainedCurrencyAnimScreen.GetHardCurrencyIndicator().CurrencyValueIndicator;
		}
		private static StatusBarIntegerValueIndicatorUI GetSCValueIndicator(SoftCurrencyType scType)
		{
			return GainedCurrencyAnimScreen.GetSoftCurrencyIndicator(scType).CurrencyValueIndicator;
		}
	    
	    #endregion

		/// <summary>
		/// Also callable from the inspector context menu. In edit mode the indicators parent is
		/// resolved here first, and after the pools are built all indicators are shuffled in
		/// sibling order to give a mixed preview.
		/// </summary>
		[ContextMenu("Initialize Indicators")]
		public void InitializeIndicators()
		{
			if(!Application.isPlaying)
			{
				UpdateComponentsWithID();
			}

			_HardCurrencyIndicatorsHandler.InitializeIndicators(_IndicatorsParent);
			_SoftCurrencyIndicatorsHandler.ForEach(i => i.InitializeIndicators(_IndicatorsParent));

			if(!Application.isPlaying)
			{
				List<GainedCurrencyAnimIndicator> indicators = new List<GainedCurrencyAnimIndicator>();
				_HardCurrencyIndicatorsHandler._Indicators.ForEach(i => indicators.Add(i));
				_SoftCurrencyIndicatorsHandler.ForEach(l => l._Indicators.ForEach(i => indicators.Add(i)));

				// Each indicator in turn is moved to a random sibling index, which mixes hard and
				// soft icons in the draw order.
				indicators.ForEach(i => i.transform.SetSiblingIndex(UnityEngine.Random.Range(0, indicators.Count)));
			}
		}

		/// <summary>
		/// Opens the screen before building bursts when none are running, starts each new burst,
		/// re-sorts the draw order and then syncs the open state; a null soft start list gives
		/// every soft burst a null start point.
		/// </summary>
		public void AnimateCurrency(SoftCurrency softCurrency, int hardCurrency, List<Transform> softCurrencyStartPoints, Transform hardCurrencyStartPoint)
		{
			if(_CurrencyBursts.Count == 0)
			{
				OpenScreen();
			}

			List<CurrencyBurst> bursts = InitializeCurrencyBursts(softCurrency, hardCurrency, softCurrencyStartPoints, hardCurrencyStartPoint);
			bursts.ForEach(b => b.StartAnimation());

			SortIndicators();
			CheckScreenState();
		}
		/// <summary>
		/// Both wrappers route through AnimateCurrency with the other currency zeroed, so that
		/// currency creates no burst.
		/// </summary>
		public void AnimateHardCurrency(int hardCurrency, Transform hardCurrencyStartPoint)
		{
			AnimateCurrency(new SoftCurrency(), hardCurrency, null, hardCurrencyStartPoint);
		}
		public void AnimateSoftCurrency(SoftCurrency softCurrency, List<Transform> softCurrencyStartPoints)
		{
			AnimateCurrency(softCurrency, 0, softCurrencyStartPoints, null);
		}
		/// <summary>
		/// Single soft-currency path. A non-positive count creates no burst, so when nothing else
		/// is running CheckScreenState closes the screen this call just opened.
		/// </summary>
		public void AnimateSoftCurrency(SoftCurrencyType softCurrencyType, int softCurrencyCount, Transform startPoint)
		{
			if(_CurrencyBursts.Count == 0)
			{
				OpenScreen();
			}

			CurrencyBurst burst = InitializeSoftCurrencyBurst(softCurrencyType, softCurrencyCount, startPoint);
			if(burst != null)
			{
				burst.StartAnimation();
			}

			SortIndicators();
			CheckScreenState();
		}

		#endregion

		#region BaseUnityUIScreen

		/// <summary>
		/// Only the first instance registers itself; a duplicate logs an error and returns before
		/// resolving components or calling base.Awake.
		/// </summary>
		protected override void Awake()
		{
	        if(GainedCurrencyAnimScreen._Instance == null)
	        {
	            GainedCurrencyAnimScreen._Instance = this;
	        }
	        else
	        {
	            Debug.LogError("GainedCurrencyAnimScreen: Instance already exists on GameObject: " + this.gameObject.name);
	            return;
	        }

			UpdateComponentsWithID();
			base.Awake();
		}

		/// <summary>
		/// Pools are built in Start, after Awake has resolved the indicators parent.
		/// </summary>
		protected void Start()
		{
			InitializeIndicators();
		}

		#endregion

		/// <summary>
		/// Gathers the indicators of all live bursts and orders their siblings by main-flight start
		/// time, so icons that leave later are drawn later and sit on top. Math.Sign turns the
		/// float difference into a comparer result; for example, times 2.1, 1.8 and 2.5 get sibling
		/// indexes 1, 0 and 2.
		/// </summary>
		private void SortIndicators()
		{
			List<GainedCurrencyAnimIndicator> indicators = new List<GainedCurrencyAnimIndicator>();
			_CurrencyBursts.ForEach(b => indicators.AddRange(b._Indicators));

			indicators.Sort((a, b) => Math.Sign(a.TimeToApproachEndTarget - b.TimeToApproachEndTarget));
			for(int i = 0; i < indicators.Count; ++i)
			{
				indicators[i].transform.SetSiblingIndex(i);
			}
		}

		private List<CurrencyBurst> InitializeCurrencyBursts(SoftCurrency softCurrency, int hardCurrency, List<Transform> softCurrencyStartPoints, Transform hardCurrencyStartPoint)
		{
			List<CurrencyBurst> bursts = InitializeSoftCurrencyBursts(softCurrency, softCurrencyStartPoints);
			CurrencyBurst hcBurst = InitializeHardCurrencyBurst(hardCurrency, hardCurrencyStartPoint);
			if(hcBurst != null)
			{
				bursts.Add(hcBurst);
			}
			return bursts;
		}
		/// <summary>
		/// Only a positive amount produces a burst, and the status bar value is frozen only in play
		/// mode.
		/// </summary>
		private CurrencyBurst InitializeHardCurrencyBurst(int hardCurrencyCount, Transform startPoint)
		{
			CurrencyBurst burst = null;
			if(hardCurrencyCount > 0)
			{
				burst = InitializeCurrencyBurst(_HardCurrencyIndicatorsHandler, hardCurrencyCount, startPoint, GainedCurrencyAnimScreen.GetTargetForHC());
				if(Application.isPlaying)
				{
					burst.FreezeCurrency(hardCurrencyCount);
				}
			}
			return burst;
		}
		private List<CurrencyBurst> InitializeSoftCurrencyBursts(SoftCurrency softCurrency, List<Transform> startPoints)
		{
			List<CurrencyBurst> bursts = new List<CurrencyBurst>();
			for(int scIndex = 0; scIndex < SoftCurrency.Count; ++scIndex)
			{
				SoftCurrencyType scType = (SoftCurrencyType)scIndex;
				// A non-empty list is indexed by currency index, so it needs an entry for every
				// SoftCurrencyType.
				Transform startPoint = (startPoints.IsEmptyOrNull()) ? null : startPoints[scIndex];

				CurrencyBurst scBurst = InitializeSoftCurrencyBurst(scType, softCurrency[scType], startPoint);
				if(scBurst != null)
				{
					bursts.Add(scBurst);
				}
			}
			return bursts;
		}
		private CurrencyBurst InitializeSoftCurrencyBurst(SoftCurrencyType softCurrencyType, int softCurrencyCount, Transform startPoint)
		{
			CurrencyBurst burst = null;
			if(softCurrencyCount > 0)
			{
				burst = InitializeCurrencyBurst(_SoftCurrencyIndicatorsHandler[(int)softCurrencyType], softCurrencyCount, startPoint, GainedCurrencyAnimScreen.GetTargetForSC(softCurrencyType));
				if(Application.isPlaying)
				{
					burst.FreezeCurrency(softCurrencyType, softCurrencyCount);
				}
			}
			return burst;
		}

		/// <summary>
		/// The amount is clamped to the pool size, so 40 coins with _MaxIndicators at 15 show 15
		/// icons, while zero or a negative amount returns null and registers nothing. Each icon
		/// taken from the pool is activated before the next GetIndicator call so it is not handed
		/// out twice, then reparented and initialized with the burst's finish handler. The burst
		/// joins _CurrencyBursts before its StartAnimation runs.
		/// </summary>
		private CurrencyBurst InitializeCurrencyBurst(CurrencyIndicatorsHandler indicatorHandler, int currencyCount, Transform startTarget, Transform endTarget)
		{
			CurrencyBurst burst = null;
			currencyCount = Mathf.Clamp(currencyCount, 0, indicatorHandler._MaxIndicators);
			if(currencyCount > 0)
			{
				burst = new CurrencyBurst();
				burst._OnCurrencyBurstFinished += OnCurrencyBurstFinished;
				
				indicatorHandler.PrepareIndicators();
				for(int cIndex = 0; cIndex < currencyCount; ++cIndex)
				{
					GainedCurrencyAnimIndicator scIndicator = indicatorHandler.GetIndicator();
					burst._Indicators.Add(scIndicator);
					
					scIndicator.gameObject.SetActive(true);
					scIndicator.transform.SetParent(_IndicatorsParent, false);
					scIndicator.Initialize(startTarget, endTarget, burst.OnIndicatorAnimationFinished);
				}
				_CurrencyBursts.Add(burst);
			}
			return burst;
		}

		/// <summary>
		/// Called by a burst when it is done; removing the last burst closes the screen.
		/// </summary>
		private void OnCurrencyBurstFinished(CurrencyBurst currencyBurt)
		{
			_CurrencyBursts.Remove(currencyBurt);
			CheckScreenState();
		}
		
		/// <summary>
		/// Opens or closes the screen only when its open state differs from whether any bursts
		/// remain.
		/// </summary>
		private void CheckScreenState()
		{
			bool screenShouldBeDisplayed = (_CurrencyBursts.Count > 0);
			if(IsOpenedOrOpening != screenShouldBeDisplayed)
			{
				if(screenShouldBeDisplayed)
					OpenScreen();
				else
					CloseScreen();
			}
		}
	}
}
