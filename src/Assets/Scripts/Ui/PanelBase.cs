/*
 * Base class for popup panels. A subclass sets its PanelType in Awake, and ValidPanel then lets
 * its handlers run only while that type is PanelManager's current panel.
 */
using UnityEngine;

public class PanelBase : MonoBehaviour 
{
	protected PanelType m_PanelType = PanelType.None;
	
	protected void SetPanelType(PanelType _type)
	{
		m_PanelType = _type;
	}
	
	public virtual bool ValidPanel()
	{
		switch(m_PanelType)
		{
		// These overlays are shown without changing PanelCurrent, so they skip the comparison.
		case PanelType.GoldPurchase:
		case PanelType.SuccessPurchase:
		case PanelType.Quit:
			return true;

		case PanelType.Game:
			// Game passes only in edit mode; otherwise it falls through to the normal check.
			if(ConstantObj.Instance.m_bEditMode)
				return true;
			break;
		}

		return (m_PanelType == PanelManager.GetInstance().PanelCurrent); 
	}
	
	protected void OnClickedExit()
	{
		if(false == ValidPanel ())
			return;
			
		SoundManager.GetInstance().PlaySound(true, SoundType.Sounds_Cell_ui);
		PanelManager.GetInstance().ShowHidePanel(m_PanelType, false);
	}
	
	protected void SetExitButton(string _btnName)
	{
		UIButton btnClose = GameObject.Find(_btnName).GetComponent<UIButton>();
        EventDelegate.Add(btnClose.onClick, new EventDelegate.Callback(OnClickedExit));
	}
}
