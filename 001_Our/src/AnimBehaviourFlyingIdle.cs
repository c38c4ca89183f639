/*
 * Handles actions while a soldier hovers in flying idle. An idle action sends it back to idle, and
 * a special ability is refused by finishing that action at once and returning false.
 */
using UnityEngine;

namespace Our
{
    public class AnimBehaviourFlyingIdle : AnimBehaviourBase
    {
        const string TAG = "AnimBehaviourFlyingIdle: ";

        public override bool OnAction(Action action)
        {
            if (action is SoldierIdleAction)
            {
                Finish("TriggerIdle");

                return true;
            }
            else
			if (action is SoldierSpecialAbilityAction)
			{
                action.Finish(this);
				
				return false;
			}
			return base.OnAction(action);
        }
    }
}
