// Stand-in for UnityEngine.AudioSource (Unity is not here): no sound, only the play/stop/loop/pitch state.
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		bool m_playing;

		public bool loop { get; set; }
		public float pitch { get; set; } = 1f;

		public bool isPlaying
		{
			// Stays true until Stop, unlike Unity, where a clip that does not loop ends by itself.
			get { return m_playing; }
		}

		public void Play()
		{
			m_playing = true;
		}

		public void Stop()
		{
			m_playing = false;
		}
	}
}
