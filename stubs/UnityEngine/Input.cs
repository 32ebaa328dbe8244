// Stand-in for Unity's Input: the host (start, tests) sets the touch/mouse, tilt, axes and keys; edges are computed per frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode { None = 0, Escape = 27 }

	public static class Input
	{
		static Vector3 _mouse, _acceleration;
		static bool _held, _wasHeld, _down, _up;
		static readonly Dictionary<string, float> _axes = new Dictionary<string, float>();
		static readonly HashSet<KeyCode> _keysNext = new HashSet<KeyCode>(), _keysDown = new HashSet<KeyCode>();

		public static Vector3 mousePosition => _mouse;
		public static Vector3 acceleration => _acceleration;
		public static bool GetMouseButtonDown(int button) => button == 0 && _down;
		public static bool GetMouseButtonUp(int button) => button == 0 && _up;
		public static float GetAxis(string axisName) => _axes.TryGetValue(axisName, out var v) ? v : 0f;
		public static bool GetKeyDown(KeyCode key) => _keysDown.Contains(key);

		// Host side: the pointer (a single touch), the device tilt, an axis value, a key pressed for the next frame.
		public static void SetMouse(Vector3 position, bool held) { _mouse = position; _held = held; }
		public static void SetAcceleration(Vector3 value) => _acceleration = value;
		public static void SetAxis(string name, float value) => _axes[name] = Mathf.Clamp(value, -1f, 1f);
		public static void PressKey(KeyCode key) => _keysNext.Add(key);

		internal static void NewFrame()
		{
			_down = _held && !_wasHeld;
			_up = !_held && _wasHeld;
			_wasHeld = _held;
			_keysDown.Clear();
			_keysDown.UnionWith(_keysNext);
			_keysNext.Clear();
		}

		internal static void Reset()
		{
			_mouse = _acceleration = Vector3.zero;
			_held = _wasHeld = _down = _up = false;
			_axes.Clear();
			_keysNext.Clear();
			_keysDown.Clear();
		}
	}
}
