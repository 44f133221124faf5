/*
 * Store-review prompt. Close and store buttons both use OnClickedExitCustom, which hides the panel
 * and sets the reviewed flag when the never-show toggle is ticked. The store button also sets that
 * flag itself and opens the market page for ConstantObj's bundle identifier.
 */
using UnityEngine;

public class PlaystorePanel : PanelBase 
{
	UIToggle PlaystoreBtnNeverShow;
	
	// Use this for initialization
	void Awake () 
	{
		SetPanelType(PanelType.PlayStore);
		
		UIButton btnClose = GameObject.Find("PlaystoreClose").GetComponent<UIButton>();
        EventDelegate.Add(btnClose.onClick, new EventDelegate.Callback(OnClickedExitCustom));
		
		UIButton btnPlayStore = GameObject.Find("PlaystoreBtn").GetComponent<UIButton>();
        EventDelegate.Add(btnPlayStore.onClick, new EventDelegate.Callback(OnClickedPlaystore));
		
		PlaystoreBtnNeverShow = GameObject.Find("PlaystoreBtnNeverShow").GetComponent<UIToggle>();
	}
	
	void OnClickedPlaystore()
	{
		OnClickedExitCustom();
		

		PlayerData.GetInstance().SetPlayStore_Reviewed(true);
		Application.OpenURL( "market://details?id=" + ConstantObj.g_strBundleIdentifier );
	}

    /// <summary>
    /// Unlike PanelBase.OnClickedExit, this runs without a ValidPanel check.
    /// </summary>
    void OnClickedExitCustom()
    {
        SoundManager.GetInstance().PlaySound(true, SoundType.Sounds_Cell_ui);
        PanelManager.GetInstance().ShowHidePanel(m_PanelType, false);
       	
       	// Closing without the toggle ticked leaves the reviewed flag unchanged.
       	if(PlaystoreBtnNeverShow.value)
       		PlayerData.GetInstance().SetPlayStore_Reviewed(true);
    }
}
