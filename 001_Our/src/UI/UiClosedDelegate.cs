namespace Our.UI
{
	/// <summary>
	/// Raised when a screen or a popup has closed (the closing transition finished).
	/// </summary>
	public delegate void UiClosedDelegate();
}
