using System;
using System.Collections.Generic;
using UnityEngine;

namespace Our.UI
{
	/// <summary>
	/// The parameters of one GUI animator: a subclass lists them in RegisterProperties, and
	/// Initialize binds them to the animator.
	/// </summary>
	public abstract class GUIAnimatorControllerBase
	{
		#region Constants -> Private

		private const string TAG = "GUIAnimatorControllerBase: ";

		#endregion // Constants -> Private

		#region Fields -> Private

		[NonSerialized] List<GUIAnimatorPropertyBase> _Properties = new List<GUIAnimatorPropertyBase>();
		[NonSerialized] Animator _Animator;

		#endregion // Fields -> Private

		#region Methods -> Public

		public void Initialize(Animator animator)
		{
			_Animator = animator;
			_Properties.Clear();
			RegisterProperties();
		}

		/// <summary>
		/// Sets every kept value on the animator again, at the end of a batch of changes.
		/// </summary>
		public void FinishUpdate()
		{
			_Properties.ForEach(property => property.UseLastValue());
		}

		#endregion // Methods -> Public

		#region Methods -> Protected

		protected abstract void RegisterProperties();

		protected void AddProperty(GUIAnimatorPropertyBase property)
		{
			property.Initialize(_Animator);
			_Properties.Add(property);
		}

		#endregion // Methods -> Protected
	}
}
