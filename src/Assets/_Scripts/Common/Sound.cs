/*
 * Plays or stops the AudioSource on its object according to the music or effect mute flag in
 * PlayerData, selected by m_Bgm; m_AutoPlay starts it when the object is enabled.
 */
using UnityEngine;

public class SoundContainer : MonoBehaviour
{
	public bool m_Bgm = false;
	public bool m_AutoPlay = false;

	void PlaySound(bool a_loop = false, float a_minPitch = 1f, float a_maxPitch = 1f)
	{
		audio.Stop();
		
		audio.pitch = a_maxPitch;
		audio.loop = a_loop;
		audio.Play();
	}


	// ========================
	public void PlaySoundContainer(bool _play)
	{
		if (m_Bgm)
		{
			if (PlayerData.GetInstance().m_bBgmMute)
			{
				audio.Stop();
				return;
			}
		}
		else
		{
			if (PlayerData.GetInstance().m_bEffectMute)
			{
				audio.Stop();
				return;
			}
		}

		if (_play)
		{
			// A sound already playing keeps going, and the loop setting is passed through
			// unchanged.
			if (!audio.isPlaying) PlaySound(audio.loop);
		}
		else
		{
			audio.Stop();
		}
	}

	void OnEnable()
	{
		// Auto play runs only in edit mode or after PanelManager has started.
		if (!ConstantObj.Instance.m_bEditMode
			&& !PanelManager.GetInstance().m_bStarted) return;
		
		if (m_AutoPlay) PlaySoundContainer(true);
	}
}
