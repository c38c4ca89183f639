namespace Our
{
	/// <summary>
	/// Called once a purchase has ended: true when it was paid and its effect executed, false when
	/// it was cancelled or refused.
	/// </summary>
	public delegate void OnPurchaseFinishedDelegate(bool success);
}
