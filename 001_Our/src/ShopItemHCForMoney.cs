/*
 * Describes a shop offer priced in real money that, when purchased, adds a fixed, inspector-set
 * amount of hard currency to the player. The cost, reward and sku code come from serialized
 * fields, while the cost type and reward type are fixed by the getters.
 */
using System;
using UnityEngine;

namespace Our
{

  //
  // Our.ShopItemHCForMoney
  //

  [Serializable]
  public class
  ShopItemHCForMoney : ShopItemImmediateResourceBase
  {


    #region variables



    //
    // private
    //

    private const string TAG = "ShopItemHCForMoney: ";


    //
    // serialized
    //

    [SerializeField]
    private float _Cost;

    [SerializeField]
    private int _Reward;

    [SerializeField]
    private string _SkuGameCode = string.Empty;


    #endregion


    //
    // public variables
    //

    public override string
    SkuGameCode
    {
      get { return _SkuGameCode; }
    }

    public override float
    ItemCost
    {
      get { return _Cost; }
    }
    public override ShopItemCostType
    ItemCostType
    {
      // The cost type is constant, so _Cost is read as a real-money price for every instance of
      // this item.
      get { return ShopItemCostType.RealMoney; }
    }

    public override float
    Reward
    {
      get { return _Reward; }
    }
    public override ResourceRewardType
    RewardType
    {
      get { return ResourceRewardType.HardCurrency; }
    }


    //
    // public functions
    //

    public override bool
    ShouldHide()
    {
      return false;
    }

    public override bool
    ExecutePurchase()
    {
      // Grants the serialized integer reward and reports success in every case, since nothing from
      // the add call is checked.
      GameData.Get().PlayerDataHandler.AddHardCurrency(_Reward);

      return true;
    }

  } // class ShopItemHCForMoney

} // namespace Our
