namespace Our
{
	/// <summary>
	/// A game save that is also kept in the cloud, with a local copy.
	/// </summary>
	public interface ICloudGameSave : IGameSave
	{
		void ReadFromCloudStorage( OnReadSaveDataDelegate callback );

		void SerializeToCloudStorage( OnSerializeSaveDataDelegate callback );

		bool SerializeToLocalStorage( bool force );

		void Deserialize( JsonSaveData data, OnDeserializeSaveDataDelegate callback );
	}
}
