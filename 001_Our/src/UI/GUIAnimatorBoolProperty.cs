
/*
 * Keeps a bool animator parameter: SetValue stores it and sends it at once if an animator is
 * bound; UseLastValue resends it.
 */
namespace Our.UI
{
	public class GUIAnimatorBoolProperty : GUIAnimatorPropertyBase
	{
		private const string TAG = "GUIAnimatorBoolProperty: ";

		bool _Value;

		public GUIAnimatorBoolProperty(string name) : base(name) { }

		public void SetValue(bool value)
		{
			_Value = value;
			UseLastValue();
		}

		public override void UseLastValue()
		{
			if (CanApply()) {
				_Animator.SetBool(_Name, _Value);
			}
		}
	}
}
