using UnityEngine;

namespace Our
{
	/// <summary>
	/// A defender's power supply on the combat grid: while it stands and is not shocked, it gives its
	/// power to the cells within its range (in cells, from the cell under it); turrets need that
	/// power to shoot.
	/// </summary>
	[RequireComponent(typeof(DamageHandlerComponent))]
	public class PowerGeneratorBase : GridPlaceableObject, IDamageReceiver, ISpecialAbilityTarget
	{
		private const string TAG = "PowerGeneratorBase: ";

		[GameDataBinder(typeof(PowerGeneratorDataHandlerBase)), SerializeField]
		protected string _GeneratorDataID;

		[SerializeField]
		protected int _Level = PowerGeneratorDataHandlerBase._MinPowerGeneratorLevel;

		private PowerGeneratorDataHandlerBase _CachedDataHandler;
		private PowerGeneratorDataHandlerBase.PowerGeneratorProperties _CachedGeneratorProperties;
		private readonly Health _Health = new Health();
		private bool _WasWorking;

		#region Properties
		public PowerGeneratorDataHandlerBase CachedDataHandler { get { return _CachedDataHandler; } }

		public PowerGeneratorDataHandlerBase.PowerGeneratorProperties CachedGeneratorProperties { get { return _CachedGeneratorProperties; } }

		public ActionCentral ActionCentral { get; private set; }

		public bool IsTargetableByActiveAbility { get; set; }

		public float Health { get { return _Health.Value; } }

		public float MaxHealth { get { return _Health.MaxValue; } }

		public bool IsWorking
		{
			get { return IsAlive() && ActionCentral.GetActiveAction<EffectOverTimeStaticShock>() == null; }
		}
		#endregion

		#region Init/Destroy
		protected override void Awake()
		{
			base.Awake();

			ActionCentral = gameObject.GetOrAddComponent<ActionCentral>();
			_CachedDataHandler = GameData.Get().GetDataHandler<PowerGeneratorDataHandlerBase>(_GeneratorDataID);
			SetLevel(_Level);
		}

		protected override void Start()
		{
			base.Start();

			Grid grid = Grid.GetActiveGrid();
			transform.position = grid.SnapToCells(transform.position, GetGridSizeX(), GetGridSizeY());

			if (grid.CheckPlacement(this, transform.position, GetGridSizeX(), GetGridSizeY()))
			{
				grid.AddOccupier(this, transform.position, GetGridSizeX(), GetGridSizeY());
			}
			else
			{
				Debug.LogError(TAG + "Cannot place " + name + " on the grid, the cells are taken!");
			}

			_WasWorking = true;
			PowerGeneratorManager.Get().Register(this);

			// In a multiplayer battle it is part of the loot.
			if (MultiplayerCombatSceneController.Get() != null)
			{
				MultiplayerCombatSceneController.Get().OnLootableEmplacementObjectAdded();
			}
		}

		void OnDestroy()
		{
			RemoveFromGrid();
			PowerGeneratorManager.Get().Unregister(this);
		}
		#endregion

		void Update()
		{
			this.UpdateSpecialAbilitySelection(CombatSceneController.Get());

			// A shock that starts or ends changes the power grid.
			if (IsWorking != _WasWorking)
			{
				_WasWorking = IsWorking;
				PowerGeneratorManager.Get().UpdatePowerLines(this);
			}
		}

		#region Functions
		/// <summary>
		/// The generator's level in this combat, which its properties and full health come from.
		/// </summary>
		public void SetLevel(int level)
		{
			_Level = level;
			_CachedGeneratorProperties = _CachedDataHandler.GetPowerGeneratorProperties(level);
			_Health.Clear();
			_Health.Initialize(_CachedGeneratorProperties._Health, OnDestroyed);
		}

		/// <summary>
		/// Whether the working generator reaches the cell.
		/// </summary>
		public bool SuppliesCell(GridCell cell)
		{
			if (!IsWorking)
			{
				return false;
			}

			GridCell own = Grid.GetActiveGrid().GetClosestCell(transform.position);
			return Mathf.Abs(cell.CellIndexX - own.CellIndexX) <= _CachedGeneratorProperties._RangeX
				&& Mathf.Abs(cell.CellIndexY - own.CellIndexY) <= _CachedGeneratorProperties._RangeY;
		}

		public void DestroyGeneratorImmediate()
		{
			RemoveFromGrid();
			DestroyImmediate(gameObject);
		}

		private void RemoveFromGrid()
		{
			Grid grid = Grid.GetActiveGrid();
			if (grid != null)
			{
				grid.RemoveOccupier(this, transform.position, GetGridSizeX(), GetGridSizeY());
			}
		}

		private void OnDestroyed()
		{
			if (MultiplayerCombatSceneController.Get() != null)
			{
				MultiplayerCombatSceneController.Get().OnLootableEmplacementObjectDestroyed();
			}
			RemoveFromGrid();
			PowerGeneratorManager.Get().UpdatePowerLines(this);
			Destroy(gameObject);
		}
		#endregion

		#region IDamageReceiver, ISpecialAbilityTarget
		public float TakeDamage(float damage)
		{
			TakeRawDamage(damage);
			return damage;
		}

		public void TakeRawDamage(float damage)
		{
			_Health.TakeHealth(damage);
		}

		public void ShowDamage(float damage)
		{
		}

		public bool IsAlive()
		{
			return _Health.IsAlive;
		}

		public ActionCentral GetActionCentral()
		{
			return ActionCentral;
		}

		/// <summary>
		/// Abilities aimed at the defenders can be used on a power supply that stands.
		/// </summary>
		public bool CanBeTargetedBy(SpecialAbilityBase specialAbility)
		{
			return specialAbility.TargetTeam == Team.Enemy && IsAlive();
		}
		#endregion

		#region GridPlaceableObject
		public override bool CheckPlacement(GridCell cell)
		{
			return cell.CheckPlacement(this);
		}

		public override bool IsGridObstacle()
		{
			return false;
		}

		public override bool IsGridCollision()
		{
			return true;
		}

		public override int GetGridSizeX()
		{
			return _CachedDataHandler._GridSizeX;
		}

		public override int GetGridSizeY()
		{
			return _CachedDataHandler._GridSizeY;
		}
		#endregion
	}
}
