namespace Our
{
	/// <summary>
	/// A component under the pointer that has a say in whether a drag moves the camera: it answers
	/// with an AllowCameraDragProcessingStates value.
	/// </summary>
	public interface ICameraDragComponentInterface
	{
		int AllowCameraDragProcessing();
	}
}
