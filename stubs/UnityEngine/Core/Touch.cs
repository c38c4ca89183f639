// Stand-in for Unity's engine (UnityEngine.Touch, TouchPhase): the touch record; the stand-in has no touch screen.
namespace UnityEngine
{
	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	public struct Touch
	{
		public int fingerId { get; set; }
		public TouchPhase phase { get; set; }
		public float pressure { get; set; }
	}
}
