// Stands in for UnityEngine.Transform: the hierarchy and local/world pose (Unity 3.x, with the old radian RotateAround/RotateAroundLocal).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Transform : Component, IEnumerable
	{
		const float RadToDeg = 57.29578f;
		Vector3 _position, _scale = Vector3.one;
		Quaternion _rotation = Quaternion.identity;
		Transform _parent;
		internal readonly List<Transform> _children = new List<Transform>();

		public Vector3 localPosition { get => _position; set => _position = value; }
		public Quaternion localRotation { get => _rotation; set => _rotation = value; }
		public Vector3 localScale { get => _scale; set => _scale = value; }

		public Vector3 position
		{
			get => _parent is null ? _position : _parent.TransformPoint(_position);
			set => _position = _parent is null ? value : _parent.InverseTransformPoint(value);
		}

		public Quaternion rotation
		{
			get => _parent is null ? _rotation : _parent.rotation * _rotation;
			set => _rotation = _parent is null ? value : Quaternion.Inverse(_parent.rotation) * value;
		}

		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }

		public Vector3 forward => rotation * Vector3.forward;
		public Vector3 right => rotation * Vector3.right;
		public Vector3 up => rotation * Vector3.up;

		internal Vector3 lossyScale => _parent is null ? _scale : Mul(_parent.lossyScale, _scale);

		// Setting the parent keeps the world pose.
		public Transform parent
		{
			get => _parent;
			set
			{
				Vector3 p = position, s = lossyScale;
				Quaternion r = rotation;
				SetParent(value);
				position = p;
				rotation = r;
				_scale = value is null ? s : Div(s, value.lossyScale);
				Host.Refresh(gameObject, true);
			}
		}

		internal void SetParent(Transform value)
		{
			_parent?._children.Remove(this);
			_parent = value;
			value?._children.Add(this);
		}

		internal Transform root => _parent is null ? this : _parent.root;

		/// <summary>
		/// Unity's Transform.Find also takes a path such as "a/b" to reach deeper children; this
		/// one matches only a direct child by its exact name and gives null otherwise.
		/// </summary>
		public Transform Find(string name) => _children.Find(c => c.name == name);

		public Transform GetChild(int index) => _children[index];

		public IEnumerator GetEnumerator() => _children.ToArray().GetEnumerator();

		/// <summary>
		/// Unity's TransformPoint, InverseTransformPoint, TransformDirection,
		/// InverseTransformDirection and lossyScale are public; here they are internal.
		/// </summary>
		internal Vector3 TransformPoint(Vector3 p)
		{
			var v = _position + _rotation * Mul(_scale, p);
			return _parent is null ? v : _parent.TransformPoint(v);
		}

		internal Vector3 InverseTransformPoint(Vector3 p)
		{
			if (_parent != null) p = _parent.InverseTransformPoint(p);
			return Div(Quaternion.Inverse(_rotation) * (p - _position), _scale);
		}

		internal Vector3 TransformDirection(Vector3 d) => rotation * d;
		internal Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;

		public void Rotate(Vector3 eulerAngles) => _rotation = _rotation * Quaternion.Euler(eulerAngles);

		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			var q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}

		// Old API: world axis through the own position, angle in radians.
		public void RotateAround(Vector3 axis, float angle) => rotation = Quaternion.AngleAxis(angle * RadToDeg, axis) * rotation;

		// Old API: local axis, angle in radians.
		public void RotateAroundLocal(Vector3 axis, float angle) => _rotation = _rotation * Quaternion.AngleAxis(angle * RadToDeg, axis);

		static Vector3 Mul(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
		static Vector3 Div(Vector3 a, Vector3 b) => new Vector3(b.x == 0 ? a.x : a.x / b.x, b.y == 0 ? a.y : a.y / b.y, b.z == 0 ? a.z : a.z / b.z);
	}
}
