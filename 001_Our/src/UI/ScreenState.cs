namespace Our.UI
{
	/// <summary>
	/// Visibility state of a screen: it is visible in every state but Closed.
	/// </summary>
	public enum ScreenState
	{
		Closed,
		Opening,
		Opened,
		Closing
	}
}
