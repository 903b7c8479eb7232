// Stand-in for UnityEngine.Camera: a perspective camera that renders nothing; it keeps its settings,
// projects screen points into the world and lists the enabled cameras.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public float depth;

		public float aspect { get { return (float)Screen.width / Screen.height; } }

		// The point's x, y are pixels (full-screen viewport), its z the distance along the camera's forward.
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float halfH = (float)System.Math.Tan(fieldOfView * System.Math.PI / 360.0) * position.z;
			float nx = position.x / Screen.width * 2f - 1f;
			float ny = position.y / Screen.height * 2f - 1f;
			Vector3 local = new Vector3(nx * halfH * aspect, ny * halfH, position.z);
			return transform.position + transform.rotation * local;
		}

		// The first enabled camera tagged "MainCamera".
		public static Camera main {
			get {
				foreach (Camera c in Enabled()) if (c.CompareTag("MainCamera")) return c;
				return null;
			}
		}

		public static Camera[] allCameras { get { return Enabled().ToArray(); } }

		// Only set while a camera renders, and nothing renders here.
		public static Camera current { get { return null; } }

		static List<Camera> Enabled()
		{
			List<Camera> list = new List<Camera>();
			Camera[] all = Object.FindObjectsOfType(typeof(Camera)) as Camera[];
			if (all != null) foreach (Camera c in all) if (c != null && c.enabled) list.Add(c);
			return list;
		}
	}
}
