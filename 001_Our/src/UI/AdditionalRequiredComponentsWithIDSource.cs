using UnityEngine;

namespace Our.UI
{
	/// <summary>
	/// Widget that declares the parts it reads by ID in OnRegisterComponentsWithID; they are found
	/// (or created blank) in its own hierarchy when it wakes up.
	/// </summary>
	public abstract class AdditionalRequiredComponentsWithIDSource : MonoBehaviour
	{
		#region Constants -> Private

		private const string TAG = "AdditionalRequiredComponentsWithIDSource: ";

		#endregion // Constants -> Private

		#region Fields -> Private

		NewRequiredComponentsWithID _ComponentsWithIDReference = null;

		#endregion // Fields -> Private

		#region Properties -> Protected

		protected NewRequiredComponentsWithID _ComponentsWithID
		{
			get
			{
				if (_ComponentsWithIDReference == null) {
					UpdateComponentsWithIDReference();
				}
				return _ComponentsWithIDReference;
			}
		}

		#endregion // Properties -> Protected

		#region Methods -> Protected

		/// <summary>
		/// Takes the registry of this object and registers the declared parts in it.
		/// </summary>
		protected void UpdateComponentsWithIDReference()
		{
			_ComponentsWithIDReference = gameObject.GetOrAddComponent<NewRequiredComponentsWithID>();
			OnRegisterComponentsWithID();
		}

		protected abstract void OnRegisterComponentsWithID();

		#endregion // Methods -> Protected

		#region Unity Methods

		protected void Awake()
		{
			UpdateComponentsWithIDReference();
		}

		#endregion // Unity Methods
	}
}
