using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Our
{
	[Serializable]
	public class DamageOverDistanceList
	{
		//	damage at 1 tile away is '1', ...
		[SerializeField, JsonProperty]
		int _MinRange = 1;
		//	always is minimum 2x2 square
		[SerializeField, JsonProperty]
		List<float> _List = new List<float>();

		//	min defined range
		public int MinRange { get { return _MinRange; } }

		//	max defined range
		public int MaxRange { get { return _MinRange + _List.Count - 1; } }

		//	damage multiplier at that distance
		public float this[int distance]
		{
			get
			{
				// Any distance outside MinRange..MaxRange yields a multiplier of zero, so an empty
				// list makes every distance zero (MaxRange is then MinRange - 1).
				if (distance < MinRange || distance > MaxRange) return 0;
				// With MinRange 2 and three entries, distance 2 reads index 0 and distance 4 reads
				// index 2.
				return _List[distance - MinRange];
			}
		}

		//	deep clone
		public DamageOverDistanceList Clone()
		{
			DamageOverDistanceList dst = new DamageOverDistanceList();
			dst._MinRange = this._MinRange;
			// Copies the list so edits to the clone never change the source table.
			dst._List = new List<float>(this._List);

			return dst;
		}

	}
}
