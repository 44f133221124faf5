// Stand-in for UnityEngine.Resources and TextAsset (Unity is not here): text files under Application.dataPath/Resources.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		string m_text;

		public TextAsset(string text)
		{
			m_text = text;
		}

		public string text
		{
			get { return m_text; }
		}

		internal static TextAsset FromFile(string path)
		{
			TextAsset t = new TextAsset(File.ReadAllText(path));
			t.name = Path.GetFileNameWithoutExtension(path);
			return t;
		}
	}

	public static class Resources
	{
		static string Root
		{
			get { return Path.Combine(Application.dataPath, "Resources"); }
		}

		/// <summary>
		/// Every matching file that is not a .meta file comes back as a TextAsset of its text,
		/// unlike Unity, which loads prefabs, textures and other asset types too.
		/// </summary>
		public static Object Load(string path)
		{
			string dir = Path.Combine(Root, Path.GetDirectoryName(path));
			if (!Directory.Exists(dir))
				return null;
			foreach (string file in Directory.GetFiles(dir, Path.GetFileName(path) + ".*"))
			{
				if (!file.EndsWith(".meta"))
					return TextAsset.FromFile(file);
			}
			return null;
		}

		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			string dir = Path.Combine(Root, path);
			List<Object> list = new List<Object>();
			if (!Directory.Exists(dir) || !systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
				return list.ToArray();
			string[] files = Directory.GetFiles(dir, "*", SearchOption.AllDirectories);
			Array.Sort(files, StringComparer.Ordinal);
			foreach (string file in files)
			{
				if (!file.EndsWith(".meta"))
					list.Add(TextAsset.FromFile(file));
			}
			return list.ToArray();
		}

		public static void UnloadAsset(Object assetToUnload)
		{
		}
	}
}
