using UnityEngine;

namespace Our
{
	public static class EffectTarget
	{
		/// <summary>
		/// Where on the object an effect of the type is shown: the visual root of a grid object,
		/// else the object itself.
		/// </summary>
		public static Transform GetEffectTargetTransform(GameObject target, EffectType effectType)
		{
			GridPlaceableObject placeable = target.GetComponent<GridPlaceableObject>();

			return placeable != null ? placeable.VisualRoot.transform : target.transform;
		}

		public static Transform GetEffectTargetTransform(Component target, EffectType effectType)
		{
			return GetEffectTargetTransform(target.gameObject, effectType);
		}
	}
}
