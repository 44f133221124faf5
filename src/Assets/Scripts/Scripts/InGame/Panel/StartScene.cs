/*
 * Title screen panel. The start button is registered as the exit button, the exit button opens the
 * Quit panel, and an optional Facebook login button starts the login. Each time the panel is
 * enabled, UpdateLogin logs the session state and hides the login button while a session is open.
 */
using UnityEngine;

public class StartScene : PanelBase {

    UIButton    m_StartFBloginBtn = null;

    //--------------------------------------------------------------------

    public StartScene()
    {
    }

    //--------------------------------------------------------------------

    void Awake()
    {
        SetPanelType(PanelType.Start);

        SetExitButton("StartBtnStart");

        UIButton btnQuit = GameObject.Find("StartBtnExit").GetComponent<UIButton>();
        EventDelegate.Add(btnQuit.onClick, OnClickedQuit);

        // The login button may be absent from the scene; it is wired only if found, and
        // UpdateLogin skips it while m_StartFBloginBtn is null.
        if(GameObject.Find("StartBtnFBLogIn")) {
            m_StartFBloginBtn = GameObject.Find("StartBtnFBLogIn").GetComponent<UIButton>();
            EventDelegate.Add(m_StartFBloginBtn.onClick, OnClickedFacebookLogin);
        }
    }

    //--------------------------------------------------------------------

    void OnClickedQuit()
    {
        if(ValidPanel() == false) {
            return;
        }

        PanelManager.GetInstance().ShowHidePanel(PanelType.Quit, true);
    }

    //--------------------------------------------------------------------

    void OnClickedFacebookLogin()
    {
        if(ValidPanel() == false) {
            return;
        }

        FacebookManager.GetInstance().LoginFacebook();
    }

    //--------------------------------------------------------------------

    void OnEnable()
    {
        UpdateLogin();
    }

    public void UpdateLogin()
    {
        DeviceManager.GetInstance().Log("UpdateLogin() SessionOpened = "+FacebookManager.GetInstance().SessionOpened, false);
        if(m_StartFBloginBtn != null) {
            // The button is visible only while FacebookManager reports no open session.
            m_StartFBloginBtn.gameObject.SetActive(FacebookManager.GetInstance().SessionOpened == false);
        }

    }

}
