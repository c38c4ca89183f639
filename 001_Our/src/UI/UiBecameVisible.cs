namespace Our.UI
{
	/// <summary>
	/// Raised when a screen or a popup has became visible (its object was shown).
	/// </summary>
	public delegate void UiBecameVisible();
}
