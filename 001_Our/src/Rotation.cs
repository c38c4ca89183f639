using UnityEngine;

/// <summary>
/// A turn about the vertical axis: Yaw in radians, 0 facing +Z, growing towards +X.
/// </summary>
public struct Rotation
{
	private float _Yaw;

	public float Yaw { get { return _Yaw; } }

	public Rotation(float yaw)
	{
		_Yaw = yaw;
	}

	public static Rotation FromDirYaw(Vector3 direction)
	{
		return new Rotation(Mathf.Atan2(direction.x, direction.z));
	}

	public static Rotation FromQuaternionYaw(Quaternion rotation)
	{
		return FromDirYaw(rotation * Vector3.forward);
	}

	/// <summary>
	/// The same angle within [-π, π].
	/// </summary>
	public static float NormaliseAngle(float angle)
	{
		float turn = 2.0f * Mathf.PI;
		angle = (angle + Mathf.PI) % turn;
		return (angle < 0.0f ? angle + turn : angle) - Mathf.PI;
	}

	/// <summary>
	/// Turns from a towards b the shorter way; t = 1 gives b.
	/// </summary>
	public static Rotation Lerp(Rotation a, Rotation b, float t)
	{
		return new Rotation(a._Yaw + NormaliseAngle(b._Yaw - a._Yaw) * Mathf.Clamp01(t));
	}

	public Rotation LerpTo(Rotation target, float t)
	{
		return Lerp(this, target, t);
	}

	public Quaternion ToQuaternion()
	{
		return Quaternion.Euler(0.0f, _Yaw * Mathf.Rad2Deg, 0.0f);
	}
}
