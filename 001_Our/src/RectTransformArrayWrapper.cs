/*
 * Gives ArrayWrapperBase a concrete, serializable RectTransform type.
 */
using System;
using UnityEngine;

namespace Our
{
	[Serializable]
	public class RectTransformArrayWrapper : ArrayWrapperBase<RectTransform>
	{
	}
}
