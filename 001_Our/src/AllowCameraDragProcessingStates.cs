namespace Our
{
	/// <summary>
	/// A camera drag component's answer while a drag that started on it runs: it takes the drag (the
	/// camera leaves it), it does not, or not decided yet.
	/// </summary>
	public enum AllowCameraDragProcessingStates
	{
		Allow,
		Disallow,
		Indecisive
	}
}
