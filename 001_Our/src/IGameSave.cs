namespace Our
{
	/// <summary>
	/// A store of the player's saved values by key, as GameSaveController forwards to it.
	/// </summary>
	public interface IGameSave
	{
		void SetString( string key, string val );

		void SetFloat( string key, float val );

		void SetDouble( string key, double val );

		void SetInt( string key, long val );

		string GetString( string key, string defaultVal );

		float GetFloat( string key, float defaultVal );

		double GetDouble( string key, double defaultVal );

		long GetInt64( string key, long defaultVal );

		bool HasKey( string key );

		void DeleteKey( string key );

		void ResetSavedValuesToDefault();

		bool LoadGameSaveDump( string filename );

		bool SaveGameSaveDump( string filename );
	}
}
