/*
 * Tracks the jump animation on the soldier's move action. Each frame it copies clip progress into
 * JumpProgress, and on exit it sets progress to 1 and clears Jump.
 */
using UnityEngine;

public class AnimBehaviourJump : AnimBehaviourBase
{
    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        Our.SoldierMoveAction action = Controller.ActionCentral.GetActiveAction<Our.SoldierMoveAction>();

        if (action != null)
        {
            // normalizedTime can go past 1 on a clip that does not loop, so it is clamped.
            action.JumpProgress = Mathf.Min(stateInfo.normalizedTime, 1.0f);
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        Our.SoldierMoveAction action = Controller.ActionCentral.GetActiveAction<Our.SoldierMoveAction>();

        if (action != null)
        {
            action.JumpProgress = 1.0f;
            action.Jump = false;
        }
    }

    public override bool OnAction(Action action)
    {
        // Idle, move and flying actions are refused so the jump plays to its end.
        // OnTerminateAction returns no trigger for any action.
        if (action is Our.SoldierIdleAction || action is Our.SoldierMoveAction || action is Our.FlyingAction)
        {
            return false;
        }
        else
        {
            return base.OnAction(action);
        }
    }

    public override string OnTerminateAction(Action action)
    {
        return null;
    }
}
