// Stand-in for the Spine runtime (spine-csharp: Skeleton, AnimationState) as this game's version had it: keeps
// the colour and flip a script sets and the animation set per track; no bones, no meshes. An animation lasts
// AnimationState.Duration seconds of game time: a one-shot one raises End, then the next queued animation of its
// track starts.
using System.Collections.Generic;

namespace Spine
{
	public class Skeleton
	{
		// the tint, written lowercase by the scripts
		public float r = 1f, g = 1f, b = 1f, a = 1f;
		public bool FlipX;
	}

	public class TrackEntry
	{
		public int TrackIndex;
		public string AnimationName;
		public bool Loop;
		public float Delay;
		public float Time;
		internal bool ended;
		internal TrackEntry next;
	}

	public class AnimationState
	{
		public const float Duration = 1f;

		public delegate void StartEndDelegate(AnimationState state, int trackIndex);

		public event StartEndDelegate End;

		public float TimeScale = 1f;

		readonly List<TrackEntry> tracks = new List<TrackEntry>();

		// what a track plays now
		public TrackEntry GetCurrent(int trackIndex)
		{
			return trackIndex < tracks.Count ? tracks[trackIndex] : null;
		}

		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
		{
			TrackEntry entry = new TrackEntry { TrackIndex = trackIndex, AnimationName = animationName, Loop = loop };
			SetCurrent(trackIndex, entry);
			return entry;
		}

		public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
		{
			TrackEntry entry = new TrackEntry { TrackIndex = trackIndex, AnimationName = animationName, Loop = loop, Delay = delay };
			TrackEntry last = GetCurrent(trackIndex);
			if (last == null)
			{
				SetCurrent(trackIndex, entry);
				return entry;
			}
			while (last.next != null) last = last.next;
			last.next = entry;
			return entry;
		}

		// drops every track without events (the skeleton was rebuilt)
		internal void Clear()
		{
			tracks.Clear();
		}

		public void Update(float delta)
		{
			delta *= TimeScale;
			for (int i = 0; i < tracks.Count; i++)
			{
				TrackEntry entry = tracks[i];
				if (entry == null) continue;
				int before = (int)(entry.Time / Duration);
				entry.Time += delta;
				// the queued animation starts after its delay (or, with none, when this one has played once)
				if (entry.next != null && entry.Time >= (entry.next.Delay > 0f ? entry.next.Delay : Duration))
				{
					SetCurrent(i, entry.next);
					continue;
				}
				int after = (int)(entry.Time / Duration);
				if (after <= before || entry.ended || entry.Loop) continue;
				entry.ended = true;
				if (End != null) End(this, i);
			}
		}

		void SetCurrent(int trackIndex, TrackEntry entry)
		{
			while (tracks.Count <= trackIndex) tracks.Add(null);
			TrackEntry old = tracks[trackIndex];
			tracks[trackIndex] = entry;
			if (old != null && !old.ended)
			{
				old.ended = true;
				if (End != null) End(this, trackIndex);
			}
		}
	}
}
