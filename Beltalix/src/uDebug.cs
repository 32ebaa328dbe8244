using UnityEngine;

/// <summary>
/// Leveled log lines through the engine's Debug; a format is only applied when arguments are given.
/// </summary>
public static class uDebug
{
	public enum Level
	{
		INFO,
		WARNING,
		ERROR
	}

	public static void Log(Level pLevel, string pFormat, params object[] pArgs)
	{
		string text = pArgs.Length > 0 ? string.Format(pFormat, pArgs) : pFormat;
		switch(pLevel)
		{
			case Level.WARNING:
				Debug.LogWarning(text);
				break;
			case Level.ERROR:
				Debug.LogError(text);
				break;
			default:
				Debug.Log(text);
				break;
		}
	}

	public static void Info(string pText)
	{
		Log(Level.INFO, pText);
	}

	public static void Error(string pText)
	{
		Log(Level.ERROR, pText);
	}
}
