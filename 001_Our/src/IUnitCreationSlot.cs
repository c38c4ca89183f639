using UnityEngine;

namespace Our
{
	/// <summary>
	/// A GUI slot that shows one unit being created.
	/// </summary>
	public interface IUnitCreationSlot
	{
		int SlotIndex { get; }

		Transform transform { get; }
	}
}
