// Stand-in for UnityEngine.Animation and Animator (Unity is not here): an animation is a length of game time; Animator records the state played.
namespace UnityEngine
{
	public class Animation : Behaviour
	{
		public float length;
		bool m_playing;
		double m_startTime;

		public bool isPlaying
		{
			get { return m_playing && Time.s_time < m_startTime + length; }
		}

		public void Play()
		{
			m_playing = true;
			m_startTime = Time.s_time;
		}

		public void Stop()
		{
			m_playing = false;
		}

		void OnEnable()
		{
			Play();
		}
	}

	public class Animator : Behaviour
	{
		public int state { get; private set; }

		public void Play(int stateNameHash)
		{
			state = stateNameHash;
		}
	}
}
