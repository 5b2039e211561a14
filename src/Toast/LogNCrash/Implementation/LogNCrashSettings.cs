/*
 * Lazily loads a settings asset by name from Resources, or creates a fresh in-memory instance if
 * none is found. It exposes the app key, URI and version through static getter-only and
 * setter-only properties, all backed by one shared instance.
 */
using UnityEngine;

namespace Toast.LogNCrash.Implementation
{
	/// <summary>
	/// Log n crash settings.
	/// </summary>
	public class LogNCrashSettings : ScriptableObject
	{
		private const string LogNCrash_ROOT = "Toast";
		private const string LogNCrash_PROJECT = "LogNCrash";
		private const string LogNCrash_SETTING = "Setting";
		private const string LogNCrash_TARGET = "Resources";
		private const string LogNCrashSettingsAssetName = "LogNCrashSettings";
		private const string LogNCrashSettingsAssetExtension = ".asset";

		/// <summary>
		/// This cache is shared by every static property, so the first property access triggers the
		/// load.
		/// </summary>
		private static LogNCrashSettings instance;

		[SerializeField]
		private string appkey = "your app key";

		[SerializeField]
		private string uri = "http://api-logncrash.cloud.toast.com";

		[SerializeField]
		private string version = "1.0";

		/// <summary>
		/// The result is cached after the first access. If no LogNCrashSettings asset exists under
		/// Resources, CreateInstance builds an unsaved object holding the field defaults, and later
		/// accesses keep using that object.
		/// </summary>
		private static LogNCrashSettings Instance
		{
			get
			{
				if (instance == null)
				{
					instance = Resources.Load(LogNCrashSettingsAssetName) as LogNCrashSettings;

					if (instance == null)
					{
						instance = CreateInstance<LogNCrashSettings>();
					}
				}

				return instance;
			}
		}

		public static string GetterAppKey
		{
			get
			{
				return Instance.appkey;
			}
		}

		/// <summary>
		/// These are write-only counterparts to the Getter properties. They change only the
		/// in-memory cached instance.
		/// </summary>
		public static string SetterAppKey
		{
			set
			{
				Instance.appkey = value;
			}
		}

		public static string GetterUri
		{
			get
			{
				return Instance.uri;
			}
		}

		public static string SetterUri
		{
			set
			{
				Instance.uri = value;
			}
		}

		public static string GetterVersion
		{
			get
			{
				return Instance.version;
			}
		}

		public static string SetterVersion
		{
			set
			{
				Instance.version = value;
			}
		}

		private static void DirtyEditor()
		{
		}
	}
}
