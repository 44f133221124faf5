// Stand-in for UnityEngine.Time (Unity is not here): a virtual clock that Engine.Frame advances by a fixed step.
namespace UnityEngine
{
	public static class Time
	{
		internal static double s_time;
		internal static double s_realtime;
		internal static float s_deltaTime;
		internal static int s_frameCount;

		public static float timeScale { get; set; } = 1f;
		public static float time { get { return (float)s_time; } }
		public static float deltaTime { get { return s_deltaTime; } }
		public static float realtimeSinceStartup { get { return (float)s_realtime; } }
	}
}
