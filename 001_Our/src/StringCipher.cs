using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Our
{
	/// <summary>
	/// Symmetric encryption of a text with a pass phrase: AES-256 (CBC) keyed by PBKDF2 of the pass
	/// phrase with a random salt. The result, Base64 of salt + IV + cipher text, differs on each call;
	/// only the same pass phrase decrypts it.
	/// </summary>
	public static class StringCipher
	{
		#region Constant and Static Fields
		private const int _SaltSize = 16;
		private const int _KeySize = 32;
		private const int _Iterations = 1000;
		#endregion


		#region Public / Instance Methods
		public static string Encrypt(string plainText, string passPhrase)
		{
			byte[] salt = RandomNumberGenerator.GetBytes(_SaltSize);

			using (Aes aes = Aes.Create())
			{
				aes.Key = DeriveKey(passPhrase, salt);
				aes.GenerateIV();

				using (MemoryStream result = new MemoryStream())
				{
					result.Write(salt, 0, salt.Length);
					result.Write(aes.IV, 0, aes.IV.Length);

					using (CryptoStream crypto = new CryptoStream(result, aes.CreateEncryptor(), CryptoStreamMode.Write))
					{
						byte[] plainBytes = Encoding.UTF8.GetBytes(plainText);
						crypto.Write(plainBytes, 0, plainBytes.Length);
					}

					return Convert.ToBase64String(result.ToArray());
				}
			}
		}


		//! Throws (FormatException, CryptographicException) on a text not made by Encrypt with this pass phrase.
		public static string Decrypt(string cipherText, string passPhrase)
		{
			byte[] data = Convert.FromBase64String(cipherText);

			using (Aes aes = Aes.Create())
			{
				byte[] salt = new byte[_SaltSize];
				byte[] iv = new byte[aes.BlockSize / 8];
				Array.Copy(data, 0, salt, 0, salt.Length);
				Array.Copy(data, salt.Length, iv, 0, iv.Length);

				aes.Key = DeriveKey(passPhrase, salt);
				aes.IV = iv;

				int offset = salt.Length + iv.Length;
				using (ICryptoTransform decryptor = aes.CreateDecryptor())
				{
					byte[] plainBytes = decryptor.TransformFinalBlock(data, offset, data.Length - offset);
					return Encoding.UTF8.GetString(plainBytes);
				}
			}
		}
		#endregion


		#region Private / Instance Methods
		private static byte[] DeriveKey(string passPhrase, byte[] salt)
		{
			return Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(passPhrase), salt, _Iterations, HashAlgorithmName.SHA256, _KeySize);
		}
		#endregion
	}
}
