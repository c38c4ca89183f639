/*
 * Field-only property attribute that carries no data; it works as a marker.
 */
using System;
using UnityEngine;

namespace Our
{
	[AttributeUsageAttribute(AttributeTargets.Field)]
	public class CoverIdAttribute : PropertyAttribute
	{
		private const string TAG = "CoverIdAttribute: ";

		public CoverIdAttribute()
		{
		}
	}
}
