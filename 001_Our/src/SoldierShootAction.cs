using UnityEngine;

namespace Our
{
	/// <summary>
	/// The order to fire one shot at a target: the shoot state turns the soldier to the target, the
	/// fire state deals the damage. Ends by itself once the target is gone.
	/// </summary>
	public class SoldierShootAction : AnimBehaviourBase.Action
	{
		private readonly Soldier _Shooter;
		private readonly MonoBehaviour _Target;
		private readonly Transform _TargetTransform;

		public int ShotsFired { get; set; }

		public Transform ShootTransformTarget { get { return _TargetTransform; } }

		public MonoBehaviour Target { get { return _Target; } }

		public SoldierShootAction(Soldier shooter, MonoBehaviour target)
			: base(shooter)
		{
			_Shooter = shooter;
			_Target = target;
			_TargetTransform = target.transform;
		}

		public bool IsTargetAlive()
		{
			IDamageReceiver receiver = _Target as IDamageReceiver;
			return _Target != null && (receiver == null || receiver.IsAlive());
		}

		/// <summary>
		/// Deals the shot's damage: the shooter's damage at the distance in cells.
		/// </summary>
		public void Fire()
		{
			if (!IsTargetAlive() || _Shooter == null)
			{
				return;
			}

			ActionCentral targetCentral = _Target.GetComponent<ActionCentral>();
			if (targetCentral != null)
			{
				targetCentral.DoAction(new DamageAction(_Shooter, _Target, _Shooter.GetDamageOverDistance(_Target)));
			}
		}

		public override void Update()
		{
			if (!IsTargetAlive())
			{
				Finish(this);
			}
		}
	}
}
