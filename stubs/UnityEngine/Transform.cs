// Stand-in for the Unity engine (UnityEngine): Transform — the parent/child tree with local and world position,
// rotation and scale (world scale ignores rotation, as lossyScale does).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Keeps the tree as a parent link plus an ordered child list, which SetParentRaw changes
	/// together, and works out world position, rotation and scale on every read by walking up
	/// through the parents, with nothing cached.
	/// </summary>
	public class Transform : Component, IEnumerable
	{
		internal Transform parentTransform;
		internal List<Transform> children = new List<Transform>();
		Vector3 localPos;
		Quaternion localRot = Quaternion.identity;
		Vector3 localScl = Vector3.one;

		internal override void ResetForClone()
		{
			base.ResetForClone();
			parentTransform = null;
			children = new List<Transform>();
		}

		// a Transform replaced by a subclass (RectTransform) hands over its values and place in the tree
		internal void MoveTo(Transform t)
		{
			t.localPos = localPos;
			t.localRot = localRot;
			t.localScl = localScl;
			t.parentTransform = parentTransform;
			if (parentTransform != null) parentTransform.children[parentTransform.children.IndexOf(this)] = t;
			t.children = children;
			foreach (Transform c in children) c.parentTransform = t;
			parentTransform = null;
			children = new List<Transform>();
		}

		public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
		public Quaternion localRotation { get { return localRot; } set { localRot = value; } }
		public Vector3 localScale { get { return localScl; } set { localScl = value; } }
		public Vector3 localEulerAngles { get { return localRot.eulerAngles; } set { localRot = Quaternion.Euler(value); } }

		public Vector3 position
		{
			get { return parentTransform == null ? localPos : parentTransform.TransformPoint(localPos); }
			set { localPos = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return parentTransform == null ? localRot : parentTransform.rotation * localRot; }
			set { localRot = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 lossyScale { get { return parentTransform == null ? localScl : Vector3.Scale(parentTransform.lossyScale, localScl); } }

		public Vector3 forward { get { return rotation * Vector3.forward; } }

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 v = localPos + localRot * Vector3.Scale(localScl, p);
			return parentTransform == null ? v : parentTransform.TransformPoint(v);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if (parentTransform != null) p = parentTransform.InverseTransformPoint(p);
			Vector3 v = Quaternion.Inverse(localRot) * (p - localPos);
			return new Vector3(Div(v.x, localScl.x), Div(v.y, localScl.y), Div(v.z, localScl.z));
		}
		static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

		public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }
		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 d = worldPosition - position;
			if (d.sqrMagnitude > 0f) rotation = Quaternion.LookRotation(d, worldUp);
		}

		// ---- tree ----
		public Transform parent
		{
			get { return parentTransform; }
			set { SetParent(value, true); }
		}
		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == parentTransform) return;
			Vector3 wp = position, ws = lossyScale;
			Quaternion wr = rotation;
			bool was = owner.activeInHierarchy;
			SetParentRaw(p);
			if (worldPositionStays)
			{
				position = wp;
				rotation = wr;
				Vector3 ps = parentTransform == null ? Vector3.one : parentTransform.lossyScale;
				localScl = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
			}
			if (p != null && p.owner.inScene && !owner.inScene) StandIn.Register(owner);
			bool now = owner.activeInHierarchy;
			if (was != now) StandIn.ActiveChanged(owner, now);
		}
		internal void SetParentRaw(Transform p)
		{
			if (parentTransform != null) parentTransform.children.Remove(this);
			parentTransform = p;
			if (p != null) p.children.Add(this);
		}

		public Transform root { get { Transform t = this; while (t.parentTransform != null) t = t.parentTransform; return t; } }
		public int childCount { get { return children.Count; } }
		/// <summary>
		/// An index out of range throws List's ArgumentOutOfRangeException here, where Unity throws
		/// its own UnityException.
		/// </summary>
		public Transform GetChild(int index) { return children[index]; }
		public void SetSiblingIndex(int index)
		{
			if (parentTransform == null) return;
			List<Transform> list = parentTransform.children;
			list.Remove(this);
			list.Insert(Mathf.Clamp(index, 0, list.Count), this);
		}

		// Find by name or "a/b" path among children, active or not. On a placeholder, a missing child is made
		// (a placeholder child), as the prefab would have held it.
		public Transform Find(string name) { return FindPath(name, owner.isPlaceholder); }
		public Transform FindChild(string name) { return Find(name); }
		internal Transform FindPath(string path, bool create)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				if (part.Length == 0) continue;
				Transform next = null;
				if (part == "..") next = t.parentTransform;
				else foreach (Transform c in t.children) if (c.owner.name == part) { next = c; break; }
				if (next == null)
				{
					if (!create || part == "..") return null;
					GameObject go = new GameObject(part, false);
					go.isPlaceholder = true;
					go.transform.SetParentRaw(t);
					if (t.owner.inScene) StandIn.Register(go);
					next = go.transform;
					if (go.activeInHierarchy) StandIn.ActiveChanged(go, true);
				}
				t = next;
			}
			return t;
		}

		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
	}
}
