/*
 * Holds two DataContainers, one for the game values and one for the save metadata, and converts
 * them to and from a single JObject with a "Data" and a "MetaData" member. The typed getters,
 * SetValue, HasKey, DeleteKey and Count act on the game values only; metadata is reached through
 * the MetaData property. ToJson and ToBson both build on ToJObject, while FromJson parses first
 * and replaces the values only when parsing succeeds.
 */
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Our
{
	/// <summary>
	/// The save's key/value pairs plus a few metadata values (such as the save counter), written as
	/// {"Data":{...},"MetaData":{...}} in JSON or BSON. Values read back are strings, longs,
	/// doubles or bools.
	/// </summary>
	public class GameSaveJSONSerializer
	{
		#region Constants
		private const string TAG = "GameSaveJSONSerializer: ";

		private const string _DataKey = "Data";
		private const string _MetaDataKey = "MetaData";
		#endregion

		#region Data
		private DataContainer _Data = new DataContainer();
		private DataContainer _MetaData = new DataContainer();
		#endregion

		#region Accessors
		public DataContainer Data { get { return _Data; } }

		public DataContainer MetaData { get { return _MetaData; } }
		#endregion

		#region Values
		public void SetValue<T>( string key, T value )
		{
			_Data.SetValue<T>( key, value );
		}

		public string GetString( string key, string defaultVal )
		{
			return _Data.GetString( key, defaultVal );
		}

		public float GetFloat( string key, float defaultVal )
		{
			return _Data.GetFloat( key, defaultVal );
		}

		public double GetDouble( string key, double defaultVal )
		{
			return _Data.GetDouble( key, defaultVal );
		}

		public long GetInt64( string key, long defaultVal )
		{
			return _Data.GetInt64( key, defaultVal );
		}

		public bool HasKey( string key )
		{
			return _Data.HasKey( key );
		}

		public void DeleteKey( string key )
		{
			_Data.DeleteKey( key );
		}

		public int Count()
		{
			return _Data.Count;
		}

		/// <summary>
		/// Clears the metadata as well as the data, leaving Count() at 0.
		/// </summary>
		public void ResetSavedValuesToDefault()
		{
			_Data.Clear();
			_MetaData.Clear();
		}

		/// <summary>
		/// Replaces this save's values with the other's; the value objects themselves are shared.
		/// </summary>
		public void CopyDataFrom( GameSaveJSONSerializer other )
		{
			// Clearing first means keys present only in this save are dropped rather than merged
			// with the other's.
			ResetSavedValuesToDefault();

			foreach( KeyValuePair<string, object> pair in other._Data )
			{
				_Data.SetValue( pair.Key, pair.Value );
			}

			foreach( KeyValuePair<string, object> pair in other._MetaData )
			{
				_MetaData.SetValue( pair.Key, pair.Value );
			}
		}
		#endregion

		#region Serialization
		public JObject ToJObject()
		{
			var result = new JObject();
			result[_DataKey] = JObject.FromObject( _Data );
			result[_MetaDataKey] = JObject.FromObject( _MetaData );
			return result;
		}

		public string ToJson()
		{
			// Formatting.None writes the whole object on one line with no indentation.
			return ToJObject().ToString( Formatting.None );
		}

		public byte[] ToBson()
		{
			using( var stream = new MemoryStream() )
			{
				// The writer is disposed before ToArray, so everything it buffered is in the
				// stream; ToArray still works on a closed MemoryStream.
				using( var writer = new BsonWriter( stream ) )
				{
					ToJObject().WriteTo( writer );
				}
				return stream.ToArray();
			}
		}

		/// <summary>
		/// Replaces the values with the ones of the JSON; false (values unchanged) when it cannot be
		/// read.
		/// </summary>
		public bool FromJson( string json )
		{
			if( string.IsNullOrEmpty( json ) )
			{
				return false;
			}

			JObject root;
			try
			{
				root = JObject.Parse( json );
			}
			catch( JsonException e )
			{
				Debug.LogError( TAG + "Invalid save JSON: " + e.Message );
				return false;
			}

			// Reached only after a successful parse, so invalid JSON leaves the current values
			// untouched.
			ResetSavedValuesToDefault();
			// A missing "Data" or "MetaData" member, or one that is not an object, gives null here
			// and leaves that container empty.
			ReadValues( root[_DataKey] as JObject, _Data );
			ReadValues( root[_MetaDataKey] as JObject, _MetaData );
			return true;
		}

		private static void ReadValues( JObject values, DataContainer target )
		{
			if( values == null )
			{
				return;
			}

			foreach( KeyValuePair<string, JToken> pair in values )
			{
				// Only scalar tokens are copied; a nested object or array under a key is skipped,
				// so that key is absent after loading.
				JValue value = pair.Value as JValue;
				if( value != null )
				{
					target.SetValue( pair.Key, value.Value );
				}
			}
		}
		#endregion
	}
}
