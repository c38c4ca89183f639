using System;
using UnityEngine;

namespace Our
{
	/// <summary>
	/// What a soldier's special ability may be used on: soldiers of a team (none for Neutral),
	/// covers, standard grid objects.
	/// </summary>
	[Serializable]
	public class SpecialAbilityBase
	{
		[SerializeField]
		private Team _TargetTeam = Team.Neutral;

		[SerializeField]
		private bool _TargetCover;

		[SerializeField]
		private bool _TargetStandard;

		public Team TargetTeam { get { return _TargetTeam; } }

		public bool TargetCover { get { return _TargetCover; } }

		public bool TargetStandard { get { return _TargetStandard; } }
	}
}
