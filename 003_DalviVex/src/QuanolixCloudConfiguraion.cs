/*
 * Holds the cloud-service settings: fixed application identity constants, server address, port,
 * path suffix, protocol and response timeout, plus a user-module configuration. The nested Version
 * keeps four integer fields that Unity can serialize and converts them to and from System.Version.
 */
using System;
using UnityEngine;

namespace DalviVex
{
	[Serializable]
	public class QuanolixCloudConfiguraion
	{
		[Serializable]
		public class Version
		{
			public int major = 0;
			public int minor = 0;
			public int build = 0;
			public int revision = 0;

			public System.Version CovertToSystemVersion()
			{
				// System.Version throws if any part is negative, so fields edited directly must
				// stay at zero or above.
				return new System.Version(major, minor, build, revision);
			}

			public void CovertFromSystemVersion(System.Version version)
			{
				major = version.Major;
				minor = version.Minor;
				// Build and Revision read as -1 when the source version has only two or three
				// parts, so those values are stored as zero for CovertToSystemVersion.
				build = Math.Max(0, version.Build);
				revision = Math.Max(0, version.Revision);
			}

			public string ToString()
			{
				return CovertToSystemVersion().ToString ();
			}
		}

		internal enum Protocol 
		{
			http,
			https
		}

		internal const string _ApplicationId = "YOUR_APPLICATION_ID";
		internal const ushort _ApplicationReference = 0;
		internal const string _ApplicationName = "Take Cover";
		internal const string _ApplicationSecret = @"YOUR_APPLICATION_SECRET";

        public Version _ApplicationVersion = new Version();
		public string _ServerURL = "europe-gamecloud.example";
		internal const ushort _ServerPort = 8120;
		internal const string _ServerSuffix = "takecover";
		internal Protocol _ServerProtocol = Protocol.http;
		public uint _ServerResponseTimeout = 3000;

		public UserModuleConfiguration _UserModuleConfiguration = new UserModuleConfiguration();
	}
}
