/*
 * Abstract ScriptableObject base shared by every purchase configuration asset type.
 */
using System;
using UnityEngine;

namespace Our
{
	[Serializable]
	public abstract class GamePurchaseConfigurationBase : ScriptableObject
	{
		private const string TAG = "GamePurchaseConfigurationBase: ";
	}
}
