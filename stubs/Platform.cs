// Stands in for Unity (UnityEngine): input, the application, logging, PlayerPrefs and the Social
// sign-in service, run headless. Not Unity itself, and no sign-in service is reached: sign-in
// succeeds and reported scores are kept for the run.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	/// <summary>Mouse button 0 and its position, set by the host before a frame.</summary>
	public static class Input
	{
		static bool s_held, s_wasHeld;
		static Vector3 s_position;

		public static Vector3 mousePosition { get { return s_position; } }
		public static bool GetMouseButton(int button) { return button == 0 && s_held; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && s_held && !s_wasHeld; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && !s_held && s_wasHeld; }

		public static void SetMouse(bool held, Vector2 position)
		{
			s_held = held;
			s_position = position;
		}

		internal static void EndFrame() { s_wasHeld = s_held; }
	}

	public enum SystemLanguage { English, Korean }

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		public static int targetFrameRate = -1;
		public static string identifier = "com.example.soccer";

		/// <summary>Where PlayerPrefs keeps its file; a host or a test may point it elsewhere.</summary>
		public static string persistentDataPath = Path.Combine(
			Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "unity-standin");

		public static SystemLanguage systemLanguage
		{
			get
			{
				string lang = Environment.GetEnvironmentVariable("LANG") ?? "";
				return lang.StartsWith("ko") ? SystemLanguage.Korean : SystemLanguage.English;
			}
		}

		public static NetworkReachability internetReachability
		{
			get { return NetworkReachability.ReachableViaLocalAreaNetwork; }
		}

		public static void OpenURL(string url) { Headless.Print("open url: " + url); }
	}

	public static class Debug
	{
		public static void Log(object message) { Headless.Print("log: " + message); }
	}

	/// <summary>Kept in a file under Application.persistentDataPath, one key=value a line.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, string> s_values;
		static string s_path;

		static Dictionary<string, string> Values
		{
			get
			{
				string path = Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");
				if (s_values == null || s_path != path) {
					s_path = path;
					s_values = File.Exists(path)
						? File.ReadAllLines(path).Where(l => l.Contains('=')).ToDictionary(l => l.Substring(0, l.IndexOf('=')), l => l.Substring(l.IndexOf('=') + 1))
						: new Dictionary<string, string>();
				}
				return s_values;
			}
		}

		/// <summary>Drops what was read, as the end of the program does; the file stays.</summary>
		internal static void Forget() { s_values = null; }

		public static int GetInt(string key, int defaultValue)
		{
			string value;
			return Values.TryGetValue(key, out value) ? int.Parse(value) : defaultValue;
		}

		public static void SetInt(string key, int value) { Values[key] = value.ToString(); }

		public static void Save()
		{
			Dictionary<string, string> values = Values;
			Directory.CreateDirectory(Path.GetDirectoryName(s_path));
			File.WriteAllLines(s_path, values.Select(kv => kv.Key + "=" + kv.Value));
		}
	}

	public static class Social
	{
		static readonly Dictionary<string, long> s_best = new Dictionary<string, long>();

		public static readonly SocialPlatforms.LocalUser localUser = new SocialPlatforms.LocalUser();

		/// <summary>Ends the run: the reported scores are gone.</summary>
		internal static void Forget() { s_best.Clear(); }

		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			long best;
			if (!s_best.TryGetValue(board, out best) || score > best)
				s_best[board] = score;
			callback(true);
		}

		public static void ShowLeaderboardUI()
		{
			Headless.Print("leaderboard:" + (s_best.Count == 0 ? " no scores" : string.Concat(s_best.Select(kv => " " + kv.Key + " " + kv.Value))));
		}
	}
}

namespace UnityEngine.SocialPlatforms
{
	public class LocalUser
	{
		public void Authenticate(Action<bool> callback) { callback(true); }
	}
}
