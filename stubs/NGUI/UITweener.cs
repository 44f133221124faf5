// Stand-in for NGUI's UITweener and TweenPosition (NGUI is not here): a tween plays over game time in Update, its factor going 0->1 forward or 1->0 in reverse, and disables itself when done.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public float duration = 1f;

	protected float m_factor = 0f;
	protected float m_amountPerDelta = 1000f;
	protected float m_duration = 0f;

	protected float amountPerDelta
	{
		get
		{
			if (m_duration != duration)
			{
				m_duration = duration;
				m_amountPerDelta = (duration > 0f ? 1f / duration : 1000f) * (m_amountPerDelta < 0f ? -1f : 1f);
			}
			return m_amountPerDelta;
		}
	}

	protected void Start()
	{
		Update();
	}

	protected void Update()
	{
		m_factor += amountPerDelta * Time.deltaTime;
		if (duration == 0f || m_factor > 1f || m_factor < 0f)
		{
			m_factor = m_factor < 0f ? 0f : (m_factor > 1f ? 1f : m_factor);
			OnUpdate(m_factor);
			enabled = false;
		}
		else
			OnUpdate(m_factor);
	}

	public void PlayForward()
	{
		Play(true);
	}

	public void PlayReverse()
	{
		Play(false);
	}

	void Play(bool forward)
	{
		float amount = amountPerDelta;
		m_amountPerDelta = forward ? System.Math.Abs(amount) : -System.Math.Abs(amount);
		enabled = true;
		Update();
	}

	public void ResetToBeginning()
	{
		m_factor = amountPerDelta < 0f ? 1f : 0f;
		OnUpdate(m_factor);
	}

	protected abstract void OnUpdate(float factor);
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor)
	{
		transform.localPosition = (1f - factor) * from + factor * to;
	}
}
