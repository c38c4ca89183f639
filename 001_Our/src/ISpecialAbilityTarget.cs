using UnityEngine;

namespace Our
{
	/// <summary>
	/// Something a soldier's special ability or a commander ability can be used on.
	/// </summary>
	public interface ISpecialAbilityTarget
	{
		Transform transform { get; }

		ActionCentral ActionCentral { get; }

		/// <summary>
		/// True while the special ability being aimed can be used on this target.
		/// </summary>
		bool IsTargetableByActiveAbility { get; set; }

		bool CanBeTargetedBy(SpecialAbilityBase specialAbility);
	}
}
