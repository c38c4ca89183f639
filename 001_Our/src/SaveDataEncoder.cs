using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace Our
{
	/// <summary>
	/// Encrypts the local save file with a key (AES, the key's SHA-256 as the AES key, a random IV
	/// in front of the data), so that the file cannot be edited by hand.
	/// </summary>
	public class SaveDataEncoder
	{
		#region Constants
		private const string TAG = "SaveDataEncoder: ";
		private const int _IVLength = 16;
		#endregion

		#region Data
		private readonly byte[] _Key;
		#endregion

		#region Construction
		public SaveDataEncoder( string encodeKey )
		{
			using( SHA256 sha = SHA256.Create() )
			{
				_Key = sha.ComputeHash( Encoding.UTF8.GetBytes( encodeKey ?? string.Empty ) );
			}
		}
		#endregion

		#region Methods
		public byte[] EncodeSaveData( byte[] data )
		{
			using( Aes aes = Aes.Create() )
			{
				aes.Key = _Key;
				aes.GenerateIV();

				byte[] encrypted = aes.EncryptCbc( data, aes.IV );

				byte[] result = new byte[_IVLength + encrypted.Length];
				Buffer.BlockCopy( aes.IV, 0, result, 0, _IVLength );
				Buffer.BlockCopy( encrypted, 0, result, _IVLength, encrypted.Length );
				return result;
			}
		}

		/// <summary>
		/// Null when the data was not encoded with the same key.
		/// </summary>
		public byte[] DecodeSaveData( byte[] data )
		{
			if( data == null || data.Length < _IVLength )
			{
				Debug.LogError( TAG + "Save data too short." );
				return null;
			}

			using( Aes aes = Aes.Create() )
			{
				aes.Key = _Key;

				byte[] iv = new byte[_IVLength];
				Buffer.BlockCopy( data, 0, iv, 0, _IVLength );

				try
				{
					return aes.DecryptCbc( new ReadOnlySpan<byte>( data, _IVLength, data.Length - _IVLength ), iv );
				}
				catch( CryptographicException e )
				{
					Debug.LogError( TAG + "Save data could not be decoded: " + e.Message );
					return null;
				}
			}
		}
		#endregion
	}
}
