using UnityEngine;

namespace Our
{
	/// <summary>
	/// The order to use a soldier's special ability on a target; the states play the ability's own
	/// trigger when it has one.
	/// </summary>
	public class SoldierSpecialAbilityAction : AnimBehaviourBase.Action
	{
		private readonly string _SpecialAbilityTrigger;

		public SoldierSpecialAbilityAction(MonoBehaviour creator, string specialAbilityTrigger)
			: base(creator)
		{
			_SpecialAbilityTrigger = specialAbilityTrigger;
		}

		public string GetSpecialAbilityTrigger()
		{
			return _SpecialAbilityTrigger;
		}
	}
}
