/*
 * Links one mission to its spot on the headquarters map and makes sure a mission indicator exists
 * under it. In Awake the root registers with the nearest parent mission set and then finds or
 * instantiates its indicator. In Start, which runs after every Awake, it registers that indicator
 * with the headquarters screen's selection tracker and hands itself to the indicator for data
 * setup. Mission data is migrated on first read from an old serialized field into a reference
 * object. Selection and distance queries are forwarded to the indicator.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace Our.UI
{
	public class BuildingScreenHeadquartersMissionIndicatorRoot : MonoBehaviour
	{
		const string TAG = "BuildingScreenHeadquartersMissionIndicatorRoot: ";

		[FormerlySerializedAs("_MissionData")]
		[SerializeField]
		[HideInInspector]
		public MissionConfiguration _DeprecatedMissionData;
		[Tooltip("Reference to mission indicator prefab instance. If empty, if will be searched in this game object. If not found, it will be created automatically.")]
		[SerializeField] BuildingScreenHeadquartersMissionIndicator _MissionIndicator;
		[Tooltip("Reference to parent mission set. If empty, it will be searched in parents.")]
		[SerializeField] BuildingScreenHeadquartersMissionSet _MissionSetUI;

		[SerializeField] MissionReference _MissionDataReference = new MissionReference();

		/// <summary>
		/// Reading moves a value left in the old field into the reference once and clears the old
		/// field. Setting clears it too, so a later read with a null reference can't bring the old
		/// value back.
		/// </summary>
		public MissionConfiguration MissionData
		{
			get 
			{ 
				if(_MissionDataReference.MissionData == null && _DeprecatedMissionData != null)
				{
					_MissionDataReference.MissionData = _DeprecatedMissionData;
					_DeprecatedMissionData = null;
				}
				return _MissionDataReference.MissionData;
			} 
			set 
			{
				_MissionDataReference.MissionData = value;
				_DeprecatedMissionData = null;
			} 
		}

		[Tooltip("Configuration of map graphics; image for map and indicator position.")]
		[SerializeField]
		[FormerlySerializedAs("_MapConfiguration")]
		SpriteReferenceWithIndicator _MapGraphicConfiguration = new SpriteReferenceWithIndicator();
		public SpriteReferenceWithIndicator MapGraphicConfiguration
		{
			get 
			{ 
				return _MapGraphicConfiguration;
			} 
		}

		/// <summary>
		/// Cached after the first lookup on this object and its parents, so a value set in the
		/// inspector takes precedence over the search.
		/// </summary>
		public BuildingScreenHeadquartersMissionSet MissionSetUI
		{
			get
			{
				if(_MissionSetUI == null)
				{
					_MissionSetUI = this.GetComponentInParent<BuildingScreenHeadquartersMissionSet>();
				}

				return _MissionSetUI;
			}
		}

		public BuildingScreenHeadquarters HeadquartersScreen
		{
			get
			{
				return MissionSetUI.HeadquartersScreen;
			}
		}

		public void Select()
		{
			_MissionIndicator.Select();
		}

		public void Initialize()
		{
			if(_MissionIndicator == null)
			{
				// search in this game object
				_MissionIndicator = GetComponentInChildren<BuildingScreenHeadquartersMissionIndicator>();
				if(_MissionIndicator == null)
				{
					// search in all children
					_MissionIndicator = transform.GetComponentInChildren<BuildingScreenHeadquartersMissionIndicator>();
				}
			}

			// Nothing was found: the screen's prefab is instantiated and named after the mission
			// ID. It is parented here without keeping its world position, its local transform is
			// reset, and its anchors are stretched 0..1 with zero offsets so it fills this root's
			// rect.
			if(_MissionIndicator == null)
			{
				var newMissionIndicatorObject = OurPrefabUtils.Instatiate(HeadquartersScreen.MissionIndicatorPrefab.gameObject) as GameObject;
				_MissionIndicator = newMissionIndicatorObject.GetOrAddComponent<BuildingScreenHeadquartersMissionIndicator>();

				if(MissionData != null)
				{
					newMissionIndicatorObject.name = MissionData.MissionID;
				}

				if(_MissionIndicator != null)
				{
					_MissionIndicator.transform.SetParent(transform, false);
					_MissionIndicator.transform.localPosition = Vector3.zero;
					_MissionIndicator.transform.localRotation = Quaternion.identity;
					_MissionIndicator.transform.localScale = Vector3.one;

					RectTransform missionIndicatorRectTransform = _MissionIndicator.transform.GetRectTransform();
					missionIndicatorRectTransform.anchorMin = Vector2.zero;
					missionIndicatorRectTransform.anchorMax = Vector2.one;
					missionIndicatorRectTransform.offsetMin = Vector2.zero;
					missionIndicatorRectTransform.offsetMax = Vector2.zero;	
				}
			}
		}

		/// <summary>
		/// Data setup is skipped when either the indicator or the mission data is missing.
		/// </summary>
		void InitializeData()
		{
			if(_MissionIndicator != null && MissionData != null)
			{
				_MissionIndicator.Initialize(this);
			}
		}

		public float CalculateIndicatorDistance(Vector3 worldPoint)
		{
			return _MissionIndicator.CalculateIndicatorDistance(worldPoint);
		}

		#region MonoBehaviour

		protected void Awake()
		{
			MissionSetUI.RegisterMissionIndicator(this);

			Initialize();
		}

		/// <summary>
		/// Start runs after every Awake, so an indicator created in Initialize already exists by
		/// the time it is registered here.
		/// </summary>
		protected void Start()
		{
			HeadquartersScreen.CurrentlySelectedMissionIndicator.RegisterMissionIndicator(_MissionIndicator);

			InitializeData();
		}

		#endregion
	}
}
