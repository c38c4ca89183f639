using UnityEngine.UI;

namespace Our.UI
{
	/// <summary>
	/// A button whose pointer handlers and state checks (IsActive, IsInteractable) its subclasses
	/// override and call.
	/// </summary>
	public class ButtonWithExposedState : Button
	{
		private const string TAG = "ButtonWithExposedState: ";
	}
}
