// Stand-in for the Unity engine's UnityEngine.UI.Toggle: isOn raises onValueChanged when it changes; a group keeps one on.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Toggle : Selectable, IPointerClickHandler
	{
		[System.Serializable]
		public class ToggleEvent : UnityEvent<bool> { }

		[SerializeField] bool m_IsOn;
		[SerializeField] ToggleGroup m_Group;

		public ToggleEvent onValueChanged = new ToggleEvent();

		public ToggleGroup group
		{
			get { return m_Group; }
			set
			{
				if (m_Group != null) m_Group.UnregisterToggle(this);
				m_Group = value;
				if (m_Group != null && IsActive())
				{
					m_Group.RegisterToggle(this);
					if (m_IsOn) m_Group.NotifyToggleOn(this);
				}
			}
		}

		public bool isOn
		{
			get { return m_IsOn; }
			set { Set(value); }
		}

		void Set(bool value)
		{
			if (m_IsOn == value) return;
			// A group that does not allow switching off keeps its last toggle on.
			if (m_Group != null && IsActive() && !value && !m_Group.AnyTogglesOn(this) && !m_Group.allowSwitchOff) return;
			m_IsOn = value;
			if (m_Group != null && IsActive() && value) m_Group.NotifyToggleOn(this);
			// Unity's Toggle also fades its check graphic in or out here. This stub has no graphic
			// and only stores the value and raises the event.
			onValueChanged.Invoke(m_IsOn);
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			if (m_Group != null) m_Group.RegisterToggle(this);
		}

		protected override void OnDisable()
		{
			if (m_Group != null) m_Group.UnregisterToggle(this);
			base.OnDisable();
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left) return;
			if (!IsActive() || !IsInteractable()) return;
			isOn = !isOn;
		}
	}
}
