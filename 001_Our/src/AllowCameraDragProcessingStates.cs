namespace Our
{
	/// <summary>
	/// A component's answer to whether a drag over it moves the camera: yes, no, or not decided yet.
	/// </summary>
	public enum AllowCameraDragProcessingStates
	{
		Allow,
		Disallow,
		Indecisive
	}
}
