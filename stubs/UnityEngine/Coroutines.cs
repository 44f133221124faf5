// Stand-in for Unity's coroutine handles and yield instructions (Unity is not here); Engine steps them.
using System.Collections;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_owner;
		internal IEnumerator m_routine;
		internal Engine.Wait m_wait;
		internal int m_frame;
		internal int m_pass;
		internal double m_until;
		internal object m_waitOn;
		internal bool m_done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			m_owner = owner;
			m_routine = routine;
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_seconds;

		public WaitForSeconds(float seconds)
		{
			m_seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	/// <summary>
	/// Unlike Unity's AsyncOperation, this one has only isDone and progress, with no
	/// allowSceneActivation or priority.
	/// </summary>
	public class AsyncOperation : YieldInstruction
	{
		internal float m_progress;
		internal bool m_done;

		public bool isDone { get { return m_done; } }
		public float progress { get { return m_progress; } }
	}
}
