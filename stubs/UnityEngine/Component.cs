// Stand-in for the Unity engine (UnityEngine): Component, Behaviour (enabled) and MonoBehaviour (life cycle messages,
// coroutines, Invoke); the player loop that drives them is in StandIn.cs.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		[ThreadStatic] internal static GameObject pendingOwner;
		internal GameObject owner;

		public Component() { owner = pendingOwner; }

		internal override void ResetForClone() { base.ResetForClone(); owner = null; }
		internal override string GetName() { return owner != null ? owner.name : base.GetName(); }
		internal override void SetName(string value) { if (owner != null) owner.name = value; else base.SetName(value); }

		public GameObject gameObject { get { return owner; } }
		public Transform transform { get { return owner.transform; } }
		public string tag { get { return owner.tag; } set { owner.tag = value; } }
		public bool CompareTag(string tag) { return owner.tag == tag; }

		public T GetComponent<T>() { return owner.GetComponent<T>(); }
		public Component GetComponent(Type type) { return owner.GetComponent(type); }
		public Component GetComponent(string type) { return owner.GetComponent(type); }
		public T[] GetComponents<T>() { return owner.GetComponents<T>(); }
		public Component[] GetComponents(Type type) { return owner.GetComponents(type); }
		public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return owner.GetComponentInChildren<T>(includeInactive); }
		public Component GetComponentInChildren(Type type) { return owner.GetComponentInChildren(type); }
		public T[] GetComponentsInChildren<T>() { return owner.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return owner.GetComponentsInChildren<T>(includeInactive); }
		public Component[] GetComponentsInChildren(Type type) { return owner.GetComponentsInChildren(type); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive) { return owner.GetComponentsInChildren(type, includeInactive); }
		public T GetComponentInParent<T>() { return owner.GetComponentInParent<T>(); }
		public Component GetComponentInParent(Type type) { return owner.GetComponentInParent(type); }
		public T[] GetComponentsInParent<T>() { return owner.GetComponentsInParent<T>(); }
		public T[] GetComponentsInParent<T>(bool includeInactive) { return owner.GetComponentsInParent<T>(includeInactive); }

		public void SendMessage(string methodName) { owner.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { owner.SendMessage(methodName, value); }
		public void SendMessage(string methodName, SendMessageOptions options) { owner.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { owner.SendMessage(methodName, value, options); }
		public void BroadcastMessage(string methodName) { owner.BroadcastMessage(methodName); }
		public void BroadcastMessage(string methodName, object parameter) { owner.BroadcastMessage(methodName, parameter); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { owner.BroadcastMessage(methodName, parameter, options); }
	}

	public class Behaviour : Component
	{
		bool enabledValue = true;
		public bool enabled
		{
			get { return enabledValue; }
			set
			{
				if (enabledValue == value) return;
				enabledValue = value;
				if (owner == null || !owner.activeInHierarchy) return;
				if (value) StandIn.Activate(this); else StandIn.Deactivate(this, false);
			}
		}
		public bool isActiveAndEnabled { get { return enabledValue && !destroyed && owner != null && owner.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started, running;

		internal override void ResetForClone() { base.ResetForClone(); awoken = started = running = false; }

		public static void print(object message) { Debug.Log(message); }

		// ---- coroutines ----
		public Coroutine StartCoroutine(IEnumerator routine) { return StandIn.StartCoroutine(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			System.Reflection.MethodInfo m = StandIn.FindMethod(GetType(), methodName, value == null ? 0 : 1) ?? StandIn.FindMethod(GetType(), methodName, 1);
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			IEnumerator e;
			try { e = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 1 ? new object[] { value } : null); }
			catch (System.Reflection.TargetInvocationException ex) { StandIn.LogException(ex.InnerException); return null; }
			return StandIn.StartCoroutine(this, e, methodName);
		}
		public Coroutine StartCoroutine_Auto(IEnumerator routine) { return StartCoroutine(routine); }
		public void StopCoroutine(IEnumerator routine) { StandIn.StopCoroutines(this, co => co.routine == routine); }
		public void StopCoroutine(Coroutine routine) { if (routine != null) StandIn.StopCoroutines(this, co => co == routine); }
		public void StopCoroutine(string methodName) { StandIn.StopCoroutines(this, co => co.methodName == methodName); }
		public void StopAllCoroutines() { StandIn.StopCoroutines(this, null); }

		// ---- invoke ----
		public void Invoke(string methodName, float time)
		{
			StandIn.invokes.Add(new StandIn.InvokeEntry { owner = this, method = methodName, due = StandIn.time + time });
		}
		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			StandIn.invokes.Add(new StandIn.InvokeEntry { owner = this, method = methodName, due = StandIn.time + time, repeat = repeatRate });
		}
		public void CancelInvoke() { StandIn.invokes.RemoveAll(e => e.owner == this); }
		public void CancelInvoke(string methodName) { StandIn.invokes.RemoveAll(e => e.owner == this && e.method == methodName); }
		public bool IsInvoking() { return StandIn.invokes.Exists(e => e.owner == this); }
		public bool IsInvoking(string methodName) { return StandIn.invokes.Exists(e => e.owner == this && e.method == methodName); }
	}
}
