// Stand-in for the Unity engine (UnityEngine): Debug, writing to the console
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); Application.CallLog(Convert.ToString(message), "", LogType.Log); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); Application.CallLog(Convert.ToString(message), "", LogType.Warning); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); Application.CallLog(Convert.ToString(message), "", LogType.Error); }
		public static void LogException(Exception exception) { Console.Error.WriteLine("Exception: " + exception); Application.CallLog(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", LogType.Exception); }
		/// <summary>
		/// Does nothing here, unlike Unity, which pauses the editor.
		/// </summary>
		public static void DebugBreak() { }
	}

	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }
}
