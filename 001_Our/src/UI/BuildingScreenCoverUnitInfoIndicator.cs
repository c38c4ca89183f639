/*
 * Binds one cover handler to one prefab instance. Initialize activates the object and stores the
 * cover in the sibling cover indicator. It then names the object after the cover's type ID, sets
 * up the drag-to-create component and refreshes the tutorial highlight. A click on the cover
 * button asks the cover institute handler to create that cover.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
    {
    [RequireComponent(typeof(BuildingScreenCoverCoverIndicator))]
    [RequireComponent(typeof(DynamicScreenComponent))]
    [RequireComponent(typeof(NewRequiredComponentsWithID))]
    public class BuildingScreenCoverUnitInfoIndicator : ScreenComponentBase
        {
        private const string
            TAG = "BuildingScreenCoverUnitInfoIndicator: ";
        private const bool
            CheckForErrors = true;
        [SerializeField]
        [RequiredComponentID(typeof(UnitCreationStartByDrag), true)]
        protected string
            _UnitCreationStartByDragComponentID = "unit_creation_start_by_drag";

        private UnitCreationStartByDrag
            _UnitCreationStartByDrag;
        private BuildingScreenCoverCoverIndicator
            _CoverIndicator;

        private
        void
        UpdateComponentsWithID
            ()
            {
            _UnitCreationStartByDrag = NewComponentsWithID.GetRegisteredComponent<UnitCreationStartByDrag>(_UnitCreationStartByDragComponentID);
            }

        public
        CoverDataHandlerBase
        CoverData
            {
            // Reads through to the cover indicator, so it reflects whatever the last SetData call
            // stored.
            get
                {
                return
                    _CoverIndicator.CoverData;
                }
            }

        public
        void
        Initialize
            (
                CoverDataHandlerBase
                    coverDataHandler,
                UnitCreationStartByDragIndicatorParent
                    unitCreationStartByDragIndicatorParent
            )
            {
            // If Awake has not yet filled these fields, both fall back to GetComponent on this
            // object; that fallback for the drag component does not use the registered ID.
            if
                (_CoverIndicator == null)
                {
                _CoverIndicator = GetComponent<BuildingScreenCoverCoverIndicator>();
                }

            if
                (_UnitCreationStartByDrag == null)
                {
                _UnitCreationStartByDrag = GetComponent<UnitCreationStartByDrag>();
                }

            //set to active because of unit creation start animation interference
            gameObject.SetActive(true);
            _CoverIndicator.SetData(coverDataHandler);
            // Naming the instance after GameDataTypeID makes each indicator identifiable by its
            // cover in the hierarchy.
            gameObject.name = coverDataHandler.GameDataTypeID;
            _UnitCreationStartByDrag.Initialize(coverDataHandler, unitCreationStartByDragIndicatorParent);
            //update important state
            _CoverIndicator.UpdateTutorialImportantButton();
            }

        #region Unity Interface
        protected
        void
        Awake
            ()
            {
            UpdateComponentsWithID();
            base.Awake();
            _CoverIndicator = GetComponent<BuildingScreenCoverCoverIndicator>();

            _CoverIndicator._OnCoverButtonClicked += OnCoverButtonClicked;
            }

        private
        void
        OnCoverButtonClicked
            (
                CoverDataHandlerBase
                    coverDataHandler
            )
            {
            // Reads CoverData instead of the handler argument, and requests creation only when
            // that cover reports IsCoverCreated.
            if
                (CoverData.IsCoverCreated)
                {
                GameData.Get().CoverBuildingDataHandler.CreateCover(CoverData);
                }
            }
        #endregion
        }
    }
