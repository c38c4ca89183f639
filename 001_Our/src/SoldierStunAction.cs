using UnityEngine;

namespace Our
{
	/// <summary>
	/// The order to enter the stunned state; an idle order ends it.
	/// </summary>
	public class SoldierStunAction : AnimBehaviourBase.Action
	{
		public SoldierStunAction(MonoBehaviour creator)
			: base(creator)
		{
		}
	}
}
