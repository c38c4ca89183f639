/*
 * An info popup button whose data is a serialized currency record, which the InfoPopupData
 * override exposes to the base button.
 */
using UnityEngine;

namespace Our.UI
{
	public class InfoPopupButtonCurrency : InfoPopupButtonGeneralBase
	{
		#region Consts

		private const string TAG = "InfoPopupButtonCurrency: ";

		#endregion

		#region Fields

		[SerializeField]
		private InfoPopupGuiDataCurrency.CurrencyData _InfoPopupData = new InfoPopupGuiDataCurrency.CurrencyData();

		#endregion
		#region Properties

		protected override InfoPopupGuiDataBase.DataBase InfoPopupData
		{
			get { return _InfoPopupData; }
		}

		#endregion
	}
}
