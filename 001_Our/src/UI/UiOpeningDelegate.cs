namespace Our.UI
{
	/// <summary>
	/// Raised when a screen or a popup has opening (the opening transition starts).
	/// </summary>
	public delegate void UiOpeningDelegate();
}
