namespace Our.UI
{
	/// <summary>
	/// Raised when a screen or a popup has opened (the opening transition finished).
	/// </summary>
	public delegate void UiOpenedDelegate();
}
