/*
 * Prompts the player to update the app. Yes opens the store address held in
 * ConstantObj.g_strGoogleStoreApp, and No opens the Quit panel instead of simply closing this one.
 */
using UnityEngine;

public class UpdatePanel : PanelBase {

    UIButton m_UpdateBtnYes = null;
    UIButton m_UpdateBtnNo = null;

    //--------------------------------------------------------------------

    public UpdatePanel()
    {
    }

    //--------------------------------------------------------------------

    void Awake()
    {
        SetPanelType(PanelType.Update);

        m_UpdateBtnYes = GameObject.Find("UpdateBtnYes").GetComponent<UIButton>();
        EventDelegate.Add(m_UpdateBtnYes.onClick, OnClickedUpdate);

        m_UpdateBtnNo = GameObject.Find("UpdateBtnNo").GetComponent<UIButton>();
        EventDelegate.Add(m_UpdateBtnNo.onClick, OnClickedCancel);
    }

    //--------------------------------------------------------------------

    void OnClickedUpdate()
    {
        if(ValidPanel() == false) {
            return;
        }

        // The store page opens through Application.OpenURL, and this panel stays as it is.
        Application.OpenURL(ConstantObj.g_strGoogleStoreApp);
    }

    //--------------------------------------------------------------------

    void OnClickedCancel()
    {
        if(ValidPanel() == false) {
            return;
        }

        // Declining the update leads to the quit confirmation rather than back into the game.
        PanelManager.GetInstance().ShowHidePanel(PanelType.Quit, true);
    }

    //--------------------------------------------------------------------
}
