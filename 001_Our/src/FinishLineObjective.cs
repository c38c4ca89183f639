/*
 * Sets a flag the first frame any soldier of _ForTeam stands past this object along the world X
 * axis, towards +X, or towards -X when _ForTeam is Team.Enemy, and never clears it. The flag
 * becomes success when the objective is for Team.Friendly and failure when it is for Team.Enemy.
 */
using Gamajun.Audio;
using Gamajun.Utility;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Our
{
    public class FinishLineObjective : Objective
    {
        private const string TAG = "FinishLineObjective: ";
        private bool _CrossedFinishLine = false;

        protected override void UpdateInternal()
        {
            foreach(var soldier in SoldierManager.Get().AllSoldiers)
            {
                if(soldier.Team == _ForTeam && IsBehindFinishLine(soldier.gameObject))
                {
                    _CrossedFinishLine = true;
                }
            }
        }

        #region Functions
        private bool IsBehindFinishLine(GameObject o)
        {
            var soldierWorldPosition = o.transform.position;
            var soldierPosition = new Vector2(soldierWorldPosition.x, o.transform.position.z);

            var finishLineWorldPosition = transform.position;
            var finishLinePosition = new Vector2(finishLineWorldPosition.x, transform.position.z);

            var relativePosition = soldierPosition - finishLinePosition;
            var direction = Vector3.right;

            if (_ForTeam == Team.Enemy)
            {
                direction = Vector3.left;
            }

            // Only X counts, since the direction has no Z part: a friendly soldier at x 12 with
            // the line at x 10 gives 2, so it is past, while a soldier exactly on the line gives 0
            // and is not.
            var dot = Vector2.Dot(relativePosition, (Vector2)direction);

            if (dot > 0.0f)
            {
                return true;
            }

            return false;
        }

        public override bool Succeeded()
        {
            return _CrossedFinishLine && _ForTeam == Team.Friendly;
        }

        public override bool Failed()
        {
            return _CrossedFinishLine && _ForTeam == Team.Enemy;
        }

        protected override IEnumerator HandleCompleted()
        {
            yield return null;
        }
        #endregion
    }
}
