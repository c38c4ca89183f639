/*
 * Grid-placed cover with health, armor and child cover points where soldiers sit. Awake caches the
 * cover's game data, fills health to the data's maximum, collects the cover points and ensures an
 * ActionCentral. Start subscribes to the grid's cover added and removed events, and OnDestroy
 * unsubscribes. The handlers report soldiers of the matching team standing on cover-point cells as
 * entering or leaving cover. Damage lowers clamped health, and reaching zero sends analytics and
 * hands the cover to the cover manager for destruction.
 */
using UnityEngine;
using System.Collections.Generic;
using Quanolix.Utility;

namespace Our
{
	[RequireComponent(typeof(DamageHandlerComponent))]
	public class Cover : GridPlaceableObject, IDamageReceiver, IDamager, ISpecialAbilityTarget
	{
		[SerializeField]
		protected bool _Invulnerable;
		[SerializeField]
		protected bool _OverrideArmorValue;
		[SerializeField]
		[Tooltip("Currently accepted value is 0-10")]
		protected float _ArmorOverride; // Used only if _OverrideArmorValue is true.
		private float _Health;
		[SerializeField]
		protected GUIObjectData _GUIData;
		[HideInInspector]
		public CoverPoint[] CoverPoints;
		protected CoverState State = CoverState.Spawned;

		[GameDataBinder(typeof(CoverDataHandlerBase)), SerializeField]
		protected string _CoverDataID;
		/// <summary>
		/// Filled in Awake; MaxHealth and the non-overridden armor coefficient read it, so they
		/// need Awake to have run.
		/// </summary>
		private CoverDataHandlerBase _CachedCoverData;

		/// <summary>
		/// Footprint in grid cells, returned by GetGridSizeX/GetGridSizeY.
		/// </summary>
		public int GridSizeX = 3;
		public int GridSizeY = 3;

		public enum CoverState
		{
			Spawned,
			Rotated,
			Placed,
			PlacedActive,
			Destroyed
		};

		public float MaxHealth{
			get { return _CachedCoverData.GetMaxHealth; }
		}

		public bool Invulnerable{
			get { return _Invulnerable; }
		}

		public float ArmorOverride{
			get { return _ArmorOverride; }
		}

		public float Health{
			get{ return _Health; }
			protected set { _Health = value; }
		}

		public GUIObjectData GUIData {
			get { return _GUIData; }
		}
		
		public float ArmorCoefficient {
			get { return GetArmorCoefficient(); }
		}

		public bool IsTargetableByActiveAbility{ get; set;}

		public ActionCentral ActionCentral{ get; private set; }

		/// <summary>
		/// Looks the handler up on every call; Awake stores the result and TakeRawDamage uses it
		/// again for analytics.
		/// </summary>
		public CoverDataHandlerBase GetCoverGameData{
			get { return GameData.Get().GetDataHandler<CoverDataHandlerBase>(_CoverDataID); }
		}

		protected override void Awake ()
		{
			base.Awake();
			_CachedCoverData = GetCoverGameData;

			// Set health to max...
			_Health = MaxHealth;
			CoverPoints = GetComponentsInChildren<CoverPoint>();
			ActionCentral = gameObject.GetOrAddComponent<ActionCentral>();
		}

		protected override void Start ()
		{
			base.Start();

			// These events fire for every cover, so both handlers return unless the argument is
			// this instance.
			CombatSceneDelegates.Get().GridOnCoverAdded += GridOnCoverAdded;
			CombatSceneDelegates.Get().GridOnCoverRemoved += GridOnCoverRemoved;
		}

		public void SetState(CoverState state)
		{
			State = state;
		}

		public CoverState GetState()
		{
			return State;
		}

		/// <summary>
		/// Team filter first, then the nearest point by squared distance; ties keep the earlier
		/// point, and no match returns null.
		/// </summary>
		public CoverPoint GetClosestEmptyCoverPoint(Team team, Vector3 position)
		{
			List<CoverPoint> emptyPoints = GetEmptyCoverPoints(team);

			CoverPoint closest = null;
			float minSqrDist = float.MaxValue;

			foreach (CoverPoint emptyPoint in emptyPoints)
			{
				Vector3 d = position - emptyPoint.transform.position;
				float sqrDist = d.sqrMagnitude;
				if (sqrDist < minSqrDist)
				{
					minSqrDist = sqrDist;
					closest = emptyPoint;
				}
			}

			return closest;
		}

		public List<CoverPoint> GetEmptyCoverPoints (Team team)
		{
			var emptyCoverPoints = new List<CoverPoint>();

			foreach (CoverPoint point in CoverPoints)
			{
				if (point.Occupier == null)
				{
					// Neutral accepts any empty point regardless of which way it faces.
					if (team == Team.Neutral)
					{
						emptyCoverPoints.Add(point);
					}
					else if (team == Team.Friendly && IsFriendlyCoverPoint(point))
					{
						emptyCoverPoints.Add(point);
					}
					else if (team == Team.Enemy && IsEnemyCoverPoint(point))
					{
						emptyCoverPoints.Add(point);
					}
				}
			}

			return emptyCoverPoints;
		}

		public bool IsFriendlyCoverPoint (CoverPoint coverPoint)
		{
			// For unit vectors, a dot product above 0.9 means the point's local right axis is
			// within about 25.8° of the direction; a point can match neither side.
			return Vector3.Dot(coverPoint.transform.rotation * Vector3.right, Globals.FriendlyCoverDirection) > 0.9f;
		}

		public bool IsEnemyCoverPoint (CoverPoint coverPoint)
		{
			return Vector3.Dot(coverPoint.transform.rotation * Vector3.right, Globals.EnemyCoverDirection) > 0.9f;
		}

		public bool IsDestroyed()
		{
			return _Health <= 0.0f;
		}

		public bool CanBeTargetedBy (SpecialAbilityBase specialAbility)
		{
			// Destroyed covers are never targetable. Team-specific abilities also need at least
			// one soldier of that team on a cover point.
			bool result = specialAbility.TargetCover && !IsDestroyed();

			// If the active ability is soldier-targeting and this cover has no soldiers, do not enable it.
			if (result && specialAbility.TargetTeam != Team.Neutral)
			{
				var soldiers = GetSoldiers(specialAbility.TargetTeam);
				result = soldiers.Count > 0;
			}

			return result;
		}

		private void OnDestroy()
		{
			// During app shutdown it returns early, skipping both grid removal and event
			// unsubscription.
			if (App.IsShuttingDown)
				return;

			GridUtils.RemoveCover(this);

			CombatSceneDelegates.Get().GridOnCoverAdded -= GridOnCoverAdded;
			CombatSceneDelegates.Get().GridOnCoverRemoved -= GridOnCoverRemoved;
		}

		/// <summary>
		/// Unlike the team overload, this checks IsOccupied and ignores facing; the strict
		/// comparison keeps the first of equally close points.
		/// </summary>
		public CoverPoint GetClosestEmptyCoverPoint(Vector3 position)
		{
			float minSqrDist = float.MaxValue;
			CoverPoint emptyPoint = null;

			// Find closest cover point value.
			foreach (CoverPoint point in CoverPoints)
			{
				if (!point.IsOccupied())
				{
					float sqrDist = Vector3.SqrMagnitude(point.transform.position - position);
					if (minSqrDist > sqrDist)
					{
						minSqrDist = sqrDist;
						emptyPoint = point;
					}
				}
			}

			return emptyPoint;
		}

		/// <summary>
		/// First free point in child order, or null when all are taken.
		/// </summary>
		public CoverPoint GetEmptyCoverPoint()
		{
			foreach (CoverPoint entry in CoverPoints)
			{
				if (!entry.IsOccupied())
					return entry;
			}

			return null;
		}

		public List<Soldier> GetSoldiers(Team team)
		{
			var result = new List<Soldier>();

			for (int i = 0; i < CoverPoints.Length; i++)
			{
				if (!CoverPoints[i].IsOccupied())
					continue;

				if (CoverPoints[i].Occupier.Team == team)
				{
					result.Add(CoverPoints[i].Occupier);
				}
			}

			return result;
		}

		/// <summary>
		/// Example: max 100, health 80, adding 50 gives 100. A destroyed cover is not revived.
		/// </summary>
		public void AddHealth(float health)
		{
			if (!IsAlive())
				return;

			Health = Mathf.Min(MaxHealth, Health + health);
		}

		/// <summary>
		/// Raises the grid on cover added event.
		/// </summary>
		/// <param name="cover">Cover.</param>
		private void GridOnCoverAdded(Cover cover)
		{
			// NOTE: Check if this cover was added by GridSnapper to a grid and inform
			// soldiers on the area of this cover.

			if (cover != this)
			{
				return;
			}

			foreach (CoverPoint coverPoint in cover.CoverPoints)
			{
				if (coverPoint.CurrentCell != null &&
					coverPoint.CurrentCell.HasSoldier())
				{
					Soldier soldier = coverPoint.CurrentCell.SoldierLayer.GetActiveOccupier();

					// A soldier on the cell of a point facing the other team does not count as
					// entering this cover.
					if (soldier.Team != coverPoint.Team)
					{
						continue;
					}

					CombatSceneDelegates.Get().SoldierOnEnterCover(soldier, cover, coverPoint);
				}
			}
		}

		protected virtual float GetArmorCoefficient()
		{
			if (_OverrideArmorValue)
				return CoverDataHandlerBase.ComputeArmorCoefficient(_ArmorOverride);
			
			return _CachedCoverData.GetArmorCoefficient;
		}

		/// <summary>
		/// Raises the grid on cover removed event.
		/// </summary>
		/// <param name="cover">Cover.</param>
		private void GridOnCoverRemoved(Cover cover)
		{
			if (cover != this)
				return;

			foreach (CoverPoint coverPoint in cover.CoverPoints)
			{
				if (coverPoint.CurrentCell != null &&
					coverPoint.CurrentCell.HasSoldier())
				{
					Soldier soldier = coverPoint.CurrentCell.SoldierLayer.GetActiveOccupier();
					
					if (soldier.Team != coverPoint.Team)
					{
						continue;
					}

					CombatSceneDelegates.Get().SoldierOnLeaveCover(soldier, cover, coverPoint);
				}
			}
		}

		public void SetInvulnerable(bool invulnerable)
		{
			_Invulnerable = invulnerable;
		}

		/// <summary>
		/// Takes a fraction of MaxHealth, e.g. 0.5 gives half; the result is not clamped and does
		/// not trigger destruction.
		/// </summary>
		public void SetHealthRelative(float health)
		{
			_Health = MaxHealth * health;
		}

		public ActionCentral GetActionCentral()
		{
			return ActionCentral;
		}

		/// <summary>
		/// Example: health 30, damage 50 clamps to 0 and starts destruction. Destroyed or
		/// invulnerable covers ignore the call, and negative damage heals up to MaxHealth.
		/// </summary>
		public void TakeRawDamage(float damage)
		{
			if (IsDestroyed())
				return;

			if (Invulnerable)
				return;

			_Health = Mathf.Clamp(_Health - damage, 0.0f, MaxHealth);

			if (_Health <= 0.0f)
			{
				AnalyticsEventSender.Get().SendCoverDestroyed(GetCoverGameData.GameDataTypeID);
				GameObjectManager<Cover, CoverManager>.Get().DestroyCover(this);
			}
		}

		/// <summary>
		/// Returns the requested amount unchanged, even when TakeRawDamage ignored it.
		/// </summary>
		public float TakeDamage(float damage)
		{
			TakeRawDamage(damage);
            return damage;
		}

		public void ShowDamage(float damage)
		{
			if (damage <= 0.0f || IsDestroyed())
				return;
		}
		
		/// <summary>
		/// Cover deals no damage; both overloads return zero.
		/// </summary>
		public float GetDamageOverDistance(MonoBehaviour target)
		{
			return 0.0f;
		}
		
		public float GetDamageOverDistance(int distance)
		{
			return 0.0f;
		}

		public bool IsAlive()
		{
			return _Health > 0;
		}

		public override bool CheckPlacement (GridCell cell)
		{
			return GridCell.DefaultCheckPlacement(cell);
		}

		/// <summary>
		/// Blocks the cells it occupies as an obstacle but reports no grid collision.
		/// </summary>
		public override bool IsGridObstacle ()
		{
			return true;
		}
		
		public override bool IsGridCollision()
		{
			return false;
		}

		public override int GetGridSizeX ()
		{
			return GridSizeX;
		}

		public override int GetGridSizeY ()
		{
			return GridSizeY;
		}

		/// <summary>
		/// Explicit interface member that forwards to the component's own transform.
		/// </summary>
		Transform ISpecialAbilityTarget.transform {
			get { return transform; }
		}
	}
}
