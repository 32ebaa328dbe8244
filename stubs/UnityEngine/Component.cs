// Stands in for UnityEngine.Component, Behaviour and MonoBehaviour (Unity 3.x shortcuts, coroutines, messages).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject _gameObject;

		public GameObject gameObject => _gameObject;
		public Transform transform => _gameObject.transform;

		public override string name
		{
			get => _gameObject.name;
			set => _gameObject.name = value;
		}

		public Component GetComponent(Type type) => _gameObject.GetComponent(type);
		public T GetComponent<T>() where T : Component => _gameObject.GetComponent<T>();
		public Component GetComponent(string type) => _gameObject.GetComponent(type);
		public Component[] GetComponents(Type type) => _gameObject.GetComponents(type);

		// Depth first over this object and its children, active objects only.
		public Component GetComponentInChildren(Type type) => InChildren(type).FirstOrDefault();
		public T GetComponentInChildren<T>() where T : Component => (T)GetComponentInChildren(typeof(T));
		public T[] GetComponentsInChildren<T>() where T : Component => InChildren(typeof(T)).Cast<T>().ToArray();

		IEnumerable<Component> InChildren(Type type) => InChildren(_gameObject, type);

		static IEnumerable<Component> InChildren(GameObject go, Type type)
		{
			if (!go.active) yield break;
			foreach (var c in go._components.FindAll(type.IsInstanceOfType)) yield return c;
			foreach (Transform child in go.transform)
				foreach (var c in InChildren(child.gameObject, type)) yield return c;
		}

		public Renderer renderer => GetComponent<Renderer>();
		public Collider collider => GetComponent<Collider>();
		public Rigidbody rigidbody => GetComponent<Rigidbody>();

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => _gameObject.SendMessage(methodName, value, options);
		public void SendMessage(string methodName, SendMessageOptions options) => _gameObject.SendMessage(methodName, options);
		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => _gameObject.BroadcastMessage(methodName, parameter, options);
		public void BroadcastMessage(string methodName, SendMessageOptions options) => _gameObject.BroadcastMessage(methodName, options);
	}

	public class Behaviour : Component
	{
		internal bool _enabled = true;

		public bool enabled
		{
			get => _enabled;
			set
			{
				if (_enabled == value) return;
				_enabled = value;
				if (this is MonoBehaviour mb) Host.Sync(mb);
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		// _on: OnEnable has been sent and OnDisable not yet.
		internal bool _awoken, _on, _started, _dying;

		public Coroutine StartCoroutine(IEnumerator routine) => Host.StartRoutine(this, routine, null);

		public Coroutine StartCoroutine(string methodName) => Host.StartRoutine(this, methodName, false, null);

		public Coroutine StartCoroutine(string methodName, object value) => Host.StartRoutine(this, methodName, true, value);

		public void StopCoroutine(string methodName) => Host.StopRoutines(this, methodName);

		public void StopAllCoroutines() => Host.StopRoutines(this, null);

		public static void print(object message) => Debug.Log(message);
	}
}
