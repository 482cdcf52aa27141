// Stand-in for the Unity engine (UnityEngine): Physics.Raycast against active BoxColliders (axis-aligned boxes from
// position + center and size x lossyScale; rotation ignored), Ray, RaycastHit, Collider, BoxCollider, LayerMask.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Ray
	{
		Vector3 o, d;
		public Ray(Vector3 origin, Vector3 direction) { o = origin; d = direction.normalized; }
		public Vector3 origin { get { return o; } }
		public Vector3 direction { get { return d; } }
		public override string ToString() { return "Origin: " + o + ", Dir: " + d; }
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public float distance { get; internal set; }
	}

	public class Collider : Component
	{
		public bool enabled = true;
		internal virtual bool Intersect(Ray ray, out float distance) { distance = 0f; return false; }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		internal override bool Intersect(Ray ray, out float distance)
		{
			Vector3 ls = transform.lossyScale;
			Vector3 c = transform.position + Vector3.Scale(center, ls);
			Vector3 h = Vector3.Scale(size, ls) * 0.5f;
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			distance = 0f;
			for (int i = 0; i < 3; i++)
			{
				float o = ray.origin[i], d = ray.direction[i], lo = c[i] - Math.Abs(h[i]), hi = c[i] + Math.Abs(h[i]);
				if (Math.Abs(d) < 1e-9f)
				{
					if (o < lo || o > hi) return false;
					continue;
				}
				float t1 = (lo - o) / d, t2 = (hi - o) / d;
				if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
				tmin = Math.Max(tmin, t1);
				tmax = Math.Min(tmax, t2);
				if (tmin > tmax) return false;
			}
			if (tmax < 0f) return false;
			// An origin inside the box hits at distance 0 here; Unity's Raycast does not report
			// colliders that contain the ray's origin.
			distance = Math.Max(tmin, 0f);
			return true;
		}
	}

	public struct LayerMask
	{
		static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };
		// built-in layers keep Unity's numbers; any other name gets the next user layer (8, 9, ...)
		public static int NameToLayer(string layerName)
		{
			int i = names.IndexOf(layerName);
			if (i >= 0) return i;
			if (names.Count >= 32) return -1;
			// An unknown name becomes a new layer here; Unity returns -1 for it.
			names.Add(layerName);
			return names.Count - 1;
		}
	}

	public sealed class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);

		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			RaycastHit[] all = RaycastAll(ray, maxDistance, layerMask);
			hitInfo = all.Length > 0 ? all[0] : new RaycastHit();
			return all.Length > 0;
		}
		// nearest first
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (GameObject go in StandIn.sceneObjects)
			{
				if (go.destroyed || !go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
				foreach (Component c in go.components)
				{
					Collider col = c as Collider;
					float d;
					if (col == null || !col.enabled || !col.Intersect(ray, out d) || d > maxDistance) continue;
					hits.Add(new RaycastHit { collider = col, distance = d });
				}
			}
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits.ToArray();
		}
	}
}
