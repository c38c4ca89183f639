/*
 * Selects or unselects an ISelectableUI by calling its OnSetSelectedUI callback with the object
 * itself and true or false. When no callback is set, it logs an error and the selection stays as
 * it was.
 */
using UnityEngine;

namespace Our.UI
{
    public static class SelectableUIExtensions
    {
        private const string TAG = "SelectableUIExtensions: ";

        //------------------------------------------------------------------------

        public static void Select(this ISelectableUI selectableUI)
        {
            if (selectableUI.OnSetSelectedUI != null)
            {
                selectableUI.OnSetSelectedUI(selectableUI, true);
            }
            else
            {
                Debug.LogError(TAG + "Cannot select!");
            }
        }

        public static void Unselect(this ISelectableUI selectableUI)
        {
            if (selectableUI.OnSetSelectedUI != null)
            {
                selectableUI.OnSetSelectedUI(selectableUI, false);
            }
            else
            {
                Debug.LogError(TAG + "Cannot unselect!");
            }
        }
    }
}
