/*
 * Holds achievement identifier strings as compile-time constants, three per achievement named
 * name_level_1 to name_level_3, plus a package_name string; the class has no methods or state and
 * only supplies values to other code. Because the members are const, each value is copied into
 * calling code when that code compiles, so callers see an edited string only after they are
 * rebuilt too. The namespace takecover differs only by case from TakeCover, and C# treats them as
 * separate namespaces, so this GPGSIDs and the one in TakeCover are distinct types and callers
 * pick one through their using directive or a full name.
 */
namespace takecover
{
	/// <summary>
	/// Static, so it cannot be instantiated; members are read as GPGSIDs.name.
	/// </summary>
	public static class GPGSIDs {
		/// <summary>
		/// Defender level 3 sits apart from defender levels 1 and 2 further down; declaration order
		/// has no effect on constants, so entries can be regrouped freely.
		/// </summary>
		public const string achievement_defender_level_3 = "CgkIsq7Vz7MFEAIQKQ";

		/// <summary>
		/// The only member without the achievement_ prefix; it holds a package name, not an
		/// achievement ID, so keep it out of any set of achievement constants.
		/// </summary>
		public const string package_name = "com.quanolix.takecover";

		/// <summary>
		/// Every value in this class equals the value of the constant with the same stem in
		/// TakeCover.GPGSIDs, where level_1 becomes l1. For example, scrap_collector_level_1 here
		/// and scrap_collector_l1 there hold the same string, so an ID changed in one class must be
		/// changed in the other.
		/// </summary>
		public const string achievement_scrap_collector_level_1 = "CgkIsq7Vz7MFEAIQMw";
		public const string achievement_scrap_collector_level_2 = "CgkIsq7Vz7MFEAIQNA";
		public const string achievement_scrap_collector_level_3 = "CgkIsq7Vz7MFEAIQNQ";

		public const string achievement_emp_level_1 = "CgkIsq7Vz7MFEAIQIQ";
		public const string achievement_emp_level_2 = "CgkIsq7Vz7MFEAIQIg";
		public const string achievement_emp_level_3 = "CgkIsq7Vz7MFEAIQIw";

		public const string achievement_no_time_to_waste_level_1 = "CgkIsq7Vz7MFEAIQDw";
		public const string achievement_no_time_to_waste_level_2 = "CgkIsq7Vz7MFEAIQEA";
		public const string achievement_no_time_to_waste_level_3 = "CgkIsq7Vz7MFEAIQEQ";

		public const string achievement_operation_conqueror_level_1 = "CgkIsq7Vz7MFEAIQEg";
		public const string achievement_operation_conqueror_level_2 = "CgkIsq7Vz7MFEAIQEw";
		public const string achievement_operation_conqueror_level_3 = "CgkIsq7Vz7MFEAIQFA";

		public const string achievement_demolition_derby_level_1 = "CgkIsq7Vz7MFEAIQJA";
		public const string achievement_demolition_derby_level_2 = "CgkIsq7Vz7MFEAIQJQ";
		public const string achievement_demolition_derby_level_3 = "CgkIsq7Vz7MFEAIQJg";

		public const string achievement_warmonger_level_1 = "CgkIsq7Vz7MFEAIQKg";
		public const string achievement_warmonger_level_2 = "CgkIsq7Vz7MFEAIQKw";
		public const string achievement_warmonger_level_3 = "CgkIsq7Vz7MFEAIQLA";

		public const string achievement_field_medic_level_1 = "CgkIsq7Vz7MFEAIQCQ";
		public const string achievement_field_medic_level_2 = "CgkIsq7Vz7MFEAIQCg";
		public const string achievement_field_medic_level_3 = "CgkIsq7Vz7MFEAIQCw";

		public const string achievement_loot_hoarder_level_1 = "CgkIsq7Vz7MFEAIQMA";
		public const string achievement_loot_hoarder_level_2 = "CgkIsq7Vz7MFEAIQMQ";
		public const string achievement_loot_hoarder_level_3 = "CgkIsq7Vz7MFEAIQMg";

		public const string achievement_power_outage_level_1 = "CgkIsq7Vz7MFEAIQHg";
		public const string achievement_power_outage_level_2 = "CgkIsq7Vz7MFEAIQHw";
		public const string achievement_power_outage_level_3 = "CgkIsq7Vz7MFEAIQIA";

		public const string achievement_domination_level_1 = "CgkIsq7Vz7MFEAIQGw";
		public const string achievement_domination_level_2 = "CgkIsq7Vz7MFEAIQHA";
		public const string achievement_domination_level_3 = "CgkIsq7Vz7MFEAIQHQ";

		public const string achievement_treasure_keeper_level_1 = "CgkIsq7Vz7MFEAIQFQ";
		public const string achievement_treasure_keeper_level_2 = "CgkIsq7Vz7MFEAIQFg";
		public const string achievement_treasure_keeper_level_3 = "CgkIsq7Vz7MFEAIQFw";

		public const string achievement_explorer_level_1 = "CgkIsq7Vz7MFEAIQOQ";
		public const string achievement_explorer_level_2 = "CgkIsq7Vz7MFEAIQOg";
		public const string achievement_explorer_level_3 = "CgkIsq7Vz7MFEAIQOw";

		public const string achievement_junkyard_driver_level_1 = "CgkIsq7Vz7MFEAIQNg";
		public const string achievement_junkyard_driver_level_2 = "CgkIsq7Vz7MFEAIQNw";
		public const string achievement_junkyard_driver_level_3 = "CgkIsq7Vz7MFEAIQOA";

		public const string achievement_penny_picker_level_1 = "CgkIsq7Vz7MFEAIQLQ";
		public const string achievement_penny_picker_level_2 = "CgkIsq7Vz7MFEAIQLg";
		public const string achievement_penny_picker_level_3 = "CgkIsq7Vz7MFEAIQLw";

		public const string achievement_master_of_arms_level_1 = "CgkIsq7Vz7MFEAIQGA";
		public const string achievement_master_of_arms_level_2 = "CgkIsq7Vz7MFEAIQGQ";
		public const string achievement_master_of_arms_level_3 = "CgkIsq7Vz7MFEAIQGg";

		public const string achievement_master_engineer_level_1 = "CgkIsq7Vz7MFEAIQBg";
		public const string achievement_master_engineer_level_2 = "CgkIsq7Vz7MFEAIQBw";
		public const string achievement_master_engineer_level_3 = "CgkIsq7Vz7MFEAIQCA";

		public const string achievement_rescue_operation_level_1 = "CgkIsq7Vz7MFEAIQDA";
		public const string achievement_rescue_operation_level_2 = "CgkIsq7Vz7MFEAIQDQ";
		public const string achievement_rescue_operation_level_3 = "CgkIsq7Vz7MFEAIQDg";

		/// <summary>
		/// In both classes this stem uses the level_N spelling.
		/// </summary>
		public const string achievement_junior_mechanic_level_1 = "CgkIsq7Vz7MFEAIQAw";
		public const string achievement_junior_mechanic_level_2 = "CgkIsq7Vz7MFEAIQBA";
		public const string achievement_junior_mechanic_level_3 = "CgkIsq7Vz7MFEAIQBQ";

		/// <summary>
		/// Together with level 3 at the top of the class, this completes the defender set.
		/// </summary>
		public const string achievement_defender_level_1 = "CgkIsq7Vz7MFEAIQJw";
		public const string achievement_defender_level_2 = "CgkIsq7Vz7MFEAIQKA";

		/// <summary>
		/// This stem and total_annihilation below exist only in this class, so code that uses
		/// TakeCover.GPGSIDs cannot reach them.
		/// </summary>
		public const string achievement_marco_polo_level_1 = "CgkIsq7Vz7MFEAIQQQ";
		public const string achievement_marco_polo_level_2 = "CgkIsq7Vz7MFEAIQQg";
		public const string achievement_marco_polo_level_3 = "CgkIsq7Vz7MFEAIQQw";

		/// <summary>
		/// New achievements follow the same pattern: one constant per level, named stem_level_N.
		/// </summary>
		public const string achievement_total_annihilation_level_1 = "CgkIsq7Vz7MFEAIQPg";
		public const string achievement_total_annihilation_level_2 = "CgkIsq7Vz7MFEAIQPw";
		public const string achievement_total_annihilation_level_3 = "CgkIsq7Vz7MFEAIQQA";
	}
}
