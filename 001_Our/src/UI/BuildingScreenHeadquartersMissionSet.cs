/*
 * Groups the mission indicators of one page of the headquarters map and tracks whether that page
 * is focused. In Awake it registers with the headquarters screen. Each root registers itself here,
 * which fills the list used for ID lookup and nearest-indicator search. In Start it subscribes to
 * the paging scroll rect's focus changes and checks the current focus at once, raising its own
 * focus event when the focused rect is this set's transform.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Serialization;

namespace Our.UI
{
	public class BuildingScreenHeadquartersMissionSet : MonoBehaviour
	{
		const string TAG = "BuildingScreenHeadquartersMissionSet: ";

		public delegate void OnFocusedMissionSetDelegate(BuildingScreenHeadquartersMissionSet missionSetIndicator);
		public OnFocusedMissionSetDelegate _OnFocusedMissionSet;

		[FormerlySerializedAs("_MissionSetData")]
		[FormerlySerializedAs("_MissionSet")]
		[SerializeField] 
		[HideInInspector] 
		MissionConfigurationSet _DeprecatedMissionSetData;
		[Tooltip("Reference to parent headquarters screen. If emtpy, it will be searched in parents.")]
		[SerializeField] BuildingScreenHeadquarters _HeadquartersScreen;

		PagingScrollRect _PagingScrollRect;

		[SerializeField] MissionSetReference _MissionSetReference = new MissionSetReference();

		List<BuildingScreenHeadquartersMissionIndicatorRoot> _MissionIndicators = new List<BuildingScreenHeadquartersMissionIndicatorRoot>();

		/// <summary>
		/// The first read migrates a value from the old serialized field into the reference and
		/// clears the old field.
		/// </summary>
		public MissionConfigurationSet MissionSetData
		{ 
			get 
			{ 
				if(_MissionSetReference.MissionSet == null && _DeprecatedMissionSetData != null)
				{
					_MissionSetReference.MissionSet = _DeprecatedMissionSetData;
					_DeprecatedMissionSetData = null;
				}
				return _MissionSetReference.MissionSet;
			} 
		}

		public BuildingScreenHeadquarters HeadquartersScreen
		{
			get
			{
				if(_HeadquartersScreen == null)
				{
					_HeadquartersScreen = this.GetComponentInParent<BuildingScreenHeadquarters>();
				}

				return _HeadquartersScreen;
			}
		}

		public PagingScrollRect PagingScrollRect
		{
			get
			{
				if(_PagingScrollRect == null)
				{
					_PagingScrollRect = this.GetComponentInParent<PagingScrollRect>();
				}

				return _PagingScrollRect;
			}
		}

		/// <summary>
		/// List.Find returns null when no registered root has this mission ID.
		/// </summary>
		public BuildingScreenHeadquartersMissionIndicatorRoot FindMissionIndicatorByMissionID(string missionID)
		{
			return _MissionIndicators.Find(i => i.MissionData.MissionID == missionID);
		}

		public void RegisterMissionIndicator(BuildingScreenHeadquartersMissionIndicatorRoot missionIndicator)
		{
			_MissionIndicators.AddWithoutDuplicate(missionIndicator);
		}

		/// <summary>
		/// Scrolls the paging view so that this set's own rect becomes the focused page.
		/// </summary>
		public void OnMissionIndicatorSelected(BuildingScreenHeadquartersMissionIndicatorRoot focusedMissionIndicator)
		{
			PagingScrollRect.SetFocusedRect(transform.GetRectTransform());
		}

		/// <summary>
		/// A linear scan that returns null for an empty list. Strict less-than keeps the first of
		/// equal distances, so distances 4, 2, 2 pick the second root.
		/// </summary>
		public BuildingScreenHeadquartersMissionIndicatorRoot GetClosestMissionIndicatorRoot(Vector3 worldPoint)
		{
			BuildingScreenHeadquartersMissionIndicatorRoot closestMissionIndicator = null;
			float closestDistance = float.MaxValue;

			for(int i = 0; i < _MissionIndicators.Count; ++i)
			{
				BuildingScreenHeadquartersMissionIndicatorRoot missionIndicator = _MissionIndicators[i];

				float currentDistance = missionIndicator.CalculateIndicatorDistance(worldPoint);
				if(currentDistance < closestDistance)
				{
					closestMissionIndicator = missionIndicator;
					closestDistance = currentDistance;
				}
			}

			return closestMissionIndicator;
		}

		#region MonoBehaviour

		protected void Awake()
		{
			HeadquartersScreen.RegisterMissionSetUI(this);
		}

		protected void Start()
		{
			// Subscribing and then checking the current rect covers a set that is already focused
			// before any change event fires.
			PagingScrollRect._OnFocusedRectChanged += new PagingScrollRect.OnFocusedRectChangedDelegate(OnFocusedRectChanged);
			OnFocusedRectChanged(PagingScrollRect.CurrentlyFocusedRect);
		}

		/// <summary>
		/// Re-checks focus on each enable, including when the object is re-enabled after being
		/// hidden.
		/// </summary>
		protected void OnEnable()
		{
			OnFocusedRectChanged(PagingScrollRect.CurrentlyFocusedRect);
		}

		void OnFocusedRectChanged(RectTransform newFocusedRect)
		{
			if(transform == newFocusedRect)
			{
				if(_OnFocusedMissionSet != null)
				{
					_OnFocusedMissionSet(this);
				}
			}
		}

		#endregion
	}
}
