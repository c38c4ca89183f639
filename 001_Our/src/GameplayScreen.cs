using System.Collections.Generic;
using Our.UI;
using UnityEngine;

namespace Our
{
	/// <summary>
	/// The combat HUD: a spawn button for each soldier and cover kind the player has, and a button
	/// for each commander ability the arsenal makes available; the buttons are made from the screen's
	/// inactive button templates when it first opens.
	/// </summary>
	public class GameplayScreen : BaseUnityUIScreen
	{
		private const string TAG = "GameplayScreen: ";

		public enum SelectedUnitType
		{
			Soldier,
			Cover,
			CommanderAbility
		}

		public class SelectedUnit
		{
			public string _UnitName;
			public SelectedUnitType _UnitType;
		}

		private static GameplayScreen _Instance;

		[SerializeField]
		private GameplayScreenSpawnButtonUIComponent _SpawnButtonTemplate;

		[SerializeField]
		private GameplayScreenCommanderAbilityButtonUIComponent _CommanderAbilityButtonTemplate;

		[SerializeField]
		private List<GameObject> _CommanderAbilityPrefabs = new List<GameObject>();

		private readonly List<GameplayScreenSpawnButtonUIComponent> _SpawnButtons = new List<GameplayScreenSpawnButtonUIComponent>();
		private readonly List<SelectedUnit> _UsedUnits = new List<SelectedUnit>();
		private bool _ButtonsCreated;

		public static GameplayScreen Get()
		{
			return _Instance;
		}

		public List<GameplayScreenSpawnButtonUIComponent> SpawnButtons
		{
			get { return _SpawnButtons; }
		}

		protected override void Awake()
		{
			if (_Instance == null)
			{
				_Instance = this;
			}
			else
			{
				Debug.LogError(TAG + "Instance already exists on GameObject: " + gameObject.name);
				return;
			}

			base.Awake();
		}

		protected override void OnBeginOpening()
		{
			base.OnBeginOpening();

			if (!_ButtonsCreated)
			{
				_ButtonsCreated = true;
				CreateButtons();
			}
		}

		/// <summary>
		/// The units and abilities the player brought into this combat.
		/// </summary>
		public List<SelectedUnit> GetNamesOfUsedUnits()
		{
			return _UsedUnits;
		}

		/// <summary>
		/// With the count ignored, the spawn buttons deploy units without using them up.
		/// </summary>
		public void IgnoreAvailableUnitsCount(bool ignore)
		{
			_SpawnButtons.ForEach(b => b._IgnoreUnitsCount = ignore);
		}

		private void CreateButtons()
		{
			foreach (KeyValuePair<string, IPlayerSpawnableUnit> unit in GameData.Get().GetAllDataHandlersOfType<IPlayerSpawnableUnit>())
			{
				if (!unit.Value.IsSpawnableUnitAvailable || unit.Value.GetSpawnableUnitPrefab() == null)
				{
					continue;
				}

				GameplayScreenSpawnButtonUIComponent button = CreateButton(_SpawnButtonTemplate);
				button.SetSpawnPrefab(unit.Value.GetSpawnableUnitPrefab());
				_SpawnButtons.Add(button);

				_UsedUnits.Add(new SelectedUnit()
				{
					_UnitName = unit.Key,
					_UnitType = unit.Value is CoverDataHandlerBase ? SelectedUnitType.Cover : SelectedUnitType.Soldier
				});
			}

			foreach (GameObject abilityPrefab in _CommanderAbilityPrefabs)
			{
				CommanderAbilityDataHandler abilityData = abilityPrefab.GetComponent<CommanderSpecialAbilityBase>().CommanderAbilityDataHandler;
				if (abilityData == null || !abilityData.IsAvailable)
				{
					continue;
				}

				CreateButton(_CommanderAbilityButtonTemplate).SetSpecialAbilityPrefab(abilityPrefab);

				_UsedUnits.Add(new SelectedUnit()
				{
					_UnitName = abilityData.CommanderAbilityGameDataID,
					_UnitType = SelectedUnitType.CommanderAbility
				});
			}
		}

		private T CreateButton<T>(T template) where T : Component
		{
			T button = Instantiate(template, template.transform.parent);
			button.name = template.name;
			button.gameObject.SetActive(true);
			return button;
		}
	}
}
