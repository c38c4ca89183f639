/*
 * Looks up a screen's buttons and texts by their registered ID through
 * NewRequiredComponentsWithID, to bind click handlers or set text and colour. It also converts
 * pixel positions to fractions of the screen and formats a count of seconds as a clock string.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Our.UI
{
	/// <summary>
	/// Helpers for screens' parts found by ID, and GUI formatting.
	/// </summary>
	public static class UnityGuiUtils
	{
		#region Constants -> Private

		private const string TAG = "UnityGuiUtils: ";

		#endregion // Constants -> Private

		#region Static Methods -> Public

		public static void BindButton(this ScreenBase screen, string buttonID, UnityAction onClick)
		{
			NewRequiredComponentsWithID.GetRegisteredComponent<Button>(screen, buttonID).onClick.AddListener(onClick);
		}

		public static void UnBindButton(this ScreenBase screen, string buttonID)
		{
			// Removes every listener added at runtime, including ones not added through
			// BindButton; listeners set in the inspector stay.
			NewRequiredComponentsWithID.GetRegisteredComponent<Button>(screen, buttonID).onClick.RemoveAllListeners();
		}

		public static void SetText(ScreenBase screen, string textID, string text)
		{
			NewRequiredComponentsWithID.GetRegisteredComponent<Text>(screen, textID).text = text;
		}

		public static void SetText(ScreenBase screen, string textID, string text, Color color)
		{
			Text textComponent = NewRequiredComponentsWithID.GetRegisteredComponent<Text>(screen, textID);
			textComponent.text = text;
			textComponent.color = color;
		}

		public static ComponentType GetComponentWithID<ComponentType>(this GameObject gameObject, string componentID) where ComponentType : Component
		{
			return NewRequiredComponentsWithID.GetRegisteredComponent<ComponentType>(gameObject.transform, componentID);
		}

		/// <summary>
		/// Screen pixels to 0..1 of the screen size.
		/// </summary>
		public static Vector2 AbsoluteToRelative(Vector2 position)
		{
			// For example, x of 540 on a screen 1080 pixels wide gives 0.5.
			return new Vector2(position.x / Screen.width, position.y / Screen.height);
		}

		/// <summary>
		/// "m:ss", or "h:mm:ss" from an hour up.
		/// </summary>
		public static string GetFormattedTimeString(int seconds)
		{
			// For example, 3725 seconds gives hours 1, minutes 62 % 60 = 2 and seconds 5, so
			// "1:02:05"; 125 seconds gives "2:05".
			int hours = seconds / 3600;
			int minutes = seconds / 60 % 60;

			return hours > 0
				? "{0}:{1:00}:{2:00}".Format_(hours, minutes, seconds % 60)
				: "{0}:{1:00}".Format_(minutes, seconds % 60);
		}

		#endregion // Static Methods -> Public
	}
}
