namespace Our.UI
{
	/// <summary>
	/// UI element that can be selected: it asks its owner through OnSetSelectedUI, and the owner
	/// shows the result through SetSelected.
	/// </summary>
	public interface ISelectableUI
	{
		OnSetSelectedUIDelegate OnSetSelectedUI { get; set; }

		void SetSelected(bool selected);
	}
}
