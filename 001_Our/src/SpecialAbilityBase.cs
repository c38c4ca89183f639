using System;
using UnityEngine;

namespace Our
{
	/// <summary>
	/// What a soldier's special ability may be used on: soldiers of a team (none for Neutral),
	/// covers, standard grid objects; its range and cooldown are those of the soldier's current
	/// special ability data.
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

		/// <summary>
		/// The animator trigger the soldier plays on use; none plays the common ability trigger.
		/// </summary>
		[SerializeField]
		private string _SpecialAbilityTrigger;

		[NonSerialized]
		private SoldierDataHandlerBase.SpecialAbilityDataBase _Data;

		public Team TargetTeam { get { return _TargetTeam; } }

		public bool TargetCover { get { return _TargetCover; } }

		public bool TargetStandard { get { return _TargetStandard; } }

		public string SpecialAbilityTrigger { get { return string.IsNullOrEmpty(_SpecialAbilityTrigger) ? null : _SpecialAbilityTrigger; } }

		public int MaxRangeX { get { return _Data != null ? _Data.MaxRangeX : 0; } }

		public int MaxRangeY { get { return _Data != null ? _Data.MaxRangeY : 0; } }

		public float Cooldown { get { return _Data != null ? _Data._Cooldown : 0.0f; } }

		public void Initialize(SoldierDataHandlerBase.SpecialAbilityDataBase data)
		{
			_Data = data;
		}
	}
}
