using UnityEngine;

namespace Our.UI
{
	/// <summary>
	/// Keeps moving its object toward the position of TweenDestination.
	/// </summary>
	public class AutoTransformToRectTransitionBase : MonoBehaviour
	{
		#region Constants -> Private

		private const string TAG = "AutoTransformToRectTransitionBase: ";

		#endregion // Constants -> Private

		#region Fields -> Serialized

		/// <summary>
		/// Part of the remaining way covered per second.
		/// </summary>
		[SerializeField] float _Speed = 10f;

		#endregion // Fields -> Serialized

		#region Properties -> Public

		public RectTransform TweenDestination { get; set; }

		#endregion // Properties -> Public

		#region Methods -> Public

		public void FastForward()
		{
			if (TweenDestination != null) {
				transform.position = TweenDestination.position;
			}
		}

		#endregion // Methods -> Public

		#region Unity Methods

		protected void LateUpdate()
		{
			if (TweenDestination != null) {
				transform.position = Vector3.Lerp(transform.position, TweenDestination.position, Mathf.Clamp01(_Speed * Time.unscaledDeltaTime));
			}
		}

		#endregion // Unity Methods
	}
}
