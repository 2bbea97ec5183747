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
		/// <summary>
		/// The size changes at once and the fullscreen argument is ignored, unlike Unity, which
		/// applies the new resolution only after the current frame.
		/// </summary>
		public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; }
	}

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish,
		French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian,
		Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian,
		Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
	}

	public static class Application
	{
		/// <summary>
		/// Fixed values here; in Unity, isEditor is true in the editor and isPlaying is false
		/// outside play mode.
		/// </summary>
		public static bool isEditor => false;
		public static bool isPlaying => true;

		// The language of this machine's user interface culture; English when it has none.
		public static SystemLanguage systemLanguage
		{
			get
			{
				var c = System.Globalization.CultureInfo.CurrentUICulture;
				if (string.IsNullOrEmpty(c.Name)) return SystemLanguage.English;
				while (!c.IsNeutralCulture && !string.IsNullOrEmpty(c.Parent.Name)) c = c.Parent;
				var english = c.EnglishName.Split(' ')[0];
				if (english == "Norwegian" || c.TwoLetterISOLanguageName == "nb" || c.TwoLetterISOLanguageName == "nn") return SystemLanguage.Norwegian;
				return Enum.TryParse(english, out SystemLanguage l) ? l : SystemLanguage.Unknown;
			}
		}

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
			// Nothing is opened, unlike Unity: the address is only recorded in Device.OpenedUrls
			// and printed.
			Device.OpenedUrls.Add(url);
			Console.Out.WriteLine("OpenURL: " + url);
		}

		public static void Quit() => PlayerLoop.Quit();
	}
}
