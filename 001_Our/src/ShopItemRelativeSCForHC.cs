/*
 * Sells a share of the player's soft-currency capacity for hard currency. The amount is the
 * fraction _RelativeReward of the maximum for one currency type, clamped to the room left below
 * that maximum. The hard-currency price is derived from that clamped amount, so cost, reward,
 * visibility and the purchase grant are all recomputed from current player data on each read and
 * can change between reads.
 */
using System;
using UnityEngine;
using Our.Common;

namespace Our
{

  //
  // Our.ShopItemRelativeSCForHC
  //

  [Serializable]
  public class
  ShopItemRelativeSCForHC : ShopItemImmediateResourceBase
  {


    #region variables



    //
    // private
    //

    private const string TAG = "ShopItemRelativeSCForHC: ";


    //
    // serialized
    //

    [SerializeField]
    [Range(0.0f, 1.0f)]
    private float _RelativeReward;

    [SerializeField]
    private SoftCurrencyType _RewardType;

    [SerializeField]
    public bool _HideWhenRewardIsGreaterThanCapacity;


    #endregion


    //
    // public variables
    //

    public override float
    ItemCost
    {
      get { return GameData.Get().PlayerDataHandler.CalcSoftCurrencyToHardCurrency(CalcSoftCurrencyReward()); }
    }

    public override ShopItemCostType
    ItemCostType
    {
      get { return ShopItemCostType.HardCurrency; }
    }

    public override float
    Reward
    {
      get { return CalcReward(); }
    }

    public override ResourceRewardType
    RewardType
    {
      get
      {
        ResourceRewardType result;

        switch (_RewardType)
        {
          case SoftCurrencyType.Coins:
            result = ResourceRewardType.Coins;
            break;

          case SoftCurrencyType.Resources:
            result = ResourceRewardType.Scrap;
            break;

          default:
            Debug.LogError("ASSERT; unknown reward type: {0}!".Format_(_RewardType));
            // An unmapped currency type is logged and yields a value outside the enum's named
            // members.
            result = (ResourceRewardType)(-1);
            break;
        }

        return result;
      }
    }


    //
    // public functions
    //

    public override bool
    ShouldHide()
    {
      // Hidden when the clamped reward is zero or less (the fraction rounds to 0 or no room is
      // left), or, with the flag set, when the full unclamped amount is larger than the room left.
      return ((CalcReward() <= 0) ||
              (_HideWhenRewardIsGreaterThanCapacity && CalcBaseReward() > GetMaxPossibleReward()));
    }

    public override bool
    ExecutePurchase()
    {
      GameData.Get().PlayerDataHandler.AddSoftCurrency(CalcSoftCurrencyReward());

      return true;
    }


    //
    // private functions
    //

    private int
    CalcBaseReward()
    {
      // Example: a maximum of 1000 with a fraction of 0.25 gives 250.
      return Mathf.RoundToInt(GameData.Get().PlayerDataHandler.MaxSoftCurrency[_RewardType] * _RelativeReward);
    }

    private int
    CalcReward()
    {
      // Example: a base of 250 with 100 room left gives 100; when current currency is above the
      // maximum the result is negative.
      return Mathf.Min(CalcBaseReward(), GetMaxPossibleReward());
    }

    private SoftCurrency
    CalcSoftCurrencyReward()
    {
      return new SoftCurrency()
      {
        [_RewardType] = CalcReward()
      };
    }

    private int
    GetMaxPossibleReward()
    {
      PlayerDataHandler player_data_handler = GameData.Get().PlayerDataHandler;

      SoftCurrency player_soft_currency_capacity = player_data_handler.MaxSoftCurrency;

      return player_soft_currency_capacity[_RewardType] - player_data_handler.CurrentSoftCurrency[_RewardType];
    }

  } // class ShopItemRelativeSCForHC

} // namespace Our
