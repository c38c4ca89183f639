using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Our
{
	/// <summary>
	/// A whole save as it was read, from the local file (BSON) or from the cloud (JSON), before it
	/// is resolved into the live save data. The JSON is the form GameSaveJSONSerializer writes.
	/// </summary>
	public class JsonSaveData
	{
		#region Types
		public enum Location
		{
			Local,
			Cloud,
		}
		#endregion

		#region Constants
		private const string TAG = "JsonSaveData: ";
		#endregion

		#region Data
		private readonly string _Json;
		private readonly Location _Location;
		#endregion

		#region Construction
		public JsonSaveData( string json, Location location )
		{
			_Json = json;
			_Location = location;
		}

		/// <summary>
		/// BSON bytes as the local save file holds them; unreadable bytes leave Json null.
		/// </summary>
		public JsonSaveData( byte[] bsonData, Location location )
		{
			_Location = location;

			if( bsonData == null )
			{
				return;
			}

			try
			{
				using( var reader = new BsonReader( new MemoryStream( bsonData ) ) )
				{
					_Json = JObject.Load( reader ).ToString( Formatting.None );
				}
			}
			catch( JsonException e )
			{
				Debug.LogError( TAG + "Unreadable save data: " + e.Message );
			}
		}
		#endregion

		#region Accessors
		public string Json { get { return _Json; } }

		public Location DataLocation { get { return _Location; } }
		#endregion
	}
}
