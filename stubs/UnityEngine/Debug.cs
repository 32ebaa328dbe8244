// Stands in for UnityEngine.Debug: lines go to the console (unless Host.Quiet) and to Host.Log.
namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message) => Host.Write("Log", message);
		public static void LogWarning(object message) => Host.Write("Warning", message);
		public static void LogError(object message) => Host.Write("Error", message);
	}
}
