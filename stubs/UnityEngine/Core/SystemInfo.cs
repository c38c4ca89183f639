// Stand-in for Unity's engine (UnityEngine.SystemInfo): a desktop device with a stable id derived from the machine name.
using System;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier
		{
			get { return BitConverter.ToString(SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName))).Replace("-", "").ToLowerInvariant(); }
		}
		public static string deviceModel { get { return "Desktop"; } }
		public static string graphicsDeviceVersion { get { return "OpenGL 4.5"; } }
	}

}
