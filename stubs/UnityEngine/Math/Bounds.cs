// Stands in for Unity's UnityEngine.Bounds: an axis-aligned box (center and size).
namespace UnityEngine
{
	public struct Bounds
	{
		public Vector3 center;
		Vector3 _extents;

		public Bounds(Vector3 center, Vector3 size) { this.center = center; _extents = size * 0.5f; }

		public Vector3 size { get { return _extents * 2f; } set { _extents = value * 0.5f; } }
		public Vector3 extents { get { return _extents; } set { _extents = value; } }
		public Vector3 min { get { return center - _extents; } set { SetMinMax(value, max); } }
		public Vector3 max { get { return center + _extents; } set { SetMinMax(min, value); } }

		public void SetMinMax(Vector3 min, Vector3 max)
		{
			_extents = (max - min) * 0.5f;
			center = min + _extents;
		}


		public override string ToString() { return "Center: " + center + ", Extents: " + _extents; }
	}
}
