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

		public T GetComponent<T>() { return owner.GetComponent<T>(); }
		public T[] GetComponents<T>() { return owner.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return owner.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInParent<T>() { return owner.GetComponentsInParent<T>(); }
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

		// ---- coroutines ----
		public Coroutine StartCoroutine(IEnumerator routine) { return StandIn.StartCoroutine(this, routine, null); }
		/// <summary>
		/// Stops only by the Coroutine handle; Unity also has StopCoroutine overloads that take an
		/// IEnumerator or a method name.
		/// </summary>
		public void StopCoroutine(Coroutine routine) { StandIn.StopCoroutines(this, co => co == routine); }
		public void StopAllCoroutines() { StandIn.StopCoroutines(this, null); }

		// ---- invoke ----
		public void Invoke(string methodName, float time)
		{
			StandIn.invokes.Add(new StandIn.InvokeEntry { owner = this, method = methodName, due = StandIn.time + time });
		}
	}
}
