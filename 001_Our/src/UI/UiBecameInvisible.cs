namespace Our.UI
{
	/// <summary>
	/// Raised when a screen or a popup has became invisible (its object was hidden).
	/// </summary>
	public delegate void UiBecameInvisible();
}
