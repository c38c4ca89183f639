// Stand-in for the Unity engine's UnityEngine.UI.InputField: text changes raise onValueChanged; DeactivateInputField raises onEndEdit. No keyboard.
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class InputField : Selectable
	{
		[System.Serializable]
		public class OnChangeEvent : UnityEvent<string> { }
		[System.Serializable]
		public class SubmitEvent : UnityEvent<string> { }

		[SerializeField] protected string m_Text = "";
		[SerializeField] protected int m_CharacterLimit;
		[SerializeField] protected Text m_TextComponent;

		OnChangeEvent m_OnValueChanged = new OnChangeEvent();
		SubmitEvent m_OnEndEdit = new SubmitEvent();

		public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
		public SubmitEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }
		public int characterLimit { get { return m_CharacterLimit; } set { m_CharacterLimit = value; } }
		public Text textComponent { get { return m_TextComponent; } set { m_TextComponent = value; } }

		public string text
		{
			get { return m_Text; }
			set
			{
				value = value ?? "";
				if (m_CharacterLimit > 0 && value.Length > m_CharacterLimit) value = value.Substring(0, m_CharacterLimit);
				if (m_Text == value) return;
				m_Text = value;
				if (m_TextComponent != null) m_TextComponent.text = m_Text;
				m_OnValueChanged.Invoke(m_Text);
			}
		}

		//! Ends editing (the stand-in has no keyboard: a test or the host calls it): raises onEndEdit.
		public void DeactivateInputField() { m_OnEndEdit.Invoke(m_Text); }
	}
}
