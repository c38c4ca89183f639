/*
 * Holds a soldier in its firing state and decides which actions end it. Together with
 * AnimBehaviourShoot, it keeps one SoldierShootAction alive across the shoot and fire states.
 */
using UnityEngine;
using Our;

public class AnimBehaviourFire : AnimBehaviourBase
{
    [SerializeField]
    private string _FireStopTrigger = "TriggerFireStop";

    [SerializeField]
    private bool _CanBeInterruptedBySpecialAbility = true;

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (IsFinished) { return; }
    }

    public override void OnExit()
    {
        // The shoot action is kept when the controller's current behaviour is a Shoot state,
        // because AnimBehaviourShoot reads it to count shots. Any other exit from fire finishes
        // it.
        if (!(Controller.CurrentAnimBehaviour is AnimBehaviourShoot))
        {
            Controller.ActionCentral.FinishActiveAction<Our.SoldierShootAction>(this);
        }
    }

    public override bool OnAction(Action action)
    {
        if (action is Our.SoldierSpecialAbilityAction)
        {
            Our.SoldierShootAction shootAction = Controller.ActionCentral.GetActiveAction<Our.SoldierShootAction>();

            // A special ability stops firing only when a shoot action is active, the flag allows
            // it and a stop trigger is set. The ability and move cases then still fall through to
            // the base handler.
            if (shootAction != null && _CanBeInterruptedBySpecialAbility && !_FireStopTrigger.IsEmptyOrNull())
            {
                Finish(_FireStopTrigger);
            }
        }
        else
        if (action is Our.SoldierMoveAction)
        {
            if (!_FireStopTrigger.IsEmptyOrNull()) { Finish(_FireStopTrigger); }
        }
        else
		if (action is Our.FlyingAction)
		{
			Finish ("TriggerFlyingIdle");
			return true;
		}
		else
		if (action is Our.SoldierStunAction)
		{
			Finish ("TriggerStun");
			return true;
		}
		return base.OnAction(action);
    }
}
