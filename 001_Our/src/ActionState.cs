namespace Our
{
	/// <summary>
	/// State of a tutorial step: running until it reports success or failure.
	/// </summary>
	public enum ActionState
	{
		Running,
		Succeeded,
		Failed
	}
}
