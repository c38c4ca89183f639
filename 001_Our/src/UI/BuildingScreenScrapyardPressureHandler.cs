/*
 * Turns a pressure-drag hover over a scrapyard mission into a selection. The start of a drag and
 * each change of hovered item both pass the item to OnHoveredItem. It finds the mission indicator
 * on or above that item and hands it to the selected-mission indicator on this GameObject, which
 * selects it and collects rewards if it can.
 */
namespace Our.UI
{
	using UnityEngine;



	public class BuildingScreenScrapyardPressureHandler : PressureDragRootBase
	{
		private const string TAG = "BuildingScreenScrapyardPressureHandler: ";

		private BuildingScreenScrapyardSelectedMissionIndicator _SelectedMissionIndicator;

		protected override void OnBeginPressureDrag(PressureDragItem item) 
		{
			base.OnBeginPressureDrag(item);

			this.OnHoveredItem(item);
		}

		protected override void OnChangedHoveredItem(PressureDragItem item) 
		{
			base.OnChangedHoveredItem(item);

			this.OnHoveredItem(item);
		}

		protected void Awake()
		{
			base.Awake();

			_SelectedMissionIndicator = base.GetComponent<BuildingScreenScrapyardSelectedMissionIndicator>();	
		}

		private void OnHoveredItem(PressureDragItem item) 
		{
			if (item != null)
			{
				BuildingScreenScrapyardMissionIndicator missionIndicator = item.GetComponentInParent<BuildingScreenScrapyardMissionIndicator>();
				_SelectedMissionIndicator.SelectAndCollectRewardsIfPossible(missionIndicator);
			}
		}
	}
}
