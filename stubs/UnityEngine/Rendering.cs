// Stand-in for Unity's cameras, renderers, materials, shaders, textures, meshes and legacy particle emitters (headless: nothing is drawn, the state and projection math are real).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f, orthographicSize = 5f, nearClipPlane = 0.3f, farClipPlane = 1000f, depth;
		public bool orthographic;

		/// <summary>
		/// Unity's Camera.aspect can also be assigned; here it is read-only and always follows
		/// Screen.width divided by Screen.height.
		/// </summary>
		public float aspect => (float)Screen.width / Screen.height;

		// The first enabled camera on an object tagged MainCamera.
		public static Camera main
		{
			get
			{
				foreach (var go in GameObject.FindGameObjectsWithTag("MainCamera"))
				{
					var c = go.GetComponent<Camera>();
					if (c != null && c.enabled) return c;
				}
				return null;
			}
		}

		// Half the view size at distance z from the camera.
		Vector2 Half(float z)
		{
			float h = orthographic ? orthographicSize : z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			return new Vector2(h * aspect, h);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			var p = transform.InverseTransformPoint(position);
			var h = Half(p.z);
			return new Vector3((p.x / h.x + 1) * 0.5f * Screen.width, (p.y / h.y + 1) * 0.5f * Screen.height, p.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			var h = Half(position.z);
			return transform.TransformPoint(new Vector3((position.x / Screen.width * 2 - 1) * h.x, (position.y / Screen.height * 2 - 1) * h.y, position.z));
		}

		// From the near plane through the screen point.
		public Ray ScreenPointToRay(Vector3 position)
		{
			var near = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			var far = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane + 1));
			return new Ray(near, far - near);
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		Material[] _materials = new Material[0];

		public Material sharedMaterial
		{
			get => _materials.Length > 0 ? _materials[0] : null;
			set { if (_materials.Length == 0) _materials = new Material[1]; _materials[0] = value; }
		}

		public Material[] sharedMaterials { get => (Material[])_materials.Clone(); set => _materials = (Material[])value.Clone(); }

		// The renderer's own copy, made on first access; the shared material stays as it is.
		public Material material
		{
			get
			{
				var m = sharedMaterial;
				if (m != null && m._owner != this) _materials[0] = new Material(m) { name = m.name + " (Instance)", _owner = this };
				return sharedMaterial;
			}
			set => sharedMaterial = value;
		}
	}

	public class MeshRenderer : Renderer { }

	public class Shader : Object
	{
		public int renderQueue { get; private set; }

		// The host makes the project's shaders (Unity compiles them into the build).
		public Shader(string name, int renderQueue = 2000)
		{
			this.name = name;
			this.renderQueue = renderQueue;
		}
	}

	public class Material : Object
	{
		internal Renderer _owner;
		int _renderQueue = -1;
		readonly Dictionary<string, float> _floats = new Dictionary<string, float>();
		readonly Dictionary<string, Color> _colors = new Dictionary<string, Color> { ["_Color"] = Color.white };
		readonly Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();
		readonly Dictionary<string, Vector2> _offsets = new Dictionary<string, Vector2>(), _scales = new Dictionary<string, Vector2>();

		public Shader shader;

		public Material(Shader shader) { this.shader = shader; name = shader?.name ?? "Material"; }

		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			_renderQueue = source._renderQueue;
			_floats = new Dictionary<string, float>(source._floats);
			_colors = new Dictionary<string, Color>(source._colors);
			_textures = new Dictionary<string, Texture>(source._textures);
			_offsets = new Dictionary<string, Vector2>(source._offsets);
			_scales = new Dictionary<string, Vector2>(source._scales);
		}

		// The shader's queue unless set on the material.
		public int renderQueue
		{
			get => _renderQueue >= 0 ? _renderQueue : shader != null ? shader.renderQueue : 2000;
			set => _renderQueue = value;
		}

		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
		public Texture mainTexture { get => _textures.TryGetValue("_MainTex", out var v) ? v : null; set => _textures["_MainTex"] = value; }
		public Vector2 mainTextureOffset { get => GetTextureOffset("_MainTex"); set => SetTextureOffset("_MainTex", value); }

		// Every color and float property goes from start's value to end's.
		public void Lerp(Material start, Material end, float t)
		{
			foreach (var k in start._colors.Keys.Union(end._colors.Keys)) _colors[k] = Color.Lerp(start.GetColor(k), end.GetColor(k), t);
			foreach (var k in start._floats.Keys.Union(end._floats.Keys)) _floats[k] = Mathf.Lerp(start.GetFloat(k), end.GetFloat(k), t);
		}

		public void SetColor(string propertyName, Color value) => _colors[propertyName] = value;
		public Color GetColor(string propertyName) => _colors.TryGetValue(propertyName, out var v) ? v : default;
		public void SetFloat(string propertyName, float value) => _floats[propertyName] = value;
		public float GetFloat(string propertyName) => _floats.TryGetValue(propertyName, out var v) ? v : 0f;
		public void SetTextureOffset(string propertyName, Vector2 offset) => _offsets[propertyName] = offset;
		public Vector2 GetTextureOffset(string propertyName) => _offsets.TryGetValue(propertyName, out var v) ? v : Vector2.zero;
		public void SetTextureScale(string propertyName, Vector2 scale) => _scales[propertyName] = scale;
		public Vector2 GetTextureScale(string propertyName) => _scales.TryGetValue(propertyName, out var v) ? v : new Vector2(1, 1);
	}

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public class Texture2D : Texture
	{
		/// <summary>
		/// Unity's Texture2D also holds pixel data; this one keeps only the width and height passed
		/// to the constructor.
		/// </summary>
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	public struct Bounds
	{
		public Vector3 center, size;
		public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
	}

	public class Mesh : Object
	{
		Vector3[] _vertices = new Vector3[0];
		int[] _triangles = new int[0];
		Vector2[] _uv = new Vector2[0];
		Color[] _colors = new Color[0];
		internal int _version;
		internal MeshFilter _owner;

		public Bounds bounds { get; private set; }

		public Vector3[] vertices
		{
			get => (Vector3[])_vertices.Clone();
			set { _vertices = (Vector3[])value.Clone(); _version++; }
		}

		// Unity refuses indices past the vertices and per-vertex arrays of another length.
		public int[] triangles
		{
			get => (int[])_triangles.Clone();
			set
			{
				if (value.Length % 3 != 0 || Array.Exists(value, i => i < 0 || i >= _vertices.Length)) { Debug.LogError("Mesh.triangles: the supplied triangles array is out of bounds"); return; }
				// Unity recalculates the bounds automatically when triangles are assigned; here
				// bounds changes only through RecalculateBounds and stays default until that is
				// called.
				_triangles = (int[])value.Clone();
				_version++;
			}
		}

		public Vector2[] uv { get => (Vector2[])_uv.Clone(); set => _uv = PerVertex(value, "uv"); }
		public Color[] colors { get => (Color[])_colors.Clone(); set => _colors = PerVertex(value, "colors"); }

		T[] PerVertex<T>(T[] value, string what)
		{
			if (value.Length == _vertices.Length || value.Length == 0) return (T[])value.Clone();
			Debug.LogError("Mesh." + what + " is out of bounds. The supplied array needs to be the same size as the Mesh.vertices array.");
			return what == "uv" ? (T[])(object)_uv : (T[])(object)_colors;
		}

		public void RecalculateBounds()
		{
			if (_vertices.Length == 0) { bounds = default; return; }
			Vector3 min = _vertices[0], max = _vertices[0];
			foreach (var v in _vertices) { min = Vector3.Min(min, v); max = Vector3.Max(max, v); }
			bounds = new Bounds((min + max) * 0.5f, max - min);
		}

		// Reorders for the GPU's vertex cache in Unity; the shape is the same, so nothing to do headless.
		public void Optimize() { }

		internal Vector3[] Vertices => _vertices;
		internal int[] Triangles => _triangles;
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;

		// The filter's own mesh: a copy of a shared mesh on first access, a new one when empty.
		public Mesh mesh
		{
			get
			{
				if (sharedMesh == null) sharedMesh = new Mesh { _owner = this };
				else if (sharedMesh._owner != this)
				{
					var m = new Mesh { name = sharedMesh.name + " Instance", _owner = this, vertices = sharedMesh.Vertices };
					m.uv = sharedMesh.uv;
					m.colors = sharedMesh.colors;
					m.triangles = sharedMesh.Triangles;
					m.RecalculateBounds();
					sharedMesh = m;
				}
				return sharedMesh;
			}
			set { sharedMesh = value; if (value != null) value._owner = this; }
		}
	}

	// Unity 3's legacy particles: while emit is on, particles are born at a random rate in [minEmission, maxEmission] per second and live minEnergy..maxEnergy seconds.
	public class ParticleEmitter : Component
	{
		struct Particle { public Vector3 position, velocity; public float size, energy; }

		public bool emit = true;
		public float minSize = 0.1f, maxSize = 0.1f, minEnergy = 3f, maxEnergy = 3f, minEmission = 50f, maxEmission = 50f;
		public Vector3 localVelocity;
		List<Particle> _particles = new List<Particle>();
		float _pending;

		public void Simulate(float deltaTime) => Step(deltaTime);

		internal void Step(float dt)
		{
			for (int i = _particles.Count - 1; i >= 0; i--)
			{
				var p = _particles[i];
				p.energy -= dt;
				p.position += p.velocity * dt;
				if (p.energy <= 0) _particles.RemoveAt(i); else _particles[i] = p;
			}
			if (!emit) return;
			_pending += Random.Range(minEmission, maxEmission) * dt;
			for (; _pending >= 1; _pending--)
				_particles.Add(new Particle
				{
					position = transform.position,
					velocity = transform.TransformDirection(localVelocity),
					size = Random.Range(minSize, maxSize),
					energy = Random.Range(minEnergy, maxEnergy)
				});
		}
	}
}
