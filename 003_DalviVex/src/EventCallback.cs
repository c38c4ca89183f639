namespace DalviVex
{
	/// <summary>
	/// Outcome of a cloud call: the result code and the message that goes with it.
	/// </summary>
	public delegate void EventCallback(GCRetCode code, string message);
}
