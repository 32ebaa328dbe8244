// Stands in for UnityEngine.Application (an Android player; levels come from the host's scene builders) and UnityEngine.Time.
namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor, WindowsEditor, IPhonePlayer, Android }

	public static class Application
	{
		public static RuntimePlatform platform => RuntimePlatform.Android;
		public static bool isEditor => false;
		public static string loadedLevelName { get; internal set; } = "";

		/// <summary>
		/// The address is only logged here; Unity opens it on the device.
		/// </summary>
		public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);

		public static void LoadLevel(string name) => Host.QueueLoad(name, false);
		public static void LoadLevelAdditive(string name) => Host.QueueLoad(name, true);
		public static AsyncOperation LoadLevelAdditiveAsync(string levelName) => Host.QueueLoad(levelName, true);
	}

	public static class Time
	{
		internal static double _time, _fixedTime, _realtime;
		internal static float _deltaTime;
		internal static bool _inFixedStep;

		public static float deltaTime => _inFixedStep ? fixedDeltaTime : _deltaTime;
		public static float time => (float)(_inFixedStep ? _fixedTime : _time);
		public static float timeScale { get; set; } = 1f;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float realtimeSinceStartup => (float)_realtime;
		public static int frameCount { get; internal set; }

		internal static void Reset()
		{
			_time = _fixedTime = _realtime = 0;
			_deltaTime = 0;
			timeScale = 1f;
			fixedDeltaTime = 0.02f;
			frameCount = 0;
		}
	}
}
