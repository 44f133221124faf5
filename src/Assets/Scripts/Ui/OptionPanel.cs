/*
 * Options popup that ties three toggles to PlayerData settings and shows a version label.
 * PanelManager calls UpdateBtns when it opens the panel, which copies the stored settings into the
 * toggles. Each toggle's onChange handler writes the setting back to PlayerData. Music and effect
 * toggles mean "sound on", so their values are stored inverted as mute flags; the alarm toggle is
 * stored as it is.
 */
using UnityEngine;

public class OptionPanel : PanelBase 
{
	UIToggle	m_OptionBtnBgm;
	UIToggle	m_OptionBtnEffect;
	UIToggle	m_OptionBtnAlarm;
	UILabel		m_OptionLabelVer;


	// Use this for initialization
	void Awake () 
	{
		SetPanelType (PanelType.Option);
		
		SetExitButton ("OptionBtnClose");
		
		m_OptionBtnBgm = GameObject.Find("OptionBtnBgm").GetComponent<UIToggle>();
        EventDelegate.Add(m_OptionBtnBgm.onChange, new EventDelegate.Callback(OnClickedBgm));
		
		m_OptionBtnEffect = GameObject.Find("OptionBtnEffect").GetComponent<UIToggle>();
        EventDelegate.Add(m_OptionBtnEffect.onChange, new EventDelegate.Callback(OnClickedEffect));
		
		m_OptionBtnAlarm = GameObject.Find("OptionBtnAlarm").GetComponent<UIToggle>();
        EventDelegate.Add(m_OptionBtnAlarm.onChange, new EventDelegate.Callback(OnClickedAlarm));
        
        m_OptionLabelVer = GameObject.Find("OptionLabelVer").GetComponent<UILabel>();
        
        UIButton btnMail = GameObject.Find("OptionBtnMail").GetComponent<UIButton>();
        EventDelegate.Add(btnMail.onClick, new EventDelegate.Callback(OnClickedMail));
	}
	
	void OnClickedBgm()
	{
		if(false == ValidPanel())
			return;
		// A ticked toggle means music plays, so value true is stored as SetBgmMute(false).
		PlayerData.GetInstance().SetBgmMute( ! m_OptionBtnBgm.value);
	}

	void OnClickedEffect()
	{
		if(false == ValidPanel())
			return;
		PlayerData.GetInstance().SetEffectMute( ! m_OptionBtnEffect.value);
	}
	
	void OnClickedAlarm()
	{
		if(false == ValidPanel())
			return;
		PlayerData.GetInstance().SetAlarmEnable(m_OptionBtnAlarm.value);
	}
	
	/// <summary>
	/// PanelManager calls this before it sets PanelCurrent to Option. If assigning a toggle value
	/// raises onChange, the handler's ValidPanel check fails at that moment, so nothing is written
	/// back to PlayerData.
	/// </summary>
	public void UpdateBtns()
	{
		m_OptionBtnBgm.value = ! PlayerData.GetInstance().m_bBgmMute;
		m_OptionBtnEffect.value = ! PlayerData.GetInstance().m_bEffectMute;
		m_OptionBtnAlarm.value = PlayerData.GetInstance().m_bAlarmEnable;
		
		// The label is the version name followed by "R" when g_bRealServer is true and "T"
		// otherwise.
		m_OptionLabelVer.text = DeviceManager.GetInstance().GetVersionName() + " " + (ConstantObj.g_bRealServer ? "R" : "T");
	}

	void OnClickedMail() 
	{
		Application.OpenURL("mailto:service@studio.example");
	}
}
