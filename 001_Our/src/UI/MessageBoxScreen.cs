/*
 * Queues modal messages and shows them one at a time. ShowMessage and Ask build a Message and pass
 * it to Show, which appends it to the queue and displays it only when no message is current.
 * ShowNextMessage takes the head of the queue, fills in the text, shows one icon and either OK or
 * Yes and No, then opens the screen. A button calls Answer, which clears the current message,
 * closes the box, runs the chosen callback and then shows the next queued message.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
	/// <summary>
	/// Modal message box: a message with an OK button, or a question with Yes and No buttons.
	/// Messages asked for while one is shown wait in turn. The answer's callback runs after the
	/// box has closed.
	/// </summary>
	[RequireComponent(typeof(NewRequiredComponentsWithID))]
	public class MessageBoxScreen : BaseUnityUIScreen
	{
		#region Constants -> Private

		private const string TAG = "MessageBoxScreen: ";

		#endregion // Constants -> Private

		#region Enums -> Public

		public enum MessageIconType
		{
			Info,
			Warning
		}

		#endregion // Enums -> Public

		#region Classes -> Private

		/// <summary>
		/// For a plain message _OnNo stays null. For an Ask call made without onNo, pressing No
		/// runs nothing.
		/// </summary>
		class Message
		{
			public string _Text;
			public MessageIconType _IconType;
			public bool _IsQuestion;
			public Action _OnYes;
			public Action _OnNo;
		}

		#endregion // Classes -> Private

		#region Static Fields -> Private

		static MessageBoxScreen _Instance = null;

		#endregion // Static Fields -> Private

		#region Fields -> Serialized

		[RequiredComponentID(typeof(Text), true)]
		[SerializeField] string _MessageTextComponentID = "message_text";

		[RequiredComponentID(typeof(RectTransform), true)]
		[SerializeField] string _InfoIconComponentID = "info_icon";

		[RequiredComponentID(typeof(RectTransform), true)]
		[SerializeField] string _WarningIconComponentID = "warning_icon";

		[RequiredComponentID(typeof(Button), true)]
		[SerializeField] string _OkButtonComponentID = "ok_button";

		[RequiredComponentID(typeof(Button), true)]
		[SerializeField] string _YesButtonComponentID = "yes_button";

		[RequiredComponentID(typeof(Button), true)]
		[SerializeField] string _NoButtonComponentID = "no_button";

		#endregion // Fields -> Serialized

		#region Fields -> Private

		List<Message> _PendingMessages = new List<Message>();
		/// <summary>
		/// Null means no box is showing. Show and Answer both test this to decide whether the next
		/// message can be displayed.
		/// </summary>
		Message _CurrentMessage = null;

		#endregion // Fields -> Private

		#region Static Methods -> Public

		public static MessageBoxScreen Get()
		{
			return _Instance;
		}

		public static void ShowMessage(string message, MessageIconType iconType)
		{
			ShowMessage(message, iconType, null);
		}

		/// <param name="onClosed">Called when the player has closed the message.</param>
		public static void ShowMessage(string message, MessageIconType iconType, Action onClosed)
		{
			// onClosed is stored as _OnYes because the OK button answers true.
			Show(new Message { _Text = message, _IconType = iconType, _IsQuestion = false, _OnYes = onClosed });
		}

		public static void Ask(string question, MessageIconType iconType, Action onYes)
		{
			Ask(question, iconType, onYes, null);
		}

		public static void Ask(string question, MessageIconType iconType, Action onYes, Action onNo)
		{
			Show(new Message { _Text = question, _IconType = iconType, _IsQuestion = true, _OnYes = onYes, _OnNo = onNo });
		}

		#endregion // Static Methods -> Public

		#region Unity Methods

		/// <summary>
		/// A second instance logs an error and returns before base.Awake and the button binding, so
		/// only the first instance handles messages.
		/// </summary>
		protected override void Awake()
		{
			if (_Instance == null) {
				_Instance = this;
			}
			else {
				Debug.LogError(TAG + "Instance already exists on GameObject: " + gameObject.name);
				return;
			}

			base.Awake();

			// OK and Yes both answer true; ShowNextMessage decides which of the two is visible.
			this.BindButton(_OkButtonComponentID, () => Answer(true));
			this.BindButton(_YesButtonComponentID, () => Answer(true));
			this.BindButton(_NoButtonComponentID, () => Answer(false));
		}

		#endregion // Unity Methods

		#region Methods -> Private

		private static void Show(Message message)
		{
			// Without an instance the message is dropped after the log, and its callbacks never
			// run.
			if (_Instance == null) {
				Debug.LogError(TAG + "No message box to show \"{0}\"!".Format_(message._Text));
				return;
			}

			_Instance._PendingMessages.Add(message);

			// Example: while message A is showing, B and C are asked. Both only queue, and after A
			// is answered B is shown, then C.
			if (_Instance._CurrentMessage == null) {
				_Instance.ShowNextMessage();
			}
		}

		/// <summary>
		/// The queue must not be empty. Show has just added an item, and Answer checks Count first.
		/// </summary>
		private void ShowNextMessage()
		{
			_CurrentMessage = _PendingMessages[0];
			_PendingMessages.RemoveAt(0);

			_ComponentsWithID.GetRegisteredComponent<Text>(_MessageTextComponentID).text = _CurrentMessage._Text;
			// Each icon is set explicitly, so for either enum value exactly one icon is visible.
			SetPartActive<RectTransform>(_InfoIconComponentID, _CurrentMessage._IconType == MessageIconType.Info);
			SetPartActive<RectTransform>(_WarningIconComponentID, _CurrentMessage._IconType == MessageIconType.Warning);
			SetPartActive<Button>(_OkButtonComponentID, !_CurrentMessage._IsQuestion);
			SetPartActive<Button>(_YesButtonComponentID, _CurrentMessage._IsQuestion);
			SetPartActive<Button>(_NoButtonComponentID, _CurrentMessage._IsQuestion);

			OpenScreen();
		}

		private void SetPartActive<ComponentType>(string componentID, bool active) where ComponentType : Component
		{
			_ComponentsWithID.GetRegisteredComponent<ComponentType>(componentID).gameObject.SetActive(active);
		}

		private void Answer(bool yes)
		{
			Message message = _CurrentMessage;

			// A click that arrives after the current message was already answered does nothing.
			if (message == null) {
				return;
			}

			// The message is cleared before its callback runs. A Show call from inside the
			// callback then displays its message at once instead of only queuing it.
			_CurrentMessage = null;
			CloseScreen();

			Action callback = yes ? message._OnYes : message._OnNo;

			if (callback != null) {
				callback();
			}

			// The callback may have shown a message already.
			if (_CurrentMessage == null && _PendingMessages.Count > 0) {
				ShowNextMessage();
			}
		}

		#endregion // Methods -> Private
	}
}
