using UnityEngine;

namespace Our
{
	/// <summary>
	/// The order to walk to a grid cell. The soldier walks while the move state blends it in, at its
	/// movement speed scaled by what slows it down; on arrival it gives itself the idle order, and
	/// the move state finishes this action on leaving.
	/// </summary>
	public class SoldierMoveAction : AnimBehaviourBase.Action
	{
		private readonly Soldier _Soldier;
		private readonly GridCell _Destination;
		private bool _Arrived;

		/// <summary>
		/// Share of the walk the move state plays (0 before it starts).
		/// </summary>
		public float BlendWeight { get; set; }

		public bool Jump { get; set; }

		public bool TriggerJump { get; set; }

		public float JumpProgress { get; set; }

		public float SpeedScale { get { return _Soldier.GetSlowdownCoefficient(); } }

		/// <summary>
		/// 1 while walking slowed down (through mud), else 0.
		/// </summary>
		public float MudWalk { get { return SpeedScale < 1.0f ? 1.0f : 0.0f; } }

		public GridCell Destination { get { return _Destination; } }

		public SoldierMoveAction(Soldier soldier, GridCell destination)
			: base(soldier)
		{
			_Soldier = soldier;
			_Destination = destination;
		}

		/// <summary>
		/// A new walk replaces the one under way.
		/// </summary>
		public override void Activate(object activator)
		{
			var moves = new System.Collections.Generic.List<SoldierMoveAction>();
			Receiver.GetActiveActions(moves);
			moves.ForEach(m => m.Finish(this));

			base.Activate(activator);
		}

		public override void Update()
		{
			if (_Soldier == null || _Soldier.IsDead())
			{
				Finish(this);
				return;
			}

			if (_Arrived)
			{
				return;
			}

			Transform soldierTransform = _Soldier.transform;
			Vector3 target = _Destination.GetWorldPos();
			target.y = soldierTransform.position.y;

			Vector3 toTarget = target - soldierTransform.position;
			float step = _Soldier.SoldierDataHandler.CurrentSoldierProperties._MovementSpeed * SpeedScale * BlendWeight * Time.deltaTime;

			if (toTarget.magnitude <= step)
			{
				soldierTransform.position = target;
				_Arrived = true;
				_Soldier.ActionCentral.DoAction(new SoldierIdleAction(_Soldier));
			}
			else if (step > 0.0f)
			{
				soldierTransform.rotation = Rotation.FromDirYaw(toTarget).ToQuaternion();
				soldierTransform.position += toTarget.normalized * step;
			}
		}
	}
}
