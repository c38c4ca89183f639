/*
 * Supplies currency icons and shows required currency amounts. CurrencyIconsUIConfiguration is a
 * scene-wide holder of icon prefabs and value-animation settings, reached through a static Get
 * that caches the first instance it finds. CurrencyValuesGUI keeps one indicator per displayed
 * currency under a parent found by component ID: an optional hard-currency indicator first, then
 * one per soft currency type in enum order. It creates and destroys indicators to match the
 * settings, in play mode and in the editor through a context menu. RebuildGUI writes each amount
 * from the CurrencyValues data into its indicator, with a status that by default says whether the
 * player holds at least that much.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Our.UI
{
	public class CurrencyIconsUIConfiguration : MonoBehaviour 
	{
		[System.Serializable]
		public class ValueAnimationConfig
		{
			[Tooltip("Maximal time to animate change of value.")]
			[SerializeField]
			public float _MaxTime = 1;
			[Tooltip("Minimal speed of check of value animation.")]
			[SerializeField]
			public float _MinSpeed = 10;

			public float CalculateSpeed(float valueDelta)
			{
				// Sets the speed so a change ends within _MaxTime seconds but never runs below
				// _MinSpeed. With the defaults, a delta of 50 gives 50 per second and a delta of 5
				// gives 10. A negative delta also yields _MinSpeed.
				return Mathf.Max(_MinSpeed, valueDelta/_MaxTime);
			}
		}

		//==============================
		//PROTECTED MEMBERS
		private const string TAG = "CurrencyIconsUIConfiguration: ";

		//static members
    	private static CurrencyIconsUIConfiguration _Instance;

    	// serialized private members:
		[SerializeField]
		private RectTransform _HardCurrencyIconPrefab;
		[SerializeField]
		[EnumBasedArray(typeof(SoftCurrencyType))]
		private RectTransformArrayWrapper _SoftCurrencyIconPrefabs = new RectTransformArrayWrapper();


    	// serialized public members:
        [SerializeField]
        public ValueAnimationConfig _CurrencyValueAnimationConfig = new ValueAnimationConfig();
        [SerializeField]
        public ValueAnimationConfig _HardCurrencyValueAnimationConfig = new ValueAnimationConfig();

		//==============================
		//STATIC METHODS
		public static CurrencyIconsUIConfiguration Get()
		{
			// Falls back to searching the scene when no Awake has registered an instance yet. If
			// none exists, Get returns null and the prefab getters below cannot read their fields.
			if(_Instance == null)
			{
				_Instance = FindObjectOfType<CurrencyIconsUIConfiguration>();
			}
			return _Instance;
		}

		public static RectTransform GetHardCurrencyIconPrefab()
		{
			return Get()._HardCurrencyIconPrefab;
		}

		public static RectTransform GetSoftCurrencyIconPrefab(SoftCurrencyType softCurrencyType)
		{
			// The enum's integer value is the index, so the prefab array must follow
			// SoftCurrencyType order, as the EnumBasedArray attribute lays it out.
			return Get()._SoftCurrencyIconPrefabs[(int)softCurrencyType];
		}
		//==============================


		//==============================
    	// PROTECTED AMD SERIALIZED METHODS
        protected void Awake()
        {
			// The first instance to wake becomes the shared one. A later one only logs an error
			// and leaves _Instance unchanged.
			if(_Instance == null)
			{
				_Instance = this;
			}
			else if(_Instance != this)
			{
				Debug.LogError(TAG+"Instance already exists on GameObject: "+gameObject.name);
				return;
			}
		}
    }

    ///////////////////////////////////////////////////////////

    public class CurrencyValuesGUI : GuiDataComponentBase 
	{
		//==============================
		//DELEGATES
        public delegate bool GetValueStatusDelegate(int value, int currentUserValue);

		//==============================
		//PROTECTED MEMBERS
		private const string TAG = "CurrencyValuesGUI: ";

		private RectTransform _CurrencyIndicatorsParent;


		// DELEGATES:
		public GetValueStatusDelegate _GetValueStatus;


		[SerializeField]
		private IntegerValueIndicatorWithStatusAndIconUI _CurrencyIndicatorPrefab;
		// Component IDs
		[SerializeField]
		[RequiredComponentIDAttribute(typeof(RectTransform), true)]
		private string _CurrencyIndicatorsParentComponentID = "currency_indicators_parent";

		[SerializeField]
		private bool _DisplayHardCurrency;

		/// <summary>
		/// Created indicators are serialized, so ones made in the editor stay referenced and are
		/// reused by Awake instead of being created again.
		/// </summary>
		[HideInInspector]
		[SerializeField]
		private IntegerValueIndicatorWithStatusAndIconUI _HardCurrencyIndicator;
		[HideInInspector]
		[SerializeField]
		private List<IntegerValueIndicatorWithStatusAndIconUI> _SoftCurrencyIndicators = new List<IntegerValueIndicatorWithStatusAndIconUI>();

    	//==============================
    	//PROTECTED AND SERIALIZED METHODS
		protected void UpdateComponentsWithID()
		{
			_CurrencyIndicatorsParent = NewComponentsWithID.GetRegisteredComponent<RectTransform>(_CurrencyIndicatorsParentComponentID);
		}

		//==============================
		//PROPERTIES
		public CurrencyValues CurrencyValues
		{
			// Data must be a CurrencyValues, or this cast throws; a null Data gives null.
			get{ return (CurrencyValues)Data; }
		}

		//==============================

		//==============================
		//METHODS
		[ContextMenu("Update Indicator Instances")]
		public void UpdateIndicatorInstances()
		{
			// Without an indicator prefab, nothing is created, destroyed or reordered.
			if(_CurrencyIndicatorPrefab!=null)
			{
				// Counts positions under the parent: the hard currency takes 0 when present, then
				// soft currencies follow in enum order.
				int siblingIndex = 0;
				if(_DisplayHardCurrency && _HardCurrencyIndicator==null)
				{
					_HardCurrencyIndicator = InstantiateIndicator(CurrencyIconsUIConfiguration.GetHardCurrencyIconPrefab());
					_HardCurrencyIndicator.name = "hard_currency";
				}
				else if(!_DisplayHardCurrency && _HardCurrencyIndicator!=null)
				{
					// Destroy is used while playing and DestroyImmediate in edit mode, where Unity
					// does not allow Destroy.
					if(Application.isPlaying)
					{
						Destroy(_HardCurrencyIndicator.gameObject);
					}
					else
					{
						DestroyImmediate(_HardCurrencyIndicator.gameObject);
					}
					_HardCurrencyIndicator = null;
				}
				if(_HardCurrencyIndicator!=null)
				{
					_HardCurrencyIndicator.transform.SetSiblingIndex(siblingIndex++);
				}

				// Trims entries from the end when there are more than SoftCurrency.Count. Slots
				// that are already null are only removed. For example, 5 entries with a count of 3
				// lose the last two.
				while(_SoftCurrencyIndicators.Count > SoftCurrency.Count)
				{
					if(_SoftCurrencyIndicators.Last()!=null)
					{
						if(Application.isPlaying)
						{
							Destroy(_SoftCurrencyIndicators.Last().gameObject);
						}
						else
						{
							DestroyImmediate(_SoftCurrencyIndicators.Last().gameObject);
						}
					}
					_SoftCurrencyIndicators.RemoveLast();
				}
				// Grows the list to the currency count. The loop then creates an indicator for
				// each null slot and reorders every slot. For example, 2 entries with a count of 4
				// get slots 2 and 3 created.
				_SoftCurrencyIndicators.SetSize(SoftCurrency.Count);
				for(int softCurrencyIndex = 0; softCurrencyIndex<SoftCurrency.Count; softCurrencyIndex++)
				{
					if(_SoftCurrencyIndicators[softCurrencyIndex]==null)
					{
						SoftCurrencyType softCurrencyType = (SoftCurrencyType)softCurrencyIndex;
						_SoftCurrencyIndicators[softCurrencyIndex] = InstantiateIndicator(CurrencyIconsUIConfiguration.GetSoftCurrencyIconPrefab(softCurrencyType));
						// The GameObject is named after the currency type in lower case.
						_SoftCurrencyIndicators[softCurrencyIndex].name = softCurrencyType.ToString().ToLower();
					}
					_SoftCurrencyIndicators[softCurrencyIndex].transform.SetSiblingIndex(siblingIndex++);
				}
			}
		}

		private IntegerValueIndicatorWithStatusAndIconUI InstantiateIndicator(RectTransform iconPrefab)
		{
			// This can run from the editor context menu before Awake, so the parent is resolved on
			// demand.
			if(_CurrencyIndicatorsParent == null)
			{
				UpdateComponentsWithID();
			}
			GameObject instance = OurPrefabUtils.Instatiate(_CurrencyIndicatorPrefab.gameObject) as GameObject;
			IntegerValueIndicatorWithStatusAndIconUI indicator = instance.GetOrAddComponent<IntegerValueIndicatorWithStatusAndIconUI>();
			indicator.Initialize(iconPrefab);
			// worldPositionStays is false, so the instance keeps the prefab's local layout inside
			// the parent.
			instance.transform.SetParent(_CurrencyIndicatorsParent, false);
			return indicator;
		}

		protected void Awake()
		{
			UpdateComponentsWithID();
			// The parent is resolved before indicators are built, because InstantiateIndicator
			// places new instances under it.
			UpdateIndicatorInstances();
			base.Awake();
		}

		protected override void RebuildGUI()
		{
			if(Data!=null)
			{ 
				// The player's current amounts are the second argument to the status check.
				PlayerDataHandler playerDataHandler = GameData.Get().PlayerDataHandler;
				// rebuild hard currency
				if(_HardCurrencyIndicator!=null)
				{
					int hardCurrency = CurrencyValues._HardCurrency;
					int currentHardCurrency = playerDataHandler.HardCurrency;
					bool hardCurrencyStatus = GetValueStatus(hardCurrency, currentHardCurrency);
					_HardCurrencyIndicator.SetValue(hardCurrency, hardCurrencyStatus);
				}

				// rebuild soft currency
				for(int softCurrencyIndex=0;softCurrencyIndex<SoftCurrency.Count; softCurrencyIndex++)
				{
					// Null slots are skipped. The list is expected to hold SoftCurrency.Count
					// entries after UpdateIndicatorInstances.
					if(_SoftCurrencyIndicators[softCurrencyIndex]!=null)
					{
						SoftCurrencyType softCurrencyTyde = (SoftCurrencyType)softCurrencyIndex;
						int softCurrency = CurrencyValues._SoftCurrency[softCurrencyTyde];
						int currentSoftCurrency = playerDataHandler.CurrentSoftCurrency[softCurrencyTyde];
						bool softCurrencyStatus = GetValueStatus(softCurrency, currentSoftCurrency);
						_SoftCurrencyIndicators[softCurrencyIndex].SetValue(softCurrency, softCurrencyStatus);
					}
				}
			}		
		}

		private bool GetValueStatus(int value, int currentUserValue)
		{
			// By default the status means affordable: a value of 100 against 100 held gives true,
			// and 101 gives false. An assigned _GetValueStatus replaces this rule entirely.
			return (_GetValueStatus==null)?(value<=currentUserValue):(_GetValueStatus(value, currentUserValue));	
		}
		//==============================
    }
}
