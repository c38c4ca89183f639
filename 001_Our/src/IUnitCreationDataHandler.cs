using UnityEngine;

namespace Our
{
	/// <summary>
	/// A unit that a building creates in slots (soldiers healed in the hospital, covers built in
	/// the cover institute).
	/// </summary>
	public interface IUnitCreationDataHandler
	{
		Sprite ProfileSprite { get; }

		Sprite InjuredSprite { get; }

		bool CanStartCreating();

		bool CanStartCreating( int slotIndex );

		void StartCreating();

		void StartCreating( int slotIndex );

		int GetFirstFreeSlotIndex();
	}
}
