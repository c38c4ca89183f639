/*
 * JSON-serializable (opt-in) holder for a soft-currency cost, shown in expanded columns by the
 * table editor. Both the field initializer and the parameterless constructor start it at
 * SoftCurrency._Zero.
 */
using UnityEngine;

using Newtonsoft.Json;

using Our.Serialization;
using Our.TableEditor;

namespace Our
{
	[System.Serializable]
	[JsonObject( MemberSerialization.OptIn )]
	public class SoftCurrencyPurchaseCost
	{
		private const string TAG = "SoftCurrencyPurchaseCost: ";


		[SerializeField][JsonProperty]
		[ExpandColumn]
		[Tooltip( "Soft Currency cost for a purchase." )]
		public SoftCurrency				_SoftCurrencyCost = SoftCurrency._Zero;

		public SoftCurrencyPurchaseCost()
		{
			_SoftCurrencyCost = SoftCurrency._Zero;
		}

		public SoftCurrencyPurchaseCost( SoftCurrency scCost )
		{
			// Stores the given value as is, without validation.
			_SoftCurrencyCost = scCost;
		}
	}
}
