// Stand-in for the Unity engine (UnityEngine): Animator (a small state model), AnimatorStateInfo, RuntimeAnimatorController,
// AnimationCurve/Keyframe and CharacterController.
// The Animator starts in the state "stand". SetTrigger("Name") enters the state "name" (lower case); a state other than
// "stand" lasts StateLength seconds of game time (scaled by speed, frozen while speed is 0 or the Animator is disabled),
// then the Animator returns to "stand", as the game's controllers do after a one-shot motion.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public class RuntimeAnimatorController : Object {}

	public struct AnimatorStateInfo
	{
		internal string m_Name;

		/// <summary>True for the state's short name or its "Base Layer." path.</summary>
		public bool IsName(string name) { return name == m_Name || name == "Base Layer." + m_Name; }
		public int fullPathHash { get { return Animator.StringToHash("Base Layer." + m_Name); } }
	}

	public class Animator : Behaviour
	{
		public const string IdleState = "stand";
		/// <summary>Game seconds a one-shot state lasts at speed 1.</summary>
		public const float StateLength = 1f;

		string m_State = IdleState;
		float m_StateTime;
		float m_LastTime = -1f;
		float m_Speed = 1f;
		Dictionary<string, float> m_Floats = new Dictionary<string, float>();

		public RuntimeAnimatorController runtimeAnimatorController { get; set; }

		public float speed
		{
			get { return m_Speed; }
			set { Advance(); m_Speed = value; }
		}

		public void SetTrigger(string name)
		{
			Advance();
			m_State = name.ToLowerInvariant();
			m_StateTime = 0f;
		}

		public void SetFloat(string name, float value) { m_Floats[name] = value; }

		internal override void ResetForClone()
		{
			base.ResetForClone();
			m_Floats = new Dictionary<string, float>(m_Floats);
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			Advance();
			var info = new AnimatorStateInfo();
			info.m_Name = m_State;
			return info;
		}

		// Brings the state clock up to Time.time.
		void Advance()
		{
			float now = Time.time;
			if (m_LastTime < 0f || now < m_LastTime) m_LastTime = now;
			if (enabled) m_StateTime += (now - m_LastTime) * m_Speed;
			m_LastTime = now;
			if (m_State != IdleState && m_StateTime >= StateLength) {
				m_State = IdleState;
				m_StateTime = 0f;
			}
		}

		/// <summary>CRC-32 of the UTF-8 name, as an int.</summary>
		public static int StringToHash(string name)
		{
			uint crc = 0xFFFFFFFFu;
			foreach (byte b in Encoding.UTF8.GetBytes(name)) {
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
			}
			return unchecked((int)~crc);
		}
	}

	public struct Keyframe
	{
		public float time, value, inTangent, outTangent;
		public Keyframe(float time, float value) : this(time, value, 0f, 0f) {}
		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent;
		}
	}

	public class AnimationCurve
	{
		public Keyframe[] keys;

		public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; }

		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
		}

		/// <summary>Cubic Hermite between the neighbouring keys; clamped to the first and last key.</summary>
		public float Evaluate(float time)
		{
			if (keys.Length == 0) return 0f;
			if (time <= keys[0].time) return keys[0].value;
			for (int i = 1; i < keys.Length; i++) {
				Keyframe a = keys[i - 1], b = keys[i];
				if (time > b.time) continue;
				float dt = b.time - a.time;
				if (dt <= 0f) return b.value;
				float t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
				return (2f * t3 - 3f * t2 + 1f) * a.value + (t3 - 2f * t2 + t) * dt * a.outTangent
					+ (-2f * t3 + 3f * t2) * b.value + (t3 - t2) * dt * b.inTangent;
			}
			return keys[keys.Length - 1].value;
		}
	}

	public class CharacterController : Collider
	{
		public Vector3 center;
		public float radius;
	}
}
