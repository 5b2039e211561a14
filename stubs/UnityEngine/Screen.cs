// Stand-in for the Unity engine (UnityEngine): Screen and SystemInfo, describing the machine the player runs on
using System;

namespace UnityEngine
{
	public static class Screen
	{
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
		public static float dpi { get; set; } = 160f;
		public static bool fullScreen { get; set; }
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
		public static int sleepTimeout { get; set; }

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
			fullScreen = fullscreen;
		}
	}

	public enum ScreenOrientation { LandscapeLeft = 3, LandscapeRight = 4 }

	public static class SystemInfo
	{
		static string s_id;

		public static string deviceUniqueIdentifier
		{
			get
			{
				if (s_id == null)
				{
					using (var md5 = System.Security.Cryptography.MD5.Create())
					{
						byte[] h = md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
						s_id = BitConverter.ToString(h).Replace("-", "").ToLowerInvariant();
					}
				}
				return s_id;
			}
		}
		public static string deviceModel { get { return "PC"; } }
		public static string deviceName { get { return Environment.MachineName; } }
		public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
		public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
		/// <summary>
		/// Every graphics value here is fixed (no memory, no device name, 4096 texture size, no
		/// image effects), while Unity reports those of the actual graphics device.
		/// </summary>
		public static int graphicsMemorySize { get { return 0; } }
		public static string graphicsDeviceName { get { return "None"; } }
		public static int graphicsDeviceID { get { return 0; } }
		public static int maxTextureSize { get { return 4096; } }
		public static bool supportsImageEffects { get { return false; } }
	}
}
