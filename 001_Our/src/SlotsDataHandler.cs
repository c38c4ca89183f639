using System;
using UnityEngine;

namespace Our
{
	/// <summary>
	/// The slots of a building: a number per building level plus premium slots bought for hard
	/// currency (PremiumSlotData gives how many and at what cost). The bought count is saved.
	/// </summary>
	[Serializable]
	public class SlotsDataHandler
	{
		private const string TAG = "SlotsDataHandler: ";

		/// <summary>
		/// The building whose levels give the slots.
		/// </summary>
		public interface IGameDataWithSlots
		{
			int MaxLevel { get; }

			int BuildingLevel { get; }

			string BuildingName { get; }

			int GetNumberOfSlotsForLevel( int level );
		}

		public Action _OnUnlockedPremiumSlotsChanged = null;

		#region Data
		[SerializeField]
		private GamePurchaseManager.PurchaseForHardCurrencyConfiguration _PurchasePremiumSlotConfig = new GamePurchaseManager.PurchaseForHardCurrencyConfiguration();

		private IGameDataWithSlots _GameDataWithSlots;
		private BuildingDataHandlerBase.PremiumSlotData _PremiumSlotData;
		private string _SaveKey = string.Empty;
		#endregion

		public IGameDataWithSlots GameDataWithSlots { get { return _GameDataWithSlots; } }

		public int UnlockedPremiumSlotsCount { get; private set; }

		public void Initialize( IGameDataWithSlots gameDataWithSlots, BuildingDataHandlerBase.PremiumSlotData premiumSlotData, string saveKey )
		{
			_GameDataWithSlots = gameDataWithSlots;
			_PremiumSlotData = premiumSlotData;
			_SaveKey = saveKey;

			UnlockedPremiumSlotsCount = GameSaveController.Get().GetInt( _SaveKey, 0 );
		}

		/// <summary>
		/// The level whose slot count applies now.
		/// </summary>
		public int GetEffectiveLevelForSlotCount()
		{
			return _GameDataWithSlots.BuildingLevel;
		}

		/// <summary>
		/// Level slots plus bought premium slots; none while the building is not built.
		/// </summary>
		public int GetCurrentSlotsCount()
		{
			int level = GetEffectiveLevelForSlotCount();
			return level >= 1 ? _GameDataWithSlots.GetNumberOfSlotsForLevel( level ) + UnlockedPremiumSlotsCount : 0;
		}

		public int GetRemainingPremiumSlotsForPurchase()
		{
			return Mathf.Max( 0, _PremiumSlotData.PremiumSlotCount - UnlockedPremiumSlotsCount );
		}

		/// <summary>
		/// Hard currency price of the next premium slot; 0 when none is left.
		/// </summary>
		public int GetPurchasePremiumSlotCost()
		{
			return GetRemainingPremiumSlotsForPurchase() > 0 ? _PremiumSlotData.GetPremiumSlotCostHC( UnlockedPremiumSlotsCount ) : 0;
		}

		public void PurchasePremiumSlot()
		{
			if( GetRemainingPremiumSlotsForPurchase() > 0 )
			{
				var cost = new BuildingDataHandlerBase.HardCurrencyPurchaseCostConfiguration( GetPurchasePremiumSlotCost() );
				GamePurchaseManager.Get().PurchaseForHardCurrency( _PurchasePremiumSlotConfig, cost, ExecutePurchasePremiumSlot );
			}
		}

		private bool ExecutePurchasePremiumSlot()
		{
			// Checked again: the last slot may have been bought while the purchase was pending.
			bool success = GetRemainingPremiumSlotsForPurchase() > 0;
			if( success )
			{
				UnlockedPremiumSlotsCount++;
				GameSaveController.Get().SetInt( _SaveKey, UnlockedPremiumSlotsCount );

				if( _OnUnlockedPremiumSlotsChanged != null )
				{
					_OnUnlockedPremiumSlotsChanged();
				}
			}

			return success;
		}
	}
}
