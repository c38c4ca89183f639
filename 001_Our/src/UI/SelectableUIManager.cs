/*
 * Each registered element reports select and deselect requests through the callback handed to it
 * at registration. The manager clears the previous element before marking the new one.
 * _OnSelectionChanged is raised only when the selection really changes.
 */
using System;
using UnityEngine;

namespace Our.UI
{
	/// <summary>
	/// Keeps at most one of its registered ISelectableUI elements selected.
	/// </summary>
	public class SelectableUIManager : MonoBehaviour
	{
		#region Constants -> Private

		private const string TAG = "SelectableUIManager: ";

		#endregion // Constants -> Private

		#region Fields -> Public

		/// <summary>
		/// Raised with the newly selected element, or null when the selection was cleared.
		/// </summary>
		public Action<ISelectableUI> _OnSelectionChanged;

		#endregion // Fields -> Public

		#region Properties -> Public

		public ISelectableUI CurrentlySelectedUI { get; private set; }

		#endregion // Properties -> Public

		#region Methods -> Public

		public void RegisterSelectableUI(ISelectableUI selectableUI)
		{
			selectableUI.OnSetSelectedUI = OnSetSelectedUI;
		}

		public void Unselect()
		{
			if (CurrentlySelectedUI != null) {
				OnSetSelectedUI(CurrentlySelectedUI, false);
			}
		}

		#endregion // Methods -> Public

		#region Methods -> Private

		/// <summary>
		/// Selecting the current element again, or deselecting one that isn't current, returns
		/// early with no SetSelected call and no event.
		/// </summary>
		private void OnSetSelectedUI(ISelectableUI selectableUI, bool selected)
		{
			if (selected) {
				if (CurrentlySelectedUI == selectableUI) {
					return;
				}

				if (CurrentlySelectedUI != null) {
					CurrentlySelectedUI.SetSelected(false);
				}

				// The new element is stored before its SetSelected(true) runs, so anything that
				// reads CurrentlySelectedUI from inside that call already sees it.
				CurrentlySelectedUI = selectableUI;
				selectableUI.SetSelected(true);
			}
			else {
				if (CurrentlySelectedUI != selectableUI) {
					return;
				}

				selectableUI.SetSelected(false);
				CurrentlySelectedUI = null;
			}

			if (_OnSelectionChanged != null) {
				_OnSelectionChanged(CurrentlySelectedUI);
			}
		}

		#endregion // Methods -> Private
	}
}
