namespace Our
{
	/// <summary>
	/// How the viewing of an ad ended: watched to the end, closed early, or not shown at all.
	/// </summary>
	public enum DisplayAdResult
	{
		Completed,
		Skipped,
		Failed,
	}
}
