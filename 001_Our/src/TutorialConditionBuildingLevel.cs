using UnityEngine;

namespace Our
{
    // Tutorial condition that checks the level of a given building; failed or succeeded after the first update is received using
    // a comparison function set in the editor
    public class TutorialConditionBuildingLevel : TutorialActionBase
    {
        private const string TAG = "TutorialConditionBuildingLevel: ";

        [SerializeField]
        private BuildingDataHandlerBase _Building;

        [SerializeField]
        private IntCompareCondition _Condition = IntCompareCondition._Default;

        /// <summary>
        /// Decides on its first update from the building's level at that moment.
        /// </summary>
        protected void Update()
        {
            if(_Condition.Compare(_Building.BuildingLevel))
                SetState(ActionState.Succeeded);
            else
                SetState(ActionState.Failed);
        }
    }
}
