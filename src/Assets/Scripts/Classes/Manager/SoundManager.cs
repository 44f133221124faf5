/*
 * Lazily finds or creates one SoundManager that survives scene loads and plays sounds through
 * SoundContainer components on prefabs indexed by SoundType. It remembers the background track
 * last started, so BgmMute can stop or restart it; Awake applies the player's saved mute setting.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
	private static SoundManager _instance = null;
	private SoundType m_curBgm = SoundType.Sounds_None;
	
	//---------------------------------------------------------------------
	public SoundManager()
	{
	
	}
	
	//---------------------------------------------------------------------
	public static SoundManager GetInstance()
	{
		if( _instance == null )
		{
			_instance = GameObject.FindObjectOfType( typeof( SoundManager ) ) as SoundManager;

			if( _instance == null )
			{
				GameObject _obj = new GameObject( "SoundManager" );
				_instance = _obj.AddComponent<SoundManager>();
			}
		}
		return _instance;
	}
	public void PlaySound( bool _play, SoundType _sound )
	{
		SoundContainer _soundC = GetSound( _sound );
		if( _soundC )
		{
			// Starting a bgm sound records it; stopping the recorded one clears it, so a later
			// unmute does not restart it.
			if( _play && _soundC.m_Bgm )
				m_curBgm = _sound;
			else if( _soundC.m_Bgm && m_curBgm == _sound )
				m_curBgm = SoundType.Sounds_None;
			_soundC.PlaySoundContainer( _play );
		}
	}
	public void BgmMute( bool _bMute )
	{
		if( _bMute )
		{
			SoundContainer _soundC = GetSound( m_curBgm );
			if( _soundC && _soundC.m_Bgm  )
				_soundC.PlaySoundContainer( false );
		}
		else if( m_curBgm != SoundType.Sounds_None )
		{
			SoundContainer _soundC = GetSound( m_curBgm );
			if( _soundC )
				_soundC.PlaySoundContainer( true );
		}
	}
	void Awake()
	{
		GameObject.DontDestroyOnLoad( gameObject );
		BgmMute( PlayerData.GetInstance().m_bBgmMute );
	}
	private SoundContainer GetSound( SoundType _sound )
	{
		if( _sound == SoundType.Sounds_None )
			return null;
		// A prefab without a SoundContainer yields null here, which every caller's check skips.
		return ConstantObj.Instance.m_pfSound[(int)_sound].GetComponent<SoundContainer>();
	}
}
