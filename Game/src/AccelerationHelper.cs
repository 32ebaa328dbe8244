using UnityEngine;

/// <summary>
/// The device tilt of this frame and of the one before.
/// </summary>
public static class AccelerationHelper
{
	public static Vector3 Acceleration;
	public static Vector3 LastAcceleration;

	public static void OnUpdate()
	{
		LastAcceleration = Acceleration;
		Acceleration = Input.acceleration;
	}

	/// <summary>
	/// factor 1 takes the new value, 0 keeps the old one.
	/// </summary>
	public static Vector3 LowPassFilter(Vector3 oldValue, Vector3 newValue, float factor)
	{
		return Vector3.Lerp(oldValue, newValue, factor);
	}
}
