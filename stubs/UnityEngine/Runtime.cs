// Stand-in for the Unity engine's runtime services: Time, Debug, Application, Input, Screen,
// PlayerPrefs (kept in a file), Resources (host-registered prefabs and text files) and TextAsset.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
	public enum SystemLanguage { English = 10, Italian = 21, Unknown = 42 }
	public enum KeyCode { None = 0, Escape = 27, Space = 32, Return = 13 }

	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static int frameCount { get; private set; }
		public static float timeScale = 1f;

		internal static void Reset() { time = deltaTime = unscaledTime = unscaledDeltaTime = 0; frameCount = 0; timeScale = 1f; }
		internal static void Advance(float dt)
		{
			frameCount++;
			unscaledDeltaTime = dt;
			unscaledTime += dt;
			deltaTime = dt * timeScale;
			time += deltaTime;
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Console.Out.WriteLine(message); }
		/// <summary>
		/// The context object is ignored in this stub, unlike Unity, which links the message to
		/// that object in its Console.
		/// </summary>
		public static void Log(object message, Object context) { Log(message); }
		public static void LogWarning(object message) { Console.Out.WriteLine("Warning: " + message); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogError(object message) { Console.Out.WriteLine("Error: " + message); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogException(Exception e) { Console.Out.WriteLine("Exception: " + e); }
		/// <summary>
		/// An empty body in this stub, unlike Unity, where this breaks into an attached native
		/// debugger.
		/// </summary>
		public static void DebugBreak() { }
	}

	public static class Application
	{
		// The game is a phone game: the stand-in plays the Android device it runs on.
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

		/// <summary>From the environment's language (LANGUAGE, LC_ALL, LC_MESSAGES, LANG), as a device reports its own.</summary>
		public static SystemLanguage systemLanguage
		{
			get
			{
				foreach (string v in new[] { "LANGUAGE", "LC_ALL", "LC_MESSAGES", "LANG" })
				{
					string value = Environment.GetEnvironmentVariable(v);
					if (string.IsNullOrEmpty(value)) continue;
					if (value.StartsWith("it", StringComparison.OrdinalIgnoreCase)) return SystemLanguage.Italian;
					if (value.StartsWith("en", StringComparison.OrdinalIgnoreCase) || value == "C" || value.StartsWith("C.")) return SystemLanguage.English;
					return SystemLanguage.Unknown;
				}
				return SystemLanguage.English;
			}
		}

		public static string loadedLevelName { get { return Engine.LoadedLevelName; } }
		public static void LoadLevel(string name) { Engine.RequestLoad(name, false); }
		public static void LoadLevelAdditive(string name) { Engine.RequestLoad(name, true); }
		/// <summary>
		/// This stub only prints the address, unlike Unity, which opens it in the device's browser.
		/// </summary>
		public static void OpenURL(string url) { Console.Out.WriteLine("[OpenURL] " + url); }
		public static void Quit() { Engine.QuitRequested = true; }
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		static int downFrame = -1;

		public static Vector3 acceleration { get; private set; }
		public static bool GetKeyDown(KeyCode key) { return downFrame == Time.frameCount && down.Contains(key); }
		public static float GetAxis(string axisName) { float v; return axes.TryGetValue(axisName, out v) ? v : 0f; }

		/// <summary>Host: the key goes down during the next frame.</summary>
		public static void PressKey(KeyCode key)
		{
			if (downFrame != Time.frameCount + 1) down.Clear();
			downFrame = Time.frameCount + 1;
			down.Add(key);
		}
		/// <summary>Host: sets an axis (keys or stick), or the device's tilt.</summary>
		public static void SetAxis(string axisName, float value) { axes[axisName] = value; }
		public static void SetAcceleration(Vector3 value) { acceleration = value; }
		internal static void Reset() { down.Clear(); axes.Clear(); acceleration = Vector3.zero; downFrame = -1; }
	}

	/// <summary>
	/// Fixed, writable values in this stub, unlike Unity, where width and height are read-only and
	/// report the actual screen size.
	/// </summary>
	public static class Screen
	{
		// a portrait phone screen
		public static int width = 720;
		public static int height = 1280;
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;

		/// <summary>The folder of the prefs file: ARCADE_DATA_DIR, else the user's local data folder.</summary>
		public static string Folder
		{
			get
			{
				string dir = Environment.GetEnvironmentVariable("ARCADE_DATA_DIR");
				if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "arcadegame");
				return dir;
			}
		}
		static string FilePath { get { return Path.Combine(Folder, "playerprefs.txt"); } }

		static Dictionary<string, string> Values
		{
			get
			{
				if (values != null) return values;
				values = new Dictionary<string, string>();
				if (File.Exists(FilePath))
					foreach (string line in File.ReadAllLines(FilePath))
					{
						int tab = line.IndexOf('\t');
						if (tab > 0) values[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
					}
				return values;
			}
		}

		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
		static string Unescape(string s)
		{
			System.Text.StringBuilder b = new System.Text.StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] != '\\' || i + 1 == s.Length) { b.Append(s[i]); continue; }
				char c = s[++i];
				b.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
			}
			return b.ToString();
		}

		/// <summary>
		/// Each write is saved to the file at once in this stub, unlike Unity, which writes to disk
		/// only on Save or when the application quits.
		/// </summary>
		static void Set(string key, string typedValue) { Values[key] = typedValue; Save(); }
		static string Get(string key, char type)
		{
			string v;
			return Values.TryGetValue(key, out v) && v.Length > 1 && v[0] == type ? v.Substring(2) : null;
		}

		public static void SetString(string key, string value) { Set(key, "s:" + value); }
		public static void SetInt(string key, int value) { Set(key, "i:" + value.ToString(CultureInfo.InvariantCulture)); }
		public static void SetFloat(string key, float value) { Set(key, "f:" + value.ToString("R", CultureInfo.InvariantCulture)); }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return Get(key, 's') ?? defaultValue; }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { string v = Get(key, 'i'); return v != null ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue; }
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { string v = Get(key, 'f'); return v != null ? float.Parse(v, CultureInfo.InvariantCulture) : defaultValue; }
		public static void DeleteAll() { Values.Clear(); Save(); }
		public static void Save()
		{
			Directory.CreateDirectory(Folder);
			File.WriteAllLines(FilePath, Values.Select(p => Escape(p.Key) + "\t" + Escape(p.Value)));
		}
		/// <summary>Forgets the values read, so the next use reads the file again (a new run).</summary>
		public static void Reload() { values = null; }
	}

	public class TextAsset : Object
	{
		public string text { get; internal set; }
		/// <summary>
		/// Re-encodes the text as UTF-8 in this stub, unlike Unity, which returns the file's raw
		/// bytes.
		/// </summary>
		public byte[] bytes { get { return System.Text.Encoding.UTF8.GetBytes(text); } }
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();

		/// <summary>Host: registers a prefab (or other asset) under a Resources path.</summary>
		public static void Register(string path, Object asset) { registered[path] = asset; }

		/// <summary>A registered asset, else a text file under the game's Resources folder.</summary>
		public static Object Load(string path)
		{
			Object asset;
			if (registered.TryGetValue(path, out asset)) return asset;
			string dir = Path.Combine(AppContext.BaseDirectory, "Resources");
			string full = Path.Combine(dir, path.Replace('/', Path.DirectorySeparatorChar));
			if (!Directory.Exists(Path.GetDirectoryName(full))) return null;
			string file = Directory.GetFiles(Path.GetDirectoryName(full), Path.GetFileName(full) + ".*").FirstOrDefault();
			if (file == null) return null;
			return new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file) };
		}
		public static T Load<T>(string path) where T : Object { return Load(path) as T; }
	}
}
