using UnityEngine;

namespace Our
{
	/// <summary>
	/// A defender's turret on the combat grid. While it has the power it needs and is not shocked,
	/// it shoots the closest of the player's soldiers in its range (a taunted one, the soldier that
	/// taunted it), one shot per idle time of its data; its level in this scene sets damage, range
	/// and health.
	/// </summary>
	[RequireComponent(typeof(DamageHandlerComponent))]
	public class TurretBase : GridPlaceableObject, IDamageReceiver, IDamager, ISpecialAbilityTarget
	{
		private const string TAG = "TurretBase: ";

		[GameDataBinder(typeof(TurretDataHandlerBase)), SerializeField]
		protected string _TurretDataID;

		[SerializeField]
		protected int _Level = TurretDataHandlerBase._MinTurrentLevel;

		private TurretDataHandlerBase _CachedDataHandler;
		private TurretDataHandlerBase.TurretProperties _CachedTurretProperties;
		private readonly Health _Health = new Health();
		private float _NextShotTime;

		#region Properties
		public TurretDataHandlerBase CachedDataHandler { get { return _CachedDataHandler; } }

		public TurretDataHandlerBase.TurretProperties CachedTurretProperties { get { return _CachedTurretProperties; } }

		public ActionCentral ActionCentral { get; private set; }

		public bool IsTargetableByActiveAbility { get; set; }

		public int PowerLevel { get; private set; }

		public float Health { get { return _Health.Value; } }

		public float MaxHealth { get { return _Health.MaxValue; } }

		/// <summary>
		/// Out of action for the length of a static shock.
		/// </summary>
		public bool IsShocked { get { return ActionCentral.GetActiveAction<EffectOverTimeStaticShock>() != null; } }
		#endregion

		#region Init/Destroy
		protected override void Awake()
		{
			base.Awake();

			ActionCentral = gameObject.GetOrAddComponent<ActionCentral>();
			_CachedDataHandler = GameData.Get().GetDataHandler<TurretDataHandlerBase>(_TurretDataID);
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

			CombatSceneDelegates.Get().GridOnPowerGridStateChanged += ComputePowerLevel;
			PowerGeneratorManager.Get().UpdatePowerLines(this);
			_NextShotTime = Time.time + _CachedDataHandler._AIData._IdleTimeToEnterCombat.Random();

			// In a multiplayer battle it is part of the loot.
			if (MultiplayerCombatSceneController.Get() != null)
			{
				MultiplayerCombatSceneController.Get().OnLootableEmplacementObjectAdded();
			}
		}

		void OnDestroy()
		{
			CombatSceneDelegates.Get().GridOnPowerGridStateChanged -= ComputePowerLevel;
			RemoveFromGrid();
		}
		#endregion

		void Update()
		{
			this.UpdateSpecialAbilitySelection(CombatSceneController.Get());

			if (!IsAlive() || !HasPower() || IsShocked || Time.time < _NextShotTime)
			{
				return;
			}

			// A taunted turret shoots the soldier that taunted it.
			EffectOverTimeTaunted taunt = ActionCentral.GetActiveAction<EffectOverTimeTaunted>();
			MonoBehaviour target = taunt != null ? taunt.TauntedBy
				: TargetSelector.SelectTarget(this, Team.Friendly, _CachedTurretProperties._DamageOverDistance.MinRange, _CachedTurretProperties.MaxRange);
			if (target == null)
			{
				return;
			}

			target.GetComponent<ActionCentral>().DoAction(new DamageAction(this, target, GetDamageOverDistance(target)));
			_NextShotTime = Time.time + _CachedDataHandler._AIData._IdleTimeToNextShoot.Random();
		}

		#region Functions
		/// <summary>
		/// The turret's level in this combat, which its properties and full health come from.
		/// </summary>
		public void SetLevel(int level)
		{
			_Level = level;
			_CachedTurretProperties = _CachedDataHandler.GetTurretProperties(level);
			_Health.Clear();
			_Health.Initialize(_CachedTurretProperties._Health, OnDestroyed);
		}

		public bool HasPower()
		{
			return PowerLevel >= _CachedTurretProperties._RequiredPowerLevel;
		}

		public void ComputePowerLevel()
		{
			Grid grid = Grid.GetActiveGrid();
			PowerLevel = grid != null ? PowerGeneratorManager.Get().GetPowerLevel(grid.GetClosestCell(transform.position)) : 0;
		}

		public void DestroyTurretImmediate()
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
			Destroy(gameObject);
		}
		#endregion

		#region IDamageReceiver, IDamager, ISpecialAbilityTarget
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
			Debug.Log(TAG + name + " takes " + damage + " damage: " + Health + " of " + MaxHealth + " left");
		}

		public bool IsAlive()
		{
			return _Health.IsAlive;
		}

		public ActionCentral GetActionCentral()
		{
			return ActionCentral;
		}

		public float GetDamageOverDistance(MonoBehaviour target)
		{
			return GetDamageOverDistance(GridUtils.CalcCellDistance(this, target));
		}

		public float GetDamageOverDistance(int distance)
		{
			return _CachedTurretProperties.CalcDamageOverDistance(distance);
		}

		/// <summary>
		/// Abilities aimed at the defenders can be used on a turret that stands.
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
