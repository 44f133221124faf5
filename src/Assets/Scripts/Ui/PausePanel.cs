/*
 * Pause popup. Close and play both hide it through OnClickedExit, which takes PanelManager back to
 * the Game state. End returns to the lobby and tells the lobby to open no follow-up panel.
 */
using UnityEngine;

public class PausePanel : PanelBase 
{
	ClickEventButton		m_PauseBtnEnd;
	ClickEventButton		m_PauseBtnPlay;
	
	// Use this for initialization
	void Awake () 
	{
		SetPanelType (PanelType.Pause);

		SetExitButton ("PauseBtnClose");
		
		m_PauseBtnEnd = GameObject.Find("PauseBtnEnd").GetComponent<ClickEventButton>();
        m_PauseBtnEnd.onClick += OnClickedEnd;
		
		m_PauseBtnPlay = GameObject.Find("PauseBtnPlay").GetComponent<ClickEventButton>();
        m_PauseBtnPlay.onClick += OnClickedPlay;
	}
	void OnClickedPlay(object _sender = null, ClickEventArgs _arg = null)
	{
		if(false == ValidPanel())
			return;

		OnClickedExit();
	}
	void OnClickedEnd(object _sender = null, ClickEventArgs _arg = null)
	{
		if(false == ValidPanel())
			return;

		PanelManager.GetInstance().OnGotoLobby(false);
		// Set after OnGotoLobby has reactivated the lobby panel and its script.
		PanelManager.GetInstance ().m_LobbyScript.SetNextOpen (LobbyPanelVer3.OpenPanelType.None);
	}
}
