/*
 * Turns the retreat control into a two-step confirmation. The first press swaps the retreat button
 * for a confirm button for a few seconds, and pressing confirm abandons the mission. Both buttons
 * are looked up by ID in Awake, and every later handler assumes they exist. A delayed call by
 * method name swaps the buttons back, and confirming cancels that call before the mission ends,
 * either at once or after a delay.
 */
using Quanolix.Utility;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Our
{
    [RequireComponent(typeof(NewRequiredComponentsWithID))]
	public class GameplayScreenRetreatGameButton : MonoBehaviour
	{
        private const string TAG = "GameplayScreenRetreatGameButton: ";

        [SerializeField]
        [RequiredComponentID(typeof(Button))]
        private string _RetreatButtonComponentID = "retreat_button";

        [SerializeField]
        [RequiredComponentID(typeof(Button))]
        private string _ConfirmButtonComponentID = "confirm_button";

        /// <summary>
        /// Seconds the confirm button stays up after a retreat press before
        /// RevertToDefaultButtonState swaps back. Invoke receives it as a float, so 3 means 3.0
        /// seconds.
        /// </summary>
        [SerializeField]
        protected int _ConfirmButtonDurationSeconds = 3;

        /// <summary>
        /// Seconds to wait after confirming before LeaveMission is called. Only the
        /// defense-evaluation path uses it.
        /// </summary>
        [SerializeField]
        protected int _EvaluationOnlyLoadMilitaryBaseDelay = 2;


        /// <summary>
        /// Fetched once through GetOrAddComponent and cached in _NewComponentsWithID, so later
        /// reads skip the component lookup.
        /// </summary>
        protected NewRequiredComponentsWithID NewComponentsWithID
        {
            get 
            {
                if (_NewComponentsWithID == null)
                {
                    _NewComponentsWithID = gameObject.GetOrAddComponent<NewRequiredComponentsWithID>();
                }

                return _NewComponentsWithID;
            }
        }

        //------------------------------------------------------------------------

        private Button _RetreatButton = null;
        private Button _ConfirmButton = null;
        private NewRequiredComponentsWithID _NewComponentsWithID = null;

        //------------------------------------------------------------------------

        private void UpdateComponentsWithID()
        {
            _RetreatButton = NewComponentsWithID.GetRegisteredComponent<Button>(_RetreatButtonComponentID);
            _ConfirmButton = NewComponentsWithID.GetRegisteredComponent<Button>(_ConfirmButtonComponentID);
        }

        //------------------------------------------------------------------------

        protected void SetConfirmButtonVisible(bool confirmButtonVisible)
        {
            // The two buttons are always set to opposite states, so exactly one of them is active
            // after each call.
            _RetreatButton.gameObject.SetActive(!confirmButtonVisible);
            _ConfirmButton.gameObject.SetActive(confirmButtonVisible);
        }

        //------------------------------------------------------------------------

        protected void Awake()
        {
            UpdateComponentsWithID();

            _RetreatButton.onClick.AddListener(OnRetreatButtonClicked);
            _ConfirmButton.onClick.AddListener(OnConfirmButtonClicked);

            SetConfirmButtonVisible(false);
        }

        private void OnRetreatButtonClicked()
        {
            SetConfirmButtonVisible(true);

            // The string must match the method name below. If RevertToDefaultButtonState is
            // renamed without updating it, the confirm button never swaps back.
            Invoke("RevertToDefaultButtonState", _ConfirmButtonDurationSeconds);
        }

        private void OnConfirmButtonClicked()
        {
            // With both buttons non-interactable, a second confirm cannot be clicked while the
            // mission is being ended.
            _RetreatButton.interactable = false;
            _ConfirmButton.interactable = false;

            // Clears the pending revert so the button swap does not fire during the end-of-mission
            // flow. With no argument it cancels every pending Invoke on this component.
            CancelInvoke();

            //Indicate that user retreated from the match
            AnalyticsEventSender.Get().SendMissionAbandoned();

            //Experimental
            if (MultiplayerCombatSceneController.IsDefenseEvaluation())
            {
                Invoke("LoadMilitaryBase", _EvaluationOnlyLoadMilitaryBaseDelay);
            }
            else
            {
				GameObjectManager<Objective, ObjectiveManager>.Get().MissionEnded( false);
            }
        }

        private void LoadMilitaryBase()
        {
            MissionController.Get().LeaveMission();
        }

        private void RevertToDefaultButtonState()
        {
            SetConfirmButtonVisible(false);
        }
    }
}
