// Stand-in for the Unity engine (UnityEngine): GameObject — components, active state, tags, layers, Find, SendMessage,
// and the placeholder rules for prefabs that have no file: GetComponent of a component a placeholder lacks adds it, as
// the prefab would have held it, and a component added to a placeholder gets each serialized reference filled with a
// new placeholder child of that type (no type twice along one chain); arrays and lists stay empty, strings empty.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal Transform transformCache;
		internal bool activeSelfValue = true;
		internal bool inScene;
		internal bool dontDestroyOnLoad;
		/// Made from a placeholder prefab (no file): GetComponent of a missing component adds it.
		public bool isPlaceholder;
		/// A scene's root objects are placeholders that fill their fields, but, unlike a prefab, add no component on GetComponent.
		internal bool isSceneRoot;
		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object", true) { }
		public GameObject(string name) : this(name, true) { }
		internal GameObject(string name, bool inScene)
		{
			this.name = name;
			Component.pendingOwner = this;
			transformCache = new Transform();
			Component.pendingOwner = null;
			transformCache.owner = this;
			components.Add(transformCache);
			if (inScene) StandIn.Register(this);
		}

		internal override void ResetForClone()
		{
			base.ResetForClone();
			components = new List<Component>();
			transformCache = null;
			inScene = false;
			dontDestroyOnLoad = false;
		}

		public Transform transform { get { return transformCache; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return activeSelfValue; } }
		public bool activeInHierarchy
		{
			get
			{
				if (!inScene || destroyed) return false;
				for (Transform t = transformCache; t != null; t = t.parentTransform)
					if (!t.owner.activeSelfValue) return false;
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (activeSelfValue == value) return;
			bool was = activeInHierarchy;
			activeSelfValue = value;
			bool now = activeInHierarchy;
			if (was != now) StandIn.ActiveChanged(this, now);
		}

		// ---- components ----
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type) { return AddComponent(type, false); }
		/// implicitAdd: the placeholder's own script or a GetComponent add (the prefab held it); a code AddComponent leaves fields typed as the game's scripts empty, as Unity does.
		internal Component AddComponent(Type type, bool implicitAdd)
		{
			if (type.IsAbstract) throw new ArgumentException("Cannot add component of abstract type " + type.Name);
			if (typeof(Transform).IsAssignableFrom(type))
			{
				if (type.IsInstanceOfType(transformCache)) return transformCache;
				Component.pendingOwner = this;
				Transform nt = (Transform)Activator.CreateInstance(type, true);
				Component.pendingOwner = null;
				nt.owner = this;
				transformCache.MoveTo(nt);
				components[components.IndexOf(transformCache)] = nt;
				transformCache.destroyed = true;
				transformCache = nt;
				return nt;
			}
			Component.pendingOwner = this;
			Component c;
			try { c = (Component)Activator.CreateInstance(type, true); }
			finally { Component.pendingOwner = null; }
			c.owner = this;
			components.Add(c);
			// On a scene's own object only the scene's script is filled (the scene file holds its fields); what code adds there later starts empty, as in Unity.
			if (isPlaceholder && (!isSceneRoot || StandIn.rootScriptPending)) { StandIn.rootScriptPending = false; StandIn.FillSerialized(c, implicitAdd); }
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null && inScene) StandIn.behaviours.Add(b);
			if (activeInHierarchy) StandIn.Activate(c);
			return c;
		}

		internal Component Find(Type type)
		{
			foreach (Component c in components)
				if (type.IsInstanceOfType(c)) return c;
			return null;
		}

		// on a placeholder a missing concrete component is added, as the prefab would have held it
		internal bool CanAddPlaceholder(Type type)
		{
			return isPlaceholder && !isSceneRoot && !StandIn.SceneOnlyScripts.Contains(type.Name) && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !type.IsInterface && !type.ContainsGenericParameters;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			Component c = Find(type);
			if (c == null && CanAddPlaceholder(type)) c = AddComponent(type, true);
			return c;
		}

		public T[] GetComponents<T>() { return Convert<T>(GetComponents(typeof(T))); }
		public Component[] GetComponents(Type type)
		{
			List<Component> list = new List<Component>();
			foreach (Component c in components) if (type.IsInstanceOfType(c)) list.Add(c);
			return list.ToArray();
		}

		public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T), false); }
		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			Component c = FindInChildren(type, includeInactive);
			if (c == null && CanAddPlaceholder(type)) c = FindInChildren(type, true) ?? AddComponent(type, true);
			return c;
		}
		Component FindInChildren(Type type, bool includeInactive)
		{
			if (!includeInactive && inScene && !activeInHierarchy) return null;
			Component c = Find(type);
			if (c != null) return c;
			foreach (Transform child in transformCache.children)
			{
				c = child.owner.FindInChildren(type, includeInactive);
				if (c != null) return c;
			}
			return null;
		}

		public T[] GetComponentsInChildren<T>() { return Convert<T>(GetComponentsInChildren(typeof(T), false)); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> list = new List<Component>();
			CollectInChildren(type, includeInactive, list);
			return list.ToArray();
		}
		void CollectInChildren(Type type, bool includeInactive, List<Component> list)
		{
			if (!includeInactive && inScene && !activeInHierarchy) return;
			foreach (Component c in components) if (type.IsInstanceOfType(c)) list.Add(c);
			foreach (Transform child in transformCache.children) child.owner.CollectInChildren(type, includeInactive, list);
		}

		public T[] GetComponentsInParent<T>() { return GetComponentsInParent<T>(false); }
		public T[] GetComponentsInParent<T>(bool includeInactive)
		{
			List<Component> list = new List<Component>();
			for (Transform t = transformCache; t != null; t = t.parentTransform)
				foreach (Component c in t.owner.components) if (c is T) list.Add(c);
			return Convert<T>(list.ToArray());
		}

		internal static T[] Convert<T>(Component[] cs)
		{
			T[] r = new T[cs.Length];
			for (int i = 0; i < cs.Length; i++) r[i] = (T)(object)cs[i];
			return r;
		}

		// ---- messages ----
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component c in components.ToArray())
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (b == null || b.destroyed) continue;
				MethodInfo m = StandIn.FindMethod(b.GetType(), methodName, 1) ?? StandIn.FindMethod(b.GetType(), methodName, 0);
				if (m == null) continue;
				received = true;
				try { m.Invoke(b, m.GetParameters().Length == 1 ? new object[] { value } : null); }
				catch (TargetInvocationException e) { StandIn.LogException(e.InnerException); }
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		// ---- find ----
		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				string path = name.TrimStart('/');
				int slash = path.IndexOf('/');
				string rootName = slash < 0 ? path : path.Substring(0, slash);
				foreach (GameObject go in StandIn.sceneObjects.ToArray())
				{
					if (go.transformCache.parentTransform != null || go.name != rootName || !go.activeInHierarchy) continue;
					if (slash < 0) return go;
					Transform t = go.transformCache.FindPath(path.Substring(slash + 1), false);
					if (t != null && t.owner.activeInHierarchy) return t.owner;
				}
				return null;
			}
			foreach (GameObject go in StandIn.sceneObjects)
				if (go.name == name && go.activeInHierarchy) return go;
			return null;
		}
	}
}
