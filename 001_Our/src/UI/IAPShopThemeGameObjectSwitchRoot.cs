/*
 * Refreshes every theme switch beneath it, inactive ones included, on Awake and on each enable. A
 * switch that has deactivated itself gets no OnEnable of its own, so this root is what can show it
 * again.
 */
namespace Our.UI
{
	using UnityEngine;

	using System.Collections.Generic;


	public class IAPShopThemeGameObjectSwitchRoot : MonoBehaviour
	{
		private const string TAG = "IAPShopThemeGameObjectSwitchRoot: ";

		private List<IAPShopThemeGameObjectSwitch> _Switches = new List<IAPShopThemeGameObjectSwitch>();


		protected void Awake()
		{
			this.UpdateSwitchList();
		}

		protected void OnEnable()
		{
			this.UpdateTheme();
		}

		private void UpdateSwitchList()
		{
			this._Switches.Clear();

			this._Switches.AddRange(gameObject.GetComponentsInChildren<IAPShopThemeGameObjectSwitch>(true));

			this.UpdateTheme();
		}

		private void UpdateTheme()
		{
			this._Switches.ForEach((IAPShopThemeGameObjectSwitch s) => 
			{
				s.UpdateTheme();
			});
		}
	}
}
