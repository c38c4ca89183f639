/*
 * Pairs a soft currency amount with an integer hard currency amount.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Our.UI;

namespace Our
{
	[System.Serializable]
	public struct CurrencyValues
	{
		private const string TAG = "CurrencyValues: ";

		[SerializeField]
		public SoftCurrency _SoftCurrency;
		[SerializeField]
		public int _HardCurrency;
		
		public CurrencyValues( SoftCurrency softCurrency, int hardCurrency )
		{
			_SoftCurrency = softCurrency;
			_HardCurrency = hardCurrency;
		}
		
		public CurrencyValues( SoftCurrency softCurrency )
		{
			_SoftCurrency = softCurrency;
			_HardCurrency = 0;
		}
		
		public CurrencyValues( int hardCurrency )
		{
			// The one-argument constructors leave the missing part at its default: hard currency
			// 0, or default(SoftCurrency).
			_SoftCurrency = default( SoftCurrency );
			_HardCurrency = hardCurrency;
		}
	}
}
