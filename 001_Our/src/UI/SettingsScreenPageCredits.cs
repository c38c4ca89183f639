using UnityEngine;

namespace Our.UI
{
	/// <summary>
	/// Settings page with the game's credits; Back returns to the main page.
	/// </summary>
	public class SettingsScreenPageCredits : SettingsScreenPageBase
	{
		#region Constants -> Private

		private const string TAG = "SettingsScreenPageCredits: ";

		#endregion // Constants -> Private

		#region Methods -> Public

		public override void OnBackButtonClicked()
		{
			base.OnBackButtonClicked();

			OpenPage<SettingsScreenPageMain>();
		}

		#endregion // Methods -> Public

		#region Methods -> Protected

		protected override void OnPageOpened()
		{
			base.OnPageOpened();

			SetBackButtonVisible(true);
		}

		#endregion // Methods -> Protected
	}
}
