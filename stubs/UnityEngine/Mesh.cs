// Stand-in for UnityEngine.Mesh: vertex, uv and triangle arrays and the bounds of the vertices.
namespace UnityEngine
{
	public class Mesh : Object
	{
		Vector3[] _vertices = new Vector3[0];
		Vector2[] _uv = new Vector2[0];
		int[] _triangles = new int[0];
		public Bounds bounds;

		public Mesh() { }

		internal Mesh(Mesh source)
		{
			name = source.name;
			_vertices = (Vector3[])source._vertices.Clone();
			_uv = (Vector2[])source._uv.Clone();
			_triangles = (int[])source._triangles.Clone();
			bounds = source.bounds;
		}

		// Arrays are copied in and out, as Unity does.
		public Vector3[] vertices {
			get { return (Vector3[])_vertices.Clone(); }
			set { _vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); RecalculateBounds(); }
		}

		public Vector2[] uv {
			get { return (Vector2[])_uv.Clone(); }
			// Any length is kept here, but Unity reports an error unless the array matches the
			// vertex count.
			set { _uv = value == null ? new Vector2[0] : (Vector2[])value.Clone(); }
		}

		public int[] triangles {
			get { return (int[])_triangles.Clone(); }
			set {
				// Only the index range is checked here, but Unity also rejects an index count that
				// is not a multiple of three.
				int[] t = value == null ? new int[0] : (int[])value.Clone();
				foreach (int i in t)
					if (i < 0 || i >= _vertices.Length) {
						Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices.");
						return;
					}
				_triangles = t;
				RecalculateBounds();
			}
		}

		public void Clear()
		{
			_vertices = new Vector3[0];
			_uv = new Vector2[0];
			_triangles = new int[0];
			bounds = new Bounds(Vector3.zero, Vector3.zero);
		}

		public void RecalculateBounds()
		{
			if (_vertices.Length == 0) { bounds = new Bounds(Vector3.zero, Vector3.zero); return; }
			Vector3 mn = _vertices[0], mx = _vertices[0];
			foreach (Vector3 v in _vertices) {
				mn = new Vector3(System.Math.Min(mn.x, v.x), System.Math.Min(mn.y, v.y), System.Math.Min(mn.z, v.z));
				mx = new Vector3(System.Math.Max(mx.x, v.x), System.Math.Max(mx.y, v.y), System.Math.Max(mx.z, v.z));
			}
			bounds = new Bounds((mn + mx) * 0.5f, mx - mn);
		}
	}
}
