/*
 * Runs a soldier's death state: on enter it clears the damage animation parameter, and when the
 * clip is almost done it reports to the owner once, passing the configured wait time.
 */
using UnityEngine;

public class AnimBehaviourDeath : AnimBehaviourBase
{
    private bool _CheckAnimEnd;

    [SerializeField]
    private float _AfterAnimWaitTime = 5.0f;

    public override void OnEnter()
    {
        if (AnimatorControllerParamExists("DamageAnim"))
        {
            Controller.Owner.Animator.SetInteger("DamageAnim", -1);
        }

        // This flag is set here and cleared after the report, so the owner is told only once even
        // though normalizedTime stays above 0.99 on later frames.
        _CheckAnimEnd = true;
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (_CheckAnimEnd && stateInfo.normalizedTime > 0.99f)
        {
            Controller.Owner.OnSoldierDeathAnimFinished(_AfterAnimWaitTime);
            _CheckAnimEnd = false;
        }
    }
}
