namespace Our
{
	/// <summary>
	/// A running countdown as the GUI reads it.
	/// </summary>
	public interface IRemainingTime
	{
		float GetRemainingTimeSecons();

		bool IsTimerRunning();
	}
}
