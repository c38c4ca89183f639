using UnityEngine;

namespace Our
{
	/// <summary>
	/// Pop up attribute.
	/// This attribute will accept strings and generate a popup with labels from them.
	/// </summary>
	public class PopUpAttribute : PropertyAttribute
	{
		/// <summary>
		/// Labels for the editor popup, in the order they were passed to the constructor.
		/// </summary>
		public string[] items;

		public PopUpAttribute (params string[] args)
		{
			items = args;
		}
	}
}
