using UnityEngine;

namespace Our
{
	/// <summary>
	/// An obstacle on the combat grid: it takes a cell's obstacle layer, and nothing else can be
	/// placed on that cell.
	/// </summary>
	public class GridActor : MonoBehaviour
	{
	}
}
