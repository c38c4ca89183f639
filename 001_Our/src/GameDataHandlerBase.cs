using System;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;

namespace Our
{
	/// <summary>
	/// Base of every data handler the game data asset holds. A handler's table data is its
	/// [JsonProperty] members: the cloud keeps the same JSON under the handler's GameDataTypeID,
	/// and its hash tells whether the local copy is current.
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	public abstract class GameDataHandlerBase : ScriptableObject
	{
		#region Constants
		private const string TAG = "GameDataHandlerBase: ";
		#endregion

		#region Construction
		protected GameDataHandlerBase()
		{
		}
		#endregion

		#region Identification
		/// <summary>
		/// The key the handler is registered and synchronised under.
		/// </summary>
		public abstract string GameDataTypeID { get; }
		#endregion

		#region Lifecycle
		/// <summary>
		/// First pass of the game data initialisation, before any handler is initialised: the
		/// handler readies its own data.
		/// </summary>
		public virtual void Deserialize()
		{
		}

		/// <summary>
		/// Second pass: the handler loads its saved state and may use other handlers.
		/// </summary>
		public virtual void Initialize()
		{
		}

		/// <summary>
		/// True when the cloud copy must always be taken, whatever the hashes say.
		/// </summary>
		public virtual bool ForceSyncFromServer()
		{
			return false;
		}
		#endregion

		#region JSON
		/// <summary>
		/// MD5 (lower-case hex) of the handler's JSON, so equal data gives an equal hash.
		/// </summary>
		public string ComputeHash()
		{
			string json = JsonConvert.SerializeObject( this );

			using( MD5 md5 = MD5.Create() )
			{
				byte[] hash = md5.ComputeHash( Encoding.UTF8.GetBytes( json ) );

				var result = new StringBuilder( hash.Length * 2 );
				for( int i = 0; i < hash.Length; ++i )
				{
					result.Append( hash[i].ToString( "x2" ) );
				}
				return result.ToString();
			}
		}

		/// <summary>
		/// Overwrites the handler's table data with the given JSON; false (logged) when the handler
		/// is missing or the JSON does not fit.
		/// </summary>
		public static bool PopulateFromJson( GameDataHandlerBase dataHandler, string json )
		{
			if( dataHandler == null || string.IsNullOrEmpty( json ) )
			{
				Debug.LogError( TAG + "Nothing to populate." );
				return false;
			}

			try
			{
				JsonConvert.PopulateObject( json, dataHandler, new JsonSerializerSettings { ObjectCreationHandling = ObjectCreationHandling.Replace } );
				return true;
			}
			catch( Exception e )
			{
				Debug.LogError( TAG + dataHandler.GameDataTypeID + ": " + e.Message );
				return false;
			}
		}
		#endregion
	}
}
