/*
 * Fills two labels with the health and command point cost of the emplacement handler bound as
 * Data. CheckDataValidity lets only null or such a handler through. RebuildGUI picks the current
 * properties and, where an upgrade exists, the next level's, and FormatValues joins each pair into
 * one string.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
	/// <summary>
	/// The properties of the selected emplacement in the workshop: health and command points now,
	/// and at the next level.
	/// </summary>
	[RequireComponent(typeof(NewRequiredComponentsWithID))]
	public class EmplacementPropertiesGuiData : GuiDataComponentBase
	{
		#region Constants -> Private

		private const string TAG = "EmplacementPropertiesGuiData: ";

		#endregion // Constants -> Private

		#region Fields -> Serialized

		[RequiredComponentID(typeof(Text), true)]
		[SerializeField]
		private string _HealthLabelComponentID = "emplacement_health_label";

		[RequiredComponentID(typeof(Text), true)]
		[SerializeField]
		private string _CommandPointsLabelComponentID = "emplacement_command_points_label";

		#endregion // Fields -> Serialized

		#region Properties -> Public

		public EmplacementDataHandlerBase EmplacementDataHandler
		{
			// The as cast gives null for any other data, and RebuildGUI then changes nothing.
			get { return Data as EmplacementDataHandlerBase; }
		}

		#endregion // Properties -> Public

		#region Methods -> Public

		public override bool CheckDataValidity(object data)
		{
			// Null passes too; RebuildGUI then returns early and the labels keep their last text.
			return data == null || data is EmplacementDataHandlerBase;
		}

		#endregion // Methods -> Public

		#region Methods -> Protected

		/// <summary>
		/// "now -> next" for an emplacement that can still be upgraded, "now" otherwise; a not yet
		/// built emplacement shows its first level.
		/// </summary>
		protected override void RebuildGUI()
		{
			EmplacementDataHandlerBase emplacement = EmplacementDataHandler;
			if (emplacement == null) {
				return;
			}

			// An emplacement not yet built shows its first level as its current values.
			EmplacementDataHandlerBase.EmplacementPropertiesBase current = emplacement.IsEmplacementCreated ? emplacement.PlayersEmplacementProperties : emplacement.CalcPropertiesForFirstLevel();
			// There is no next level for an unbuilt emplacement or one at its top level, so both
			// labels then show a single value.
			EmplacementDataHandlerBase.EmplacementPropertiesBase next = emplacement.IsEmplacementCreated && !emplacement.IsAtMaxLevel ? emplacement.CalcPropertiesForNextLevel() : null;

			GetRegisteredComponentWithID<Text>(_HealthLabelComponentID).text = FormatValues(current._Health, next == null ? (int?)null : next._Health);
			GetRegisteredComponentWithID<Text>(_CommandPointsLabelComponentID).text = FormatValues(current._CommandPointsCost, next == null ? (int?)null : next._CommandPointsCost);
		}

		#endregion // Methods -> Protected

		#region Methods -> Private

		private static string FormatValues(int current, int? next)
		{
			// E.g. health 100 with 150 next gives "100 -> 150"; with no next level it gives "100".
			return next.HasValue ? current + " -> " + next.Value : current.ToString();
		}

		#endregion // Methods -> Private
	}
}
