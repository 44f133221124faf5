using UnityEngine;

public enum AnimationEventType
{
	None = 0,
	DestroyParent,
	DestroyThis,
	DeActive,
	SendMessage,
	DeActiveOnTweenReverse,
};

// 자기 오브젝트의 Animation 을 재생하고, 끝나면 m_Type 대로 처리한다.
// Animation 이 없으면 재생하자마자 끝난 것으로 본다.
public class AnimationEvent : MonoBehaviour
{
	public AnimationEventType m_Type = AnimationEventType.None;

	private bool m_bPlaying = false;

	void OnEnable()
	{
		RestartAnimation();
	}

	// 꺼지면 Animation 도 멈춘다 (끝 처리는 하지 않는다).
	void OnDisable()
	{
		m_bPlaying = false;
	}

	void Update()
	{
		if (!m_bPlaying)
			return;

		// Checked every frame, so the end is handled one frame after the clip stops; without an
		// Animation component it is handled on the first Update.
		Animation ani = GetComponent<Animation>();
		if (ani && ani.isPlaying)
			return;

		m_bPlaying = false;
		OnAnimationEnd();
	}

	public bool IsAnimationEnd()
	{
		return !m_bPlaying;
	}

	public void RestartAnimation()
	{
		m_bPlaying = true;

		Animation ani = GetComponent<Animation>();
		if (ani)
		{
			// Stop first so Play starts the clip again from its beginning.
			ani.Stop();
			ani.Play();
		}
	}

	// 끝난 것으로 하고, 끝 처리는 하지 않는다.
	public void StopAnimation()
	{
		m_bPlaying = false;

		Animation ani = GetComponent<Animation>();
		if (ani)
			ani.Stop();
	}

	void OnAnimationEnd()
	{
		switch (m_Type)
		{
		case AnimationEventType.DestroyParent:
			Destroy(transform.parent ? transform.parent.gameObject : gameObject);
			break;
		case AnimationEventType.DestroyThis:
			Destroy(gameObject);
			break;
		case AnimationEventType.DeActive:
			gameObject.SetActive(false);
			break;
		}
	}
}
