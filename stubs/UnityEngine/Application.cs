// Stand-in for UnityEngine.Application, RuntimePlatform and Screen (Unity is not here): paths from the environment, Quit/OpenURL, async scene loads.
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		OSXDashboardPlayer = 4,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11
	}

	public static class Application
	{
		static string s_assets;

		public static RuntimePlatform platform
		{
			// Android here on any host, unlike Unity, which reports the real platform.
			get { return RuntimePlatform.Android; }
		}

		public static string dataPath
		{
			get
			{
				string env = Environment.GetEnvironmentVariable("UNITY_DATA_PATH");
				if (!string.IsNullOrEmpty(env))
					return env;
				for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); s_assets == null && d != null; d = d.Parent)
				{
					if (Directory.Exists(Path.Combine(d.FullName, "src", "Assets")))
						s_assets = Path.Combine(d.FullName, "src", "Assets");
				}
				return s_assets;
			}
		}

		public static string persistentDataPath
		{
			get
			{
				string env = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
				if (!string.IsNullOrEmpty(env))
					return env;
				return Path.Combine(Environment.GetEnvironmentVariable("HOME") ?? Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".honeyday2");
			}
		}

		public static void Quit()
		{
			Engine.QuitRequested = true;
		}

		public static void OpenURL(string url)
		{
			// Only logs the URL; Unity opens it.
			Debug.Log("OpenURL " + url);
		}

		public static AsyncOperation LoadLevelAsync(int index)
		{
			return Engine.LoadSceneAsync(index);
		}
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed here; Unity gives the real screen size.
		/// </summary>
		public static int width { get { return 720; } }
		public static int height { get { return 1280; } }
	}
}
