using UnityEngine;

namespace Our
{
	/// <summary>
	/// Game data that owns a skill tree (a soldier type, a cover type): the tree asks it for its
	/// skill lists, its level and its elite status purchase.
	/// </summary>
	public interface IGameDataWithSkillTree
	{
		SkillTree SkillTree { get; }

		int CurrentLevel { get; }

		GamePurchaseManager.PurchaseForHardCurrencyConfiguration EliteStatusPurchaseConfig { get; }

		BuildingDataHandlerBase.HardCurrencyPurchaseCostConfiguration EliteStatusPurchaseCostConfig { get; }

		Sprite SkillPurchaseBadIcon { get; }

		/// <summary>
		/// Registers the skill lists through SkillTree.RegisterSkillList.
		/// </summary>
		void OnRegisterSkillLists();

		void OnSkillActivated( SkillDataHandlerBase activatedSkillData );

		void OnUnlockedEliteStatus();

		void RebuildSkillTree()
		{
			SkillTree.RebuildSkillTree( this );
		}
	}
}
