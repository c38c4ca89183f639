using UnityEngine;

/// <summary>
/// Base of a unit's animation-state behaviours. The unit's controller (its SoldierBrain) enters a
/// state through OnStateEnter, updates it every frame and hands it the orders (actions) that reach
/// the unit's ActionCentral. A state leaves itself with Finish(trigger); the controller then enters
/// the state that trigger leads to.
/// </summary>
public abstract class AnimBehaviourBase : StateMachineBehaviour
{
	#region Nested types

	/// <summary>
	/// An order or effect given to a unit through its ActionCentral: move, shoot, damage, an effect
	/// over time, the mission end, ... It is active from the moment it is taken (at once when it
	/// activates itself, else when a state of the receiving unit takes it) until it is finished.
	/// Declared here, so the states name it plainly beside System.Action.
	/// </summary>
	public abstract class Action
	{
		private readonly MonoBehaviour _Creator;
		private bool _Active;
		private bool _Done;
		private Our.ActionCentral _Receiver;

		/// <summary>
		/// Set by actions that start at once on receipt, without a state taking them.
		/// </summary>
		protected bool _AutoActivate;

		protected Action(MonoBehaviour creator)
		{
			_Creator = creator;
		}

		/// <summary>
		/// What gave the order (a soldier, a turret, a trap, an ability), or null.
		/// </summary>
		public MonoBehaviour Creator { get { return _Creator; } }

		public bool Active { get { return _Active; } }

		/// <summary>
		/// True once finished; a finished action is never active again.
		/// </summary>
		public bool IsDone { get { return _Done; } }

		public Our.ActionCentral Receiver { get { return _Receiver; } }

		/// <summary>
		/// Called by the ActionCentral the action was given to; tells the central's listeners.
		/// </summary>
		public virtual void OnReceived(Our.ActionCentral receiver)
		{
			_Receiver = receiver;

			if (_AutoActivate)
			{
				Activate(receiver);
			}

			receiver.OnActionReceived(this);
		}

		public virtual void Activate(object activator)
		{
			if (!_Done)
			{
				_Active = true;
			}
		}

		/// <summary>
		/// Runs every frame while the action is active.
		/// </summary>
		public virtual void Update()
		{
		}

		public virtual void Finish(object finisher)
		{
			_Active = false;
			_Done = true;
		}
	}

	#endregion

	private const string TAG = "AnimBehaviourBase: ";

	private Our.SoldierBrain _Controller;
	private bool _IsFinished;
	private string _FinishTrigger;

	#region Properties

	public Our.SoldierBrain Controller { get { return _Controller; } }

	public bool IsFinished { get { return _IsFinished; } }

	/// <summary>
	/// The trigger this state was finished with; the controller leaves by it.
	/// </summary>
	public string FinishTrigger { get { return _FinishTrigger; } }

	/// <summary>
	/// A finished state is not handed any more orders unless it says otherwise; they wait for the
	/// next state.
	/// </summary>
	public virtual bool IgnoreActionsWhenFinished { get { return true; } }

	#endregion

	#region StateMachineBehaviour

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		_Controller = animator.GetComponentInParent<Our.SoldierBrain>();
		_IsFinished = false;
		_FinishTrigger = null;

		OnEnter();
	}

	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		OnExit();
	}

	#endregion

	#region Functions

	public virtual void OnEnter()
	{
	}

	public virtual void OnExit()
	{
	}

	/// <summary>
	/// Hands an order to the state. True: the state took it (and it becomes active); false: it
	/// waits and is handed to the next state.
	/// </summary>
	public virtual bool OnAction(Action action)
	{
		return false;
	}

	/// <summary>
	/// Asks the state for the trigger that ends it at once for an order that cuts every state short
	/// (death); null: not now, the order waits for the next state.
	/// </summary>
	public virtual string OnTerminateAction(Action action)
	{
		return action is Our.SoldierDeathAction ? "TriggerDeathNormal" : null;
	}

	protected virtual void Finish(string trigger)
	{
		if (_IsFinished)
		{
			return;
		}

		_IsFinished = true;
		_FinishTrigger = trigger;
	}

	/// <summary>
	/// Sets a trigger on the unit's animator without leaving this state; the controller follows it
	/// from the next state it enters.
	/// </summary>
	protected void SetTrigger(string trigger)
	{
		Controller.Owner.Animator.SetTrigger(trigger);
	}

	protected bool AnimatorControllerParamExists(string paramName)
	{
		foreach (AnimatorControllerParameter parameter in Controller.Owner.Animator.parameters)
		{
			if (parameter.name == paramName)
			{
				return true;
			}
		}

		return false;
	}

	#endregion
}
