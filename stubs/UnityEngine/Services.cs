// Stand-in for Unity's small engine services: Screen, quality, audio, immediate-mode GUI, device info, render settings, gizmos, layers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
		public static int width { get; private set; } = 640;
		public static int height { get; private set; } = 960;
		public static bool fullScreen { get; set; } = true;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
		// The host sets the device's resolution (Unity's own call).
		public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
		internal static void Reset() { SetResolution(640, 960, true); sleepTimeout = SleepTimeout.SystemSetting; }
	}

	public enum QualityLevel { Fastest, Fast, Simple, Good, Beautiful, Fantastic }

	public static class QualitySettings
	{
		public static QualityLevel currentLevel { get; set; } = QualityLevel.Good;
		public static void IncreaseLevel() { if (currentLevel < QualityLevel.Fantastic) currentLevel++; }
		public static void DecreaseLevel() { if (currentLevel > QualityLevel.Fastest) currentLevel--; }
	}

	public class AudioClip : Object
	{
		public float length { get; private set; }
		// The host makes clips (Unity imports them as assets).
		public AudioClip(string name, float length) { this.name = name; this.length = length; }
	}

	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
	}

	public class AudioSource : Behaviour
	{
		float _time;
		public AudioClip clip;
		public bool loop, mute;
		public float volume = 1f, pitch = 1f;
		public bool isPlaying { get; private set; }
		public float time
		{
			get => _time;
			set => _time = clip != null && clip.length > 0 ? Mathf.Repeat(value, clip.length) : 0;
		}
		public void Play()
		{
			if (clip == null) return;
			if (isPlaying) _time = 0;
			isPlaying = true;
		}
		public void Stop() { isPlaying = false; _time = 0; }

		// Audio runs in real time (not scaled by Time.timeScale), sped up by pitch.
		internal void Advance(float dt)
		{
			if (!isPlaying || !enabled) return;
			_time += dt * pitch;
			if (clip == null || _time < clip.length) return;
			if (loop && clip.length > 0) _time = Mathf.Repeat(_time, clip.length);
			else Stop();
		}
	}

	public static class GUI
	{
		public struct Item
		{
			public Rect rect;
			public string text;
			public bool isButton;
		}
		// What OnGUI drew this frame, for the host to show.
		public static readonly List<Item> Items = new List<Item>();
		static readonly List<string> _pressed = new List<string>(), _pressNext = new List<string>();

		public static bool Button(Rect position, string text)
		{
			Items.Add(new Item { rect = position, text = text, isButton = true });
			return _pressed.Remove(text);
		}
		public static void Label(Rect position, string text) => Items.Add(new Item { rect = position, text = text });
		// The host presses the button with this text in the next frame.
		public static void Press(string text) => _pressNext.Add(text);

		internal static void NewFrame()
		{
			Items.Clear();
			_pressed.Clear();
			_pressed.AddRange(_pressNext);
			_pressNext.Clear();
		}
		internal static void Reset() { _pressNext.Clear(); NewFrame(); }
	}

	public static class SystemInfo
	{
		public static string deviceModel => Environment.MachineName;
		public static string operatingSystem => System.Runtime.InteropServices.RuntimeInformation.OSDescription;
		public static string deviceUniqueIdentifier => Convert.ToHexString(System.Security.Cryptography.SHA1.HashData(
			System.Text.Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName))).ToLowerInvariant();
	}

	public enum iPhoneGeneration { Unknown }

	public static class iPhoneSettings
	{
		// Not an iOS device: Unity reports Unknown on Android.
		public static iPhoneGeneration generation => iPhoneGeneration.Unknown;
	}

	public static class RenderSettings
	{
		public static bool fog { get; set; }
	}

	// Editor-only drawing: a headless player draws nothing.
	public static class Gizmos
	{
		public static Color color { get; set; }
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawSphere(Vector3 center, float radius) { }
	}

	public struct LayerMask
	{
		public int value;
		public static implicit operator int(LayerMask m) => m.value;
		public static implicit operator LayerMask(int v) => new LayerMask { value = v };

		static readonly string[] _builtIn = { "Default", "TransparentFX", "Ignore Raycast", null, "Water" };
		static readonly string[] _names = new string[32];

		// Unity's built-in layers; the project's own layers (its TagManager is not here) take the
		// user layers 8..31 in the order the code first names them.
		public static int NameToLayer(string name)
		{
			int free = -1;
			for (int i = 0; i < 32; i++)
			{
				if (_names[i] == name) return i;
				if (free < 0 && i >= 8 && _names[i] == null) free = i;
			}
			if (free >= 0) _names[free] = name;
			return free;
		}
		internal static void Reset()
		{
			Array.Clear(_names);
			_builtIn.CopyTo(_names, 0);
		}
		static LayerMask() => Reset();
	}
}
