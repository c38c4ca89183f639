
/*
 * Keeps an int animator parameter: SetValue stores it and sends it at once if an animator is
 * bound; UseLastValue resends it.
 */
namespace Our.UI
{
	public class GUIAnimatorIntProperty : GUIAnimatorPropertyBase
	{
		private const string TAG = "GUIAnimatorIntProperty: ";

		int _Value;

		public GUIAnimatorIntProperty(string name) : base(name) { }

		public void SetValue(int value)
		{
			_Value = value;
			UseLastValue();
		}

		public override void UseLastValue()
		{
			if (CanApply()) {
				_Animator.SetInteger(_Name, _Value);
			}
		}
	}
}
