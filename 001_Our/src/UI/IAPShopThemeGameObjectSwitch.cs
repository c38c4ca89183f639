/*
 * Shows its GameObject only when the bit of the current IAP shop theme is set in the _Theme mask.
 * It checks on Awake, on each enable and whenever UpdateTheme is called.
 */
namespace Our.UI
{
	using UnityEngine;


	using IAPShopThemes = DynamicServerDataHandler.IAPShopThemes;


	public class IAPShopThemeGameObjectSwitch : MonoBehaviour
	{
		private const string TAG = "IAPShopThemeGameObjectSwitch: ";

		[SerializeField, EnumMask(typeof(IAPShopThemes))]
		private int _Theme = 1;


		public void UpdateTheme()
		{
			gameObject.SetActive(this._Theme.ContainsBit((int)GameData.Get().DynamicServerDataHandler.IAPShopTheme));
		}

		protected void Awake()
		{
			this.UpdateTheme();
		}

		protected void OnEnable()
		{
			this.UpdateTheme();
		}
	}
}
