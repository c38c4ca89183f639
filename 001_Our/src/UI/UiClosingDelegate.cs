namespace Our.UI
{
	/// <summary>
	/// Raised when a screen or a popup has closing (the closing transition starts).
	/// </summary>
	public delegate void UiClosingDelegate();
}
