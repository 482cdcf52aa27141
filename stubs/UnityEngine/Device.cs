// Stand-in for the Unity engine (UnityEngine): the device (Screen, SystemInfo, QualitySettings, SleepTimeout, Handheld, Profiler).
// A fixed portrait phone screen; device calls that would act on hardware are logged through StandIn.Log instead.
using System;

namespace UnityEngine
{
	public static class Screen
	{
		public const int DefaultWidth = 640;
		public const int DefaultHeight = 1136;

		static int s_Width = DefaultWidth;
		static int s_Height = DefaultHeight;

		public static int width { get { return s_Width; } }
		public static int height { get { return s_Height; } }
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			SetResolution(width, height, fullscreen, 0);
		}

		public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
		{
			StandIn.Log(string.Format("SetResolution: {0}x{1}", width, height));
			// Width and height change at once here; in Unity the new resolution applies at the end
			// of the frame, so Screen.width and height keep their old values until then.
			s_Width = width;
			s_Height = height;
		}
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class SystemInfo
	{
		public static string deviceModel { get { return "StandIn"; } }
		public static string operatingSystem { get { return "StandIn OS"; } }
		public static string processorType { get { return "StandIn CPU"; } }
		public static int processorCount { get { return 4; } }
		public static int systemMemorySize { get { return 2048; } }
		public static string graphicsDeviceName { get { return "StandIn GPU"; } }
		public static int graphicsMemorySize { get { return 512; } }
		public static bool supportsVibration { get { return false; } }
		public static bool supportsGyroscope { get { return false; } }
		public static bool supportsLocationService { get { return false; } }
	}

	public static class QualitySettings
	{
		public static int vSyncCount { get; set; }
	}

	public enum FullScreenMovieControlMode { Full = 0, Minimal = 1, CancelOnInput = 2, Hidden = 3 }
	public enum FullScreenMovieScalingMode { None = 0, AspectFit = 1, AspectFill = 2, Fill = 3 }

	public static class Handheld
	{
		/// <summary>Logged as "movie: path", not played.</summary>
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
		{
			StandIn.Log("movie: " + path);
			return true;
		}
	}

	/// <summary>Written UnityEngine.Profiler in the scripts (Unity before 5.5). Reports the managed heap of this process.</summary>
	public static class Profiler
	{
		public static uint GetTotalAllocatedMemory() { return (uint)GC.GetTotalMemory(false); }
		public static uint GetTotalReservedMemory() { return (uint)GC.GetTotalMemory(false); }
		public static uint GetMonoUsedSize() { return (uint)GC.GetTotalMemory(false); }
		public static uint GetMonoHeapSize() { return (uint)GC.GetTotalMemory(false); }
	}
}
