using UnityEngine.UI;

namespace Our.UI
{
	/// <summary>
	/// A graphic that draws nothing: it only makes its object a target of pointer events.
	/// </summary>
	public class DummyUIComponent : Graphic
	{
		private const string TAG = "DummyUIComponent: ";
	}
}
