using UnityEngine;

namespace Our
{
	/// <summary>
	/// Something that deals damage by distance in grid cells.
	/// </summary>
	public interface IDamager
	{
		float GetDamageOverDistance(MonoBehaviour target);

		float GetDamageOverDistance(int distance);
	}
}
