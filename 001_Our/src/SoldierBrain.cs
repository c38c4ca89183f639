using System.Collections.Generic;
using UnityEngine;
using GameAction = AnimBehaviourBase.Action;

namespace Our
{
	/// <summary>
	/// A soldier's brain: it runs the soldier's animation states (the Animator has no controller of
	/// its own) and hands them the actions given to the soldier, and it chooses what to shoot while
	/// the soldier stands idle.
	/// A state takes an action (it becomes active) or leaves it for the next state; a state leaves
	/// by the trigger it finishes with, or when its clip ends if it has an exit state. Death cuts
	/// any state short. A state's settings come from Resources/SoldierAnimStates/&lt;state&gt; when
	/// that asset exists.
	/// </summary>
	[RequireComponent(typeof(Animator))]
	public class SoldierBrain : MonoBehaviour
	{
		private const string TAG = "SoldierBrain: ";

		private const string _StatesResourcePath = "SoldierAnimStates/";
		private const string _FirstState = "Idle";
		private const string _UnknownTriggerState = "Fire";

		/// <summary>
		/// Orders the player gives the soldier.
		/// </summary>
		public class SoldierImpulses
		{
			private readonly SoldierBrain _Brain;

			public SoldierImpulses(SoldierBrain brain)
			{
				_Brain = brain;
			}

			public void MoveTo(GridCell cell)
			{
				_Brain.EnqueueAction(new SoldierMoveAction(_Brain.Owner.Outer, cell));
			}
		}

		private class StateInfo
		{
			public readonly string _Name;
			public readonly System.Type _BehaviourType;
			public readonly float _ClipLength;
			public readonly string _ExitState;

			public StateInfo(string name, System.Type behaviourType, float clipLength, string exitState)
			{
				_Name = name;
				_BehaviourType = behaviourType;
				_ClipLength = clipLength;
				_ExitState = exitState;
			}
		}

		private static readonly StateInfo[] _StateInfos =
		{
			new StateInfo("Idle", typeof(AnimBehaviourIdle), 1.0f, null),
			new StateInfo("Cover", typeof(AnimBehaviourIdle), 1.0f, null),
			new StateInfo("TranCover", typeof(AnimBehaviourTranCover), 0.3f, "Cover"),
			new StateInfo("Move", typeof(AnimBehaviourMove), 1.0f, null),
			new StateInfo("Jump", typeof(AnimBehaviourJump), 0.5f, "Move"),
			new StateInfo("Shoot", typeof(AnimBehaviourShoot), 1.0f, null),
			new StateInfo("Fire", typeof(AnimBehaviourFire), 0.4f, "Shoot"),
			new StateInfo("Heal", typeof(AnimBehaviourHeal), 1.0f, null),
			new StateInfo("Stun", typeof(AnimBehaviourStun), 1.0f, null),
			new StateInfo("FlyingIdle", typeof(AnimBehaviourFlyingIdle), 1.0f, null),
			new StateInfo("Death", typeof(AnimBehaviourDeath), 1.0f, null),
		};

		private static readonly Dictionary<string, string> _TriggerStates = new Dictionary<string, string>
		{
			{ "TriggerIdle", "Idle" },
			{ "TriggerCover", "TranCover" },
			{ "TriggerMove", "Move" },
			{ "TriggerJump", "Jump" },
			{ "TriggerShoot", "Shoot" },
			{ "TriggerFire", "Fire" },
			{ "TriggerFireStop", "Idle" },
			{ "TriggerAbility", "Fire" },
			{ "TriggerHealing", "Heal" },
			{ "TriggerFinishHealing", "Idle" },
			{ "TriggerStun", "Stun" },
			{ "TriggerFlyingIdle", "FlyingIdle" },
			{ "TriggerDeathNormal", "Death" },
			{ "TriggerDeathCover", "Death" },
		};

		private readonly Dictionary<string, AnimBehaviourBase> _States = new Dictionary<string, AnimBehaviourBase>();
		private readonly List<GameAction> _PendingActions = new List<GameAction>();
		private readonly List<GameAction> _OfferedToCurrent = new List<GameAction>();

		private ActionCentral _ActionCentral;
		private Animator _Animator;
		private AnimBehaviourBase _Current;
		private StateInfo _CurrentInfo;
		private float _StateTime;
		private GameAction _PendingTermination;
		private float _NextActionTime;
		private bool _Pumping;

		#region Properties
		public SoldierBody Owner { get { return GetComponent<SoldierBody>(); } }

		public ActionCentral ActionCentral { get { return _ActionCentral; } }

		public AnimBehaviourBase CurrentAnimBehaviour { get { return _Current; } }

		public SoldierImpulses Impulses { get; private set; }

		public bool IsStunned
		{
			get { return _Current is AnimBehaviourStun || _ActionCentral.GetActiveAction<EffectOverTimeStunned>() != null; }
		}
		#endregion

		#region Init/Destroy
		void Awake()
		{
			_ActionCentral = gameObject.GetOrAddComponent<ActionCentral>();
			_ActionCentral._OnActionReceived += OnActionReceived;
			_Animator = GetComponentInChildren<Animator>();
			Impulses = new SoldierImpulses(this);

			foreach (StateInfo info in _StateInfos)
			{
				AnimBehaviourBase template = Resources.Load<AnimBehaviourBase>(_StatesResourcePath + info._Name);
				_States[info._Name] = template != null ? Instantiate(template) : (AnimBehaviourBase)ScriptableObject.CreateInstance(info._BehaviourType);
			}
		}

		void Start()
		{
			EnterState(_FirstState);
		}

		void OnDestroy()
		{
			if (_ActionCentral != null)
			{
				_ActionCentral._OnActionReceived -= OnActionReceived;
			}

			foreach (AnimBehaviourBase state in _States.Values)
			{
				Destroy(state);
			}
		}
		#endregion

		void Update()
		{
			if (_Current == null)
			{
				return;
			}

			Think();

			_StateTime += Time.deltaTime;

			if (_CurrentInfo._ExitState != null && _StateTime >= _CurrentInfo._ClipLength && !_Current.IsFinished)
			{
				EnterState(_CurrentInfo._ExitState);
			}
			else
			{
				_Animator.Play(_CurrentInfo._Name, 0, _StateTime / _CurrentInfo._ClipLength);
				_Current.OnStateUpdate(_Animator, _Animator.GetCurrentAnimatorStateInfo(0), 0);
			}

			Pump();
		}

		#region Functions
		public void EnqueueAction(GameAction action)
		{
			_ActionCentral.DoAction(action);
		}

		/// <summary>
		/// Standing idle for the idle time of its data, the soldier shoots at the closest target in its
		/// range.
		/// </summary>
		private void Think()
		{
			Soldier soldier = Owner.Outer;

			if (soldier.IsDead() || !(_Current is AnimBehaviourIdle) || _Current.IsFinished || _PendingActions.Count > 0 || Time.time < _NextActionTime
				|| _ActionCentral.GetActiveAction<SoldierMoveAction>() != null || _ActionCentral.GetActiveAction<SoldierShootAction>() != null)
			{
				return;
			}

			SoldierDataHandlerBase.SoldierProperties properties = soldier.SoldierDataHandler.CurrentSoldierProperties;
			Team targetTeam = soldier.Team == Team.Friendly ? Team.Enemy : Team.Friendly;
			MonoBehaviour target = TargetSelector.SelectTarget(soldier, targetTeam, properties._DamageOverDistance.MinRange, properties.MaxRange);

			if (target != null)
			{
				EnqueueAction(new SoldierShootAction(soldier, target));
			}
		}

		private void OnActionReceived(GameAction action)
		{
			if (_Current is AnimBehaviourDeath || _PendingTermination != null)
			{
				return;
			}

			if (action is SoldierDeathAction)
			{
				_PendingActions.Clear();
				_PendingTermination = action;
			}
			else
			{
				_PendingActions.Add(action);
			}

			Pump();
		}

		/// <summary>
		/// Moves the states on until nothing is left to do now: a pending death, a finished state, a
		/// trigger set on the animator, then one action at a time for the current state.
		/// </summary>
		private void Pump()
		{
			// Actions given while pumping are picked up by the running pump.
			if (_Pumping || _Current == null)
			{
				return;
			}

			_Pumping = true;

			for (int step = 0; step < 64; step++)
			{
				if (_PendingTermination != null)
				{
					string trigger = _Current.OnTerminateAction(_PendingTermination);
					if (trigger != null)
					{
						_PendingTermination = null;
						EnterState(StateForTrigger(trigger));
						continue;
					}
				}

				if (_Current.IsFinished)
				{
					EnterState(StateForTrigger(_Current.FinishTrigger));
					continue;
				}

				if (FollowSetTrigger() || DeliverNextAction())
				{
					continue;
				}

				break;
			}

			_Pumping = false;
		}

		private bool FollowSetTrigger()
		{
			foreach (KeyValuePair<string, string> entry in _TriggerStates)
			{
				if (_Animator.GetBool(entry.Key))
				{
					_Animator.ResetTrigger(entry.Key);

					if (entry.Value != _CurrentInfo._Name)
					{
						EnterState(entry.Value);
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Offers the current state the next action it has not seen; false when there is none.
		/// </summary>
		private bool DeliverNextAction()
		{
			_PendingActions.RemoveAll(a => a.IsDone);

			if (_Current.IsFinished && _Current.IgnoreActionsWhenFinished)
			{
				return false;
			}

			foreach (GameAction action in _PendingActions)
			{
				if (_OfferedToCurrent.Contains(action))
				{
					continue;
				}

				_OfferedToCurrent.Add(action);

				if (_Current.OnAction(action))
				{
					_PendingActions.Remove(action);
					action.Activate(this);
				}

				return true;
			}

			return false;
		}

		private static string StateForTrigger(string trigger)
		{
			string state;
			return trigger != null && _TriggerStates.TryGetValue(trigger, out state) ? state : _UnknownTriggerState;
		}

		/// <summary>
		/// As the Animator does, the new state is entered before the old one exits. Entering the fire
		/// state fires the shot of the active shoot order (the fire clip's event); entering idle
		/// starts the idle time before the next shot.
		/// </summary>
		private void EnterState(string stateName)
		{
			AnimBehaviourBase previous = _Current;

			_Current = _States[stateName];
			_CurrentInfo = System.Array.Find(_StateInfos, s => s._Name == stateName);
			_StateTime = 0.0f;
			_OfferedToCurrent.Clear();

			if (_Current is AnimBehaviourIdle)
			{
				SoldierDataHandlerBase.AIData ai = Owner.Outer.SoldierDataHandler._AIData;
				_NextActionTime = Time.time + Random.Range(ai._MinTimeInIdleAfterEnteringIdle, ai._MaxTimeInIdleAfterEnteringIdle);
			}

			_Animator.Play(stateName, 0, 0.0f);
			AnimatorStateInfo stateInfo = _Animator.GetCurrentAnimatorStateInfo(0);

			_Current.OnStateEnter(_Animator, stateInfo, 0);

			if (previous != null)
			{
				previous.OnStateExit(_Animator, stateInfo, 0);
			}

			if (_Current is AnimBehaviourFire)
			{
				SoldierShootAction shootAction = _ActionCentral.GetActiveAction<SoldierShootAction>();
				if (shootAction != null)
				{
					shootAction.Fire();
				}
			}
		}
		#endregion
	}
}
