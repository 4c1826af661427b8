// Stand-in for the engine's Debug and its log callback: messages go to standard output, warnings
// and errors to standard error; errors and exceptions are also kept in EngineHost.Errors. Drawing
// calls draw nothing.
using System;

namespace UnityEngine {

	public enum LogType { Error, Assert, Warning, Log, Exception }

	public static class Debug {
		public static bool isDebugBuild { get { return false; } }

		public static void Log (object message) { Write(LogType.Log, message); }
		public static void LogWarning (object message) { Write(LogType.Warning, message); }
		public static void LogError (object message) { Write(LogType.Error, message); }
		public static void LogException (Exception exception) { Write(LogType.Exception, exception); }

		static void Write (LogType type, object message) {
			string text = message == null ? "Null" : message.ToString();
			if (type == LogType.Log) Console.Out.WriteLine(text);
			else Console.Error.WriteLine((type == LogType.Warning ? "Warning: " : type == LogType.Exception ? "Exception: " : "Error: ") + text);
			if (type == LogType.Error || type == LogType.Exception) EngineHost.Errors.Add(text);
			Application.RaiseLog(text, message is Exception ? ((Exception)message).StackTrace : "", type);
		}

		public static void DrawLine (Vector3 start, Vector3 end, Color color) { }
		public static void Break () { }
	}
}
