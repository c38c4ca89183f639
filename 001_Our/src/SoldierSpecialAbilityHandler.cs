using UnityEngine;

namespace Our
{
	/// <summary>
	/// A soldier's special ability; while the player aims it, it is the combat scene's active
	/// special ability, and the targets it can be used on mark themselves. Using it orders the
	/// soldier to play it and starts its cooldown; it is enabled again when the cooldown runs out.
	/// </summary>
	public class SoldierSpecialAbilityHandler : MonoBehaviour
	{
		public delegate void OnSpecialAbilityEnabledDelegate(SoldierSpecialAbilityHandler ability, bool enabled);

		private const string TAG = "SoldierSpecialAbilityHandler: ";

		[SerializeField]
		private SpecialAbilityBase _SpecialAbility = new SpecialAbilityBase();

		public event OnSpecialAbilityEnabledDelegate _OnSpecialAbilityEnabled;

		private float _CurrentCooldown;

		public SpecialAbilityBase SpecialAbility { get { return _SpecialAbility; } }

		public Soldier Soldier { get { return GetComponentInParent<Soldier>(); } }

		/// <summary>
		/// Seconds left until the ability can be used again.
		/// </summary>
		public float CurrentCooldown { get { return _CurrentCooldown; } }

		private void Start()
		{
			_SpecialAbility.Initialize(Soldier.SoldierDataHandler.CurrentSpecialAbilityData);
		}

		private void Update()
		{
			if (_CurrentCooldown <= 0.0f)
			{
				return;
			}

			_CurrentCooldown = Mathf.Max(0.0f, _CurrentCooldown - Time.deltaTime);
			if (_CurrentCooldown == 0.0f && _OnSpecialAbilityEnabled != null)
			{
				_OnSpecialAbilityEnabled(this, true);
			}
		}

		/// <summary>
		/// Makes this the ability the player aims, when the soldier can act and the cooldown is over.
		/// </summary>
		public void ActivateTargetSelection()
		{
			if (_CurrentCooldown > 0.0f || !Soldier.IsInteractable())
			{
				return;
			}

			CombatSceneController.Get().ActiveSpecialAbility = this;
		}

		/// <summary>
		/// Uses the aimed ability on a target it can be used on: the soldier plays it, the aiming
		/// ends and the cooldown starts.
		/// </summary>
		public void UseSpecialAbility(ISpecialAbilityTarget target)
		{
			if (target == null || _CurrentCooldown > 0.0f || !target.CanBeTargetedBy(_SpecialAbility))
			{
				return;
			}

			Soldier soldier = Soldier;
			soldier.Body.Brain.EnqueueAction(new SoldierSpecialAbilityAction(soldier, _SpecialAbility.SpecialAbilityTrigger));

			CombatSceneController controller = CombatSceneController.Get();
			if (controller.ActiveSpecialAbility == this)
			{
				controller.ActiveSpecialAbility = null;
			}

			_CurrentCooldown = _SpecialAbility.Cooldown;
			if (_CurrentCooldown > 0.0f && _OnSpecialAbilityEnabled != null)
			{
				_OnSpecialAbilityEnabled(this, false);
			}
		}
	}
}
