/*
 * Collects log and crash reports in a Unity game and posts them as JSON to the server configured
 * in LogNCrashSettings. A lazily created singleton component hosts the work. Init checks the
 * settings, hooks unhandled .NET exceptions and Unity's log callback, and then sends an initial
 * report. Every report, whether from these hooks or from the level methods, goes through
 * exceptionReport into the LogNCrashReport coroutine. That coroutine fills device fields on first
 * use, queues the entry when offline, and otherwise builds a body from fixed values plus the
 * shared custom and system field sets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

namespace Toast.LogNCrash.Implementation
{
    public class LogNCrashManager : MonoBehaviour
	{
		private static readonly string UNITY_GAME_OBJECT_NAME 	= "LogNCrashManager";
		private static string UNITY_PLATFORM 					= "Unity-HTTP";
		
		/// <summary>
		/// Set before the first FillDeviceInfo attempt, so device fields are gathered at most once
		/// per process even if that attempt throws.
		/// </summary>
		private static bool isPlugin_Init 						= false;
		private static bool isCrash 							= false;
		private static LogNCrashManager instance;

		public static LogNCrashManager Instance
		{
            get
            {
				if (instance == null)
				{
					instance = FindObjectOfType(typeof(LogNCrashManager)) as LogNCrashManager;
					if (!instance) 
					{
						// The host object is created only when none exists in the scene, and it is
						// kept across scene loads so the coroutines started on it are not cut off.
						instance = new GameObject() {name = UNITY_GAME_OBJECT_NAME}.AddComponent (typeof(LogNCrashManager)) as LogNCrashManager;
						DontDestroyOnLoad (instance);
					}
				}
				return instance;
			}
		}

        public bool Init()
        {
			// An empty app key, version or URI returns false before any handler is hooked.
			if (LogNCrashSettings.GetterAppKey == string.Empty || LogNCrashSettings.GetterVersion == string.Empty || LogNCrashSettings.GetterUri == string.Empty )
				return false;

			AppDomain currentDomain = System.AppDomain.CurrentDomain;
			currentDomain.UnhandledException += new UnhandledExceptionEventHandler (onUnresolvedExceptionHandler);
			Application.RegisterLogCallback(unity3dHandleException);

			// The handlers are already registered here, so after a false return for no network,
			// later exceptions are still reported and queued while offline.
			if ( Application.internetReachability == NetworkReachability.NotReachable) 
			{
				UnityEngine.Debug.Log ("LogNCrash Initialize Failed. (Application.internetReachability == NetworkReachability.NotReachable)");
				return false;
			}
			Instance.exceptionReport ("INIT", "LogNCrash Init", null);
			return true;
        }

		private static void onUnresolvedExceptionHandler(object sender, UnhandledExceptionEventArgs args)
		{
			if (args == null || args.ExceptionObject == null)
				return;
			
			if (!(args.ExceptionObject is Exception))
				return;
			
			Exception exception 	= (Exception)(args.ExceptionObject);
			StackTrace StackTrace 	= new StackTrace(exception, true);
			string type				= exception.GetType().ToString();
			string strStackTrace 	= StackTrace.ToString();
			
			if ( LogNCrashExceptionHandler.Instance.IsDuplication(type, strStackTrace) == true)
			{
				Instance.exceptionReport ("FATAL", type, strStackTrace);
			}
		}

		private static void unity3dHandleException(String condition, string stackTrace, LogType type) 
		{
			// Only LogType.Exception entries become FATAL reports; ordinary logs, warnings and
			// errors reaching this callback are ignored.
			if (type == LogType.Exception && LogNCrashExceptionHandler.Instance.IsDuplication(condition, stackTrace) == true)
			{
				Instance.exceptionReport ("FATAL", condition, stackTrace);
			}
		}

		public void Info(string strMsg)
		{
			Instance.exceptionReport ("INFO", strMsg);
		}

		public void Debug(string strMsg)
		{
			Instance.exceptionReport ("DEBUG", strMsg);
		}

		public void Warn(string strMsg)
		{
			Instance.exceptionReport ("WARN", strMsg);
		}
		
		public void Fatal(string strMsg)
		{
			Instance.exceptionReport ("FATAL", strMsg);
		}
		
		public void Error(string strMsg)
		{
			Instance.exceptionReport ("ERROR", strMsg);
		}

		/// <summary>
		/// Each call starts its own coroutine, so several reports can be in flight at once and all
		/// of them share the same field sets.
		/// </summary>
		public void exceptionReport(string type, string condition, string stackTrace = null)
		{
			StartCoroutine( LogNCrashReport (type, condition, stackTrace) );
		}

		public void AddCustomField(string key, string val)
		{
			LogNCrashCustomField.Instance._addField (key, val);
		}

		public void RemoveCustomField(string key)
		{
			LogNCrashCustomField.Instance._removeField (key);
		}

		public void RemoveAllCustomFields()
		{
			LogNCrashCustomField.Instance._removeAll ();
		}

		public void AddSystemField(string key, string val)
		{
			LogNCrashSystemField.Instance._addField (key, val);
		}

		public void RemoveSystemField(string key)
		{
			LogNCrashSystemField.Instance._removeField (key);
		}

		public void RemoveAllSystemFields()
		{
			LogNCrashSystemField.Instance._removeAll ();
		}
		
		/// <summary>
		/// Each call replaces the session id with a new GUID. The Android bridge then reads the
		/// network operator name and country from the plugin; when this is called from
		/// LogNCrashReport, any exception is caught there.
		/// </summary>
		public void FillDeviceInfo()
		{
			RemoveSystemField("SessionID");
			AddSystemField("SessionID", Guid.NewGuid().ToString ());
			AddSystemField("Unity", Application.unityVersion.ToString ());
			AddCustomField("logSource", "logncrash-log");

			AndroidJavaObject currentActivity = null;
			AndroidJavaObject neloPlugin      = null;

			if ( currentActivity == null )
			{
				using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
				{
					currentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
				}
				
				using (AndroidJavaClass Plugin_class = new AndroidJavaClass("com.nelo.logncrashplugins.NeloPlugin"))
				{
					if ( Plugin_class != null)
					{
						neloPlugin = Plugin_class.CallStatic<AndroidJavaObject>("instance");
						neloPlugin.Call("setContext", currentActivity);
						// Get Network Info
						AddSystemField("Locale", neloPlugin.Call<string>("_getNetworkOperatorName") );
						AddSystemField("CountryCode", neloPlugin.Call<string>("_getNetworkCountry") );
					}
				}
			}
		}

		public string GetFieldValue(string key)
		{
			return LogNCrashCustomField.Instance._getFieldValue (key);
		}

		private static string EscapeJson(string value)
		{
			if (value == null)
				return value;
			// Backslashes are doubled first so the ones added for quotes and control characters
			// are not doubled again; the text say "hi" becomes say \"hi\". Null stays null, and
			// concatenating null gives empty text.
			return value.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\r", "\\r").Replace("\n", "\\n").Replace("\t", "\\t");
		}

        public IEnumerator LogNCrashReport(string type, string condition, string stackTrace)
        {
			bool bCrash = false;
			bool bInit = false;
			// INIT is sent at level INFO, and bInit marks it so the body is later tagged with
			// logType NeloInit.
			if ( type == "INIT") 
			{
				type = "INFO";
				bInit = true;
			}

			if ( isPlugin_Init == false ) 
			{
				isPlugin_Init = true;
				try
				{
					FillDeviceInfo ();
				}
				catch (Exception e)
				{
					UnityEngine.Debug.Log ("LogNCrash device info unavailable: " + e.Message);
				}
			}
			string networkType = "Unknown";
			// While offline, the entry goes to LogNCrashQueue and nothing is sent.
			if (Application.internetReachability == NetworkReachability.NotReachable) 
			{
				UnityEngine.Debug.Log ("Enququ-CM");
				LogNCrashQueue.Instance.Enqueue (type, condition, stackTrace);
			}
			else
			{
				string deviceModel = SystemInfo.deviceModel;
				if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
				{
					networkType = "Cellular";
				} 
				else if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
				{
					networkType = "Wi-Fi";
				}
				
				// Only the message is escaped; the other values go in as they are, and the closing
				// brace is added after the field sets.
				string logContent = 	"{\"body\":\""+ EscapeJson(condition) +"\",\"projectName\":\""+LogNCrashSettings.GetterAppKey+"\",\"projectVersion\":\""+LogNCrashSettings.GetterVersion+
							"\",\"Platform\":\""+ SystemInfo.operatingSystem.ToString () + 
							"\",\"DeviceModel\":\""+deviceModel +
							"\",\"NetworkType\":\""+networkType+
							"\",\"NeloSDK\":\""+ UNITY_PLATFORM +
							"\",\"logLevel\":\"" + type + "\"";
				if (stackTrace != null)
				{
					// For the condition "NullReferenceException: Object reference not set",
					// ExceptionType becomes NullReferenceException; Location is the first line of
					// the stack trace.
					AddSystemField ("ExceptionType", condition.Split (':')[0]);
					AddSystemField ("Location", stackTrace.Split('\n')[0]);
					AddSystemField ("DmpData", condition + "\n" + stackTrace);
				}
				
				logContent += LogNCrashCustomField.Instance._getCustomFieldResult ();
				logContent += LogNCrashSystemField.Instance._getCustomFieldResult ();
				logContent += "}";
				
				if (bInit == true) 
				{
					JSONNode o 		= JSON.Parse (logContent);
					o["logType"]	= "NeloInit";
					logContent 		= o.ToString ();
					bInit 			= false;
				}
				
				// The exception fields are removed right after the body is built so they do not
				// show up in later reports.
				if (stackTrace != null) 
				{ 
					bCrash = true;
					RemoveSystemField("ExceptionType");
					RemoveSystemField("Location");
					RemoveSystemField("DmpData");
				}
				
				Dictionary<string, string> header = new Dictionary<string, string>();
				header.Add ("Content-Type", "application/json");
				
				string http;
				if ( !LogNCrashSettings.GetterUri.StartsWith("http://", StringComparison.Ordinal) && !LogNCrashSettings.GetterUri.StartsWith("https://", StringComparison.Ordinal))
				{
					http="http://";
				}else
				{
					http=string.Empty;
				}
				
				string url=http + LogNCrashSettings.GetterUri + "/logncrash/v1/log";
				
				WWW www = new WWW(url, System.Text.Encoding.UTF8.GetBytes(logContent), header);
				
				yield return www;
				
				// Once a crash report's request finishes, a fresh session id is set and an Auto
				// Init report follows. That report has no stack trace, so it does not enter this
				// branch again.
				if ( www.isDone && bCrash == true) 
				{
					RemoveSystemField("SessionID");
					AddSystemField("SessionID", Guid.NewGuid().ToString ());
					Instance.exceptionReport ("INIT", "LogNCrash Auto Init");
					bCrash = false;
				}
			}
        }
    }
}
