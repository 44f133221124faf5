/*
 * Asks the player to confirm quitting. The No button is registered as the panel's exit button, and
 * Yes calls GameController.OnQuit once ValidPanel() passes.
 */
using UnityEngine;

public class QuitPanel : PanelBase {

    UIButton m_QuitBtnYes = null;

    //--------------------------------------------------------------------

    public QuitPanel()
    {
    }

    //--------------------------------------------------------------------

    void Awake()
    {
        SetPanelType(PanelType.Quit);

        SetExitButton("QuitBtnNo");

        m_QuitBtnYes = GameObject.Find("QuitBtnYes").GetComponent<UIButton>();
        EventDelegate.Add(m_QuitBtnYes.onClick, OnClickedYes);
    }

    //--------------------------------------------------------------------

    void OnClickedYes()
    {
        if(ValidPanel() == false) {
            return;
        }

        GameController.GetInstance().OnQuit();
    }
}
