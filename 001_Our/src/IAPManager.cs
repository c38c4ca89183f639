using System;
using System.Collections.Generic;
using UnityEngine;
using Billing;

namespace Our
{
	/// <summary>
	/// Sells the game's real-money items (SKUs) through the platform store and holds their data.
	/// It lives from scene 1 on; the store must have started (ManagerReady) before anything is sold.
	/// </summary>
	public class IAPManager : MonoBehaviour
	{
		#region Constant and Static Fields
		private const string TAG = "IAPManager: ";

		private static IAPManager _Instance;
		#endregion


		#region Types
		[Serializable]
		public class SKUItemData
		{
			public string _SkuGameCode;
			//! the price shown and reported while the store gives none.
			public float _DefaultRealMoneyCost;
			public int _HardCurrencyReward;
			public int _BonusHardCurrencyReward;

			//! the hard currency the SKU gives, its bonus included.
			public int FullHardCurrencyReward
			{
				get { return _HardCurrencyReward + _BonusHardCurrencyReward; }
			}
		}

		[Serializable]
		public class SKUItemDataList
		{
			[SerializeField]
			private List<SKUItemData> _Items = new List<SKUItemData>();

			public List<SKUItemData> Items
			{
				get { return _Items; }
			}

			//! an empty item (no game code) when the SKU is unknown.
			public SKUItemData GetSKUItem(string skuGameCode)
			{
				return _Items.Find(item => item._SkuGameCode == skuGameCode) ?? new SKUItemData();
			}
		}
		#endregion


		#region Fields
		[SerializeField]
		private SKUItemDataList _SkuData = new SKUItemDataList();
		#endregion


		#region Getters
		//! null until the instance of scene 1 has woken up.
		public static IAPManager Get()
		{
			return _Instance;
		}
		#endregion


		#region Properties
		public SKUItemDataList SkuData
		{
			get { return _SkuData; }
		}

		//! true once the store has started; purchases are refused before.
		public bool ManagerReady { get; private set; }
		#endregion


		#region Public / Instance Methods
		//! the store's listing of the SKU, or null when the store gives none.
		public IAPClientInterface.MarketItemInfo GetMarketItemInfo(string skuGameCode)
		{
			ProductInfo product = Store.GetProductInfo(skuGameCode);

			if (product == null)
			{
				return null;
			}

			return new IAPClientInterface.MarketItemInfo()
			{
				_ProductID = product.productId,
				_PriceMicros = product.priceMicros,
				_CurrencyCode = product.currencyCode,
			};
		}


		/// <summary>
		/// Buys the SKU in the store; onFinished gets the SKU and Purchased only when the store
		/// reports it paid.
		/// </summary>
		public static void Purchase(string skuGameCode, Action<string, IAPClientInterface.PurchaseProcessResult> onFinished)
		{
			if (_Instance == null || !_Instance.ManagerReady)
			{
				Debug.LogError(TAG + "Purchase of " + skuGameCode + " while the store is not ready.");
				onFinished(skuGameCode, IAPClientInterface.PurchaseProcessResult.Failed);
				return;
			}

			Store.Purchase(skuGameCode, (productId, state) =>
				{
					IAPClientInterface.PurchaseProcessResult result = state == PurchaseState.Paid
						? IAPClientInterface.PurchaseProcessResult.Purchased
						: IAPClientInterface.PurchaseProcessResult.Cancelled;

					Debug.Log(TAG + "Purchase of " + productId + ": " + result);
					onFinished(productId, result);
				});
		}
		#endregion


		#region MonoBehaviour
		protected void Awake()
		{
			if (_Instance == null)
			{
				_Instance = this;
				DontDestroyOnLoad(gameObject);
			}
			else
			{
				Debug.Log(TAG + "Object alredy exists in scene. Destroying duplicate: " + gameObject.name);
				DestroyImmediate(gameObject);
				return;
			}

			Store.Initialize(_SkuData.Items.ConvertAll(item => item._SkuGameCode).ToArray(), (success) =>
				{
					ManagerReady = success;
					if (!success)
					{
						Debug.LogError(TAG + "The store could not be started.");
					}
				});
		}


		protected void OnDestroy()
		{
			if (_Instance == this)
				_Instance = null;
		}
		#endregion
	}
}
