/*
 * Holds a soldier in the healing animation only while a SoldierHealAction stays active. The heal
 * action is finished whichever way the state is left: by update, by exit or by termination.
 */
using UnityEngine;

namespace Our
{
    public class AnimBehaviourHeal : AnimBehaviourBase
    {
        const string TAG = "AnimBehaviourHeal: ";

        [SerializeField]
        private string _LeaveTriggerName = "TriggerFinishHealing";

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateEnter(animator, stateInfo, layerIndex);
        }

        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (IsFinished) { return; }

            base.OnStateUpdate(animator, stateInfo, layerIndex);

            SoldierHealAction healAction = Controller.ActionCentral.GetActiveAction<SoldierHealAction>();

            // This is checked every frame. Once the heal action is missing or inactive, the state
            // leaves through _LeaveTriggerName.
            if (healAction == null || !healAction.Active)
            {
                Finish(_LeaveTriggerName);
            }
        }

        public override void OnExit()
        {
            // Leaving the state finishes the heal action, so the heal action ends along with the
            // animation; OnTerminateAction does the same.
            Controller.ActionCentral.FinishActiveAction<SoldierHealAction>(this);
        }

        public override bool OnAction(Action action)
        {
            // Idle, move and special ability actions all leave through _LeaveTriggerName and
            // return false. Flying and stun switch straight to their own states and return true.
            if (action is SoldierIdleAction)
            {
                Finish(_LeaveTriggerName);
                return false;
            }
            else
            if (action is SoldierMoveAction)
            {
                Finish(_LeaveTriggerName);
                return false;                
            }
            else
            if (action is SoldierSpecialAbilityAction)
            {
                Finish(_LeaveTriggerName);
                return false;
            }
            else
			if (action is FlyingAction)
			{
				Finish ("TriggerFlyingIdle");
				return true;
			}
			else
			if (action is SoldierStunAction)
			{
				Finish ("TriggerStun");
				return true;
			}
			return base.OnAction(action);
        }

        public override string OnTerminateAction(Action action)
        {
            Controller.ActionCentral.FinishActiveAction<SoldierHealAction>(this);

            return base.OnTerminateAction(action);
        }
    }
}
