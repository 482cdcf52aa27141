// Stand-in for the Unity engine (UnityEngine): Debug — every line goes to StandIn.Log and to the
// Application log callbacks; LogType.
using System;

namespace UnityEngine
{
	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	public sealed class Debug
	{
		public static bool isDebugBuild { get { return StandIn.DebugBuild; } }

		static void Write(LogType type, object message)
		{
			string text = message == null ? "Null" : message.ToString();
			string line = type == LogType.Log ? text : type + ": " + text;
			StandIn.Log(line);
			// Callbacks get an empty stack trace here; Unity passes the stack trace of the logging
			// call.
			Application.Raise(text, "", type);
		}

		public static void Log(object message) { Write(LogType.Log, message); }
		public static void Log(object message, Object context) { Write(LogType.Log, message); }
		public static void LogWarning(object message) { Write(LogType.Warning, message); }
		public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
		public static void LogError(object message) { Write(LogType.Error, message); }
		public static void LogError(object message, Object context) { Write(LogType.Error, message); }
		public static void LogException(Exception exception) { Write(LogType.Exception, exception); }
		public static void Break() { StandIn.Log("Debug.Break"); }
	}
}
