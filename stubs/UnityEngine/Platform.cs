// Part of the stand-in for Unity's engine: Screen, Application, SleepTimeout.
using System;
using System.IO;

namespace UnityEngine
{
	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	// A phone held upright: 720 by 1280 until SetResolution says otherwise.
	public static class Screen
	{
		public static int width { get; private set; } = 720;
		public static int height { get; private set; } = 1280;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
		public static float dpi => 320f;
		public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; }
	}

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }

	public static class Application
	{
		public static bool isEditor => false;
		public static bool isPlaying => true;
		public static bool isMobilePlatform => true;
		public static RuntimePlatform platform => RuntimePlatform.Android;
		public static int targetFrameRate { get; set; } = -1;
		public static string version => "1.0";

		static string dataPathValue, persistentPathValue;

		// UNITY_DATA_PATH, or src/Assets beside the solution found by walking up from the current folder.
		public static string dataPath
		{
			get
			{
				if (dataPathValue != null) return dataPathValue;
				var env = Environment.GetEnvironmentVariable("UNITY_DATA_PATH");
				if (!string.IsNullOrEmpty(env)) return dataPathValue = env;
				for (var d = new DirectoryInfo(Directory.GetCurrentDirectory()); d != null; d = d.Parent)
					if (File.Exists(Path.Combine(d.FullName, "ArenaStars.slnx")))
						return dataPathValue = Path.Combine(d.FullName, "src", "Assets");
				return dataPathValue = Path.Combine(Directory.GetCurrentDirectory(), "Assets");
			}
		}

		// UNITY_PERSISTENT_DATA_PATH, or a folder under the system's temp folder; made if missing.
		public static string persistentDataPath
		{
			get
			{
				if (persistentPathValue != null) return persistentPathValue;
				var env = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
				var path = !string.IsNullOrEmpty(env) ? env : Path.Combine(Path.GetTempPath(), "ArenaStars", "persistent");
				Directory.CreateDirectory(path);
				return persistentPathValue = path;
			}
		}

		public static void OpenURL(string url)
		{
			Device.OpenedUrls.Add(url);
			Console.Out.WriteLine("OpenURL: " + url);
		}

		public static void Quit() => PlayerLoop.Quit();
	}
}
