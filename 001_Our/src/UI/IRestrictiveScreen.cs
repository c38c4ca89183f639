namespace Our.UI
{
	/// <summary>
	/// Marks a screen that, while open, restricts the rest of the GUI (see RestrictiveScreensWatcher).
	/// </summary>
	public interface IRestrictiveScreen
	{
	}
}
