using UnityEngine;

namespace Our
{
	/// <summary>
	/// One step of a tutorial flow, on a child object of the flow. The flow activates the step's
	/// object when the step's turn comes (OnEnable starts it) and moves on once the step reports
	/// its state.
	/// </summary>
	public abstract class TutorialActionBase : MonoBehaviour
	{
		#region Constants -> Private

		private const string TAG = "TutorialActionBase: ";

		#endregion // Constants -> Private

		#region Properties -> Public

		public ActionState State { get; private set; }

		#endregion // Properties -> Public

		#region Methods -> Protected

		protected void SetState(ActionState state)
		{
			State = state;
		}

		#endregion // Methods -> Protected

		#region Unity Methods

		protected virtual void OnEnable()
		{
			State = ActionState.Running;
		}

		#endregion // Unity Methods
	}
}
