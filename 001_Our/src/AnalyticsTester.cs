using UnityEngine;
using DeltaDNA;

namespace Our
{
	/// <summary>
	/// For testing the analytics controller.
	/// </summary>
	public class AnalyticsTester : MonoBehaviour
	{
		private const string TAG = "AnalyticsTester: ";

		/// <summary>
		/// Empty test hooks; this component does nothing.
		/// </summary>
		void Start ()
		{
		
		}

		void OnGUI()
		{
		}
	}
}
