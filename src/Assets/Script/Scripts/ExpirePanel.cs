/*
 * Shows the expire panel, whose OK button quits the game through GameController unless the
 * inherited ValidPanel check fails.
 */
using UnityEngine;

public class ExpirePanel : PanelBase 
{
	void Awake () 
    {
        SetPanelType(PanelType.Expire);



        UIButton BtnOk = GameObject.Find("ExpirePanel/UpdateBtnYes").GetComponent<UIButton>();
        EventDelegate.Add(BtnOk.onClick, OnClickedOk);
	}

    void OnClickedOk()
    {
        if (!ValidPanel())
            return;
      
        GameController.GetInstance().OnQuit();
       
    }
}
