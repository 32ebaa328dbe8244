// Stands in for the Unity player itself: the frame loop, lifecycle messages, coroutines, scene loading, and the host API the start and the tests drive.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static partial class Host
	{
		static readonly Dictionary<string, Action> _scenes = new Dictionary<string, Action>();
		static readonly Dictionary<string, Object> _resources = new Dictionary<string, Object>();
		static readonly List<GameObject> _objects = new List<GameObject>();
		static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
		static readonly List<MonoBehaviour> _toStart = new List<MonoBehaviour>();
		static readonly List<Coroutine> _routines = new List<Coroutine>();
		static readonly List<Object> _toDestroy = new List<Object>();
		static readonly List<(string name, bool additive, AsyncOperation op)> _loads = new List<(string, bool, AsyncOperation)>();
		static readonly Dictionary<(Type, string, Type), (MethodInfo method, bool takesArg)> _methods = new Dictionary<(Type, string, Type), (MethodInfo, bool)>();
		static readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();
		static List<GameObject> _building;

		public static readonly List<string> LoadedScenes = new List<string>();
		public static readonly List<string> Log = new List<string>();
		public static event Action<string> LogWritten;
		public static bool Quiet;
		public static string PlayerPrefsFile;
		// Where Resources finds the text assets no one registered: Resources/ beside the build.
		public static string ResourcesFolder = Path.Combine(AppContext.BaseDirectory, "Resources");

		// Implemented by the rest of the engine (HostHooks.cs).
		static partial void OnFrameStart(float dt);
		static partial void OnFixedStep(float dt);
		static partial void OnReset();

		public static void RegisterScene(string name, Action build) => _scenes[name] = build;

		// An asset outside every scene: it and everything under it get no messages and are never found, updated or unloaded.
		public static GameObject Prefab(string name) => new GameObject(name) { _prefab = true };

		public static void RegisterResource(string path, Object asset) => _resources[path] = asset;

		public static void Frame(float dt)
		{
			OnFrameStart(dt);
			Time.frameCount++;
			// No maximum delta time is applied here, so a long frame advances time by all of it
			// and the loop below runs every fixed step it covers; Unity caps a frame's delta time,
			// by default at a third of a second.
			Time._deltaTime = dt * Time.timeScale;
			Time._time += Time._deltaTime;
			Time._realtime += dt;
			while (Time._fixedTime + Time.fixedDeltaTime <= Time._time)
			{
				Time._fixedTime += Time.fixedDeltaTime;
				Time._inFixedStep = true;
				RunStarts();
				CallAll("FixedUpdate");
				OnFixedStep(Time.fixedDeltaTime);
				Time._inFixedStep = false;
			}
			RunStarts();
			CallAll("Update");
			RunRoutines(false);
			CallAll("LateUpdate");
			// OnGUI is called once per frame here; Unity calls it once for each GUI event, which
			// means at least a layout pass and a repaint pass every frame, plus one call per input
			// event.
			CallAll("OnGUI");
			RunRoutines(true);
			while (_toDestroy.Count > 0)
			{
				var list = _toDestroy.ToArray();
				_toDestroy.Clear();
				foreach (var obj in list) DestroyNow(obj);
			}
			var loads = _loads.ToArray();
			_loads.Clear();
			foreach (var (name, additive, op) in loads) Load(name, additive, op);
			_objects.RemoveAll(go => go._destroyed);
			_behaviours.RemoveAll(mb => mb._destroyed);
		}

		public static void Run(float seconds, float dt = 1f / 30f)
		{
			for (int i = (int)Math.Ceiling(seconds / dt - 0.001); i > 0; i--) Frame(dt);
		}

		// As on the device, PlayerPrefs are written when the app goes to the background, and at a quit.
		public static void Pause(bool paused)
		{
			foreach (var mb in LiveBehaviours()) Call(mb, "OnApplicationPause", typeof(bool), paused);
			if (paused) PlayerPrefs.Save();
		}

		public static void Quit()
		{
			// Only OnApplicationQuit is sent and nothing is destroyed here; Unity then also
			// disables and destroys every object, sending OnDisable and OnDestroy.
			foreach (var mb in LiveBehaviours()) Call(mb, "OnApplicationQuit", null, null);
			PlayerPrefs.Save();
		}

		public static void Reset()
		{
			foreach (var go in _objects)
			{
				go._destroyed = true;
				foreach (var c in go._components) c._destroyed = true;
			}
			foreach (var co in _routines) co._done = true;
			_objects.Clear();
			_behaviours.Clear();
			_toStart.Clear();
			_routines.Clear();
			_toDestroy.Clear();
			_loads.Clear();
			_scenes.Clear();
			_resources.Clear();
			_building = null;
			LoadedScenes.Clear();
			Log.Clear();
			LogWritten = null;
			Application.loadedLevelName = "";
			Time.Reset();
			PlayerPrefs.Reset();
			OnReset();
		}

		// Components of type T on live scene objects (active, not prefab assets, not destroyed).
		public static IEnumerable<T> Live<T>() where T : Component
		{
			foreach (var go in _objects.ToArray())
				if (go.IsLive)
					foreach (var c in go._components.ToArray())
						if (c is T t && !c._destroyed) yield return t;
		}

		static IEnumerable<MonoBehaviour> LiveBehaviours() => _behaviours.ToArray().Where(mb => !mb._destroyed && mb.gameObject.IsLive);

		internal static void Write(string kind, object message)
		{
			var line = kind + ": " + message;
			Log.Add(line);
			if (!Quiet) Console.WriteLine(line);
			LogWritten?.Invoke(line);
		}

		// Objects made while a scene builder runs sleep until it returns.
		internal static void Add(GameObject go)
		{
			_objects.Add(go);
			if (_building == null) return;
			go._sleeping = true;
			_building.Add(go);
		}

		internal static void Register(MonoBehaviour mb) => _behaviours.Add(mb);

		internal static void Wake(GameObject root)
		{
			if (!root._sleeping) Refresh(root, true);
		}

		internal static void Refresh(GameObject go, bool recursive)
		{
			foreach (var c in go._components.ToArray())
				if (c is MonoBehaviour mb) Sync(mb);
			if (recursive)
				foreach (Transform child in go.transform) Refresh(child.gameObject, true);
		}

		// Brings one script in line with its object's state: Awake when first live, OnEnable/OnDisable, coroutines end when the object goes.
		internal static void Sync(MonoBehaviour mb)
		{
			if (mb._destroyed) return;
			var go = mb.gameObject;
			if (!mb._awoken && !mb._dying && go.IsLive)
			{
				mb._awoken = true;
				Call(mb, "Awake", null, null);
			}
			bool live = go.IsLive, on = live && mb._enabled && !mb._dying;
			if (on && !mb._on)
			{
				mb._on = true;
				if (!mb._started) _toStart.Add(mb);
				Call(mb, "OnEnable", null, null);
			}
			else if (!on && mb._on)
			{
				mb._on = false;
				Call(mb, "OnDisable", null, null);
			}
			if (!live || mb._dying) StopRoutines(mb, null);
		}

		static void RunStarts()
		{
			while (_toStart.Count > 0)
			{
				var list = _toStart.ToArray();
				_toStart.Clear();
				foreach (var mb in list)
					if (mb._on && !mb._started)
					{
						mb._started = true;
						Call(mb, "Start", null, null);
					}
			}
		}

		static void CallAll(string message)
		{
			foreach (var mb in _behaviours.ToArray())
				if (mb._on && mb._started) Call(mb, message, null, null);
		}

		// Calls a message if the script has it (a method returning IEnumerator starts as a coroutine); exceptions are logged as Unity does.
		static bool Call(MonoBehaviour mb, string message, Type argType, object arg)
		{
			var (method, takesArg) = FindMethod(mb.GetType(), message, argType);
			if (method == null) return false;
			try
			{
				if (method.Invoke(mb, takesArg ? new[] { arg } : null) is IEnumerator routine) StartRoutine(mb, routine, null);
			}
			catch (TargetInvocationException e)
			{
				Write("Error", e.InnerException);
			}
			return true;
		}

		// The most derived class declaring the name wins, private or not; argType null means no argument.
		static (MethodInfo, bool) FindMethod(Type type, string name, Type argType)
		{
			var key = (type, name, argType);
			if (_methods.TryGetValue(key, out var found)) return found;
			for (var t = type; t != typeof(MonoBehaviour); t = t.BaseType)
			{
				var methods = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(m => m.Name == name).ToArray();
				if (methods.Length == 0) continue;
				var one = argType == null ? null : methods.FirstOrDefault(m => m.GetParameters() is var p && p.Length == 1
					&& (p[0].ParameterType.IsAssignableFrom(argType) || argType == typeof(object) && !p[0].ParameterType.IsValueType));
				found = one != null ? (one, true) : (methods.FirstOrDefault(m => m.GetParameters().Length == 0), false);
				break;
			}
			return _methods[key] = found;
		}

		internal static void Message(GameObject go, string name, object value, SendMessageOptions options, bool broadcast)
		{
			if (!Deliver(go, name, value, broadcast) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		static bool Deliver(GameObject go, string name, object value, bool broadcast)
		{
			bool received = false;
			if (go.IsLive)
				foreach (var c in go._components.ToArray())
					if (c is MonoBehaviour mb && !mb._destroyed && Call(mb, name, value?.GetType() ?? typeof(object), value)) received = true;
			if (broadcast)
				foreach (Transform child in go.transform) received |= Deliver(child.gameObject, name, value, true);
			return received;
		}

		internal static Coroutine StartRoutine(MonoBehaviour mb, IEnumerator routine, string name)
		{
			if (!mb.gameObject.IsLive)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + mb.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { _owner = mb, _routine = routine, _name = name };
			_routines.Add(co);
			Step(co);
			return co;
		}

		internal static Coroutine StartRoutine(MonoBehaviour mb, string methodName, bool hasValue, object value)
		{
			var (method, takesArg) = FindMethod(mb.GetType(), methodName, hasValue ? value?.GetType() ?? typeof(object) : null);
			if (method == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			return StartRoutine(mb, (IEnumerator)method.Invoke(mb, takesArg ? new[] { value } : null), methodName);
		}

		internal static void StopRoutines(MonoBehaviour mb, string name)
		{
			foreach (var co in _routines.ToArray())
				if (ReferenceEquals(co._owner, mb) && (name == null || co._name == name)) Finish(co);
		}

		static void Finish(Coroutine co)
		{
			co._done = true;
			_routines.Remove(co);
		}

		static void Step(Coroutine co)
		{
			bool more;
			try
			{
				more = co._routine.MoveNext();
			}
			catch (Exception e)
			{
				Write("Error", e);
				more = false;
			}
			if (!more)
			{
				Finish(co);
				return;
			}
			co._wait = co._routine.Current;
			co._frame = Time.frameCount;
			if (co._wait is WaitForSeconds w) co._until = Time._time + w._seconds;
		}

		// After Update: yields of null/0, WaitForSeconds, a Coroutine, an AsyncOperation (from the next frame on); at the end: WaitForEndOfFrame.
		static void RunRoutines(bool endOfFrame)
		{
			foreach (var co in _routines.ToArray())
				if (!co._done && Ready(co, endOfFrame)) Step(co);
		}

		static bool Ready(Coroutine co, bool endOfFrame)
		{
			if (co._wait is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame || Time.frameCount <= co._frame) return false;
			switch (co._wait)
			{
				case WaitForSeconds _: return Time._time >= co._until;
				case Coroutine c: return c._done;
				case AsyncOperation op: return op.isDone;
				default: return true;
			}
		}

		internal static void Destroy(Object obj)
		{
			if (obj) _toDestroy.Add(obj);
		}

		internal static void DestroyNow(Object obj)
		{
			if (!obj || obj is GameObject { _dying: true }) return;
			if (obj is GameObject go)
			{
				var all = new List<GameObject>();
				Collect(go, all);
				foreach (var g in all) g._dying = true;
				foreach (var g in all) Refresh(g, false);
				foreach (var g in all)
					foreach (var c in g._components.ToArray())
						if (c is MonoBehaviour mb && mb._awoken) Call(mb, "OnDestroy", null, null);
				go.transform.SetParent(null);
				foreach (var g in all)
				{
					g._destroyed = true;
					foreach (var c in g._components) c._destroyed = true;
				}
			}
			else if (obj is Component c)
			{
				if (c is MonoBehaviour mb)
				{
					mb._dying = true;
					Sync(mb);
					if (mb._awoken) Call(mb, "OnDestroy", null, null);
				}
				// A Transform is removed like any other component here, leaving its object without
				// one; Unity refuses to destroy a Transform and logs an error instead.
				c.gameObject._components.Remove(c);
				c._destroyed = true;
			}
			else obj._destroyed = true;
		}

		static void Collect(GameObject go, List<GameObject> all)
		{
			all.Add(go);
			foreach (Transform child in go.transform) Collect(child.gameObject, all);
		}

		internal static AsyncOperation QueueLoad(string name, bool additive)
		{
			var op = new AsyncOperation();
			_loads.Add((name, additive, op));
			return op;
		}

		// A non-additive load destroys every scene object not kept by DontDestroyOnLoad; the builder's objects wake once it has returned.
		static void Load(string name, bool additive, AsyncOperation op)
		{
			op.isDone = true;
			if (!_scenes.TryGetValue(name, out var build))
			{
				Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been registered with Host.RegisterScene");
				return;
			}
			if (!additive)
			{
				foreach (var go in _objects.ToArray())
					if (go.transform.parent is null && !go._prefab && !go._keep) DestroyNow(go);
				LoadedScenes.Clear();
				Application.loadedLevelName = name;
			}
			LoadedScenes.Add(name);
			var made = _building = new List<GameObject>();
			try
			{
				build();
			}
			finally
			{
				_building = null;
			}
			// No OnLevelWasLoaded message is sent here, while Unity sends it, with the level's
			// index, to the scripts once a level has loaded.
			foreach (var go in made) go._sleeping = false;
			foreach (var go in made) Refresh(go, false);
		}

		internal static GameObject FindObject(Func<GameObject, bool> match)
		{
			foreach (var go in _objects)
				if (go.IsLive && match(go)) return go;
			return null;
		}

		internal static GameObject[] FindObjects(Func<GameObject, bool> match) => _objects.Where(go => go.IsLive && match(go)).ToArray();

		// A class name as AddComponent(string)/GetComponent(string) use it: a global or UnityEngine component type of any loaded game assembly.
		internal static Type FindType(string name)
		{
			if (_types.TryGetValue(name, out var type)) return type;
			type = SearchType(name);
			if (type == null)
			{
				foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
					if (a.GetReferencedAssemblies().Any(r => r.Name == "UnityEngine"))
						foreach (var r in a.GetReferencedAssemblies()) Assembly.Load(r);
				type = SearchType(name);
			}
			if (type != null) _types[name] = type;
			return type;
		}

		static Type SearchType(string name) => AppDomain.CurrentDomain.GetAssemblies()
			.Select(a => a.GetType(name) ?? a.GetType("UnityEngine." + name))
			.FirstOrDefault(t => t != null && typeof(Component).IsAssignableFrom(t));

		internal static Object LoadResource(string path)
		{
			if (_resources.TryGetValue(path, out var asset)) return asset;
			// Only a .txt file is looked for here; Unity's Resources also loads text assets stored
			// with other extensions, such as .xml or .bytes.
			var file = Path.Combine(ResourcesFolder, path + ".txt");
			if (!File.Exists(file)) return null;
			return _resources[path] = new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file) };
		}
	}
}
