/*
 * A serializable group of missions; MissionDatabaseHandler walks the sets in list order and each
 * mission list in order, so list position sets the unlock order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

namespace Our
{
	//=================================================================================================================//
	[Serializable]
	[JsonObject(MemberSerialization.OptIn)]
	public class MissionConfigurationSet
	{
		private const string TAG = "MissionConfigurationSet: ";
		
		[JsonProperty]
		[SerializeField]
		public string _MissionSetID = string.Empty;

		[JsonProperty]
		[SerializeField]
		public LocalisedString _SetName = new LocalisedString();

		[JsonProperty]
		[SerializeField]
		public List<MissionConfiguration> _MissionConfigurationList = new List<MissionConfiguration>();
	}
}
