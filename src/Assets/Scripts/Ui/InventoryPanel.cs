/*
 * Runs the inventory screen shown before a stage starts. Awake finds five item buttons with their
 * count labels, the mission widgets and the how-to-play popup. Init sets the title (gate quest or
 * episode number), the mission score and type icon, and the move or time sprite, then closes the
 * how-to-play popup and calls Refresh for item counts. Item buttons open the item purchase panel
 * for the item mapped through ConstantObj.InventoryItem.
 */
using UnityEngine;

public class InventoryPanel : PanelBase {
	private UIButton m_InvenBtnStart;
	/// <summary>
	/// Slot i belongs to the scene object InvenItemButton{i} and to item
	/// ConstantObj.InventoryItem[i]; the count labels share the same index.
	/// </summary>
	private UIButton[] m_InvenPurchaseButtons = new UIButton[5];
	private UILabel[] m_InvenItemCounts = new UILabel[5];
	private GameObject m_InvenTitle;
	private GameObject m_InvenTitleQuest;
	private UILabel m_InvenEPNumber;
	private UILabel m_InvenMissionScore;
	private Transform m_trInvenMissionType;
	private UIButton m_InvenHowtoplayClose;
	private Transform m_trInvenHowtoPlayPopup;
	/// <summary>
	/// False until Init has run to its end; OnClickedPurchase ignores clicks while it is false.
	/// </summary>
	private bool m_bInited = false;

	//------------------------------------------------------------------
	//	공용 함수(Public Functions)
	//------------------------------------------------------------------
	void Awake()
	{
		SetPanelType(PanelType.Inventory);
		SetExitButton("InvenBtnBack");

		m_InvenBtnStart = GameObject.Find("InvenBtnStart").GetComponent<UIButton>();
		EventDelegate.Add(m_InvenBtnStart.onClick, OnClickedStart);

		for (int i=0; i<5 ; i++) {
			m_InvenPurchaseButtons[i] = GameObject.Find("InvenItemButton" + i.ToString()).GetComponent<UIButton>();
			EventDelegate.Add(m_InvenPurchaseButtons[i].onClick, OnClickedPurchase);

			m_InvenItemCounts[i] = m_InvenPurchaseButtons[i].transform.FindChild("NumberLabel").GetComponent<UILabel>();
		}

		m_InvenTitle = GameObject.Find("InvenTitle");
		m_InvenTitleQuest = GameObject.Find("InvenTitleQuest");

		m_InvenEPNumber = GameObject.Find("InvenEPNumber").GetComponent<UILabel>();
		m_InvenMissionScore = GameObject.Find ("InvenMissionScore").GetComponent<UILabel>();

		m_trInvenMissionType = GameObject.Find ("InvenMissionType").transform;
		// Every mission type icon starts hidden, and Init shows the matching one.
		for (int i=0 ; i<m_trInvenMissionType.childCount ; i++) {
			m_trInvenMissionType.GetChild(i).gameObject.SetActive(false);
		}

		UIButton btn = GameObject.Find ("InvenHowtoBtn").GetComponent<UIButton>();
		EventDelegate.Add(btn.onClick, OnClickedHowtoplayOpen);

		m_InvenHowtoplayClose = GameObject.Find("InvenHowtoplayClose").GetComponent<UIButton>();
		EventDelegate.Add(m_InvenHowtoplayClose.onClick, OnClickedHowtoplayClose);

		m_trInvenHowtoPlayPopup = GameObject.Find("InvenHowtoPlayPopup").transform;
	}

	public void Init() {
		m_bInited = false;

		// When the loaded map is the gate quest stage, the quest title replaces the episode
		// number.
		if (MapDataManager.GetInstance().m_strMapFile == PlayerData.GetInstance().m_strGateQuestStage) {
			m_InvenTitle.SetActive(false);
			m_InvenTitleQuest.SetActive(true);

			for (int i=0 ; i<m_InvenTitleQuest.transform.childCount ; i++) {
				// Integer division maps two gate states to one child. A state whose integer value
				// is 2 or 3 gives 1, so only child 1 is shown.
				m_InvenTitleQuest.transform.GetChild(i).gameObject.SetActive((int)PlayerData.GetInstance().m_GateState / 2 == i);
			}
		}
		else {
			m_InvenTitle.SetActive(true);
			m_InvenTitleQuest.SetActive(false);

			m_InvenEPNumber.text = MapDataManager.GetInstance().m_strStage;
		}

		m_InvenMissionScore.text = BoardCommon.GetInstance().m_MissionScore.ToString("n0");
		for (int i=0 ; i<m_trInvenMissionType.childCount ; i++) {
			// Only the child whose index equals the integer value of m_MissionType is shown.
			m_trInvenMissionType.GetChild(i).gameObject.SetActive(i == (int)BoardCommon.GetInstance().m_MissionType);
		}

		// The Move item's button is found by looking up Move's position in
		// ConstantObj.InventoryItem. Time-limited stages show the time sprite on that button
		// instead of the move sprite.
		if (BoardCommon.GetInstance().m_LimitType == MapPreferences.LimitType.Time)
		{
			m_InvenPurchaseButtons[System.Array.IndexOf(ConstantObj.InventoryItem, (int)ConstantObj.ItemIndexes.Move)].transform.FindChild("ItemSpriteMove").gameObject.SetActive(false);
			m_InvenPurchaseButtons[System.Array.IndexOf(ConstantObj.InventoryItem, (int)ConstantObj.ItemIndexes.Move)].transform.FindChild("ItemSpriteTime").gameObject.SetActive(true);
		}
		else
		{
			m_InvenPurchaseButtons[System.Array.IndexOf(ConstantObj.InventoryItem, (int)ConstantObj.ItemIndexes.Move)].transform.FindChild("ItemSpriteMove").gameObject.SetActive(true);
			m_InvenPurchaseButtons[System.Array.IndexOf(ConstantObj.InventoryItem, (int)ConstantObj.ItemIndexes.Move)].transform.FindChild("ItemSpriteTime").gameObject.SetActive(false);
		}

		// Resets the how-to-play popup to closed on every Init, so it does not stay open from an
		// earlier stage.
		OnClickedHowtoplayClose();
		PanelManager.GetInstance().ShowStingUseEffect(false);
		
		Refresh();
		m_bInited = true;
	}

	/// <summary>
	/// Counts of zero or less leave the label empty rather than showing "0": a count of 3 shows
	/// "3", a count of 0 shows nothing. It is public, so the counts can be redrawn without
	/// rerunning Init.
	/// </summary>
	public void Refresh()
	{
		for(int i = 0; i < 5; ++i)
		{
			int iCount = GameController.GetInstance().GetItemCount(ConstantObj.InventoryItem[i]);
			if (iCount > 0)
				m_InvenItemCounts[i].text = iCount.ToString();
			else
				m_InvenItemCounts[i].text = string.Empty;
		}
	}

	void OnClickedStart()
	{
		if (!ValidPanel()) return;

		PanelManager.GetInstance().OnClickedStart();
	}
	
	void OnClickedPurchase()
	{
		if (!ValidPanel()) return;

		if (!m_bInited) return;

		for (int i = 0 ; i < 5 ; i++) {
			// All five buttons share this handler, and UIButton.current tells which one was
			// clicked.
			if (UIButton.current == m_InvenPurchaseButtons[i]) {
				PurchaseItem(ConstantObj.InventoryItem[i]);
				break;
			}
		}
	}

	void PurchaseItem(int _item) {
		PanelManager.GetInstance().OnShowItemPurchasePanel(true, _item);
	}

	void OnClickedHowtoplayOpen()
	{
		// Shows only the page for the current mission type, plus the close button.
		for (int i=0 ; i<m_trInvenHowtoPlayPopup.childCount ; i++) {
			m_trInvenHowtoPlayPopup.GetChild(i).gameObject.SetActive(i == (int)BoardCommon.GetInstance().m_MissionType);
		}

		m_InvenHowtoplayClose.gameObject.SetActive(true);
	}

	void OnClickedHowtoplayClose()
	{
		// Hides the close button and every popup page.
		m_InvenHowtoplayClose.gameObject.SetActive(false);

		for (int i=0 ; i<m_trInvenHowtoPlayPopup.childCount ; i++) {
			m_trInvenHowtoPlayPopup.GetChild(i).gameObject.SetActive(false);
		}
	}
}
