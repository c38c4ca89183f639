/*
 * Holds analytics values in plain data classes and converts them into the DeltaDNA SDK's
 * ProductBuilder and EventBuilder objects. DDNAProduct collects items, virtual currencies and real
 * currencies and builds one ProductBuilder from them. DDNAReward and DDNATransaction nest those
 * product builders inside event parameters. An extension method adds enum values as their string
 * names.
 */
using UnityEngine;
using System.Collections.Generic;
using Our.UI;
using DeltaDNA;

namespace Our
{
	/// <summary>
	/// Item.
	/// </summary>
	public class DDNAItem
	{
		private const string TAG = "DDNAItem: ";

		public DDNAItem(){}

		/// <summary>
		/// The parameterless constructor leaves ItemAmount at 0 and both strings null.
		/// </summary>
		public DDNAItem(string name, string type, int amount)
		{
			ItemAmount = amount;
			ItemType 	= type;
			ItemName 	= name;
		}

		public int ItemAmount
		{
			get;
			set;
		}

		public string ItemType
		{
			get;
			set;
		}

		public string ItemName
		{
			get;
			set;
		}
	}

	/// <summary>
	/// Real currency.
	/// </summary>
	public class DDNARealCurrency
	{
		private const string TAG = "DDNARealCurrency: ";

		public DDNARealCurrency(){}

		public DDNARealCurrency(string type, int amount)
		{
			RealCurrencyType 	= type;
			RealCurrencyAmount	 = amount;
		}

		public string RealCurrencyType
		{
			get;
			set;
		}

		public int RealCurrencyAmount
		{
			get;
			set;
		}
	}

	public class DDNAVirtualCurrency
	{
		private const string TAG = "DDNAVirtualCurrency: ";

		public DDNAVirtualCurrency(){}

		public DDNAVirtualCurrency(string name, string type, int amount)
		{
			VirtualCurrencyName 	= name;
			VirtualCurrencyAmount 	= amount;
			VirtualCurrencyType 	= type;
		}

		public string VirtualCurrencyName
		{
			get;
			set;
		}

		public string VirtualCurrencyType
		{
			get;
			set;
		}

		public int VirtualCurrencyAmount
		{
			get;
			set;
		}
	}

	public class DDNAProduct
	{
		private const string TAG = "DDNARewardProducts: ";

		/// <summary>
		/// All three lists are created here, so GetProductBuilder can loop over them without null
		/// checks. An empty product builds an empty ProductBuilder.
		/// </summary>
		public DDNAProduct()
		{
			RealCurrencies 		= new List<DDNARealCurrency>();
			VirtualCurrencies 	= new List<DDNAVirtualCurrency>();
			items 				= new List<DDNAItem>();
		}

		public List<DDNAVirtualCurrency>VirtualCurrencies
		{
			get;
			set;
		}

		public List<DDNAItem> items
		{
			get;
			set;
		}

		public List<DDNARealCurrency> RealCurrencies
		{
			get;
			set;
		}

		/// <summary>
		/// Adds items first, then virtual currencies, then real currencies, each in list order. A
		/// list set to null after construction would throw in its loop.
		/// </summary>
		public ProductBuilder GetProductBuilder()
		{
			ProductBuilder pb = new ProductBuilder();

			foreach(DDNAItem item in items)
			{
				pb.AddItem(item.ItemName, item.ItemType, item.ItemAmount);
			}

			foreach(DDNAVirtualCurrency currency in VirtualCurrencies)
			{
				pb.AddVirtualCurrency(currency.VirtualCurrencyName, currency.VirtualCurrencyType, currency.VirtualCurrencyAmount);
			}

			foreach(DDNARealCurrency currency in RealCurrencies)
			{
				pb.AddRealCurrency(currency.RealCurrencyType, currency.RealCurrencyAmount);
			}

			return pb;
		}
	}

	public class DDNAReward
	{
		private const string TAG = "DDNAReward: ";

		public DDNAReward(){}

		public DDNAReward(string name, DDNAProduct products)
		{
			RewardName = name;
			RewardProducts = products;
		}

		public DDNAProduct RewardProducts
		{
			get;
			set;
		}

		public string RewardName
		{
			get;
			set;
		}

		/// <summary>
		/// Writes only the product builder under "reward"; RewardName is not added. Returns the
		/// same builder it was given, so calls can be chained. RewardProducts must be set, or
		/// GetProductBuilder is called on null.
		/// </summary>
		public EventBuilder WriteToEventBuilder(EventBuilder eb)
		{
			eb.AddParam("reward", RewardProducts.GetProductBuilder());

			return eb;
		}
	}

	public class DDNATransaction
	{
		private const string TAG = "DDNATransaction: ";

		public DDNAProduct ProductsSpent
		{
			get;
			set;
		}

		public string TransactorID
		{
			get;
			set;
		}

		public DDNAProduct ProductsReceived
		{
			get;
			set;
		}

		public string TransactionServer
		{
			get;
			set;
		}

		public string TransactionType
		{
			get;
			set;
		}

		public string TransactionReceipt
		{
			get;
			set;
		}

		public bool IsInitiator
		{
			get;
			set;
		}

		public string PaymentCountry
		{
			get;
			set;
		}

		public string ProductID
		{
			get;
			set;
		}

		public string TransactionID
		{
			get;
			set;
		}  

		public string TransactionName
		{
			get;
			set;
		} 

		/// <summary>
		/// Values meant for TransactionType, which is sent as given and only when not null or
		/// empty.
		/// </summary>
		public const string TransactionTypeSale		= "SALE";
		public const string TransactionTypeTrade 	= "TRADE";
		public const string TransactionTypePurchase = "PURCHASE";
		 
		/// <summary>
		/// Optional values are skipped when null or empty, so they are left out of the event rather
		/// than sent blank. isInitiator and transactionName are always added, even when IsInitiator
		/// is false or TransactionName is null. Spent and received products are each turned into
		/// their own ProductBuilder.
		/// </summary>
		public EventBuilder CreateEventBuilder()
		{		
			EventBuilder eb = new EventBuilder();
			
			if(ProductsSpent != null)
				eb.AddParam("productsSpent", ProductsSpent.GetProductBuilder());
			
			if(ProductsReceived != null)
				eb.AddParam("productsReceived", ProductsReceived.GetProductBuilder());
			
			if(!string.IsNullOrEmpty(TransactorID))
				eb.AddParam("transactorID", TransactorID);

			if(!string.IsNullOrEmpty(TransactionServer))
				eb.AddParam("transactionServer", TransactionServer);
			
			if(!string.IsNullOrEmpty(TransactionReceipt))
				eb.AddParam("transactionReceipt", TransactionReceipt);
			
			eb.AddParam("isInitiator", IsInitiator);

			if(!string.IsNullOrEmpty(PaymentCountry))
				eb.AddParam("paymentCountry", PaymentCountry);
			
			if(!string.IsNullOrEmpty(TransactionID))
				eb.AddParam("transactionID", TransactionID);
			
			eb.AddParam("transactionName", TransactionName);
			
			if(!string.IsNullOrEmpty(ProductID))
				eb.AddParam("productID", ProductID);

			if(!string.IsNullOrEmpty(TransactionType))
				eb.AddParam("transactionType", TransactionType);
		
			return eb;
		}
	}

	public class DDNALevelUp 
	{
		private const string TAG = "DDNALevelUp: ";

		public DDNALevelUp ()
		{
		
		}
	}

	/// <summary>
	/// Event builder extentions. it does the same thing with Add param but enables to accept enums without casting into string
	/// </summary>
	public static class EventBuilderExtentions
	{
		/// <summary>
		/// Works for any T, since only ToString is called. An enum value is sent as its member
		/// name, so a member named Soldier becomes the string "Soldier". A null reference-type
		/// value would throw on ToString.
		/// </summary>
		public static void AddEnumParam<T>(this EventBuilder eb, string key, T value)
		{
			eb.AddParam(key, value.ToString ());
		}
	}
}
