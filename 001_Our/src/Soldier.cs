using UnityEngine;

namespace Our
{
	/// <summary>
	/// A soldier in combat: its side, health and damage from its data handler, the cell it stands on
	/// and the cover point it holds. Its body carries the brain that acts for it; its collider is what
	/// the pointer picks.
	/// </summary>
	[RequireComponent(typeof(BoxCollider))]
	[RequireComponent(typeof(DamageHandlerComponent))]
	[RequireComponent(typeof(SoldierBody))]
	public class Soldier : MonoBehaviour, IDamageReceiver, IDamager, ISpecialAbilityTarget
	{
		private const string TAG = "Soldier: ";

		[SerializeField]
		private Team _Team = Team.Friendly;

		[GameDataBinder(typeof(SoldierDataHandlerBase)), SerializeField]
		private string _SoldierDataID;

		[SerializeField]
		private GUIObjectData _GUIData;

		private SoldierDataHandlerBase _SoldierDataHandler;
		private readonly Health _Health = new Health();
		private GridCell _CurrentCell;

		#region Properties
		public Team Team
		{
			get { return _Team; }
			set { _Team = value; }
		}

		public SoldierDataHandlerBase SoldierDataHandler
		{
			get
			{
				if (_SoldierDataHandler == null)
				{
					_SoldierDataHandler = GameData.Get().GetDataHandler<SoldierDataHandlerBase>(_SoldierDataID);
				}
				return _SoldierDataHandler;
			}
		}

		public GUIObjectData GUIData { get { return _GUIData; } }

		public SoldierBody Body { get { return GetComponent<SoldierBody>(); } }

		public ActionCentral ActionCentral { get; private set; }

		/// <summary>
		/// The cover point the soldier holds, or null in the open.
		/// </summary>
		public CoverPoint DestinationCoverPoint { get; set; }

		public bool IsTargetableByActiveAbility { get; set; }

		public float Health { get { return _Health.Value; } }

		public float MaxHealth { get { return _Health.MaxValue; } }

		public GridCell CurrentCell { get { return _CurrentCell; } }
		#endregion

		#region Init/Destroy
		void Awake()
		{
			ActionCentral = gameObject.GetOrAddComponent<ActionCentral>();
			_Health.Initialize(SoldierDataHandler.CurrentSoldierProperties._Health, OnHealthDepleted);
		}

		void Start()
		{
			UpdateCurrentCell();
		}

		void OnDestroy()
		{
			LeaveCurrentCell();

			if (SoldierManager.Get() != null)
			{
				SoldierManager.Get().Unregister(this);
			}
		}
		#endregion

		void Update()
		{
			if (IsAlive())
			{
				UpdateCurrentCell();
			}

			ISpecialAbilityTargetExtensions.UpdateSpecialAbilitySelection(this, CombatSceneController.Get());
		}

		#region Functions
		/// <summary>
		/// Follows the soldier on the grid: it stands on the cell under it, leaves a cover point it
		/// walked away from and takes cover at a free point of its side on the cell it reaches.
		/// </summary>
		private void UpdateCurrentCell()
		{
			Grid grid = Grid.GetActiveGrid();
			GridCell cell = grid != null ? grid.GetClosestCell(transform.position) : null;

			if (cell == _CurrentCell)
			{
				return;
			}

			LeaveCurrentCell();
			_CurrentCell = cell;

			if (cell == null)
			{
				return;
			}

			cell.SoldierLayer.AddOccupier(this);

			CoverManager coverManager = CoverManager.Get();
			if (coverManager == null)
			{
				return;
			}

			foreach (Cover cover in coverManager.AllCovers)
			{
				foreach (CoverPoint point in cover.CoverPoints)
				{
					if (point.CurrentCell == cell && point.Team == Team && !point.IsOccupied())
					{
						CombatSceneDelegates.Get().SoldierOnEnterCover(this, cover, point);
						return;
					}
				}
			}
		}

		private void LeaveCurrentCell()
		{
			if (DestinationCoverPoint != null)
			{
				CombatSceneDelegates.Get().SoldierOnLeaveCover(this, DestinationCoverPoint.Cover, DestinationCoverPoint);
			}

			if (_CurrentCell != null)
			{
				_CurrentCell.SoldierLayer.RemoveOccupier(this);
				_CurrentCell = null;
			}
		}

		public Cover GetCurrentCover()
		{
			return DestinationCoverPoint != null ? DestinationCoverPoint.Cover : null;
		}

		public void AddHealth(float health)
		{
			if (IsAlive())
			{
				_Health.AddHealth(health);
			}
		}

		/// <summary>
		/// The share of its speed the soldier walks at: 1, less on a mud trap.
		/// </summary>
		public float GetSlowdownCoefficient()
		{
			float coefficient = 1.0f;

			if (_CurrentCell != null)
			{
				foreach (TrapBase trap in _CurrentCell.TrapLayer.Occupiers)
				{
					TrapMudDataHandler.TrapMudProperties mud = trap.CachedTrapProperties as TrapMudDataHandler.TrapMudProperties;
					if (mud != null)
					{
						coefficient *= mud._SpeedModificator;
					}
				}
			}

			return coefficient;
		}

		public bool IsAlive()
		{
			return _Health.IsAlive;
		}

		public bool IsDead()
		{
			return !_Health.IsAlive;
		}

		/// <summary>
		/// Whether the player can give the soldier orders.
		/// </summary>
		public bool IsInteractable()
		{
			return IsAlive() && _Team == Team.Friendly && !Body.Brain.IsStunned;
		}

		private void OnHealthDepleted()
		{
			LeaveCurrentCell();
			ActionCentral.DoAction(new SoldierDeathAction(this));

			if (_Team == Team.Friendly)
			{
				SoldierDataHandler.OnSoldierInjured();

				if (CombatSceneController.Get() != null)
				{
					CombatSceneController.Get()._SoldiersKilled++;
				}
			}
		}
		#endregion

		#region IDamageReceiver, IDamager, ISpecialAbilityTarget
		/// <summary>
		/// Armour takes its share of the damage, a cover held its own share; a soldier on the move
		/// takes the damage scaled by its data's factor for walking.
		/// </summary>
		public float TakeDamage(float damage)
		{
			SoldierDataHandlerBase.SoldierProperties properties = SoldierDataHandler.CurrentSoldierProperties;
			float taken = damage * properties.ArmorCoefficient;

			Cover cover = GetCurrentCover();
			if (cover != null)
			{
				taken *= cover.ArmorCoefficient;
			}

			SoldierMoveAction move = ActionCentral.GetActiveAction<SoldierMoveAction>();
			if (move != null && move.BlendWeight > 0.0f)
			{
				taken *= properties._DamageTakenWhileMoving;
			}

			TakeRawDamage(taken);
			return damage;
		}

		public void TakeRawDamage(float damage)
		{
			_Health.TakeHealth(damage);
		}

		public void ShowDamage(float damage)
		{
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
			return SoldierDataHandler.CurrentSoldierProperties.CalcDamageOverDistance(distance);
		}

		public bool CanBeTargetedBy(SpecialAbilityBase specialAbility)
		{
			return IsAlive() && specialAbility.TargetTeam == _Team;
		}
		#endregion
	}
}
