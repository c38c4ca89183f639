using UnityEngine;

namespace Our
{
	/// <summary>
	/// The order to heal: the healing state plays while it is active and finishes it on leaving.
	/// </summary>
	public class SoldierHealAction : AnimBehaviourBase.Action
	{
		public SoldierHealAction(MonoBehaviour creator)
			: base(creator)
		{
		}
	}
}
