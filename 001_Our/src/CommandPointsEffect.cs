/*
 * Shows a command-points HUD effect for a given amount. When that effect's transition finishes, it
 * adds the amount to the combat scene's command points and destroys its own GameObject.
 */
using UnityEngine;

namespace Our
{
    public class CommandPointsEffect : MonoBehaviour
    {
        private const string TAG = "CommandPointsEffect: ";

        [SerializeField]
        protected Our.UI.HUDWorldSpaceAnchor _HUDWorldSpaceAnchor;

        private int _CommandPointsAmmount;

        public void StartEffect( int commandPointsAmmount )
        {
            _CommandPointsAmmount = commandPointsAmmount;

            if( _HUDWorldSpaceAnchor == null )
            {
                Debug.LogError( TAG + "HUDWorldSpaceAnchor not found!" );
            }

            CommandPointsEffectHUDComponent effect = _HUDWorldSpaceAnchor.GetHudComponent<CommandPointsEffectHUDComponent>();
            // The points are granted only in FinishEffect, when the HUD component raises
            // OnTransitionFinished, so the subscription is made before the effect starts.
            effect.OnTransitionFinished += FinishEffect;
            effect.StartEffect( _CommandPointsAmmount );
        }

        protected void FinishEffect( TutorialUITransitionsBase transition )
        {
            CombatSceneController.Get().IncreaseCommandPoints( _CommandPointsAmmount );
            Destroy( this.gameObject );
        }
    }
}
