
namespace Our.UI
{
	/// <summary>
	/// A trigger holds no value: it is only sent when set.
	/// </summary>
	public class GUIAnimatorTriggerProperty : GUIAnimatorPropertyBase
	{
		private const string TAG = "GUIAnimatorTriggerProperty: ";

		public GUIAnimatorTriggerProperty(string name) : base(name) { }

		public void SetTrigger()
		{
			if (CanApply()) {
				_Animator.SetTrigger(_Name);
			}
		}

		public override void UseLastValue() { }
	}
}
