// Stands in for UnityEngine.GameObject with the Unity 3.x API (active, SetActiveRecursively, AddComponent(string), shortcuts).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> _components = new List<Component>();
		internal bool _active = true, _sleeping, _dying, _prefab, _keep;
		readonly Transform _transform;

		public GameObject(string name)
		{
			this.name = name;
			_transform = new Transform();
			Attach(_transform);
			Host.Add(this);
		}

		public Transform transform => _transform;
		public GameObject gameObject => this;
		/// <summary>
		/// Any string is accepted as a tag here, while Unity throws when the tag is not defined in
		/// the project.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }

		// Reads as active only when every parent is active too.
		public bool active
		{
			get
			{
				for (var t = _transform; !(t is null); t = t.parent)
					if (!t.gameObject._active) return false;
				return true;
			}
			set => SetActive(value, false);
		}

		public void SetActiveRecursively(bool state) => SetActive(state, true);

		void SetActive(bool state, bool recursive)
		{
			Mark(this, state, recursive);
			Host.Refresh(this, true);
		}

		static void Mark(GameObject go, bool state, bool recursive)
		{
			go._active = state;
			if (recursive)
				foreach (var child in go._transform._children)
					Mark(child.gameObject, state, true);
		}

		// Live: in the scene (not a prefab asset, not waiting for its scene builder to return), active up the hierarchy, not destroyed.
		internal bool IsLive
		{
			get
			{
				if (_sleeping) return false;
				for (var t = _transform; ; t = t.parent)
				{
					var go = t.gameObject;
					if (!go._active || go._dying || go._destroyed) return false;
					if (t.parent is null) return !go._prefab;
				}
			}
		}

		internal void Attach(Component c)
		{
			c._gameObject = this;
			_components.Add(c);
			if (c is MonoBehaviour mb) Host.Register(mb);
		}

		public Component AddComponent(Type componentType)
		{
			var c = (Component)Activator.CreateInstance(componentType, true);
			Attach(c);
			if (c is MonoBehaviour mb) Host.Sync(mb);
			return c;
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component AddComponent(string className) => AddComponent(Host.FindType(className));

		public Component GetComponent(Type type)
		{
			if (type == null) return null;
			foreach (var c in _components)
				if (type.IsInstanceOfType(c)) return c;
			return null;
		}

		public T GetComponent<T>() where T : Component => (T)GetComponent(typeof(T));

		public Component[] GetComponents(Type type) => _components.FindAll(type.IsInstanceOfType).ToArray();

		public Component GetComponent(string type) => GetComponent(Host.FindType(type));

		public Renderer renderer => GetComponent<Renderer>();

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => Host.Message(this, methodName, value, options, false);

		public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);

		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => Host.Message(this, methodName, parameter, options, true);

		public void BroadcastMessage(string methodName, SendMessageOptions options) => BroadcastMessage(methodName, null, options);

		/// <summary>
		/// Only an exact match of the whole name is found here; Unity also takes a slash-separated
		/// path from a parent down to a child, which finds nothing in this stub.
		/// </summary>
		public static GameObject Find(string name) => Host.FindObject(go => go.name == name);

		/// <summary>
		/// An undefined tag gives null here, and an empty array in FindGameObjectsWithTag, while
		/// Unity throws for a tag that is not defined.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag) => Host.FindObject(go => go.tag == tag);

		public static GameObject[] FindGameObjectsWithTag(string tag) => Host.FindObjects(go => go.tag == tag);
	}
}
