/*
 * Runs a soldier's idle state in two variants, chosen by _CoverIdle. On enter it redirects to the
 * matching variant when the cover state differs, turns the soldier along its cover point, and
 * starts a timer for random idle variations written to IdleAnim. IsInCover is captured on enter
 * and compared every frame with the live InCover value, so moving into or out of cover leaves the
 * state. Incoming actions are mapped to animator triggers.
 */
using UnityEngine;

public class AnimBehaviourIdle : AnimBehaviourBase
{
    /// <summary>
    /// This is seconds per radian of turn, so a full turn of 2π takes one second and a π/2 gap
    /// takes 0.25 s.
    /// </summary>
    private const float _RotationSpeed = 1.0f / (2.0f * Mathf.PI);

    [SerializeField]
    private float _FirstRandomIdleAnimMinTime = 2.0f;

    [SerializeField]
    private float _FirstRandomIdleAnimMaxTime = 10.0f;

    [SerializeField]
    private float _RandomIdleAnimMinTime = 2.0f;

    [SerializeField]
    private float _RandomIdleAnimMaxTime = 10.0f;

    [SerializeField]
    private bool _TriggerSpecialAbilityDirectly = false;

    [SerializeField]
    private int _RandomIdleAnimCount = 0;

    [SerializeField]
    private bool _CoverIdle;

    /// <summary>
    /// Holds the index last written to IdleAnim: 0 after a reset, otherwise a pick from 1 to
    /// _RandomIdleAnimCount.
    /// </summary>
    private int _RandomIdleAnim;
    private float _RandomIdleAnimTime;
    private Rotation _TargetRotation;
    private float _RotationTime;
    private bool IsInCover;

    bool InCover
    {
        get { return Controller.Owner.Outer.DestinationCoverPoint != null; }
    }

    public override bool IgnoreActionsWhenFinished { get { return false; } }

    public override void OnEnter()
    {
        base.OnEnter();

        IsInCover = InCover;

        if (IsInCover != _CoverIdle)
        {
            // For example, a soldier in cover entering the non-cover variant (_CoverIdle false)
            // leaves at once with TriggerCover.
            Finish(!IsInCover ? "TriggerIdle" : "TriggerCover");
            return;
        }

        Controller.ActionCentral.FinishActiveAction<Our.SoldierIdleAction>(this);

        _RotationTime = 0.0f;

        if (IsInCover)
        {
            Rotation currRotation = Rotation.FromDirYaw(Controller.Owner.transform.forward);
            _TargetRotation = Rotation.FromDirYaw(Controller.Owner.Outer.DestinationCoverPoint.transform.right);
            // The turn time scales with the yaw gap but never drops below one frame. So a zero gap
            // still produces one update, and that update snaps to the target.
            _RotationTime = Mathf.Max(Time.deltaTime, Mathf.Abs(Rotation.NormaliseAngle(_TargetRotation.Yaw - currRotation.Yaw)) * _RotationSpeed);
        }

        if (_RandomIdleAnimCount > 0)
        {
            _RandomIdleAnim = 0;
            _RandomIdleAnimTime = Random.Range(_FirstRandomIdleAnimMinTime, _FirstRandomIdleAnimMaxTime);
            Controller.Owner.Animator.SetInteger("IdleAnim", 0);
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Writes one past the highest random index, a value used by neither the reset (0) nor the
        // random picks (1 to count).
        animator.SetInteger("IdleAnim", _RandomIdleAnimCount + 1);
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (IsFinished) { return; }

        if (_RotationTime > 0.0f)
        {
            if (_RotationTime > Time.deltaTime)
            {
                // Each step lerps by this frame's share of the remaining time. With 0.25 s left
                // and 0.05 s frames, the first step covers 20% of the gap; the final frame snaps
                // exactly.
                animator.transform.rotation = Rotation.Lerp(Rotation.FromQuaternionYaw(animator.transform.rotation), _TargetRotation, Time.deltaTime / _RotationTime).ToQuaternion();
                _RotationTime -= Time.deltaTime;
            }
            else
            {
                _RotationTime = 0.0f;
                animator.transform.rotation = _TargetRotation.ToQuaternion();
            }
        } 

        if (IsInCover != InCover)
        {
            Finish(!IsInCover ? "TriggerCover" : "TriggerIdle");
            return;
        }

        if (_RandomIdleAnimCount > 0)
        {
            _RandomIdleAnimTime -= Time.deltaTime;

            if (_RandomIdleAnimTime < 0.0f)
            {
                // The integer Random.Range excludes its maximum, so with a count of 3 the pick is
                // 1, 2 or 3.
                _RandomIdleAnim = Random.Range(1, _RandomIdleAnimCount + 1);
                _RandomIdleAnimTime = Random.Range(_RandomIdleAnimMinTime, _RandomIdleAnimMaxTime);
                animator.SetInteger("IdleAnim", _RandomIdleAnim);
            }
        }
    }

    protected override void Finish(string trigger)
    {
        // Any variation in progress is reset to 0 before the trigger fires, so IdleAnim does not
        // keep it.
        if (_RandomIdleAnim > 0)
        {
            Controller.Owner.Animator.SetInteger("IdleAnim", 0);
        }

        base.Finish(trigger);
    }

    public override bool OnAction(Action action)
    {
        // Mine damage is handled before the IsFinished check, so the damage animation is requested
        // even after this state has finished.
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
            action.Finish(this);
        }
        else
        if (action is Our.SoldierMoveAction)
        {
            Finish("TriggerMove");
        }
        else
        if (action is Our.SoldierShootAction)
        {
            Finish("TriggerShoot");
        }
        else
        if (action is Our.SoldierHealAction)
        {
            Finish("TriggerHealing");
        }
        else
        if (action is Our.SoldierSpecialAbilityAction)
        {
            if (_TriggerSpecialAbilityDirectly)
            {
                string trigger = ((Our.SoldierSpecialAbilityAction)action).GetSpecialAbilityTrigger();

                if (trigger != null)
                {
                    Finish(trigger);
                }
                else
                {
                    Finish("TriggerAbility");
                }
            }
            else
            {
                // Without direct triggering the soldier goes to the shoot state, whose update
                // waits while a special ability action is active. This case returns false.
                Finish("TriggerShoot");
                return false;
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
			if (action is Our.DamageAction)
			{
                if (_RandomIdleAnimCount > 0)
                {
                    // Other damage pushes the next variation back by a new delay from the first
                    // range and drops any variation in progress to 0.
                    _RandomIdleAnimTime = Random.Range(_FirstRandomIdleAnimMinTime, _FirstRandomIdleAnimMaxTime);

                    if (_RandomIdleAnim > 0)
                    {
                        Controller.Owner.Animator.SetInteger("IdleAnim", 0);
                        _RandomIdleAnim = 0;
                    }
                }

                return false;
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
            // The cover state captured on enter chooses between the cover and normal death
            // triggers.
            return !IsInCover ? "TriggerDeathNormal" : "TriggerDeathCover";
        }
        else
        {
            return base.OnTerminateAction(action);
        }
    }
}
