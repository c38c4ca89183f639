/*
 * Serializable sprite specialisation of ArrayWrapperBase, for use as a serialized field.
 */
using System;
using UnityEngine;

namespace Our
{
	[Serializable]
	public class SpriteArrayWrapper : ArrayWrapperBase<Sprite>
	{
	}
}
