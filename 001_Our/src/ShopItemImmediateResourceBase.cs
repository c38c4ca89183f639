/*
 * Abstract base for shop items that grant a resource at once. It holds the inspector-set name,
 * icon, category, new flag and sort priority, and leaves cost, cost type, reward, reward type,
 * visibility and the purchase action to subclasses. Subclasses override SkuGameCode when they have
 * one; otherwise it stays an empty string.
 */
using System;
using UnityEngine;
using Our.Common;

namespace Our
{

  //
  // Our.ShopItemImmediateResourceBase
  //

  [Serializable]
  abstract public class
  ShopItemImmediateResourceBase : IShopItem
  {


    #region variables



    //
    // private
    //

    private const string TAG = "ShopItemImmediateResourceBase: ";


    //
    // serialized
    //

    [SerializeField]
    private string _ItemName = string.Empty;

    [SerializeField]
    private Sprite _ItemIcon;

    [SerializeField]
    private ShopItemCategory _Category;

    [SerializeField]
    private bool _IsNew;

    [SerializeField]
    private int _SortPriority;


    #endregion


    //
    // public variables
    //

    virtual public string
    SkuGameCode
    {
      get { return string.Empty; }
    }

    public string
    ItemName
    {
      get { return _ItemName; }
    }

    public Sprite
    ItemIcon
    {
      get { return _ItemIcon; }
    }

    public ShopItemCategory
    ItemCategory
    {
      get { return _Category; }
    }

    public bool
    IsItemNew
    {
      get { return _IsNew; }
    }

    public string
    OverridePurchaseQuestion
    {
      // Null for every item of this kind, so these items carry no purchase question of their own.
      get { return null; }
    }

    public int
    SortPriority
    {
      get { return _SortPriority; }
    }

    abstract public float
    ItemCost { get; }
    abstract public ShopItemCostType
    ItemCostType { get; }

    abstract public float
    Reward { get; }
    abstract public ResourceRewardType
    RewardType { get; }


    //
    // public functions
    //

    abstract public bool
    ShouldHide();
    abstract public bool
    ExecutePurchase();


    //
    // public types
    //

    public enum ResourceRewardType
    {
      /// <summary>
      /// Reward kinds a subclass can report; the relative soft-currency item maps its own currency
      /// types onto Coins and Scrap.
      /// </summary>
      HardCurrency,
      Coins,
      Scrap,
    }

  } // class ShopItemImmediateResourceBase

} // namespace Our
