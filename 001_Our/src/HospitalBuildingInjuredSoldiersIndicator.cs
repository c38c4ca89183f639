/*
 * Shows or hides an indicator object on the hospital building, depending on whether the hospital
 * is built and has injured soldiers who are not yet healed. Start resolves the indicator's parent
 * transform through the required-components registry. It then subscribes to the hospital's healing
 * event and to each soldier handler's injured-count and building-level events, and sets the
 * initial state. OnDestroy removes the same subscriptions. Every event only recomputes the
 * visibility.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Our
{
	public class HospitalBuildingInjuredSoldiersIndicator : MonoBehaviour
    {
        private const string TAG = "HospitalBuildingInjuredSoldiersIndicator: ";

        private NewRequiredComponentsWithID _NewComponentsWithID;

        [SerializeField]
        [RequiredComponentIDAttribute( typeof( Transform ) , true )]
        private string _InjuredSoldiersIndicatorParentComponentID = "injured_soldiers_indicator_parent";

        private Transform _InjuredSoldiersIndicatorParent;


        /// <summary>
        /// Fetches or adds the registry component on first access and caches it for later calls.
        /// </summary>
        protected NewRequiredComponentsWithID NewComponentsWithID
        {
            get
            {
                if( this._NewComponentsWithID == null )
                {
                    this._NewComponentsWithID = gameObject.GetOrAddComponent<NewRequiredComponentsWithID>();
                }

                return this._NewComponentsWithID;
            }
        }

        
        private void UpdateComponentsWithID()
        {
            this._InjuredSoldiersIndicatorParent = this.NewComponentsWithID.GetRegisteredComponent<Transform>( this._InjuredSoldiersIndicatorParentComponentID );
        }


        public void OnClickedOnIndicator()
        {
            UI.BuildingScreenHospital.Get().OpenScreen();
        }


        // Use this for initialization
		protected void Start ()
        {
            // Must run before UpdateIndicator below, which dereferences the resolved parent
            // transform.
            this.UpdateComponentsWithID();

            GameData gameData = GameData.Get();

            gameData.HospitalDataHandler._OnSoldierStartHealing += this.OnSoldierStartedHealing;

            for( int i = 0 ; i < gameData.GetSoldierDataHandlersCount() ; ++i )
            {
                var soldierDataHandler = gameData.GetSoldierDataHandler( i );
                soldierDataHandler._OnInjuredSoldiersCountChanged += this.OnInjuredSoldiersCountChanged;
                soldierDataHandler.BuildingDataHandler._OnBuildingLevelChanged += this.OnBuildingLevelChanged;
            }

            this.UpdateIndicator();
        }
		

        protected void OnDestroy()
        {
            GameData gameData = GameData.Get();

            // Mirrors the subscriptions made in Start, so the data handlers stop calling into this
            // destroyed component.
            gameData.HospitalDataHandler._OnSoldierStartHealing -= this.OnSoldierStartedHealing;

            for( int i = 0; i < gameData.GetSoldierDataHandlersCount(); ++i )
            {
                var soldierDataHandler = gameData.GetSoldierDataHandler( i );
                soldierDataHandler._OnInjuredSoldiersCountChanged -= this.OnInjuredSoldiersCountChanged;
                soldierDataHandler.BuildingDataHandler._OnBuildingLevelChanged -= this.OnBuildingLevelChanged;
            }
        }


        private void UpdateIndicator()
        {
            var hospitalDataHandler = GameData.Get().HospitalDataHandler;
            // Both conditions must hold: a built hospital with zero unhealed injured soldiers
            // hides the indicator, and so does an unbuilt hospital with injured soldiers.
            bool indicatorShouldBeVisible = hospitalDataHandler.IsBuildingBuilt && hospitalDataHandler.CalcInjuredNotHealedSoldiersCount() > 0;
            this._InjuredSoldiersIndicatorParent.gameObject.SetActive( indicatorShouldBeVisible );
        }


        /// <summary>
        /// The event handlers ignore their arguments; each event can change one of the two
        /// visibility conditions.
        /// </summary>
        private void OnSoldierStartedHealing( int bedIndex, string soldierGameDataTypeID )
        {
            this.UpdateIndicator();
        }

        
        private void OnInjuredSoldiersCountChanged( int newInjuredSoldiersCount )
        {
            this.UpdateIndicator();
        }


        private void OnBuildingLevelChanged( string buildingName, int newBuildingLevel, int oldBuildingLevel )
        {
            this.UpdateIndicator();
        }
	}
}
