/*
 * Keeps a set of strings in memory, mirrored to one string in the game save. Load replaces the set
 * with the saved value, and Add or Remove write the whole set back only when the set actually
 * changed.
 */
using System.Collections.Generic;

namespace Our
{
	/// <summary>
	/// A set of strings kept in the game save under one key ('|'-joined); every change is saved at
	/// once.
	/// </summary>
	public class SaveStringSet
	{
		#region Constants
		private const string TAG = "SaveStringSet: ";
		private const char _Separator = '|';
		#endregion

		#region Data
		private readonly string _SaveKey;
		private readonly HashSet<string> _Values = new HashSet<string>();
		#endregion

		#region Construction
		public SaveStringSet( string saveKey )
		{
			_SaveKey = saveKey;
		}
		#endregion

		#region Methods
		public void Load()
		{
			_Values.Clear();

			string saved = GameSaveController.Get().GetString( _SaveKey, string.Empty );
			// Empty pieces from Split are skipped, so a missing key, read as an empty string,
			// gives an empty set rather than one empty entry.
			foreach( string value in saved.Split( _Separator ) )
			{
				if( value.Length > 0 )
				{
					_Values.Add( value );
				}
			}
		}

		public bool Contains( string value )
		{
			return _Values.Contains( value );
		}

		public void Add( string value )
		{
			if( _Values.Add( value ) )
			{
				Save();
			}
		}

		public void Remove( string value )
		{
			if( _Values.Remove( value ) )
			{
				Save();
			}
		}

		private void Save()
		{
			GameSaveController.Get().SetString( _SaveKey, string.Join( _Separator.ToString(), _Values ) );
		}
		#endregion
	}
}
