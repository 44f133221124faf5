/*
 * Shows a new-chapter popup that displays only the chapter image for the current episode, with
 * close, OK and Facebook share buttons. Awake wires the buttons and hides every child under
 * "Chapters". OnEnable then picks the visible child again each time the panel is shown, so Awake
 * must have cached Chapters first.
 */
using UnityEngine;

public class NewChapterPanel : PanelBase
{
	Transform Chapters;
	
	void Awake()
	{
		SetPanelType(PanelType.NewChapter);
		
		SetExitButton ("GateOpenBtnBack");
		
		UIButton btnClose = GameObject.Find("NewChapterCloseBtn").GetComponent<UIButton>();
        EventDelegate.Add(btnClose.onClick, new EventDelegate.Callback(OnClickedExit));
		
		UIButton btnOK = GameObject.Find("NewchapterOKBtn").GetComponent<UIButton>();
        EventDelegate.Add(btnOK.onClick, new EventDelegate.Callback(OnClickedExit));
		
		UIButton btnShare = GameObject.Find("NewchapterFBShareBtn").GetComponent<UIButton>();
        EventDelegate.Add(btnShare.onClick, new EventDelegate.Callback(OnClickedShare));
		
		Chapters = GameObject.Find ("NewChaperOpened").transform.Find("Chapters");
		for(int i = 0; i < Chapters.childCount; i++)
		{
			Chapters.GetChild(i).gameObject.SetActive (false);
		}
	}
	
	void OnEnable()
	{
		for(int i = 0; i < Chapters.childCount; i++)
		{
			GameObject go = Chapters.GetChild(i).gameObject;
			// A child stays active only when its name equals MapDataManager's m_strEpisode; if no
			// name matches, every chapter child is hidden.
			go.SetActive(go.name == MapDataManager.GetInstance().m_strEpisode);
		}
	}
	
	void OnClickedShare()
	{
		if (false == ValidPanel ())
			return;
			
		if (SoundManager.GetInstance () != null) 
		{
			SoundManager.GetInstance ().PlaySound (true, SoundType.Sounds_Cell_ui);
		}
		
		// Without an open Facebook session the click only starts a login, and the user must press
		// share again to post.
		if (FacebookManager.GetInstance().SessionOpened == false)
		{
			FacebookManager.GetInstance().LoginFacebook();
		}
		else
		{
			FacebookPostMsg post = MapDataManager.GetInstance().GetFacebookPost(true);
			FacebookManager.GetInstance().RequestBrag("HoneyDay Blitz 2",
									post.Title,  post.Msg,  post.Picture);
		}
	}
}
