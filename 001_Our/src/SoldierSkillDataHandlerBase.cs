/*
 * Skill data that carries soldier property modifiers and special ability modifiers, and folds its
 * soldier modifiers into a set of modifiers the caller has built up.
 */
using UnityEngine;
using Newtonsoft.Json;
using System;

namespace Our
{
	[Serializable]
	[JsonObject(MemberSerialization.OptIn)]
	public class SoldierSkillDataHandlerBase : SkillDataHandlerBase
	{
		private const string TAG = "SoldierSkillDataHandlerBase: ";

		[JsonProperty]
		[SerializeField]
		public SoldierDataHandlerBase.SoldierPropertiesModifiers _SoldierPropertiesModifiers;

		[JsonProperty]
		[SerializeField]
		public SoldierDataHandlerBase.SpecialAbilityPropertiesModifiers _SpecialAbilityPropertiesModifiers;

		public override void Initialize(string saveKeyPrefix, IGameDataWithSkillTree parentGameData)
		{
			base.Initialize(saveKeyPrefix, parentGameData);
		}

		/// <summary>
		/// The argument must be a SoldierPropertiesModifiers, because otherwise the as-cast gives
		/// null and Combine throws. The same object is returned after this skill's modifiers are
		/// combined into it.
		/// </summary>
		public override object CombinePropertyModifiers(object propertyModifiers)
		{
			SoldierDataHandlerBase.SoldierPropertiesModifiers soldierPropertyModifiers = propertyModifiers as SoldierDataHandlerBase.SoldierPropertiesModifiers;

			CombinePropertyModifiers(ref soldierPropertyModifiers);

			return soldierPropertyModifiers;
		}

		public void CombinePropertyModifiers(ref SoldierDataHandlerBase.SoldierPropertiesModifiers soldierPropertyModifiers)
		{
			soldierPropertyModifiers.Combine(_SoldierPropertiesModifiers);
		}
	}
}
