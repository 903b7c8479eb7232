// Stand-in for UnityEngine.Collider, BoxCollider, SphereCollider and CapsuleCollider. Every shape is
// an axis-aligned box in world space from the transform's position and lossyScale (rotation is ignored).
namespace UnityEngine
{
	public abstract class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		// The Rigidbody on this object or the nearest parent that has one.
		public Rigidbody attachedRigidbody {
			get {
				for (Transform t = transform; t != null; t = t.parent) {
					Rigidbody rb = t.GetComponent<Rigidbody>();
					if (rb != null) return rb;
				}
				return null;
			}
		}

		public Bounds bounds {
			get {
				Vector3 s = transform.lossyScale;
				Vector3 abs = new Vector3(System.Math.Abs(s.x), System.Math.Abs(s.y), System.Math.Abs(s.z));
				Vector3 c = LocalCenter;
				Vector3 center = transform.position + new Vector3(c.x * s.x, c.y * s.y, c.z * s.z);
				return new Bounds(center, LocalSize(abs));
			}
		}

		internal abstract Vector3 LocalCenter { get; }
		// world size of the box given the absolute lossy scale
		internal abstract Vector3 LocalSize(Vector3 scale);
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;
		internal override Vector3 LocalCenter { get { return center; } }
		internal override Vector3 LocalSize(Vector3 s) { return new Vector3(size.x * s.x, size.y * s.y, size.z * s.z); }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		internal override Vector3 LocalCenter { get { return center; } }
		internal override Vector3 LocalSize(Vector3 s)
		{
			float d = 2f * radius * System.Math.Max(s.x, System.Math.Max(s.y, s.z));
			return new Vector3(d, d, d);
		}
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		public float height = 2f;
		public int direction = 1;	// 0 = x, 1 = y, 2 = z
		internal override Vector3 LocalCenter { get { return center; } }
		internal override Vector3 LocalSize(Vector3 s)
		{
			int a = direction < 0 || direction > 2 ? 1 : direction;
			// the radius scales with the larger of the two other axes, the height with its own axis
			float rs = 0f;
			for (int i = 0; i < 3; i++) if (i != a) rs = System.Math.Max(rs, s[i]);
			float d = 2f * radius * rs;
			Vector3 r = new Vector3(d, d, d);
			r[a] = System.Math.Max(height * s[a], d);
			return r;
		}
	}
}
