using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
	/// <summary>
	/// One item of the tech tree (a building, an emplacement, a reward, ...) with its description;
	/// its data is what the item stands for.
	/// </summary>
	[RequireComponent(typeof(NewRequiredComponentsWithID))]
	public abstract class TechTreeItemBase : GuiDataComponentBase
	{
		#region Constants -> Private

		private const string TAG = "TechTreeItemBase: ";

		#endregion // Constants -> Private

		#region Fields -> Serialized

		[RequiredComponentID(typeof(Text), true)]
		[SerializeField]
		protected string _DescriptionTextComponentID = "description_text";

		#endregion // Fields -> Serialized

		#region Methods -> Protected

		protected void SetDescription(string description)
		{
			NewComponentsWithID.GetRegisteredComponent<Text>(_DescriptionTextComponentID).text = description;
		}

		#endregion // Methods -> Protected
	}
}
