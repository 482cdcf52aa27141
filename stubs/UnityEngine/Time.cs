// Stand-in for the Unity engine (UnityEngine): Time, read from the stand-in's frame clock (1/30 s a frame), never the wall clock.
namespace UnityEngine
{
	public sealed class Time
	{
		public static float time { get { return (float)StandIn.time; } }
		public static float deltaTime { get { return StandIn.deltaTime; } }
		public static float unscaledTime { get { return (float)StandIn.unscaledTime; } }
		public static float unscaledDeltaTime { get { return StandIn.frameCount > 0 ? StandIn.FrameTime : 0f; } }
		public static float timeScale { get { return StandIn.timeScale; } set { StandIn.timeScale = value; } }
		public static int frameCount { get { return StandIn.frameCount; } }
		public static float realtimeSinceStartup { get { return (float)StandIn.unscaledTime; } }
		public static float timeSinceLevelLoad { get { return (float)(StandIn.time - StandIn.levelLoadTime); } }
		public static float fixedDeltaTime { get; } = 0.02f;
	}
}
