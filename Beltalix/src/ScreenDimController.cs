using UnityEngine;

/// <summary>
/// Lets the screen dim when idle, or keeps it lit while something plays or loads.
/// </summary>
public static class ScreenDimController
{
	public static void Allow()
	{
		Screen.sleepTimeout = SleepTimeout.SystemSetting;
	}

	public static void Prevent()
	{
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
	}
}
