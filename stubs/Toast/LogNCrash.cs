// Stand-in for the Toast SDK (Toast.LogNCrash): the parts of log-and-crash reporting that src/Toast does not hold; the reports themselves go through src/Toast's LogNCrashManager.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using Toast.LogNCrash.Implementation;

namespace Toast.LogNCrash
{
	/// <summary>
	/// The reporting calls. They go to LogNCrashManager, which src/Toast holds; the game's assembly is
	/// built on top of this one, so the manager is reached by its name.
	/// </summary>
	public class LogNCrash
	{
		const string ManagerTypeName = "Toast.LogNCrash.Implementation.LogNCrashManager";

		/// <summary>Starts reporting; fails when the settings are empty or the machine is offline.</summary>
		public static Result Initialize()
		{
			object ok = CallManager("Init");
			return new Result(ok is bool && (bool)ok);
		}

		public static void SendInfo(string message)
		{
			CallManager("Info", message);
		}

		public static void SendError(string message)
		{
			CallManager("Error", message);
		}

		/// <summary>Removes the reporting object, if there is one.</summary>
		public static void Destroy()
		{
			Type type = ManagerType();
			UnityEngine.Component manager = type == null ? null : UnityEngine.Object.FindObjectOfType(type) as UnityEngine.Component;
			if (manager != null)
				UnityEngine.Object.Destroy(manager.gameObject);
		}

		static Type ManagerType()
		{
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type type = assembly.GetType(ManagerTypeName);
				if (type != null)
					return type;
			}
			return null;
		}

		static object CallManager(string method, params object[] args)
		{
			Type type = ManagerType();
			if (type == null)
				return null;
			try
			{
				object manager = type.GetProperty("Instance", BindingFlags.Public | BindingFlags.Static).GetValue(null);
				return type.GetMethod(method, BindingFlags.Public | BindingFlags.Instance).Invoke(manager, args);
			}
			catch (TargetInvocationException e)
			{
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				throw;
			}
		}
	}
}

namespace Toast.LogNCrash.Implementation
{
	public class Result
	{
		public bool isSuccessful;

		public Result(bool isSuccessful)
		{
			this.isSuccessful = isSuccessful;
		}
	}

	/// <summary>Lets each distinct crash (type and stack) be reported once.</summary>
	public class LogNCrashExceptionHandler
	{
		public static readonly LogNCrashExceptionHandler Instance = new LogNCrashExceptionHandler();

		readonly HashSet<string> seen = new HashSet<string>();

		/// <summary>True the first time this crash is seen (so it is to be reported), false for a repeat.</summary>
		public bool IsDuplication(string type, string stackTrace)
		{
			lock (seen)
				return seen.Add(type + "\n" + stackTrace);
		}
	}

	/// <summary>Extra key/value fields sent with every report, written as JSON members.</summary>
	public class LogNCrashField
	{
		readonly Dictionary<string, string> fields = new Dictionary<string, string>();

		public void _addField(string key, string val)
		{
			fields[key] = val;
		}

		public void _removeField(string key)
		{
			fields.Remove(key);
		}

		public void _removeAll()
		{
			fields.Clear();
		}

		public string _getFieldValue(string key)
		{
			string val;
			return fields.TryGetValue(key, out val) ? val : null;
		}

		/// <summary>The fields as JSON members, each led by a comma, to go before the report's closing brace.</summary>
		public string _getCustomFieldResult()
		{
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, string> field in fields)
				sb.Append(',').Append(System.Text.Json.JsonSerializer.Serialize(field.Key)).Append(':').Append(System.Text.Json.JsonSerializer.Serialize(field.Value ?? string.Empty));
			return sb.ToString();
		}
	}

	public class LogNCrashCustomField : LogNCrashField
	{
		public static readonly LogNCrashCustomField Instance = new LogNCrashCustomField();
	}

	public class LogNCrashSystemField : LogNCrashField
	{
		public static readonly LogNCrashSystemField Instance = new LogNCrashSystemField();
	}

	/// <summary>Reports made while offline, kept in order.</summary>
	public class LogNCrashQueue
	{
		public static readonly LogNCrashQueue Instance = new LogNCrashQueue();

		readonly Queue<string[]> queue = new Queue<string[]>();

		public void Enqueue(string type, string condition, string stackTrace)
		{
			lock (queue)
				queue.Enqueue(new string[] { type, condition, stackTrace });
		}
	}
}
