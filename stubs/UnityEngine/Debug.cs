// Stand-in for UnityEngine.Debug (Unity is not here): one line per message on the console.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message)
		{
			Console.Out.WriteLine(message ?? "Null");
		}

		public static void LogWarning(object message)
		{
			Console.Out.WriteLine("[Warning] " + (message ?? "Null"));
		}

		/// <summary>
		/// Errors are written to standard output with an "[Error] " prefix, unlike Unity, which
		/// sends them to its own log.
		/// </summary>
		public static void LogError(object message)
		{
			Console.Out.WriteLine("[Error] " + (message ?? "Null"));
		}
	}
}
