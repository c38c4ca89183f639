/*
 * Switches the target between a default and a grayscale material through the base SetMaterial.
 * Both methods are also listed in the component's inspector context menu.
 */
using UnityEngine;

using Our;

namespace Our.UI
{
    public class GuiGrayscaleMaterialSwitch : GuiMaterialSwitch
    {
        const string TAG = "GuiGrayscaleMaterialSwitch: ";

        [SerializeField]
        private Material _DefaultMaterial;

        [SerializeField]
        private Material _GrayscaleMaterial;
        
        [ContextMenu("Set default material")]
        public void SetDefaultMaterial()
        {
            SetMaterial(_DefaultMaterial);
        }

        [ContextMenu("Set grayscale material")]
        public void SetGrayscaleMaterial()
        {
            SetMaterial(_GrayscaleMaterial);
        }
    }
}
