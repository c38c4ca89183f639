/*
 * Lets a mission indicator receive pointer raycasts only at points where it is the closest
 * indicator of its set, so where indicators overlap a click goes to the nearest one.
 */
using UnityEngine;

namespace Our.UI
{
	/// <summary>
	/// Only allows the closest MissionIndicator of the set to recieve Raycasts to catch MouseEvents.
	/// </summary>
	public class BuildingScreenHeadquartersClosestMissionIndicatorRaycastFilter : MonoBehaviour, ICanvasRaycastFilter
	{
		const string TAG = "BuildingScreenHeadquartersClosestMissionIndicatorRaycastFilter: ";

		[SerializeField] BuildingScreenHeadquartersMissionIndicator _MissionIndicator;

		public BuildingScreenHeadquartersMissionIndicator MissionIndicator
		{
			get
			{
				if (_MissionIndicator == null)
				{
					_MissionIndicator = GetComponentInParent<BuildingScreenHeadquartersMissionIndicator>();
				}

				return _MissionIndicator;
			}
		}
		
		public virtual bool IsRaycastLocationValid( Vector2 screenPoint, Camera eventCamera )
		{
			// The screen point is converted through the event camera so it can be compared with
			// the indicators' world positions.
			Vector3 worldPos = eventCamera.ScreenToWorldPoint( screenPoint );
			return MissionIndicator.IsClosestIndicatorInSet(worldPos);
		}
	}
}
