// Stand-in for Unity's physics (PhysX), as far as the game uses it: colliders in world space (box, sphere, mesh triangles, the
// controller's capsule), raycasts, CharacterController.Move with contacts, trigger entries, and rigid bodies that move without
// turning in the fixed step and touch the world with a sphere fitted into their collider.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
		public Collider collider;
		/// <summary>
		/// This is always the collider's transform here. Unity returns the attached Rigidbody's
		/// transform when there is one.
		/// </summary>
		public Transform transform => collider?.transform;
	}

	public class ControllerColliderHit
	{
		public Collider collider;
		public Vector3 point, normal;
		public GameObject gameObject => collider.gameObject;
		public Transform transform => collider.transform;
	}

	/// <summary>
	/// This carries only the other collider and the relative velocity. Unity's Collision also has
	/// contacts, impulse and rigidbody, which have no counterpart here.
	/// </summary>
	public class Collision
	{
		public Vector3 relativeVelocity;
		public Collider collider;
		public GameObject gameObject => collider.gameObject;
		public Transform transform => collider.transform;
	}

	public abstract class Collider : Component
	{
		public bool enabled = true, isTrigger;

		internal Rigidbody attachedRigidbody
		{
			get
			{
				for (var t = transform; t != null; t = t.parent)
					if (t.GetComponent<Rigidbody>() is Rigidbody rb) return rb;
				return null;
			}
		}

		internal abstract Shape[] Shapes();
		// The sphere a rigid body touches the world with.
		internal abstract void Proxy(out Vector3 center, out float radius);

		internal static float MaxAbs(Vector3 v) => Mathf.Max(Mathf.Abs(v.x), Mathf.Max(Mathf.Abs(v.y), Mathf.Abs(v.z)));
	}

	public class BoxCollider : Collider
	{
		public Vector3 center, size = Vector3.one;

		internal override Shape[] Shapes()
		{
			var c = transform.TransformPoint(center);
			var axes = new Vector3[3];
			var half = new float[3];
			for (int i = 0; i < 3; i++)
			{
				var e = Vector3.zero;
				e[i] = size[i] * 0.5f;
				var v = transform.TransformPoint(center + e) - c;
				half[i] = v.magnitude;
				var unit = Vector3.zero;
				unit[i] = 1;
				axes[i] = half[i] > 1e-9f ? v / half[i] : transform.TransformDirection(unit);
			}
			return new Shape[] { new BoxShape(this, c, axes, half) };
		}

		internal override void Proxy(out Vector3 c, out float r)
		{
			c = transform.TransformPoint(center);
			r = Mathf.Min(Mathf.Abs(size.x * transform.lossyScale.x), Mathf.Min(Mathf.Abs(size.y * transform.lossyScale.y), Mathf.Abs(size.z * transform.lossyScale.z))) * 0.5f;
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;

		internal override Shape[] Shapes() { Proxy(out var c, out var r); return new Shape[] { new SphereShape(this, c, r) }; }

		internal override void Proxy(out Vector3 c, out float r)
		{
			c = transform.TransformPoint(center);
			r = radius * MaxAbs(transform.lossyScale);
		}
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh;
		Shape[] _shapes;
		(Mesh, int, Vector3, Vector3, Vector3) _key;

		// World triangles, rebuilt when the mesh or the pose changes.
		internal override Shape[] Shapes()
		{
			if (sharedMesh == null) return new Shape[0];
			var key = (sharedMesh, sharedMesh._version, transform.TransformPoint(Vector3.zero), transform.TransformPoint(Vector3.one), transform.TransformPoint(new Vector3(1, 2, 3)));
			if (_shapes != null && key == _key) return _shapes;
			var v = sharedMesh.Vertices.Select(transform.TransformPoint).ToArray();
			var t = sharedMesh.Triangles;
			var list = new List<Shape>();
			for (int i = 0; i + 2 < t.Length; i += 3)
			{
				var n = Vector3.Cross(v[t[i + 1]] - v[t[i]], v[t[i + 2]] - v[t[i]]);
				if (n.sqrMagnitude > 1e-20f) list.Add(new TriShape(this, v[t[i]], v[t[i + 1]], v[t[i + 2]], n / Mathf.Sqrt(n.sqrMagnitude)));
			}
			_key = key;
			return _shapes = list.ToArray();
		}

		internal override void Proxy(out Vector3 c, out float r)
		{
			var b = sharedMesh != null ? sharedMesh.bounds : default;
			c = transform.TransformPoint(b.center);
			r = Mathf.Min(b.size.x, Mathf.Min(b.size.y, b.size.z)) * 0.5f * MaxAbs(transform.lossyScale);
		}
	}

	// Unity's controller: an upright capsule moved only by Move, which slides it along what it meets.
	public class CharacterController : Collider
	{
		public float radius = 0.5f, height = 2f;
		public Vector3 center;
		public Vector3 velocity { get; private set; }
		public bool isGrounded { get; private set; }

		internal void Capsule(Vector3 position, out Vector3 a, out Vector3 b, out float r)
		{
			var s = transform.lossyScale;
			r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.z));
			float half = Mathf.Max(height * Mathf.Abs(s.y) * 0.5f, r) - r;
			var c = position + Vector3.Scale(center, s);
			a = c - Vector3.up * half;
			b = c + Vector3.up * half;
		}

		internal override Shape[] Shapes() { Capsule(transform.position, out var a, out var b, out var r); return new Shape[] { new CapsuleShape(this, a, b, r) }; }
		internal override void Proxy(out Vector3 c, out float r) { Capsule(transform.position, out var a, out var b, out r); c = (a + b) * 0.5f; }

		/// <summary>
		/// Unlike Unity's Move, this returns no CollisionFlags and has no slope limit, step offset
		/// or skin width. Overlaps are resolved only by pushing the capsule out along each contact
		/// normal.
		/// </summary>
		public void Move(Vector3 motion)
		{
			var start = transform.position;
			var pos = start;
			Capsule(pos, out var a0, out var b0, out var r);
			var lo = Vector3.Min(a0, a0 + motion) - Vector3.one * r;
			var hi = Vector3.Max(b0, b0 + motion) + Vector3.one * r;
			var solid = new List<Shape>();
			var triggers = new List<Shape>();
			foreach (var c in Physics.Colliders())
				if (!Physics.Within(c.transform, transform))
					foreach (var s in c.Shapes())
						if (s.Overlaps(lo, hi)) (c.isTrigger ? triggers : solid).Add(s);

			bool grounded = false;
			var hits = new List<ControllerColliderHit>();
			// As Unity's controller: the part along the ground first, then the vertical part, each reporting what it meets.
			foreach (var part in new[] { new Vector3(motion.x, 0, motion.z), Vector3.up * motion.y })
			{
				int first = hits.Count, steps = Mathf.Max(1, Mathf.CeilToInt(part.magnitude / (r * 0.5f)));
				for (int k = 0; k < steps; k++)
				{
					Capsule(pos, out var pa, out var pb, out _);
					var from = (pa + pb) * 0.5f;
					pos += part / steps;
					for (int iter = 0; iter < 4; iter++)
					{
						bool pushed = false;
						// Deepest first: the contact that stops the move pushes first and is the one its collider reports.
						Capsule(pos, out var ca, out var cb, out _);
						foreach (var s in solid.OrderByDescending(t => Physics.Touch(t, ca, cb, r, from, 0, out _, out var d, out _) ? d : float.MinValue).ToList())
						{
							Capsule(pos, out var a, out var b, out _);
							if (!Physics.Touch(s, a, b, r, from, 0, out var n, out var depth, out var q) || depth <= 1e-5f) continue;
							pos += n * depth;
							pushed = true;
							grounded |= q.y <= a.y;
							if (hits.FindIndex(first, h => h.collider == s.collider) < 0)
								hits.Add(new ControllerColliderHit { collider = s.collider, point = q, normal = n });
						}
						if (!pushed) break;
					}
					Capsule(pos, out var ta, out var tb, out _);
					foreach (var s in triggers)
						if (Physics.Touch(s, ta, tb, r, from, 0, out _, out var d, out _) && d > 0) Physics._swept.Add(Physics.Pair(this, s.collider));
				}
			}
			transform.position = pos;
			velocity = Time.deltaTime > 0 ? (pos - start) / Time.deltaTime : Vector3.zero;
			isGrounded = grounded;
			foreach (var h in hits) gameObject.SendMessage("OnControllerColliderHit", h, SendMessageOptions.DontRequireReceiver);
		}
	}

	public class Rigidbody : Component
	{
		public float mass = 1f;
		public Vector3 velocity;
		internal Vector3 _force;

		public void AddForce(Vector3 force) => _force += force;

		// Pushes away from the point, falling off linearly to nothing at the radius.
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius)
		{
			var d = transform.position - explosionPosition;
			float dist = d.magnitude;
			if (explosionRadius > 0 && dist > explosionRadius) return;
			_force += (dist > 1e-6f ? d / dist : Vector3.up) * explosionForce * (explosionRadius > 0 ? 1 - dist / explosionRadius : 1);
		}
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);
		const float Friction = 0.6f, Slop = 0.01f;
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);

		internal static readonly HashSet<(Collider, Collider)> _swept = new HashSet<(Collider, Collider)>();
		static HashSet<(Collider, Collider)> _triggers = new HashSet<(Collider, Collider)>(), _contacts = new HashSet<(Collider, Collider)>();

		public static bool Raycast(Vector3 origin, Vector3 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) => Cast(origin, direction, distance, layerMask, out _);
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) => Cast(origin, direction, distance, layerMask, out hitInfo);
		public static bool Raycast(Ray ray, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) => Cast(ray.origin, ray.direction, distance, layerMask, out _);
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) => Cast(ray.origin, ray.direction, distance, layerMask, out hitInfo);

		// The nearest front face along the ray; as in Unity 3, triggers are hit too and a ray starting inside a solid misses it.
		static bool Cast(Vector3 o, Vector3 dir, float distance, int mask, out RaycastHit hit)
		{
			hit = default;
			dir = dir.normalized;
			float best = distance;
			foreach (var c in Colliders())
			{
				if ((mask & (1 << c.gameObject.layer)) == 0) continue;
				foreach (var s in c.Shapes())
					if (s.Ray(o, dir, out float t, out var n) && t <= best)
					{
						best = t;
						hit = new RaycastHit { point = o + dir * t, normal = n, distance = t, collider = c };
					}
			}
			return hit.collider != null;
		}

		internal static IEnumerable<Collider> Colliders() => Host.Live<Collider>().Where(c => c.enabled);

		internal static bool Within(Transform t, Transform root)
		{
			for (; t != null; t = t.parent) if (t == root) return true;
			return false;
		}

		internal static (Collider, Collider) Pair(Collider a, Collider b) => a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);

		// Nearest approach of the segment a-b, thickened by r, to a convex shape: the push-out normal and depth, and the touched point.
		internal static bool Touch(Shape s, Vector3 a, Vector3 b, float r, Vector3 from, float slop, out Vector3 normal, out float depth, out Vector3 point)
		{
			var p = a;
			float len = (b - a).magnitude;
			if (len > 1e-6f)
			{
				// Distance to a convex set is convex along the segment: golden-section search.
				float lo = 0, hi = 1, g = 0.618034f;
				float x1 = hi - g, x2 = lo + g, f1 = Dist(s, a + (b - a) * x1), f2 = Dist(s, a + (b - a) * x2);
				for (int i = 0; i < 40 && (hi - lo) * len > 1e-4f; i++)
				{
					if (f1 <= f2) { hi = x2; x2 = x1; f2 = f1; x1 = hi - g * (hi - lo); f1 = Dist(s, a + (b - a) * x1); }
					else { lo = x1; x1 = x2; f1 = f2; x2 = lo + g * (hi - lo); f2 = Dist(s, a + (b - a) * x2); }
				}
				p = a + (b - a) * ((lo + hi) * 0.5f);
			}
			point = s.Closest(p);
			var d = p - point;
			float dist = d.magnitude;
			normal = Vector3.up;
			depth = r - dist;
			if (dist > r + slop) return false;
			if (dist > 1e-6f) normal = d / dist;
			else { normal = s.Inside(p, from, out float inside); depth = r + inside; }
			return true;
		}

		static float Dist(Shape s, Vector3 p) => (p - s.Closest(p)).magnitude;

		// The fixed step: rigid bodies fall and collide, then trigger entries and collision entries are sent.
		internal static void Step(float dt)
		{
			var colliders = Colliders().ToList();
			var shapes = colliders.Select(c => (c, c.Shapes())).ToList();
			var triggers = new HashSet<(Collider, Collider)>();
			var contacts = new HashSet<(Collider, Collider)>();
			var events = new List<(GameObject, string, object)>();

			// Every live body is integrated on every step. There is no isKinematic, useGravity,
			// drag, constraints or sleeping here, so bodies match Unity's defaults, except that
			// they never fall asleep and never turn.
			foreach (var rb in Host.Live<Rigidbody>().ToList())
			{
				rb.velocity += (rb._force / rb.mass + gravity) * dt;
				rb._force = Vector3.zero;
				rb.transform.position += rb.velocity * dt;
				var body = rb.GetComponent<Collider>();
				if (body == null || !body.enabled) continue;
				body.Proxy(out var c, out float r);
				var lo = c - Vector3.one * (r + Slop);
				var hi = c + Vector3.one * (r + Slop);
				var impact = rb.velocity;
				foreach (var (other, list) in shapes)
				{
					if (other == body || other.attachedRigidbody == rb) continue;
					foreach (var s in list)
					{
						if (!s.Overlaps(lo, hi) || !Touch(s, c, c, r, c - rb.velocity * dt, Slop, out var n, out float depth, out _)) continue;
						var pair = Pair(body, other);
						if (other.isTrigger) { if (depth > 0) triggers.Add(pair); continue; }
						if (body.isTrigger) { if (depth > 0 && !other.isTrigger) triggers.Add(pair); continue; }
						if (depth > 0) { rb.transform.position += n * depth; c += n * depth; }
						float vn = Vector3.Dot(rb.velocity, n);
						if (vn < 0)
						{
							var vt = rb.velocity - n * vn;
							float m = vt.magnitude, f = Friction * -vn;
							rb.velocity = m > f ? vt * (1 - f / m) : Vector3.zero;
						}
						if (contacts.Add(pair) && !_contacts.Contains(pair))
						{
							var rel = impact - (other.attachedRigidbody?.velocity ?? Vector3.zero);
							events.Add((rb.gameObject, "OnCollisionEnter", new Collision { collider = other, relativeVelocity = rel }));
							events.Add((other.gameObject, "OnCollisionEnter", new Collision { collider = body, relativeVelocity = rel }));
						}
					}
				}
			}

			foreach (var cc in colliders.OfType<CharacterController>())
			{
				cc.Capsule(cc.transform.position, out var a, out var b, out float r);
				var lo = Vector3.Min(a, b) - Vector3.one * r;
				var hi = Vector3.Max(a, b) + Vector3.one * r;
				foreach (var (other, list) in shapes)
					if (other.isTrigger && !Within(other.transform, cc.transform))
						foreach (var s in list)
							if (s.Overlaps(lo, hi) && Touch(s, a, b, r, a, 0, out _, out float d, out _) && d > 0) triggers.Add(Pair(cc, other));
			}

			// Only entries are reported. No OnTriggerStay, OnTriggerExit, OnCollisionStay or
			// OnCollisionExit is ever sent, as Unity would for pairs that remain in contact or
			// separate.
			foreach (var pair in triggers.Union(_swept))
				if (!_triggers.Contains(pair))
				{
					var (x, y) = pair;
					events.Add((x.gameObject, "OnTriggerEnter", y));
					events.Add((y.gameObject, "OnTriggerEnter", x));
				}
			_swept.Clear();
			_triggers = triggers;
			_contacts = contacts;
			foreach (var (go, message, arg) in events) go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
		}

		internal static void Reset()
		{
			gravity = new Vector3(0, -9.81f, 0);
			_swept.Clear();
			_triggers.Clear();
			_contacts.Clear();
		}
	}

	// A convex piece of a collider in world space.
	internal abstract class Shape
	{
		public Collider collider;
		public Vector3 min, max;
		public abstract Vector3 Closest(Vector3 p);
		// For a point inside: the way out and how deep it is.
		public abstract Vector3 Inside(Vector3 p, Vector3 from, out float depth);
		public abstract bool Ray(Vector3 o, Vector3 d, out float t, out Vector3 n);
		public bool Overlaps(Vector3 lo, Vector3 hi) => min.x <= hi.x && max.x >= lo.x && min.y <= hi.y && max.y >= lo.y && min.z <= hi.z && max.z >= lo.z;
	}

	internal class BoxShape : Shape
	{
		readonly Vector3 _c;
		readonly Vector3[] _u;
		readonly float[] _h;

		public BoxShape(Collider owner, Vector3 c, Vector3[] u, float[] h)
		{
			collider = owner; _c = c; _u = u; _h = h;
			var e = Vector3.zero;
			for (int i = 0; i < 3; i++) e += new Vector3(Mathf.Abs(u[i].x), Mathf.Abs(u[i].y), Mathf.Abs(u[i].z)) * h[i];
			min = c - e; max = c + e;
		}

		public override Vector3 Closest(Vector3 p)
		{
			var q = _c;
			for (int i = 0; i < 3; i++) q += _u[i] * Mathf.Clamp(Vector3.Dot(p - _c, _u[i]), -_h[i], _h[i]);
			return q;
		}

		public override Vector3 Inside(Vector3 p, Vector3 from, out float depth)
		{
			int best = 0;
			depth = float.MaxValue;
			for (int i = 0; i < 3; i++)
			{
				float gap = _h[i] - Mathf.Abs(Vector3.Dot(p - _c, _u[i]));
				if (gap < depth) { depth = gap; best = i; }
			}
			return _u[best] * Mathf.Sign(Vector3.Dot(p - _c, _u[best]));
		}

		public override bool Ray(Vector3 o, Vector3 d, out float t, out Vector3 n)
		{
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			t = 0;
			n = Vector3.zero;
			for (int i = 0; i < 3; i++)
			{
				float od = Vector3.Dot(o - _c, _u[i]), dd = Vector3.Dot(d, _u[i]);
				if (Mathf.Abs(dd) < 1e-9f) { if (Mathf.Abs(od) > _h[i]) return false; continue; }
				float t1 = (-_h[i] - od) / dd, t2 = (_h[i] - od) / dd;
				if (t1 > t2) (t1, t2) = (t2, t1);
				if (t1 > tmin) { tmin = t1; n = _u[i] * -Mathf.Sign(dd); }
				tmax = Mathf.Min(tmax, t2);
				if (tmin > tmax) return false;
			}
			t = tmin;
			return tmin >= 0;
		}
	}

	internal class SphereShape : Shape
	{
		readonly Vector3 _c;
		readonly float _r;

		public SphereShape(Collider owner, Vector3 c, float r) { collider = owner; _c = c; _r = r; min = c - Vector3.one * r; max = c + Vector3.one * r; }

		public override Vector3 Closest(Vector3 p) => (p - _c).magnitude <= _r ? p : _c + (p - _c).normalized * _r;

		public override Vector3 Inside(Vector3 p, Vector3 from, out float depth)
		{
			var d = p - _c;
			depth = _r - d.magnitude;
			return d.sqrMagnitude > 1e-12f ? d.normalized : Vector3.up;
		}

		public override bool Ray(Vector3 o, Vector3 d, out float t, out Vector3 n) => RaySphere(o, d, _c, _r, out t, out n);

		// A ray from outside the sphere.
		internal static bool RaySphere(Vector3 o, Vector3 d, Vector3 c, float r, out float t, out Vector3 n)
		{
			t = 0;
			n = Vector3.zero;
			var m = o - c;
			float b = Vector3.Dot(m, d), cc = Vector3.Dot(m, m) - r * r;
			if (cc <= 0 || b > 0 || b * b - cc < 0) return false;
			t = -b - Mathf.Sqrt(b * b - cc);
			n = (o + d * t - c) / r;
			return true;
		}
	}

	internal class CapsuleShape : Shape
	{
		readonly Vector3 _a, _b;
		readonly float _r;

		public CapsuleShape(Collider owner, Vector3 a, Vector3 b, float r)
		{
			collider = owner; _a = a; _b = b; _r = r;
			min = Vector3.Min(a, b) - Vector3.one * r;
			max = Vector3.Max(a, b) + Vector3.one * r;
		}

		Vector3 Axis(Vector3 p)
		{
			var ab = _b - _a;
			float l = ab.sqrMagnitude;
			return l < 1e-12f ? _a : _a + ab * Mathf.Clamp01(Vector3.Dot(p - _a, ab) / l);
		}

		public override Vector3 Closest(Vector3 p) { var q = Axis(p); return (p - q).magnitude <= _r ? p : q + (p - q).normalized * _r; }

		public override Vector3 Inside(Vector3 p, Vector3 from, out float depth)
		{
			var d = p - Axis(p);
			depth = _r - d.magnitude;
			return d.sqrMagnitude > 1e-12f ? d.normalized : Vector3.up;
		}

		public override bool Ray(Vector3 o, Vector3 d, out float t, out Vector3 n)
		{
			t = float.PositiveInfinity;
			n = Vector3.zero;
			if ((o - Axis(o)).magnitude <= _r) return false;
			if (SphereShape.RaySphere(o, d, _a, _r, out var ta, out var na)) { t = ta; n = na; }
			if (SphereShape.RaySphere(o, d, _b, _r, out var tb, out var nb) && tb < t) { t = tb; n = nb; }
			var w = _b - _a;
			float len = w.magnitude;
			if (len > 1e-6f)
			{
				w /= len;
				var op = (o - _a) - w * Vector3.Dot(o - _a, w);
				var dp = d - w * Vector3.Dot(d, w);
				float A = Vector3.Dot(dp, dp), B = Vector3.Dot(op, dp), C = Vector3.Dot(op, op) - _r * _r, disc = B * B - A * C;
				if (A > 1e-12f && disc >= 0)
				{
					float tc = (-B - Mathf.Sqrt(disc)) / A;
					var p = o + d * tc;
					float along = Vector3.Dot(p - _a, w);
					if (tc >= 0 && tc < t && along >= 0 && along <= len) { t = tc; n = (p - (_a + w * along)) / _r; }
				}
			}
			return !float.IsPositiveInfinity(t);
		}
	}

	internal class TriShape : Shape
	{
		readonly Vector3 _a, _b, _c, _n;

		public TriShape(Collider owner, Vector3 a, Vector3 b, Vector3 c, Vector3 n)
		{
			collider = owner; _a = a; _b = b; _c = c; _n = n;
			min = Vector3.Min(a, Vector3.Min(b, c));
			max = Vector3.Max(a, Vector3.Max(b, c));
		}

		// Closest point on a triangle (Ericson, Real-Time Collision Detection 5.1.5).
		public override Vector3 Closest(Vector3 p)
		{
			Vector3 ab = _b - _a, ac = _c - _a, ap = p - _a;
			float d1 = Vector3.Dot(ab, ap), d2 = Vector3.Dot(ac, ap);
			if (d1 <= 0 && d2 <= 0) return _a;
			var bp = p - _b;
			float d3 = Vector3.Dot(ab, bp), d4 = Vector3.Dot(ac, bp);
			if (d3 >= 0 && d4 <= d3) return _b;
			float vc = d1 * d4 - d3 * d2;
			if (vc <= 0 && d1 >= 0 && d3 <= 0) return _a + ab * (d1 / (d1 - d3));
			var cp = p - _c;
			float d5 = Vector3.Dot(ab, cp), d6 = Vector3.Dot(ac, cp);
			if (d6 >= 0 && d5 <= d6) return _c;
			float vb = d5 * d2 - d1 * d6;
			if (vb <= 0 && d2 >= 0 && d6 <= 0) return _a + ac * (d2 / (d2 - d6));
			float va = d3 * d6 - d5 * d4;
			if (va <= 0 && d4 - d3 >= 0 && d5 - d6 >= 0) return _b + (_c - _b) * ((d4 - d3) / ((d4 - d3) + (d5 - d6)));
			float den = 1f / (va + vb + vc);
			return _a + ab * (vb * den) + ac * (vc * den);
		}

		// On the plane: back out to the side the mover came from.
		public override Vector3 Inside(Vector3 p, Vector3 from, out float depth)
		{
			depth = Mathf.Abs(Vector3.Dot(p - _a, _n));
			return Vector3.Dot(from - _a, _n) >= 0 ? _n : -_n;
		}

		// Front faces only (clockwise winding, as Unity's mesh colliders).
		public override bool Ray(Vector3 o, Vector3 d, out float t, out Vector3 n)
		{
			t = 0;
			n = _n;
			if (Vector3.Dot(d, _n) >= 0) return false;
			Vector3 e1 = _b - _a, e2 = _c - _a, pv = Vector3.Cross(d, e2);
			float det = Vector3.Dot(e1, pv);
			if (Mathf.Abs(det) < 1e-12f) return false;
			var tv = o - _a;
			float u = Vector3.Dot(tv, pv) / det;
			if (u < 0 || u > 1) return false;
			var qv = Vector3.Cross(tv, e1);
			float v = Vector3.Dot(d, qv) / det;
			if (v < 0 || u + v > 1) return false;
			t = Vector3.Dot(e2, qv) / det;
			return t >= 0;
		}
	}
}
