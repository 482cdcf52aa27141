// Stand-in for the Unity engine (UnityEngine): Object — name, instance id, Instantiate (deep clone of a hierarchy),
// Destroy at the end of the frame, DontDestroyOnLoad, FindObjectOfType, and "== null" for destroyed objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Object
	{
		static int nextId;
		internal int instanceId = ++nextId;
		internal bool destroyed;
		string objectName = "";

		public string name { get { return GetName(); } set { SetName(value); } }
		internal virtual string GetName() { return objectName; }
		internal virtual void SetName(string value) { objectName = value; }

		public override int GetHashCode() { return instanceId; }
		public override bool Equals(object other)
		{
			Object o = other as Object;
			if (other != null && (object)o == null) return false;
			return this == o;
		}
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		static bool IsNull(Object o) { return (object)o == null || o.destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }

		// ---- destroy ----
		public static void Destroy(Object obj) { StandIn.ScheduleDestroy(obj, 0f); }
		public static void DestroyObject(Object obj) { StandIn.ScheduleDestroy(obj, 0f); }
		public static void DestroyImmediate(Object obj) { StandIn.DestroyNow(obj); }
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			Component c = target as Component;
			if (c != null) go = c.gameObject;
			if (go != null) go.transform.root.gameObject.dontDestroyOnLoad = true;
		}

		// ---- find ----
		public static Object FindObjectOfType(Type type)
		{
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> list = new List<Object>();
			foreach (GameObject go in StandIn.sceneObjects)
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) list.Add(go);
				foreach (Component c in go.components)
					if (type.IsInstanceOfType(c)) list.Add(c);
			}
			return list.ToArray();
		}
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			Object[] all = FindObjectsOfType(typeof(T));
			T[] r = new T[all.Length];
			for (int i = 0; i < all.Length; i++) r[i] = (T)all[i];
			return r;
		}

		// ---- instantiate ----
		public static Object Instantiate(Object original) { return Clone(original, null, false, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, null, false, position, rotation); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, false, null, null); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Clone(original, null, false, position, rotation); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone(original, parent, false, null, null); }

		internal virtual void ResetForClone() { instanceId = ++nextId; destroyed = false; }

		class RefEq : IEqualityComparer<object>
		{
			public new bool Equals(object a, object b) { return ReferenceEquals(a, b); }
			public int GetHashCode(object o) { return RuntimeHelpers.GetHashCode(o); }
		}

		static Object Clone(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcGo = original as GameObject;
			Component srcComp = original as Component;
			if (srcComp != null) srcGo = srcComp.gameObject;
			if (srcGo == null)
			{
				// An object outside a hierarchy, such as a material, is copied field by field with
				// MemberwiseClone, so any reference field its ResetForClone does not replace stays
				// shared with the original; Unity instead copies the object's serialized data.
				Object copy = (Object)original.MemberwiseClone();
				copy.ResetForClone();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<object, object> map = new Dictionary<object, object>(new RefEq());
			GameObject go = CloneTree(srcGo, map);
			foreach (object o in map.Values)
			{
				Component c = o as Component;
				if (c != null) Remap(c, map);
			}
			go.name = srcGo.name + "(Clone)";
			Transform t = go.transform;
			if (parent != null)
			{
				t.SetParentRaw(parent);
				if (!worldStays && position == null)
				{
					// keep the original's local values under the new parent
				}
				else if (position == null)
				{
					t.position = srcGo.transform.position;
					t.rotation = srcGo.transform.rotation;
				}
			}
			if (position != null) t.position = position.Value;
			if (rotation != null) t.rotation = rotation.Value;
			StandIn.Register(go);
			if (go.activeInHierarchy) StandIn.ActiveChanged(go, true);
			return srcComp != null ? (Object)map[srcComp] : go;
		}

		static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
		{
			GameObject go = (GameObject)src.MemberwiseClone();
			go.ResetForClone();
			map[src] = go;
			foreach (Component sc in src.components)
			{
				Component c = CloneComponent(sc, go);
				go.components.Add(c);
				map[sc] = c;
				Transform tr = c as Transform;
				if (tr != null) go.transformCache = tr;
			}
			foreach (Transform child in src.transform.children)
			{
				GameObject cg = CloneTree(child.gameObject, map);
				cg.transform.SetParentRaw(go.transform);
			}
			return go;
		}

		static readonly Type[] baseTypes = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform) };
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		// The game's scripts are copied as Unity copies them: a new instance (field initializers run) that takes the
		// serialized fields (public or [SerializeField]) of the original. Stand-in types, whose state Unity would have
		// serialized, are copied field by field.
		static Component CloneComponent(Component sc, GameObject go)
		{
			Type type = sc.GetType();
			if (!(sc is MonoBehaviour) || type.Assembly == typeof(Object).Assembly)
			{
				Component m = (Component)sc.MemberwiseClone();
				m.ResetForClone();
				m.owner = go;
				return m;
			}
			Component.pendingOwner = go;
			Component c;
			try { c = (Component)Activator.CreateInstance(type, true); }
			finally { Component.pendingOwner = null; }
			c.owner = go;
			((Behaviour)c).enabled = ((Behaviour)sc).enabled;
			for (Type t = type; Array.IndexOf(baseTypes, t) < 0; t = t.BaseType)
			{
				bool standIn = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(Fields))
					if (standIn || (StandIn.IsSerialized(f) && UnitySerializable(f.FieldType))) f.SetValue(c, f.GetValue(sc));
			}
			return c;
		}

		// what Unity's serializer keeps: Unity objects, primitives, enums, strings, structs, [Serializable] classes,
		// and arrays or lists of those
		static bool UnitySerializable(Type t)
		{
			// Arrays and lists are judged only by their element type, so nested containers such as
			// int[][] or List<int[]> count as serializable here, although Unity's serializer skips
			// fields of such types.
			if (t.IsArray) return t.GetArrayRank() == 1 && UnitySerializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return UnitySerializable(t.GetGenericArguments()[0]);
			// Every struct passes this check, including one without [Serializable], which Unity's
			// serializer would leave out.
			if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			return t.IsClass && t.IsSerializable && !t.IsAbstract && !t.IsGenericType && !typeof(Delegate).IsAssignableFrom(t)
				&& t.Namespace != "System" && (t.Namespace == null || !t.Namespace.StartsWith("System.", StringComparison.Ordinal));
		}

		static void Remap(Component c, Dictionary<object, object> map)
		{
			bool gameScript = c is MonoBehaviour && c.GetType().Assembly != typeof(Object).Assembly;
			for (Type t = c.GetType(); Array.IndexOf(baseTypes, t) < 0; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Fields))
				{
					if (gameScript && t.Assembly != typeof(Object).Assembly && !(StandIn.IsSerialized(f) && UnitySerializable(f.FieldType))) continue;
					object v = f.GetValue(c);
					if (v != null) f.SetValue(c, RemapValue(v, map, 0));
				}
		}

		static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		// references into the cloned hierarchy point to the clones; arrays, lists and serializable objects are copied
		static object RemapValue(object v, Dictionary<object, object> map, int depth)
		{
			object mapped;
			if (v == null || v is string || v.GetType().IsValueType) return v;
			if (v is Object) return map.TryGetValue(v, out mapped) ? mapped : v;
			Delegate d = v as Delegate;
			if (d != null)
			{
				Delegate result = null;
				foreach (Delegate one in d.GetInvocationList())
				{
					Delegate r = one;
					if (one.Target != null && map.TryGetValue(one.Target, out mapped))
						r = Delegate.CreateDelegate(one.GetType(), mapped, one.Method);
					result = Delegate.Combine(result, r);
				}
				return result;
			}
			if (depth > 4) return v;
			Array arr = v as Array;
			if (arr != null)
			{
				if (arr.Rank != 1) return arr.Clone();
				Array copy = (Array)arr.Clone();
				for (int i = 0; i < copy.Length; i++) copy.SetValue(RemapValue(copy.GetValue(i), map, depth + 1), i);
				return copy;
			}
			Type vt = v.GetType();
			if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(vt);
				foreach (object e in (IList)v) copy.Add(RemapValue(e, map, depth + 1));
				return copy;
			}
			if (vt.IsSerializable && vt.Namespace != "System" && (vt.Namespace == null || !vt.Namespace.StartsWith("System.", StringComparison.Ordinal)))
			{
				object copy = memberwiseClone.Invoke(v, null);
				for (Type t = vt; t != null && t != typeof(object); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(Fields))
					{
						object fv = f.GetValue(copy);
						if (fv != null) f.SetValue(copy, RemapValue(fv, map, depth + 1));
					}
				return copy;
			}
			return v;
		}
	}
}
