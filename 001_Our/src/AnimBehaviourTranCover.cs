/*
 * Leaves for the move state when a move action arrives, and passes every other action to the base
 * handler.
 */
using UnityEngine;

public class AnimBehaviourTranCover : AnimBehaviourBase
{
    public override bool OnAction(Action action)
    {
        if (action is Our.SoldierMoveAction)
        {
            Finish("TriggerMove");
        }
        else
        {
            return base.OnAction(action);
        }
        return true;
    }
}
