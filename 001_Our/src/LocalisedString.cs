using System;
using UnityEngine;

namespace Our
{
	/// <summary>
	/// A localisation key set in the inspector (or by code) whose text is looked up when it is used,
	/// so it follows the current language.
	/// </summary>
	[Serializable]
	public class LocalisedString
	{
		#region Constant and Static Fields
		private const string TAG = "LocalisedString: ";
		#endregion


		#region Inspector
		[SerializeField] private string _LocalisationKey = string.Empty;
		#endregion


		#region Constructors
		public LocalisedString()
		{
		}


		public LocalisedString(string localisationKey)
		{
			_LocalisationKey = localisationKey;
		}
		#endregion


		#region Properties
		public string LocalisationKey
		{
			get { return _LocalisationKey; }
		}


		public bool IsEmpty
		{
			get { return _LocalisationKey.IsEmptyOrNull(); }
		}
		#endregion


		#region Public / Instance Methods
		//! The localised text with the arguments put in; an empty key gives an empty text.
		public string Format(params object[] args)
		{
			if (IsEmpty)
				return string.Empty;

			return Localisation.Get().GetString(_LocalisationKey, args);
		}


		public static implicit operator string(LocalisedString localisedString)
		{
			return localisedString != null ? localisedString.Format() : null;
		}
		#endregion
	}
}
