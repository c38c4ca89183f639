/*
 * Builds the tech tree rows once, on the first opening, and keeps them for later openings. Awake
 * caches the items parent and wires every close button to CloseScreen. OnBeginOpening then calls
 * CreateItems. CreateItems walks the commander levels from the minimum up to the player's maximum.
 * For each level it adds rows in a fixed order: buildings, workshop emplacements, the hard
 * currency reward, then the generic items. CreateItem copies a prefab, gives it its data and lets
 * an optional graphic switch show it by level.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
	/// <summary>
	/// What the player gets at each commander level: the base's buildings whose first level needs it, the
	/// emplacements the workshop unlocks at it, the level-up reward and the generic items set on the
	/// screen. Loaded on demand; the items are made when the screen first opens.
	/// </summary>
	[RequireComponent(typeof(NewRequiredComponentsWithID))]
	public class TechTreeScreen : BaseUnityUIScreen
	{
		#region Constants -> Private

		private const string TAG = "TechTreeScreen: ";

		#endregion // Constants -> Private

		#region Fields -> Serialized

		[RequiredComponentID(typeof(Button), true)]
		[SerializeField]
		private string _CloseButtonComponentID = "close_button";

		[RequiredComponentID(typeof(Transform), true)]
		[SerializeField]
		private string _ItemsParentComponentID = "items_parent";

		[SerializeField]
		private TechTreeBuildingItem _BuildingItemPrefab;

		[SerializeField]
		private TechTreeEmplacementItem _EmplacementItemPrefab;

		[SerializeField]
		private TechTreeHardCurrencyItem _HardCurrencyItemPrefab;

		[SerializeField]
		private TechTreeGenericItem _GenericItemPrefab;

		[SerializeField]
		private List<TechTreeGenericItem.ItemData> _GenericItems = new List<TechTreeGenericItem.ItemData>();

		#endregion // Fields -> Serialized

		#region Fields -> Private

		private Transform _ItemsParent;

		private bool _ItemsCreated = false;

		#endregion // Fields -> Private

		#region Static Methods -> Public

		public static RuntimeScreenReference<TechTreeScreen> Get()
		{
			return RuntimeScreenReference<TechTreeScreen>.DefaultId();
		}

		#endregion // Static Methods -> Public

		#region Methods -> Protected

		protected override void OnBeginOpening()
		{
			base.OnBeginOpening();

			// The flag is set before the items are made, so this runs at most once per screen
			// instance. Changes to game data or to _GenericItems after the first opening do not
			// reach the list.
			if (!_ItemsCreated) {
				_ItemsCreated = true;
				CreateItems();
			}
		}

		#endregion // Methods -> Protected

		#region Unity Methods

		protected override void Awake()
		{
			base.Awake();

			_ItemsParent = _ComponentsWithID.GetRegisteredComponent<Transform>(_ItemsParentComponentID);
			_ComponentsWithID.GetRegisteredComponents<Button>(_CloseButtonComponentID).ForEach(b => b.onClick.AddListener(CloseScreen));
		}

		#endregion // Unity Methods

		#region Methods -> Private

		private void CreateItems()
		{
			GameData gameData = GameData.Get();
			PlayerDataHandler playerData = gameData.PlayerDataHandler;
			WorkshopBuildingDataHandler workshop = gameData.WorkshopBuildingDataHandler;

			// Levels are 1-based, which is why the reward lookup below reads index level - 1.
			for (int level = PlayerDataHandler._MinLevel; level <= playerData.MaxLevel; ++level) {
				for (int i = 0; i < gameData.GetBuildingDataHandlersCount(); ++i) {
					BuildingDataHandlerBase building = gameData.GetBuildingDataHandler(i);
					// A building is listed only at the commander level its first level needs, and
					// only if a base building object is found for its handler.
					if (building.GetBuildingFirstLevelDataBase()._RequiredCommanderLevel == level && MilitaryBaseBuildingBase.Find(building) != null) {
						CreateItem(_BuildingItemPrefab, building, level);
					}
				}

				foreach (EmplacementDataHandlerBase emplacement in workshop.EmplacementList) {
					int workshopLevel = emplacement.GetFirstLevelEmplacementData()._RequiredWorkshopBuildingLevel;
					// An emplacement whose required workshop level is below the minimum building
					// level is placed at the minimum commander level. Otherwise it takes the
					// commander level needed for that workshop level, clamped to the workshop's
					// top level. For example, a required level 5 on a 4-level workshop reads level
					// 4's data.
					int commanderLevel = workshopLevel < BuildingDataHandlerBase._MinBuildingLevel ? PlayerDataHandler._MinLevel
						: workshop.GetBuildingLevelDataBase(Mathf.Min(workshopLevel, workshop.MaxBuildingLevel))._RequiredCommanderLevel;
					if (commanderLevel == level) {
						CreateItem(_EmplacementItemPrefab, emplacement, level);
					}
				}

				// Expects _LevelData to hold an entry for every level up to MaxLevel. A reward of
				// zero or less makes no row.
				int hardCurrencyReward = playerData._LevelData[level - 1]._LevelUpReward._HardCurrency;
				if (hardCurrencyReward > 0) {
					CreateItem(_HardCurrencyItemPrefab, hardCurrencyReward, level);
				}

				foreach (TechTreeGenericItem.ItemData genericItem in _GenericItems) {
					if (genericItem._Level == level) {
						CreateItem(_GenericItemPrefab, genericItem, level);
					}
				}
			}
		}

		/// <summary>
		/// A copy of the prefab under the items' parent, greyed out while its level is not reached.
		/// </summary>
		private void CreateItem(TechTreeItemBase prefab, object data, int level)
		{
			// Passing false keeps the prefab's local layout under the parent instead of its world
			// position.
			GameObject itemObject = Instantiate(prefab.gameObject, _ItemsParent, false);
			// Reusing the prefab's name keeps Unity's "(Clone)" suffix off the copy.
			itemObject.name = prefab.name;
			// The copy is activated in case the prefab is stored inactive.
			itemObject.SetActive(true);

			itemObject.GetComponent<TechTreeItemBase>().SetData(data);

			TechTreeGraphicStateSwitch graphicStateSwitch = itemObject.GetComponent<TechTreeGraphicStateSwitch>();
			if (graphicStateSwitch != null) {
				graphicStateSwitch.UpdateGraphic(level);
			}
		}

		#endregion // Methods -> Private
	}
}
