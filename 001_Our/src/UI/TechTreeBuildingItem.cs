/*
 * Tech tree entry for a building: it accepts only building data handlers and shows the building's
 * name and image. The image component is looked up by ID in Awake before base.Awake runs. Outside
 * play mode it shows only the data type ID in braces instead of loading the building.
 */
namespace Our.UI {
using UnityEngine;
using UnityEngine.UI;

public class TechTreeBuildingItem : TechTreeItemBase {
        private const string TAG = "TechTreeBuildingItem: ";

        [RequiredComponentID(typeof(BuildingImageGui), true)]
        [SerializeField] protected string _BuildingImageGuiComponentID = "building_image";
        private BuildingImageGui _BuildingImageGui;

        private void UpdateComponentsWithID()
        {
            _BuildingImageGui = NewComponentsWithID.GetRegisteredComponent<BuildingImageGui>(_BuildingImageGuiComponentID);
        }

        public BuildingDataHandlerBase BuildingDataHandlerBase
        {
            get
            {
                // Null when Data is not a BuildingDataHandlerBase.
                return Data as BuildingDataHandlerBase;
            }
        }

        public override bool CheckDataValidity(object data)
        {
            // Rejects any data that is not a BuildingDataHandlerBase, including null.
            return data as BuildingDataHandlerBase != null;
        }

        protected override void RebuildGUI()
        {
            if (Data != null)
            {
                if (Application.isPlaying)
                {
                    SetDescription(BuildingDataHandlerBase.BuildingName);
                    // Canvases are refreshed after the text changes and before the image is set.
                    Canvas.ForceUpdateCanvases();
                    _BuildingImageGui.SetBuilding(MilitaryBaseBuildingBase.Find(BuildingDataHandlerBase), 1);
                }
                else
                {
                    // In the editor the description is the type ID in braces; a type ID of "X"
                    // shows as "{X}".
                    SetDescription("{" + BuildingDataHandlerBase.GameDataTypeID + "}");
                }
            }
        }

        protected void Awake()
        {
            UpdateComponentsWithID();
            base.Awake();
        }
    }
}
