// Stand-in for the Unity engine (UnityEngine): AudioClip and AudioSource. Nothing is heard: a source keeps its clip,
// volume, mute, loop and playing state, and logs "audio: play NAME" (" (muted)" after it when muted) and "audio: stop NAME".
// A clip is a blank placeholder with no samples, so one played without loop is over at once.

namespace UnityEngine
{
	public class AudioClip : Object
	{
		/// <summary>Seconds: none in a blank clip.</summary>
		public float length { get { return 0f; } }
	}

	public class AudioSource : Behaviour
	{
		bool m_Playing;
		float m_End;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool mute { get; set; }
		public bool loop { get; set; }

		/// <summary>From Play to Stop, or to the clip's end when it does not loop (audio runs in unscaled time).</summary>
		public bool isPlaying { get { return m_Playing && (loop || Time.unscaledTime < m_End); } }

		public void Play()
		{
			if (clip == null) return;
			m_Playing = true;
			m_End = Time.unscaledTime + clip.length;
			StandIn.Log("audio: play " + clip.name + (mute ? " (muted)" : ""));
		}

		public void Stop()
		{
			if (isPlaying) StandIn.Log("audio: stop " + clip.name);
			m_Playing = false;
		}
	}
}
