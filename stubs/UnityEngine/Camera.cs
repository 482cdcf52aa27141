// Stand-in for the Unity engine (UnityEngine): Camera — fields the scripts set, Camera.main, and the screen/world
// mappings (orthographic: the view spans 2*orthographicSize high and aspect times that wide around the camera's
// position; perspective: the usual pinhole with fieldOfView). Nothing is drawn.
using System;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public bool orthographic = true;
		public float orthographicSize = 5f;
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public Rect rect = new Rect(0f, 0f, 1f, 1f);

		public float aspect { get { return pixelWidth / (float)pixelHeight; } }
		public int pixelWidth { get { return Math.Max(1, (int)(Screen.width * rect.width)); } }
		public int pixelHeight { get { return Math.Max(1, (int)(Screen.height * rect.height)); } }
		public Rect pixelRect { get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, pixelWidth, pixelHeight); } }

		public static Camera main
		{
			get
			{
				Camera found = null;
				foreach (GameObject go in StandIn.sceneObjects)
				{
					if (go.destroyed || go.tag != "MainCamera" || !go.activeInHierarchy) continue;
					Camera c = go.Find(typeof(Camera)) as Camera;
					if (c != null && c.enabled) { found = c; break; }
				}
				if (found != null) return found;
				// every Unity scene has one: made on first use, pixel-perfect (1 unit = 1 screen pixel) at z = -10
				Camera made = Make(new Vector3(0f, 0f, -10f));
				made.orthographicSize = Screen.height / 2f;
				return made;
			}
		}

		// a scene's main camera at that position
		internal static Camera Make(Vector3 position)
		{
			GameObject cam = new GameObject("Main Camera");
			cam.tag = "MainCamera";
			cam.isPlaceholder = true;	// as the scene file holds it: GetComponent finds its image effects (MotionBlur...)
			cam.transform.position = position;
			return cam.AddComponent<Camera>();
		}

		// viewport (0..1) to a point in camera space at distance z in front of the camera
		Vector3 ViewportToLocal(Vector3 v)
		{
			float h = orthographic ? orthographicSize : v.z * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			float w = h * aspect;
			return new Vector3((v.x * 2f - 1f) * w, (v.y * 2f - 1f) * h, v.z);
		}
		Vector3 LocalToViewport(Vector3 l)
		{
			float h = orthographic ? orthographicSize : l.z * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			if (h == 0f) h = 1e-6f;
			float w = h * aspect;
			return new Vector3((l.x / w + 1f) * 0.5f, (l.y / h + 1f) * 0.5f, l.z);
		}
		Vector3 ToLocal(Vector3 world) { return Quaternion.Inverse(transform.rotation) * (world - transform.position); }
		Vector3 ToWorld(Vector3 local) { return transform.position + transform.rotation * local; }

		public Vector3 ScreenToViewportPoint(Vector3 p) { Rect r = pixelRect; return new Vector3((p.x - r.x) / r.width, (p.y - r.y) / r.height, p.z); }
		public Vector3 ViewportToScreenPoint(Vector3 v) { Rect r = pixelRect; return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z); }
		public Vector3 WorldToViewportPoint(Vector3 world) { return LocalToViewport(ToLocal(world)); }
		public Vector3 ViewportToWorldPoint(Vector3 v) { return ToWorld(ViewportToLocal(v)); }
		public Vector3 WorldToScreenPoint(Vector3 world) { return ViewportToScreenPoint(WorldToViewportPoint(world)); }
		public Vector3 ScreenToWorldPoint(Vector3 p) { return ViewportToWorldPoint(ScreenToViewportPoint(p)); }
		public Ray ViewportPointToRay(Vector3 v)
		{
			if (orthographic) return new Ray(ToWorld(ViewportToLocal(new Vector3(v.x, v.y, nearClipPlane))), transform.forward);
			Vector3 far = ToWorld(ViewportToLocal(new Vector3(v.x, v.y, 1f)));
			return new Ray(transform.position, far - transform.position);
		}
		public Ray ScreenPointToRay(Vector3 p) { return ViewportPointToRay(ScreenToViewportPoint(p)); }
	}
}
