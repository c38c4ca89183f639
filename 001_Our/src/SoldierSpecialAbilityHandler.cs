using System.Collections.Generic;
using UnityEngine;

namespace Our
{
	/// <summary>
	/// A soldier's special ability; while the player aims it, it is the combat scene's active
	/// special ability, and the targets it can be used on mark themselves. Using it orders the
	/// soldier to play it and starts its cooldown; it is enabled again when the cooldown runs out.
	/// The ability's clip then sends Animator_UseSpecialAbility, which applies the ability to its
	/// target as the soldier's current special ability data says.
	/// </summary>
	public class SoldierSpecialAbilityHandler : MonoBehaviour
	{
		public delegate void OnSpecialAbilityEnabledDelegate(SoldierSpecialAbilityHandler ability, bool enabled);

		private const string TAG = "SoldierSpecialAbilityHandler: ";

		[SerializeField]
		private SpecialAbilityBase _SpecialAbility = new SpecialAbilityBase();

		public event OnSpecialAbilityEnabledDelegate _OnSpecialAbilityEnabled;

		private float _CurrentCooldown;

		private ISpecialAbilityTarget _Target;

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
			_Target = target;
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

		/// <summary>
		/// The ability clip's animation event: the ability takes effect on the target it was used
		/// on (the grenade's damage on it and its splash damage around it, the burst's damage, the
		/// static shock, the taunt or the coffee shock for their duration), and the soldier's
		/// ability order is done.
		/// </summary>
		public void Animator_UseSpecialAbility()
		{
			Soldier soldier = Soldier;
			SoldierDataHandlerBase.SpecialAbilityDataBase data = soldier.SoldierDataHandler.CurrentSpecialAbilityData;
			MonoBehaviour target = _Target as MonoBehaviour;

			if (target != null)
			{
				List<DamageAction> damage = new List<DamageAction>();

				if (data is SpecialAbilityExplosiveGrenadeData)
				{
					SpecialAbilityExplosiveGrenadeData grenade = (SpecialAbilityExplosiveGrenadeData)data;
					damage = DamageAction.ShortRangedExplosion(soldier, target.transform.position, grenade._Damage, grenade._SplashDamage);
				}
				else if (data is SpecialAbilityBurstFireData)
				{
					damage.Add(new DamageAction(soldier, target, ((SpecialAbilityBurstFireData)data)._Damage));
				}
				else if (data is SpecialAbilityStaticShockData)
				{
					_Target.ActionCentral.DoAction(EffectOverTimeStaticShock.Create(((SpecialAbilityStaticShockData)data)._Duration, _Target, null));
				}
				else if (data is SpecialAbilityTauntAbilityData)
				{
					_Target.ActionCentral.DoAction(EffectOverTimeTaunted.Create(((SpecialAbilityTauntAbilityData)data)._Duration, _Target, soldier, null));
				}
				else if (data is SpecialAbilityCoffeeShockData)
				{
					_Target.ActionCentral.DoAction(EffectOverTimeCoffeeShock.Create(((SpecialAbilityCoffeeShockData)data)._Duration, _Target, null));
				}

				foreach (DamageAction action in damage)
				{
					action.GetTarget().GetComponent<ActionCentral>().DoAction(action);
				}

				Debug.Log(TAG + soldier.name + " used its special ability on " + target.name);
			}

			_Target = null;
			soldier.ActionCentral.FinishActiveAction<SoldierSpecialAbilityAction>(this);
		}
	}
}
