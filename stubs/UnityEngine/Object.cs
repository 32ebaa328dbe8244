// Stands in for UnityEngine.Object: identity, Unity's "destroyed equals null", Instantiate (deep clone of a hierarchy), Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int _nextId;
		internal int _id = ++_nextId;
		internal bool _destroyed;

		public virtual string name { get; set; }

		public int GetInstanceID() => _id;

		public static implicit operator bool(Object o) => !(o is null) && !o._destroyed;

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = a is null || a._destroyed, bNull = b is null || b._destroyed;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) => !(a == b);

		public static Object Instantiate(Object original) => Clone(original, false, default, default);

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Clone(original, true, position, rotation);

		public static void Destroy(Object obj) => Host.Destroy(obj);

		public static void DestroyImmediate(Object obj) => Host.DestroyNow(obj);

		/// <summary>
		/// A target below a parent marks its root here, which keeps the whole hierarchy. Unity only
		/// honours this call for root objects.
		/// </summary>
		public static void DontDestroyOnLoad(Object target) => ((target as Component)?.gameObject ?? (GameObject)target).transform.root.gameObject._keep = true;

		// Clones the original's whole hierarchy; fields pointing inside it are remapped to the clones. The clone wakes after the copy.
		static Object Clone(Object original, bool placed, Vector3 position, Quaternion rotation)
		{
			var source = original as GameObject ?? (original as Component)?.gameObject;
			if (source is null)
			{
				// Objects outside a hierarchy are copied member by member, so arrays, lists and
				// nested objects stay shared with the original and non-serialized fields are
				// copied too. Unity copies only serialized data, into fresh objects.
				var copy = (Object)original.MemberwiseClone();
				copy._id = ++_nextId;
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>();
			var pairs = new List<(Component from, Component to)>();
			var root = CloneObject(source, null, map, pairs);
			foreach (var (from, to) in pairs)
				CopyFields(from, to, map);
			root.name = source.name + "(Clone)";
			root.transform.position = placed ? position : source.transform.position;
			root.transform.rotation = placed ? rotation : source.transform.rotation;
			Host.Wake(root);
			return map[original];
		}

		static GameObject CloneObject(GameObject source, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
		{
			var clone = new GameObject(source.name) { tag = source.tag, layer = source.layer, _active = source._active };
			map[source] = clone;
			map[source.transform] = clone.transform;
			var t = clone.transform;
			t.SetParent(parent);
			t.localPosition = source.transform.localPosition;
			t.localRotation = source.transform.localRotation;
			t.localScale = source.transform.localScale;
			foreach (var c in source._components)
			{
				if (c is Transform) continue;
				var k = (Component)Activator.CreateInstance(c.GetType(), true);
				clone.Attach(k);
				map[c] = k;
				pairs.Add((c, k));
			}
			foreach (Transform child in source.transform)
				CloneObject(child.gameObject, t, map, pairs);
			return clone;
		}

		// Unity's serialization rules: public fields of scripts (engine components: all their fields), no [NonSerialized], no readonly.
		static void CopyFields(object from, object to, Dictionary<Object, Object> map)
		{
			for (var t = from.GetType(); t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
			{
				if (t == typeof(MonoBehaviour)) continue;
				bool engine = t.Assembly == typeof(Object).Assembly;
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if ((engine || f.IsPublic) && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false)
						&& CopyValue(f.GetValue(from), f.FieldType, map, out var value))
						f.SetValue(to, value);
			}
		}

		static bool CopyValue(object value, Type type, Dictionary<Object, Object> map, out object copy)
		{
			copy = value;
			if (value is Object o)
			{
				if (map.TryGetValue(o, out var mapped)) copy = mapped;
				return true;
			}
			if (type.IsArray)
			{
				if (value == null) return true;
				var from = (Array)value;
				var to = Array.CreateInstance(type.GetElementType(), from.Length);
				for (int i = 0; i < from.Length; i++)
				{
					if (!CopyValue(from.GetValue(i), type.GetElementType(), map, out var item)) return false;
					to.SetValue(item, i);
				}
				copy = to;
				return true;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				if (value == null) return true;
				var to = (IList)Activator.CreateInstance(type);
				foreach (var x in (IList)value)
				{
					if (!CopyValue(x, type.GetGenericArguments()[0], map, out var item)) return false;
					to.Add(item);
				}
				copy = to;
				return true;
			}
			if (type.IsValueType || type == typeof(string) || typeof(Object).IsAssignableFrom(type)) return true;
			if (!type.IsDefined(typeof(SerializableAttribute), false) || type.Assembly == typeof(object).Assembly || type.IsAbstract) return false;
			// A null nested object stays null here, while Unity's serializer gives the clone a new
			// instance.
			if (value == null) return true;
			copy = Activator.CreateInstance(type, true);
			CopyFields(value, copy, map);
			return true;
		}
	}
}
