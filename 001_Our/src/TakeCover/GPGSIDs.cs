/*
 * Holds achievement identifier strings as const members, three per achievement, named stem_l1 to
 * stem_l3; the class has no methods or state. Each value equals the value of the matching
 * stem_level_N constant in takecover.GPGSIDs, so the two classes must be edited together to stay
 * in step. As with any const, callers embed the values at compile time and must be rebuilt after a
 * change. This class has no package_name, marco_polo or total_annihilation constants.
 */
namespace TakeCover
{
	/// <summary>
	/// Shares its simple name with the class in the lowercase takecover namespace; a file that
	/// imports both namespaces must qualify GPGSIDs, or the name is ambiguous.
	/// </summary>
	public static class GPGSIDs{
		/// <summary>
		/// A caller moving from takecover.GPGSIDs must rename each member from level_N to lN, not
		/// just change the namespace.
		/// </summary>
		public const string achievement_scrap_collector_l1 = "CgkIsq7Vz7MFEAIQMw";
		public const string achievement_scrap_collector_l2 = "CgkIsq7Vz7MFEAIQNA";
		public const string achievement_scrap_collector_l3 = "CgkIsq7Vz7MFEAIQNQ";

		public const string achievement_emp_l1 = "CgkIsq7Vz7MFEAIQIQ";
		public const string achievement_emp_l2 = "CgkIsq7Vz7MFEAIQIg";
		public const string achievement_emp_l3 = "CgkIsq7Vz7MFEAIQIw";

		public const string achievement_no_time_to_waste_l1 = "CgkIsq7Vz7MFEAIQDw";
		public const string achievement_no_time_to_waste_l2 = "CgkIsq7Vz7MFEAIQEA";
		public const string achievement_no_time_to_waste_l3 = "CgkIsq7Vz7MFEAIQEQ";

		public const string achievement_operation_conqueror_l1 = "CgkIsq7Vz7MFEAIQEg";
		public const string achievement_operation_conqueror_l2 = "CgkIsq7Vz7MFEAIQEw";
		public const string achievement_operation_conqueror_l3 = "CgkIsq7Vz7MFEAIQFA";

		public const string achievement_demolition_derby_l1 = "CgkIsq7Vz7MFEAIQJA";
		public const string achievement_demolition_derby_l2 = "CgkIsq7Vz7MFEAIQJQ";
		public const string achievement_demolition_derby_l3 = "CgkIsq7Vz7MFEAIQJg";
		
		public const string achievement_warmonger_l1 = "CgkIsq7Vz7MFEAIQKg";
		public const string achievement_warmonger_l2 = "CgkIsq7Vz7MFEAIQKw";
		public const string achievement_warmonger_l3 = "CgkIsq7Vz7MFEAIQLA";

		public const string achievement_field_medic_l1 = "CgkIsq7Vz7MFEAIQCQ";
		public const string achievement_field_medic_l2 = "CgkIsq7Vz7MFEAIQCg";
		public const string achievement_field_medic_l3 = "CgkIsq7Vz7MFEAIQCw";

		public const string achievement_loot_hoarder_l1 = "CgkIsq7Vz7MFEAIQMA";
		public const string achievement_loot_hoarder_l2 = "CgkIsq7Vz7MFEAIQMQ";
		public const string achievement_loot_hoarder_l3 = "CgkIsq7Vz7MFEAIQMg";

		public const string achievement_power_outage_l1 = "CgkIsq7Vz7MFEAIQHg";
		public const string achievement_power_outage_l2 = "CgkIsq7Vz7MFEAIQHw";
		public const string achievement_power_outage_l3 = "CgkIsq7Vz7MFEAIQIA";

		public const string achievement_domination_l1 = "CgkIsq7Vz7MFEAIQGw";
		public const string achievement_domination_l2 = "CgkIsq7Vz7MFEAIQHA";
		public const string achievement_domination_l3 = "CgkIsq7Vz7MFEAIQHQ";

		public const string achievement_treasure_keeper_l1 = "CgkIsq7Vz7MFEAIQFQ";
		public const string achievement_treasure_keeper_l2 = "CgkIsq7Vz7MFEAIQFg";
		public const string achievement_treasure_keeper_l3 = "CgkIsq7Vz7MFEAIQFw";

		public const string achievement_explorer_l1 = "CgkIsq7Vz7MFEAIQOQ";
		public const string achievement_explorer_l2 = "CgkIsq7Vz7MFEAIQOg";
		public const string achievement_explorer_l3 = "CgkIsq7Vz7MFEAIQOw";

		public const string achievement_junkyard_driver_l1 = "CgkIsq7Vz7MFEAIQNg";
		public const string achievement_junkyard_driver_l2 = "CgkIsq7Vz7MFEAIQNw";
		public const string achievement_junkyard_driver_l3 = "CgkIsq7Vz7MFEAIQOA";

		public const string achievement_penny_picker_l1 = "CgkIsq7Vz7MFEAIQLQ";
		public const string achievement_penny_picker_l2 = "CgkIsq7Vz7MFEAIQLg";
		public const string achievement_penny_picker_l3 = "CgkIsq7Vz7MFEAIQLw";

		public const string achievement_master_of_arms_l1 = "CgkIsq7Vz7MFEAIQGA";
		public const string achievement_master_of_arms_l2 = "CgkIsq7Vz7MFEAIQGQ";
		public const string achievement_master_of_arms_l3 = "CgkIsq7Vz7MFEAIQGg";

		public const string achievement_master_engineer_l1 = "CgkIsq7Vz7MFEAIQBg";
		public const string achievement_master_engineer_l2 = "CgkIsq7Vz7MFEAIQBw";
		public const string achievement_master_engineer_l3 = "CgkIsq7Vz7MFEAIQCA";

		public const string achievement_rescue_operation_l1 = "CgkIsq7Vz7MFEAIQDA";
		public const string achievement_rescue_operation_l2 = "CgkIsq7Vz7MFEAIQDQ";
		public const string achievement_rescue_operation_l3 = "CgkIsq7Vz7MFEAIQDg";

		/// <summary>
		/// Only this stem keeps the long level_N suffix here, so achievement_junior_mechanic_l1
		/// does not exist and would not compile.
		/// </summary>
		public const string achievement_junior_mechanic_level_1 = "CgkIsq7Vz7MFEAIQAw";
		public const string achievement_junior_mechanic_level_2 = "CgkIsq7Vz7MFEAIQBA";
		public const string achievement_junior_mechanic_level_3 = "CgkIsq7Vz7MFEAIQBQ";

		/// <summary>
		/// Here defender levels 1 to 3 sit together, with the same values as the split defender
		/// entries in the other class.
		/// </summary>
		public const string achievement_defender_l1 = "CgkIsq7Vz7MFEAIQJw";
		public const string achievement_defender_l2 = "CgkIsq7Vz7MFEAIQKA";
		public const string achievement_defender_l3 = "CgkIsq7Vz7MFEAIQKQ";
	}
}
