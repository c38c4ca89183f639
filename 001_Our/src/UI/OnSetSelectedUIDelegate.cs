namespace Our.UI
{
	/// <summary>
	/// Asks the owner of a selectable UI element to select or unselect it.
	/// </summary>
	public delegate void OnSetSelectedUIDelegate(ISelectableUI selectableUI, bool selected);
}
