using UnityEngine;

namespace Our.UI
{
	/// <summary>
	/// Marks a button that a tutorial points at, under an ID the tutorial knows it by.
	/// </summary>
	public class TutorialImportantButtonUIComponent : MonoBehaviour
	{
		#region Constants -> Private

		private const string TAG = "TutorialImportantButtonUIComponent: ";

		#endregion // Constants -> Private

		#region Fields -> Serialized

		[SerializeField]
		private string _ID = string.Empty;

		#endregion // Fields -> Serialized

		#region Properties -> Public

		public string ID
		{
			get { return _ID; }
			set { _ID = value; }
		}

		#endregion // Properties -> Public
	}
}
