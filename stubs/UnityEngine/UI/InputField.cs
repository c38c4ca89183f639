// Stand-in for the Unity engine's UnityEngine.UI.InputField: text changes raise onValueChanged. No keyboard.
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class InputField : Selectable
	{
		[System.Serializable]
		public class OnChangeEvent : UnityEvent<string> { }

		[SerializeField] protected string m_Text = "";
		[SerializeField] protected int m_CharacterLimit;
		[SerializeField] protected Text m_TextComponent;

		OnChangeEvent m_OnValueChanged = new OnChangeEvent();

		public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

		public string text
		{
			get { return m_Text; }
			set
			{
				// Newlines stay in the text here; Unity strips them when the field is single-line.
				value = value ?? "";
				if (m_CharacterLimit > 0 && value.Length > m_CharacterLimit) value = value.Substring(0, m_CharacterLimit);
				if (m_Text == value) return;
				m_Text = value;
				if (m_TextComponent != null) m_TextComponent.text = m_Text;
				m_OnValueChanged.Invoke(m_Text);
			}
		}
	}
}
