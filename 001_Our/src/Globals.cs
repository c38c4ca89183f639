using UnityEngine;

namespace Our
{
	/// <summary>
	/// Directions of the combat scene: the player's soldiers attack towards +X, so they take cover
	/// facing +X, and the defenders facing -X.
	/// </summary>
	public static class Globals
	{
		public static readonly Vector3 FriendlyCoverDirection = Vector3.right;
		public static readonly Vector3 EnemyCoverDirection = Vector3.left;
	}
}
