using UnityEngine;

namespace Our
{
	/// <summary>
	/// The order to stand: leaves moving, shooting or healing; the idle state finishes it.
	/// </summary>
	public class SoldierIdleAction : AnimBehaviourBase.Action
	{
		public SoldierIdleAction(MonoBehaviour creator)
			: base(creator)
		{
		}
	}
}
