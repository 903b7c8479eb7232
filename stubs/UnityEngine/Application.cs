// Stand-in for UnityEngine.Application, PlayerPrefs, Debug, SystemInfo and LayerMask: the player's
// services as this machine offers them (a desktop player with a reachable network; PlayerPrefs in
// a plain file whose path is a setting; the log on standard output).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor, OSXPlayer, WindowsPlayer, OSXWebPlayer, OSXDashboardPlayer, WindowsWebPlayer, WiiPlayer,
		WindowsEditor, IPhonePlayer, XBOX360, PS3, Android, NaCl, LinuxPlayer, FlashPlayer, MetroPlayerX86,
		MetroPlayerX64, MetroPlayerARM, WP8Player, BB10Player
	}

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		public static int targetFrameRate = -1;
		/// <summary>
		/// Always LinuxPlayer in this stub; Unity reports the platform the player actually runs on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		/// <summary>
		/// Always reachable over a local network here, whereas Unity reports the device's current
		/// connection, which can be NotReachable.
		/// </summary>
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
		public static string loadedLevelName { get { return Engine.loadedLevelName; } }

		/// <summary>Loads the scene at the end of this frame.</summary>
		public static void LoadLevel(string name) { Engine.RequestLoad(name); }
		/// <summary>
		/// Only raises a flag that stops the frame loop in Engine.Run; Unity's Quit shuts the
		/// player down.
		/// </summary>
		public static void Quit() { Engine.quitRequested = true; }
		/// <summary>The device's browser stand-in: prints the address.</summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
	}

	public class UnityException : Exception
	{
		public UnityException(string message) : base(message) { }
	}

	public static class Debug
	{
		/// <summary>
		/// Writes to standard output, while Unity writes to the player log and the editor console
		/// along with a stack trace.
		/// </summary>
		public static void Log(object message) { Console.Out.WriteLine(message); }
		public static void LogWarning(object message) { Console.Out.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.Out.WriteLine("Error: " + message); }
		public static void LogException(Exception e)
		{
			// Keeps only the first line of the stack trace; Unity logs the whole trace.
			string at = e.StackTrace == null ? "" : e.StackTrace.Split('\n')[0].Trim();
			Console.Out.WriteLine("Exception: " + e.GetType().Name + ": " + e.Message + " " + at);
		}
	}

	public static class SystemInfo
	{
		/// <summary>Stable for this machine and user.</summary>
		public static string deviceUniqueIdentifier
		{
			get
			{
				uint h = 2166136261;
				foreach (char c in Environment.MachineName + "/" + Environment.UserName) h = (h ^ c) * 16777619;
				return h.ToString("x8");
			}
		}
	}

	public struct LayerMask
	{
		static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
		static readonly Dictionary<int, string> layers = new Dictionary<int, string>();

		public int value;

		public static int NameToLayer(string layerName)
		{
			for (int i = 0; i < 32; i++) if (LayerToName(i) == layerName && layerName != "") return i;
			return -1;
		}
		public static string LayerToName(int layer)
		{
			string n;
			if (layers.TryGetValue(layer, out n)) return n;
			return layer >= 0 && layer < names.Length ? names[layer] : "";
		}
		/// <summary>Host: names a user layer, as the project's tag manager would.</summary>
		public static void SetLayerName(int layer, string name) { layers[layer] = name; }
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;
		static string _path = Environment.GetEnvironmentVariable("PLAYERPREFS_PATH") ?? "playerprefs.txt";

		/// <summary>The file the preferences live in (a setting; tests point it at a temp file).</summary>
		public static string path { get { return _path; } set { _path = value; values = null; } }

		static Dictionary<string, string> Values
		{
			get
			{
				if (values != null) return values;
				values = new Dictionary<string, string>();
				if (File.Exists(_path))
					foreach (string line in File.ReadAllLines(_path))
					{
						int tab = line.IndexOf('\t');
						if (tab > 0) values[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
					}
				return values;
			}
		}

		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\r", "\\r").Replace("\t", "\\t"); }
		static string Unescape(string s)
		{
			StringBuilder b = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] != '\\' || i + 1 == s.Length) { b.Append(s[i]); continue; }
				char c = s[++i];
				b.Append(c == 'n' ? '\n' : c == 'r' ? '\r' : c == 't' ? '\t' : c);
			}
			return b.ToString();
		}

		static string Get(string key, char type)
		{
			string v;
			return Values.TryGetValue(key, out v) && v.Length > 0 && v[0] == type ? v.Substring(1) : null;
		}

		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return Get(key, 's') ?? defaultValue ?? ""; }
		public static void SetString(string key, string value) { Values[key] = "s" + value; }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue)
		{
			string v = Get(key, 'i');
			return v == null ? defaultValue : int.Parse(v, System.Globalization.CultureInfo.InvariantCulture);
		}
		public static void SetInt(string key, int value) { Values[key] = "i" + value.ToString(System.Globalization.CultureInfo.InvariantCulture); }
		public static float GetFloat(string key, float defaultValue = 0f)
		{
			string v = Get(key, 'f');
			return v == null ? defaultValue : float.Parse(v, System.Globalization.CultureInfo.InvariantCulture);
		}
		public static void SetFloat(string key, float value) { Values[key] = "f" + value.ToString("R", System.Globalization.CultureInfo.InvariantCulture); }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { Values.Remove(key); }
		public static void DeleteAll() { Values.Clear(); }

		public static void Save()
		{
			StringBuilder b = new StringBuilder();
			foreach (KeyValuePair<string, string> kv in Values) b.Append(Escape(kv.Key)).Append('\t').Append(Escape(kv.Value)).Append('\n');
			File.WriteAllText(_path, b.ToString());
		}
	}
}
