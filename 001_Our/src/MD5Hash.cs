using System.Security.Cryptography;
using System.Text;

namespace Our
{
	public static class MD5Hash
	{
		#region Public / Instance Methods
		//! The MD5 of the text's UTF-8 bytes, as 32 lower-case hex digits.
		public static string Compute(string text)
		{
			using (MD5 md5 = MD5.Create())
			{
				byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text));

				StringBuilder result = new StringBuilder(hash.Length * 2);
				for (int i = 0; i < hash.Length; i++)
					result.Append(hash[i].ToString("x2"));

				return result.ToString();
			}
		}
		#endregion
	}
}
