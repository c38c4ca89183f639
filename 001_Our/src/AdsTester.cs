/*
 * Initializes the ads manager, then polls once per frame until an ad is ready for a null zone
 * type, shows that ad and logs the result.
 */
using UnityEngine;
using System.Collections;

namespace Our
{
	/// <summary>
	/// Simple class for testing the Advertisement Manager
	/// </summary>
	public class AdsTester : MonoBehaviour
	{
		private const string TAG = "AdsTester: ";

		void Awake()
		{
		}

		IEnumerator Start()
		{
			AdsManager.Get().Initialize();

			Debug.Log("AdsTester: init");

			while(!AdsManager.Get().IsReady(null))
				yield return null;

			AdsManager.Get().Show(null, delegate(DisplayAdResult x){
				Debug.Log(x.ToString());
			});
		}
	}
}
