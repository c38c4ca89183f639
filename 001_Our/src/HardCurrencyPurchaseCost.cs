/*
 * JSON-serializable (opt-in) holder for an integer hard-currency cost. The parameterless
 * constructor leaves the cost at 0.
 */
using UnityEngine;

using Newtonsoft.Json;

using Our.Serialization;
using Our.TableEditor;

namespace Our
{
	[System.Serializable]
	[JsonObject( MemberSerialization.OptIn )]
	public class HardCurrencyPurchaseCost
	{
		private const string TAG = "HardCurrencyPurchaseCost: ";


		[SerializeField][JsonProperty]
		[Tooltip( "Hard Currency cost for a purchase." )]
		public int						_HardCurrencyCost;

		public HardCurrencyPurchaseCost()
		{
		}

		public HardCurrencyPurchaseCost( int hcCost )
		{
			_HardCurrencyCost = hcCost;
		}
	}
}
