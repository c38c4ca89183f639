using UnityEngine;

namespace Our
{
	/// <summary>
	/// Marks the object that carries a grid object's visuals; effects attach to it.
	/// </summary>
	public class VisualRoot : MonoBehaviour
	{
	}
}
