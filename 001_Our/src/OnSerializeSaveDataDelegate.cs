/*
 * Callback that gets only the result code of serialising save data.
 */
namespace Our
{
	public delegate void OnSerializeSaveDataDelegate( DalviVex.GCRetCode result );
}
