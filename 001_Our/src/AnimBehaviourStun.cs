/*
 * Holds the soldier stunned until an idle action arrives. It then returns to cover idle if the
 * soldier has a current cover, or to plain idle otherwise; every other action goes to the base
 * handler.
 */
using UnityEngine;

namespace Our
{
    public class AnimBehaviourStun : AnimBehaviourBase
    {
        const string TAG = "AnimBehaviourStun: ";

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateEnter(animator, stateInfo, layerIndex);
        }

        public override bool OnAction(Action action)
        {
            if (action is SoldierIdleAction)
            {
                if (Controller.Owner.Outer.GetCurrentCover() != null)
                {
                    Finish("TriggerCover");
                }
                else
                {
                    Finish("TriggerIdle");
                }

                return true;
            }
            else
            {
                return base.OnAction(action);
            }
        }
    }
}
