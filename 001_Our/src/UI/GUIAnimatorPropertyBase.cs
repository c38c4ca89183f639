using UnityEngine;

namespace Our.UI
{
	/// <summary>
	/// One parameter of a GUI animator, set by name. The value is kept, so it can be applied again
	/// (an animator forgets its parameters when its object is deactivated).
	/// </summary>
	public abstract class GUIAnimatorPropertyBase
	{
		#region Constants -> Private

		private const string TAG = "GUIAnimatorPropertyBase: ";

		#endregion // Constants -> Private

		#region Fields -> Protected

		protected string _Name;
		protected Animator _Animator;

		#endregion // Fields -> Protected

		#region Constructors -> Protected

		protected GUIAnimatorPropertyBase(string name)
		{
			_Name = name;
		}

		#endregion // Constructors -> Protected

		#region Methods -> Public

		public void Initialize(Animator animator)
		{
			_Animator = animator;
		}

		/// <summary>
		/// Sets the kept value on the animator again.
		/// </summary>
		public abstract void UseLastValue();

		#endregion // Methods -> Public

		#region Methods -> Protected

		/// <summary>
		/// An animator that is missing or not initialized yet gets the value later.
		/// </summary>
		protected bool CanApply()
		{
			return _Animator != null;
		}

		#endregion // Methods -> Protected
	}
}
