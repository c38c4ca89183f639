// Stand-in for the Unity engine's UnityEngine.UI.ToggleGroup: switching one toggle on switches the others off.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class ToggleGroup : UIBehaviour
	{
		[SerializeField] bool m_AllowSwitchOff;
		readonly List<Toggle> m_Toggles = new List<Toggle>();

		public bool allowSwitchOff { get { return m_AllowSwitchOff; } set { m_AllowSwitchOff = value; } }

		public void RegisterToggle(Toggle toggle) { if (!m_Toggles.Contains(toggle)) m_Toggles.Add(toggle); }
		public void UnregisterToggle(Toggle toggle) { m_Toggles.Remove(toggle); }

		public void NotifyToggleOn(Toggle toggle)
		{
			foreach (Toggle other in m_Toggles.ToArray())
				if (other != toggle) other.isOn = false;
		}

		//! Whether a toggle other than the one asking is on.
		internal bool AnyTogglesOn(Toggle except) { return m_Toggles.Any(t => t != except && t.isOn); }
	}
}
