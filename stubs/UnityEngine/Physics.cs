// Stand-in for UnityEngine.Physics (PhysX in Unity 4), reduced to what the scripts use: a plain
// per-fixed-step integrator for Rigidbody, trigger detection between axis-aligned collider boxes
// (every overlap is a trigger here), the layer collision matrix and Raycast against collider boxes.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

	public enum RigidbodyInterpolation { None = 0, Interpolate = 1, Extrapolate = 2 }

	[System.Flags]
	public enum RigidbodyConstraints
	{
		None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
		FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
		FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public Vector3 normal;
		public float distance;
		public Collider collider;
		public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	public static class Physics
	{
		public const int IgnoreRaycastLayer = 1 << 2;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);

		static readonly bool[] ignored = new bool[32 * 32];
		// trigger pairs (instance ids) that overlapped at the last step
		static HashSet<long> overlapping = new HashSet<long>();

		/// <summary>
		/// Layers are not range-checked here, but Unity reports an error for a layer outside 0 to
		/// 31.
		/// </summary>
		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
		{
			ignored[layer1 * 32 + layer2] = ignore;
			ignored[layer2 * 32 + layer1] = ignore;
		}

		public static bool GetIgnoreLayerCollision(int layer1, int layer2)
		{
			return ignored[layer1 * 32 + layer2];
		}

		// Back to the defaults (for Engine.Reset).
		internal static void Reset()
		{
			gravity = new Vector3(0, -9.81f, 0);
			System.Array.Clear(ignored, 0, ignored.Length);
			overlapping.Clear();
		}

		// Raycasts do not hit colliders that contain the ray's origin (as in Unity).
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo,
			float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = new RaycastHit();
			float len = direction.magnitude;
			if (len <= 0f) return false;
			Vector3 dir = direction / len;
			bool found = false;
			foreach (Collider c in ActiveColliders()) {
				if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
				Bounds b = c.bounds;
				Vector3 mn = b.min, mx = b.max;
				float tNear = float.NegativeInfinity, tFar = float.PositiveInfinity;
				int axis = -1;
				bool miss = false;
				for (int i = 0; i < 3 && !miss; i++) {
					float o = origin[i], d = dir[i];
					if (System.Math.Abs(d) < 1e-9f) {
						miss = o < mn[i] || o > mx[i];
						continue;
					}
					float t1 = (mn[i] - o) / d, t2 = (mx[i] - o) / d;
					if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
					if (t1 > tNear) { tNear = t1; axis = i; }
					if (t2 < tFar) tFar = t2;
					miss = tNear > tFar;
				}
				if (miss || axis < 0 || tNear <= 0f || tNear > distance) continue;
				if (found && tNear >= hitInfo.distance) continue;
				found = true;
				Vector3 n = Vector3.zero;
				n[axis] = dir[axis] > 0 ? -1f : 1f;
				hitInfo.distance = tNear;
				hitInfo.point = origin + dir * tNear;
				hitInfo.normal = n;
				hitInfo.collider = c;
			}
			return found;
		}

		static List<Collider> ActiveColliders()
		{
			List<Collider> list = new List<Collider>();
			Collider[] all = Object.FindObjectsOfType(typeof(Collider)) as Collider[];
			if (all != null)
				foreach (Collider c in all)
					if (c != null && c.enabled && c.gameObject.activeInHierarchy) list.Add(c);
			return list;
		}

		// Called by the engine once per fixed step, after every FixedUpdate.
		internal static void Simulate(float dt)
		{
			Rigidbody[] bodies = Object.FindObjectsOfType(typeof(Rigidbody)) as Rigidbody[];
			if (bodies != null)
				foreach (Rigidbody rb in bodies)
					if (rb != null) rb.Step(dt);
			DetectTriggers();
		}

		static void DetectTriggers()
		{
			List<Collider> cols = ActiveColliders();
			int n = cols.Count;
			Rigidbody[] rbs = new Rigidbody[n];
			Bounds[] bs = new Bounds[n];
			for (int i = 0; i < n; i++) { rbs[i] = cols[i].attachedRigidbody; bs[i] = cols[i].bounds; }

			HashSet<long> now = new HashSet<long>();
			List<Collider> enter = new List<Collider>();
			for (int i = 0; i < n; i++) {
				for (int j = i + 1; j < n; j++) {
					if (rbs[i] == null && rbs[j] == null) continue;
					if (rbs[i] != null && (object)rbs[i] == (object)rbs[j]) continue;
					if (GetIgnoreLayerCollision(cols[i].gameObject.layer, cols[j].gameObject.layer)) continue;
					if (!Overlap(bs[i], bs[j])) continue;
					int a = cols[i].GetInstanceID(), b = cols[j].GetInstanceID();
					long key = a < b ? ((long)a << 32) | (uint)b : ((long)b << 32) | (uint)a;
					now.Add(key);
					if (!overlapping.Contains(key)) { enter.Add(cols[i]); enter.Add(cols[j]); }
				}
			}
			overlapping = now;

			// Only OnTriggerEnter is sent, once for each new overlap; Unity also sends
			// OnTriggerStay while a pair keeps overlapping and OnTriggerExit when it separates,
			// and neither happens here.
			for (int k = 0; k < enter.Count; k += 2) {
				Collider a = enter[k], b = enter[k + 1];
				if (a != null && b != null) a.gameObject.SendMessage("OnTriggerEnter", b, SendMessageOptions.DontRequireReceiver);
				if (a != null && b != null) b.gameObject.SendMessage("OnTriggerEnter", a, SendMessageOptions.DontRequireReceiver);
			}
		}

		static bool Overlap(Bounds a, Bounds b)
		{
			Vector3 amin = a.min, amax = a.max, bmin = b.min, bmax = b.max;
			return amin.x < bmax.x && bmin.x < amax.x
				&& amin.y < bmax.y && bmin.y < amax.y
				&& amin.z < bmax.z && bmin.z < amax.z;
		}
	}
}
