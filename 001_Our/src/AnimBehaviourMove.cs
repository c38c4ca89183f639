/*
 * Runs the locomotion state. Each frame it writes the move action's speed and mud values into the
 * animator, sets the action's blend weight, and starts a jump when the action requests one.
 * Incoming actions are mapped to triggers. The move action survives a move-to-jump switch, because
 * AnimBehaviourJump keeps updating it.
 */
using System;
using UnityEngine;

public class AnimBehaviourMove : AnimBehaviourBase
{
    public override bool IgnoreActionsWhenFinished { get { return false; } }

    public override void OnExit()
    {
        // The move action is kept when the controller's current behaviour is a Jump. The jump
        // state updates it and clears Jump on its exit.
        if (!(Controller.CurrentAnimBehaviour is AnimBehaviourJump))
            Controller.ActionCentral.FinishActiveAction<Our.SoldierMoveAction>(this);
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (IsFinished) { return; }
        
        Our.SoldierMoveAction action = Controller.ActionCentral.GetActiveAction<Our.SoldierMoveAction>();
        
        if (action != null)
        {
            if (animator.IsInTransition(layerIndex))
            {
                AnimatorClipInfo[] clipInfo = animator.GetCurrentAnimatorClipInfo(layerIndex);
                // During a transition the weight of the last clip in the list is used; outside a
                // transition the weight is 1.
                action.BlendWeight = clipInfo[clipInfo.Length - 1].weight;
            }
            else
            {
                action.BlendWeight = 1.0f;
            }

            animator.SetFloat("FloatMoveBlend", action.SpeedScale);
            animator.SetFloat("FloatMudBlend", action.MudWalk);
            if (action.Jump && action.TriggerJump)
            {
                // TriggerJump is cleared so the request fires only once. Jump stays set until
                // AnimBehaviourJump clears it on exit.
                action.TriggerJump = false;
                Finish("TriggerJump");
                return;
            }
        }
    }

    public override bool OnAction(Action action)
    {
        if (action is Our.DamageAction && action.Creator is Our.TrapMine)
        {
            if (AnimatorControllerParamExists("DamageAnim"))
            {
                Controller.Owner.Animator.SetInteger("DamageAnim", 1);
            }

            return false;
        }

        if (IsFinished) { return false; }

        if (action is Our.SoldierIdleAction)
        {
            if (Controller.Owner.Outer.GetCurrentCover() != null)
            {
                Finish("TriggerCover");
            }
            else
            {
                Finish("TriggerIdle");
            }
        }
        else
        if (action is Our.SoldierShootAction)
        {
            Finish("TriggerIdle");
            // Sets TriggerShoot in addition to leaving through TriggerIdle, so both triggers are
            // pending on the animator. The special ability case does the same but returns false.
            SetTrigger("TriggerShoot");
        }
        else
        if (action is Our.SoldierSpecialAbilityAction)
        {
            Finish("TriggerIdle");
            SetTrigger("TriggerShoot");
            return false;
        }
        else
        if (action is Our.SoldierMoveAction)
        {
            // A move action arriving while already moving leaves the state unchanged and returns
            // true.
            return true;
        }
        else
        if (action is Our.FlyingAction)
        {
            Finish("TriggerFlyingIdle");
            return true;
        }
        else
        {
            return base.OnAction(action);
        }
        return true;
    }

    public override string OnTerminateAction(Action action)
    {
        if (action is Our.SoldierDeathAction)
        {
            // Death while moving always uses the normal death trigger; unlike idle, there is no
            // cover variant here.
            return "TriggerDeathNormal";
        }
        else
        {
            return base.OnTerminateAction(action);
        }
    }
}
