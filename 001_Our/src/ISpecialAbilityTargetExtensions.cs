namespace Our
{
	public static class ISpecialAbilityTargetExtensions
	{
		/// <summary>
		/// Marks the target as selectable while the scene's aimed special ability can be used on
		/// it.
		/// </summary>
		public static void UpdateSpecialAbilitySelection(this ISpecialAbilityTarget target, CombatSceneController controller)
		{
			SoldierSpecialAbilityHandler activeAbility = controller != null ? controller.ActiveSpecialAbility : null;

			target.IsTargetableByActiveAbility = activeAbility != null && target.CanBeTargetedBy(activeAbility.SpecialAbility);
		}
	}
}
