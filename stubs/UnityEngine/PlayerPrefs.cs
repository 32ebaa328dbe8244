// Stands in for UnityEngine.PlayerPrefs: kept in memory, read from and written to Host.PlayerPrefsFile (escaped key=value lines).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, string> _prefs;

		static Dictionary<string, string> Prefs => _prefs ??= Read();

		public static void SetString(string key, string value) => Prefs[key] = value;
		public static string GetString(string key) => Prefs.TryGetValue(key, out var v) ? v : "";
		public static bool HasKey(string key) => Prefs.ContainsKey(key);
		public static void DeleteKey(string key) => Prefs.Remove(key);

		/// <summary>
		/// Unity's PlayerPrefs.Save is public; this one is internal, so callers outside its
		/// assembly cannot reach it, and it writes nothing while Host.PlayerPrefsFile is null.
		/// </summary>
		internal static void Save()
		{
			if (Host.PlayerPrefsFile != null)
				File.WriteAllLines(Host.PlayerPrefsFile, Prefs.Select(p => Escape(p.Key) + "=" + Escape(p.Value)));
		}

		// Forgets the memory; the next access reads the file again.
		internal static void Reset() => _prefs = null;

		static Dictionary<string, string> Read()
		{
			var prefs = new Dictionary<string, string>();
			if (Host.PlayerPrefsFile != null && File.Exists(Host.PlayerPrefsFile))
				foreach (var line in File.ReadAllLines(Host.PlayerPrefsFile))
				{
					int i = line.IndexOf('=');
					if (i >= 0) prefs[Unescape(line.Substring(0, i))] = Unescape(line.Substring(i + 1));
				}
			return prefs;
		}

		static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\r", "\\r").Replace("=", "\\e");

		static string Unescape(string s)
		{
			var b = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (c == '\\' && i + 1 < s.Length)
				{
					c = s[++i];
					c = c == 'n' ? '\n' : c == 'r' ? '\r' : c == 'e' ? '=' : c;
				}
				b.Append(c);
			}
			return b.ToString();
		}
	}
}
