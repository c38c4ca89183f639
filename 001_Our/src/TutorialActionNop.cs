using UnityEngine;

namespace Our
{
    // A nop tutorial action intended for debugging
    public class TutorialActionNop : TutorialActionBase
    {
        private const string TAG = "TutorialActionNop: ";

        /// <summary>
        /// Succeeds on the first frame it is updated.
        /// </summary>
        protected void Update()
        {
            SetState(ActionState.Succeeded);
        }
    }
}
