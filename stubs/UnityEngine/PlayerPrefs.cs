// Stand-in for UnityEngine.PlayerPrefs (Unity is not here): string key/value pairs kept in Application.persistentDataPath/PlayerPrefs.txt.
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, string> s_values;
		static string s_path;

		static Dictionary<string, string> Values
		{
			get
			{
				if (s_values == null)
					Reload();
				return s_values;
			}
		}

		internal static void Reload()
		{
			s_path = Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");
			s_values = new Dictionary<string, string>();
			if (!File.Exists(s_path))
				return;
			foreach (string line in File.ReadAllLines(s_path))
			{
				string[] f = line.Split('\t');
				if (f.Length == 2)
					s_values[Unescape(f[0])] = Unescape(f[1]);
			}
		}

		public static string GetString(string key, string defaultValue = "")
		{
			string v;
			return Values.TryGetValue(key, out v) ? v : defaultValue;
		}

		public static void SetString(string key, string value)
		{
			Values[key] = value ?? "";
			// Every SetString rewrites the whole file at once, unlike Unity, which keeps changes
			// in memory until Save or application quit.
			Save();
		}

		public static void Save()
		{
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, string> kv in Values)
				sb.Append(Escape(kv.Key)).Append('\t').Append(Escape(kv.Value)).Append('\n');
			Directory.CreateDirectory(Path.GetDirectoryName(s_path));
			File.WriteAllText(s_path, sb.ToString());
		}

		static string Escape(string s)
		{
			return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		}

		static string Unescape(string s)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] != '\\' || i + 1 == s.Length)
				{
					sb.Append(s[i]);
					continue;
				}
				char c = s[++i];
				sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
			}
			return sb.ToString();
		}
	}
}
