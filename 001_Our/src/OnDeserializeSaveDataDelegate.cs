/*
 * Callback that gets only the result code of deserialising save data.
 */
namespace Our
{
	public delegate void OnDeserializeSaveDataDelegate( DalviVex.GCRetCode result );
}
