/*
 * Closes the fairy help panel. The exit and OK buttons share one handler that plays a UI sound,
 * hides this panel through PanelManager and then calls the lobby's SetMapClear with both flags
 * true.
 */
using UnityEngine;

public class FairyHelpedPanel : PanelBase
{
	void Awake () 
    {
        SetPanelType(PanelType.FairyHelped);

        UIButton BtnExit = GameObject.Find("FairyPanelButtonExit").GetComponent<UIButton>();
        EventDelegate.Add(BtnExit.onClick, OnClickedMyExit);

        UIButton BtnOk = GameObject.Find("FairyBtnOk").GetComponent<UIButton>();
        EventDelegate.Add(BtnOk.onClick, OnClickedMyExit);
	}

    void OnClickedMyExit()
    {
        SoundManager.GetInstance().PlaySound(true, SoundType.Sounds_Cell_ui);

        PanelManager.GetInstance().ShowHidePanel(m_PanelType, false);

        PanelManager.GetInstance().m_LobbyScript.SetMapClear(true, true);
    }

}
