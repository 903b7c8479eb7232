// Stand-in for UnityEngine.Renderer, MeshRenderer, TrailRenderer, MeshFilter and Material: nothing
// draws; a renderer is its enabled flag, its material and its world bounds.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true;
		public bool castShadows = true;
		public bool receiveShadows = true;
		Material _sharedMaterial;
		[System.NonSerialized] Material _instance;

		public Material sharedMaterial {
			get { return _sharedMaterial; }
			set { _sharedMaterial = value; _instance = null; }
		}

		// As in Unity, the first read makes this renderer its own copy of the shared material.
		public Material material {
			get {
				if (_instance == null && _sharedMaterial != null) {
					_instance = new Material(_sharedMaterial);
					_instance.name = _sharedMaterial.name + " (Instance)";
					_sharedMaterial = _instance;
				}
				return _instance;
			}
			set { sharedMaterial = value; }
		}

		// The MeshFilter's mesh bounds scaled by lossyScale and moved to the position (no rotation).
		public Bounds bounds {
			get {
				MeshFilter mf = GetComponent<MeshFilter>();
				Mesh m = mf != null ? mf.sharedMesh : null;
				if (m == null) return new Bounds(transform.position, Vector3.zero);
				Vector3 s = transform.lossyScale, c = m.bounds.center, z = m.bounds.size;
				return new Bounds(transform.position + new Vector3(c.x * s.x, c.y * s.y, c.z * s.z),
					new Vector3(System.Math.Abs(z.x * s.x), System.Math.Abs(z.y * s.y), System.Math.Abs(z.z * s.z)));
			}
		}
	}

	public class MeshRenderer : Renderer { }

	public class TrailRenderer : Renderer
	{
		public float time = 5f;
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		[System.NonSerialized] bool _ownsMesh;

		// As in Unity, the first read duplicates a shared mesh so changes stay on this object.
		public Mesh mesh {
			get {
				if (!_ownsMesh && sharedMesh != null) { sharedMesh = new Mesh(sharedMesh); _ownsMesh = true; }
				return sharedMesh;
			}
			set { sharedMesh = value; _ownsMesh = true; }
		}
	}

	public class Material : Object
	{
		public Color color = Color.white;
		readonly List<string> _properties = new List<string>();
		readonly Dictionary<string, float> _floats = new Dictionary<string, float>();

		// Host-facing: a material whose shader has the given float properties.
		public Material(string name, params string[] properties)
		{
			this.name = name;
			if (properties != null) _properties.AddRange(properties);
		}

		public Material(Material source)
		{
			name = source.name;
			color = source.color;
			_properties.AddRange(source._properties);
			foreach (KeyValuePair<string, float> kv in source._floats) _floats[kv.Key] = kv.Value;
		}

		public bool HasProperty(string propertyName) { return _properties.Contains(propertyName); }

		public void SetFloat(string propertyName, float value)
		{
			if (HasProperty(propertyName)) _floats[propertyName] = value;
		}

		public float GetFloat(string propertyName)
		{
			float v;
			return _floats.TryGetValue(propertyName, out v) ? v : 0f;
		}
	}
}
