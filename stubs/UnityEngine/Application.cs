// Stand-in for the Unity engine (UnityEngine): Application — paths, platform (Android), Quit (OnApplicationQuit to the
// active scripts), OpenURL (logged), scene loading by name, and the log callbacks.
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }

	public sealed class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		static string persistentPath;
		static LogCallback registered;

		/// Set by the start or a test to a folder of this machine (default: a folder under the system's temp folder).
		public static string persistentDataPath
		{
			get { return persistentPath ?? (persistentPath = Path.Combine(Path.GetTempPath(), "unity-standin-persistent")); }
			set { persistentPath = value; PlayerPrefs.Reset(); }
		}
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static string version = "1.0.0";
		public static int targetFrameRate = 30;
		public static string loadedLevelName { get { return StandIn.loadedLevelName; } }

		public static void Quit()
		{
			StandIn.Log("quit");
			StandIn.SendApplicationMessage("OnApplicationQuit");
			PlayerPrefs.Save();
			StandIn.QuitRequested = true;
		}
		public static void OpenURL(string url) { StandIn.Log("open url: " + url); }

		public static AsyncOperation LoadLevelAsync(string name)
		{
			AsyncOperation op = new AsyncOperation();
			StandIn.RequestScene(name, op);
			return op;
		}

		public static void RegisterLogCallback(LogCallback handler) { registered = handler; }

		internal static void Raise(string condition, string stackTrace, LogType type)
		{
			if (registered != null) registered(condition, stackTrace, type);
		}

		internal static void ResetCallbacks()
		{
			registered = null;
		}
	}
}
