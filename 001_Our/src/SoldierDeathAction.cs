using UnityEngine;

namespace Our
{
	/// <summary>
	/// Given to a soldier whose health is gone: cuts the current state short with its death
	/// animation.
	/// </summary>
	public class SoldierDeathAction : AnimBehaviourBase.Action
	{
		public SoldierDeathAction(MonoBehaviour creator)
			: base(creator)
		{
			_AutoActivate = true;
		}
	}
}
