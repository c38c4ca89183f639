using UnityEngine;

namespace Our
{
	/// <summary>
	/// The order to fly (a unit thrown through the air): its states leave for the flying idle.
	/// </summary>
	public class FlyingAction : AnimBehaviourBase.Action
	{
		public FlyingAction(MonoBehaviour creator)
			: base(creator)
		{
		}
	}
}
