/*
 * Keeps one unit info indicator per cover handler in CoverDataHandlerHelper.CoverDataHandlerList.
 * Missing indicators are created from a prefab, placed under a registered transform in cover
 * order, and initialized with their cover and the drag indicator parent found on this object.
 * Awake resolves that transform and the drag indicator parent, so the UpdateIndicatorInstances
 * call in Start can use both. While the screen is visible it listens to each cover's building
 * level event and rebuilds when a level rises from below 1. Becoming invisible removes those same
 * listeners.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Our.UI
    {
    public class BuildingScreenCoverUnitInfo : ScreenComponentBase
        {
        private const string
            TAG = "BuildingScreenCoverUnitInfo: ";
        [SerializeField]
        [RequiredComponentID(typeof(Transform), true)]
        private string
            _UnitInfoIndicatorParentComponentID = "unit_info_indicator_parent";
        [SerializeField]
        private BuildingScreenCoverUnitInfoIndicator
            _UnitInfoIndicatorPrefab;
        /// <summary>
        /// Serialized but hidden from the inspector, so indicators created through the context menu
        /// in the editor stay referenced by this object. An indicator's position in this list
        /// matches its cover's position in the cover list.
        /// </summary>
        [SerializeField]
        [HideInInspector]
        private List<BuildingScreenCoverUnitInfoIndicator>
            _UnitInfoIndicators = new List<BuildingScreenCoverUnitInfoIndicator>();
        private Transform
            _UnitInfoIndicatorParent;

        protected
        void
        UpdateComponentsWithID()
            {
            _UnitInfoIndicatorParent = NewComponentsWithID.GetRegisteredComponent<Transform>(_UnitInfoIndicatorParentComponentID);
            }

        /// <summary>
        /// Set in Awake from a component on this same object and passed to each indicator's
        /// Initialize; it is null when no such component is attached.
        /// </summary>
        public
        UnitCreationStartByDragIndicatorParent
        UnitCreationStartByDragIndicatorParent
            {
            get;
            private set;
            }

        [ContextMenu("Update Indicator Instances")]
        public
        void
        UpdateIndicatorInstances
            ()
            {
            // Strips every entry whose indicator object was destroyed (Unity's null check), before
            // indexes are matched to covers.
            _UnitInfoIndicators.RemoveAll(indicator => indicator == null);

            var
                covers
                    = CoverDataHandlerHelper.CoverDataHandlerList;
            // Walks the covers by index so list slot i serves cover i; indicators past the last
            // cover stay in the list and keep their old data.
            for
                (int
                    index = 0;
                    index < covers.Length;
                    index++)
                {
                var
                    coverData
                        = covers[index];
                GameObject
                    coverIndicatorObject;
                BuildingScreenCoverUnitInfoIndicator
                    coverIndicator;
                // Each earlier pass left at least index entries, so when this test passes the
                // count equals index and Insert at index appends. For example, with two live
                // indicators and four covers, passes 2 and 3 each add one.
                if
                    (_UnitInfoIndicators.Count <= index)
                    {
                    coverIndicatorObject
                        = OurPrefabUtils.Instatiate(_UnitInfoIndicatorPrefab.gameObject) as GameObject;
                    coverIndicator
                        = coverIndicatorObject.GetOrAddComponent<BuildingScreenCoverUnitInfoIndicator>();
                    _UnitInfoIndicators.Insert(index, coverIndicator);
                    }

                var
                    currentCoverIndicator
                        = _UnitInfoIndicators[index];

                //reparenting cover indicators
                currentCoverIndicator.transform.SetParent(_UnitInfoIndicatorParent, false);
                // Parenting with worldPositionStays false keeps the prefab's local layout instead
                // of preserving its world position. Setting the sibling index afterwards makes
                // child order follow cover order.
                currentCoverIndicator.transform.SetSiblingIndex(index);

                // Runs for each indicator matched to a cover, new or reused, so every rebuild
                // refreshes data for all listed covers.
                currentCoverIndicator.Initialize(coverData, UnitCreationStartByDragIndicatorParent);
                }
            }

        /// <summary>
        /// Returns the first indicator whose CoverData matches the given handler, or null when none
        /// does.
        /// </summary>
        public
        BuildingScreenCoverUnitInfoIndicator
        FindUnitIndicator
            (
                CoverDataHandlerBase coverData
            )
            {
            return
                _UnitInfoIndicators.Find(i => i.CoverData == coverData);
            }

        #region Unity Interface
        protected
        void
        Awake
            ()
            {
            base.Awake();
            UpdateComponentsWithID();

            UnitCreationStartByDragIndicatorParent = GetComponent<UnitCreationStartByDragIndicatorParent>();
            }

        protected
        void
        Start
            ()
            {
            base.Start();
            // Start runs after this object's Awake, so the parent transform and drag indicator
            // parent are already resolved here.
            UpdateIndicatorInstances();
            }
        #endregion

        #region Unity UI
        protected override
        void
        OnScreenBecameVisible
            ()
            {
            base.OnScreenBecameVisible();

            // Each showing adds one listener per cover, and the removal loop in
            // OnScreenBecameInvisible must match it, or a second showing would rebuild twice per
            // event.
            for
                (int
                    i = 0;
                    i < CoverDataHandlerHelper.CoverDataHandlerList.Length;
                    i++)
                {
                var
                    coverDataHandler
                        = CoverDataHandlerHelper.CoverDataHandlerList[i];
                //listen for any changes in cover building, if new cover will be available the whole structure must be rebuild
                coverDataHandler.CoverBuildingHandler._OnBuildingLevelChanged += OnCoverBuildingLevelChanged;
                }

            //refresh
            RebuildGUI();
            }

        protected override
        void
        OnScreenBecameInvisible
            ()
            {
            base.OnScreenBecameInvisible();

            //don't listen for changes anymore
            for
                (int
                    i = 0;
                    i < CoverDataHandlerHelper.CoverDataHandlerList.Length;
                    i++)
                {
                var
                    coverDataHandler
                        = CoverDataHandlerHelper.CoverDataHandlerList[i];
                coverDataHandler.CoverBuildingHandler._OnBuildingLevelChanged -= OnCoverBuildingLevelChanged;
                }
            }
        #endregion

        /// <summary>
        /// Delegates to UpdateIndicatorInstances, so a rebuild reuses existing indicators instead
        /// of recreating them.
        /// </summary>
        protected
        void
        RebuildGUI
            ()
            {
            UpdateIndicatorInstances();
            }

        #region Event Listeners
        /// <summary>
        /// Only a rise from below 1 rebuilds: a change from 0 to 1 does, and a change from 1 to 2
        /// does not.
        /// </summary>
        private
        void
        OnCoverBuildingLevelChanged
            (
                string
                    buildingName,
                int
                    newBuildingLevel,
                int
                    oldBuildingLevel
            )
            {
            //some cover became available, rebuild the structure
            if
                (oldBuildingLevel < 1)
                {
                RebuildGUI();
                }
            }
        #endregion
        }
    }
