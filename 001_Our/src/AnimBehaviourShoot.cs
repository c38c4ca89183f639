/*
 * Turns the soldier toward the shoot action's target and hands over to the fire state once aimed.
 * Together with AnimBehaviourFire, it keeps one SoldierShootAction alive across shoot and fire.
 * The state waits while a special ability action is active. It leaves when there is no shoot
 * action or when a shot has already been fired.
 */
using UnityEngine;

public class AnimBehaviourShoot : AnimBehaviourBase
{
    /// <summary>
    /// This is radians per second, one full turn per second, the same pace as the idle turn.
    /// </summary>
    private const float _RotationSpeed = 2.0f * Mathf.PI;

    [SerializeField]
    private string _LeaveTriggerName = "TriggerIdle";

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        base.OnStateEnter(animator, stateInfo, layerIndex);
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (IsFinished) { return; }

        if (Controller.ActionCentral.GetActiveAction<Our.SoldierSpecialAbilityAction>() != null)
        {
            return;
        }

        Our.SoldierShootAction action = Controller.ActionCentral.GetActiveAction<Our.SoldierShootAction>();

        CheckAction(action);

        // The check is repeated because CheckAction may just have finished the state.
        if (IsFinished) { return; }

        Rotation currRotation = Rotation.FromDirYaw(animator.transform.forward);
        Rotation targetRotation = Rotation.FromDirYaw(action.ShootTransformTarget.position - animator.transform.position);

        float goalAngle = Mathf.Abs(Rotation.NormaliseAngle(targetRotation.Yaw - currRotation.Yaw));
        float time = goalAngle / _RotationSpeed;

        // The turn snaps when the remaining time fits in one frame; otherwise it covers dt/time of
        // the gap. For example, a π/2 gap gives 0.25 s, so a 0.05 s frame turns 20% of it.
        animator.transform.rotation = currRotation.LerpTo(targetRotation, ((time <= Time.deltaTime) ? 1.0f : Time.deltaTime / time)).ToQuaternion();

        // The threshold is 5 degrees expressed in radians, about 0.087.
        if (goalAngle < 5.0f / 360f * 2.0f * Mathf.PI)
        {
            // Because the shot is counted, CheckAction leaves through _LeaveTriggerName if this
            // same action comes back here after firing.
            action.ShotsFired++;
            Finish("TriggerFire");
        }
    }

    public override void OnExit()
    {
        if (!(Controller.CurrentAnimBehaviour is AnimBehaviourFire))
        {
            Controller.ActionCentral.FinishActiveAction<Our.SoldierShootAction>(this);
        }
    }

    public override bool OnAction(Action action)
    {
        // Idle and move actions leave the state and return false. A new shoot action while aiming
        // changes nothing and returns true.
        if (action is Our.SoldierIdleAction)
        {
            Finish(_LeaveTriggerName);
            return false;
        }
        else
        if (action is Our.SoldierMoveAction)
        {
            Finish("TriggerMove");
            return false;
        }
        else
        if (action is Our.SoldierShootAction)
        {
        }
        else 
        if (action is Our.SoldierSpecialAbilityAction)
        {
            string trigger = ((Our.SoldierSpecialAbilityAction)action).GetSpecialAbilityTrigger();

            if (trigger != null)
            {
                // A special ability leaves through the trigger it supplies, or through
                // TriggerAbility when it supplies none.
                Finish(trigger);
            }
            else
            {
                Finish("TriggerAbility");
            }
        }
        else
		if (action is Our.FlyingAction)
		{
			Finish ("TriggerFlyingIdle");
		}
		else
		if (action is Our.SoldierStunAction)
		{
			Finish ("TriggerStun");
		}
		else
		{
        	return base.OnAction(action);
		}

		return true;
    }

    private void CheckAction(Our.SoldierShootAction action)
    {
        if (action == null)
        {
            Finish(_LeaveTriggerName);
        }
        else if (action.ShotsFired > 0)
        {
            Finish(_LeaveTriggerName);
        }
    }
}
