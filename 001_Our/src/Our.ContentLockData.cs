/*
 * A serializable type with opt-in JSON serialization that declares no serialized members, only a
 * log tag.
 */
using UnityEngine;
using Newtonsoft.Json;
using System;

namespace Our
{
	[System.Serializable]
	[JsonObject(MemberSerialization.OptIn)]
	public class ContentLockData
	{
		//
		// Constants
		// ---------

		private const string TAG = "ContentLockData: ";
	}
}
