using UnityEngine;

namespace Our
{
	/// <summary>
	/// A soldier's body: the animator its states play on and the brain that drives them.
	/// </summary>
	[RequireComponent(typeof(SoldierBrain))]
	public class SoldierBody : MonoBehaviour
	{
		private const string TAG = "SoldierBody: ";

		public Soldier Outer { get { return GetComponentInParent<Soldier>(); } }

		public SoldierBrain Brain { get { return GetComponent<SoldierBrain>(); } }

		public Animator Animator { get { return GetComponentInChildren<Animator>(); } }

		/// <summary>
		/// The death animation has played: the body stays for the wait time, then is removed.
		/// </summary>
		public void OnSoldierDeathAnimFinished(float waitTime)
		{
			Destroy(Outer.gameObject, waitTime);
		}
	}
}
