/*
 * Drives the gate-opening panel, whose progress lives entirely in PlayerData.m_GateState. Awake
 * finds three lock toggles, each lock's current mark, the buy and quest buttons, a timer label and
 * three "left" markers by scene name, and wires up the click handlers. Every frame, Update redraws
 * the locks, marks and markers from that state and disables both buttons once all locks are
 * cleared. Clicks can do one of three things, chosen by the same state: spend 5 gold to clear the
 * map through the lobby, load the gate quest stage and open the inventory, or close this panel and
 * open the quest panel.
 */
using UnityEngine;

public class GateOpenPanel : PanelBase {
	/// <summary>
	/// Number of gate locks; it sizes both arrays below and bounds the loop in Awake.
	/// </summary>
	static int GateLocks = 3;
	private GameObject m_GateLeft1;
	private GameObject m_GateLeft2;
	private GameObject m_GateLeft3;
	private NodeEpisodeMap m_map;
	private UIButton m_GateOpenBuyBtn;
	private UIButton m_GateQuestBtn;
	private UILabel m_GateQuestTimeLabel;
	/// <summary>
	/// Slot i holds the toggle on the scene object GateLock{i}; a checked toggle means that lock is
	/// cleared.
	/// </summary>
	private UIToggle[] m_GateLocks = new UIToggle[GateLocks];
	/// <summary>
	/// The CurrentMark child of each lock, shown only on the lock the player is working on now.
	/// </summary>
	private GameObject[] m_GateActive = new GameObject[GateLocks];

	//------------------------------------------------------------------
	//	공용 함수(Public Functions)
	//------------------------------------------------------------------
	void Awake()
	{
		SetPanelType(PanelType.GateOpen);
		SetExitButton("GateOpenBtnBack");

		// GameObject.Find returns only active objects, so every object looked up in Awake has to
		// be active when the panel wakes.
		m_GateLocks[0] = GameObject.Find("GateLock0").GetComponent<UIToggle>();
		EventDelegate.Add(m_GateLocks[0].GetComponent<UIButton>().onClick, OnClickedGateLock0);

		m_GateLocks[1] = GameObject.Find("GateLock1").GetComponent<UIToggle>();
		EventDelegate.Add(m_GateLocks[1].GetComponent<UIButton>().onClick, OnClickedGateLock1);

		m_GateLocks[2] = GameObject.Find("GateLock2").GetComponent<UIToggle>();
		EventDelegate.Add(m_GateLocks[2].GetComponent<UIButton>().onClick, OnClickedGateLock2);

		for (var i = 0; i < GateLocks; i++) {
			m_GateActive[i] = m_GateLocks[i].transform.FindChild("CurrentMark").gameObject;
		}

		m_GateOpenBuyBtn = GameObject.Find("GateOpenBuyBtn").GetComponent<UIButton>();
		EventDelegate.Add(m_GateOpenBuyBtn.onClick, OnClickedBuy);

		m_GateQuestBtn = GameObject.Find("GateQuestBtn").GetComponent<UIButton>();
		EventDelegate.Add(m_GateQuestBtn.onClick, OnClickedQuest);

		m_GateQuestTimeLabel = GameObject.Find("GateQuestTimeLabel").GetComponent<UILabel>();

		m_GateLeft1 = GameObject.Find("GateLeft1");
		m_GateLeft2 = GameObject.Find("GateLeft2");
		m_GateLeft3 = GameObject.Find("GateLeft3");
	}

	void OnClickedBuy()
	{
		if (!ValidPanel()) return;

		// The gate price is 5 gold. With 4 gold, the gold purchase panel opens, nothing is
		// deducted and this panel stays open.
		if (PlayerData.GetInstance().PlayerGold < 5) {
			PanelManager.GetInstance().OnShowGoldPurchasePanel(true, true);
			return;
		}

		// The gold is taken before the panel closes and the lobby marks the map cleared.
		PlayerData.GetInstance().DecreaseGold(5);

		OnClickedExit();
		PanelManager.GetInstance().m_LobbyScript.SetMapClear(true, true);
	}

	void OnClickedGateLock0() {}

	/// <summary>
	/// A click on lock 1 only acts in two states. Lock0_Clear opens the quest panel through
	/// OnClickedGateLocks, and Lock1_Enable goes into the quest just as the quest button would. In
	/// every other state the click does nothing.
	/// </summary>
	void OnClickedGateLock1() {
		switch (PlayerData.GetInstance().m_GateState) {
			case PlayerData.GateOpenState.Lock0_Clear :
				OnClickedGateLocks(1);
				break;
			case PlayerData.GateOpenState.Lock1_Enable :
				OnClickedQuest();
				break;
		}
	}

	/// <summary>
	/// Works like lock 1 one step later: Lock1_Clear opens the quest panel and Lock2_Enable starts
	/// the quest.
	/// </summary>
	void OnClickedGateLock2() {
		switch (PlayerData.GetInstance().m_GateState) {
			case PlayerData.GateOpenState.Lock1_Clear :
				OnClickedGateLocks(2);
				break;
			case PlayerData.GateOpenState.Lock2_Enable :
				OnClickedQuest();
				break;
		}
	}

	/// <summary>
	/// Stores the current map in m_map. If that map is already cleared nothing happens; otherwise
	/// this panel closes and the quest panel opens.
	/// </summary>
	void OnClickedGateLocks(int _no) {
		m_map = MapDataManager.GetInstance().GetMap();
		if (m_map.Cleared) return;

		CallQuestImmediately();
	}

	void Update()
	{
		// Both buttons are re-enabled at the start of every frame, so only the Lock2_Clear case
		// below turns them off, and they come back on the next frame once the state leaves
		// Lock2_Clear.
		m_GateOpenBuyBtn.enabled = true;
		m_GateQuestBtn.enabled = true;

		// Lock0_Clear draws the same as Lock1_Enable, and Lock1_Clear the same as Lock2_Enable, so
		// the view changes only when a lock is cleared. The number of checked toggles equals the
		// number of cleared locks, and GateLeftN is shown where N is 3 minus that number: no locks
		// cleared shows GateLeft3, one shows GateLeft2, two shows GateLeft1.
		switch (PlayerData.GetInstance().m_GateState) {
			case PlayerData.GateOpenState.Lock0_Enable :
				m_GateLocks[0].value = false;
				m_GateLocks[1].value = false;
				m_GateLocks[2].value = false;
				m_GateActive[0].SetActive(true);
				m_GateActive[1].SetActive(false);
				m_GateActive[2].SetActive(false);
				m_GateLeft3.SetActive(true);
				m_GateLeft2.SetActive(false);
				m_GateLeft1.SetActive(false);
				break;
			case PlayerData.GateOpenState.Lock0_Clear :
				m_GateLocks[0].value = true;
				m_GateLocks[1].value = false;
				m_GateLocks[2].value = false;
				m_GateActive[0].SetActive(false);
				m_GateActive[1].SetActive(true);
				m_GateActive[2].SetActive(false);
				m_GateLeft3.SetActive(false);
				m_GateLeft2.SetActive(true);
				m_GateLeft1.SetActive(false);
				break;
			case PlayerData.GateOpenState.Lock1_Enable :
				m_GateLocks[0].value = true;
				m_GateLocks[1].value = false;
				m_GateLocks[2].value = false;
				m_GateActive[0].SetActive(false);
				m_GateActive[1].SetActive(true);
				m_GateActive[2].SetActive(false);
				m_GateLeft3.SetActive(false);
				m_GateLeft2.SetActive(true);
				m_GateLeft1.SetActive(false);
				break;
			case PlayerData.GateOpenState.Lock1_Clear :
				m_GateLocks[0].value = true;
				m_GateLocks[1].value = true;
				m_GateLocks[2].value = false;
				m_GateActive[0].SetActive(false);
				m_GateActive[1].SetActive(false);
				m_GateActive[2].SetActive(true);
				m_GateLeft3.SetActive(false);
				m_GateLeft2.SetActive(false);
				m_GateLeft1.SetActive(true);
				break;
			case PlayerData.GateOpenState.Lock2_Enable :
				m_GateLocks[0].value = true;
				m_GateLocks[1].value = true;
				m_GateLocks[2].value = false;
				m_GateActive[0].SetActive(false);
				m_GateActive[1].SetActive(false);
				m_GateActive[2].SetActive(true);
				m_GateLeft3.SetActive(false);
				m_GateLeft2.SetActive(false);
				m_GateLeft1.SetActive(true);
				break;
			// With all three locks cleared, every toggle is checked, no mark or left marker is
			// shown, and both buttons are turned off.
			case PlayerData.GateOpenState.Lock2_Clear :
				m_GateLocks[0].value = true;
				m_GateLocks[1].value = true;
				m_GateLocks[2].value = true;
				m_GateActive[0].SetActive(false);
				m_GateActive[1].SetActive(false);
				m_GateActive[2].SetActive(false);
				m_GateLeft1.SetActive(false);
				m_GateLeft2.SetActive(false);
				m_GateLeft3.SetActive(false);

				m_GateOpenBuyBtn.enabled = false;
				m_GateQuestBtn.enabled = false;
				break;
		}

		// The timer text is rewritten every frame from PlayerData, whatever the state is.
		m_GateQuestTimeLabel.text = PlayerData.GetInstance().NextStageTime(false);
	}

	void OnClickedQuest()
	{
		// In an Enable state the quest for that lock can be played. Clear states 0 and 1 open the
		// quest panel, and Lock2_Clear ignores the click.
		switch (PlayerData.GetInstance().m_GateState) {
			case PlayerData.GateOpenState.Lock0_Enable :
			case PlayerData.GateOpenState.Lock1_Enable :
			case PlayerData.GateOpenState.Lock2_Enable :
				OnClickedExit();

				// InventoryPanel.Init shows its quest title when MapDataManager.m_strMapFile
				// equals this same m_strGateQuestStage name.
				MapDataManager.GetInstance().LoadStageMap(PlayerData.GetInstance().m_strGateQuestStage, string.Empty, string.Empty);
				PanelManager.GetInstance().ShowHidePanel(PanelType.Inventory, true);
				break;
			case PlayerData.GateOpenState.Lock0_Clear :
			case PlayerData.GateOpenState.Lock1_Clear :
				CallQuestImmediately();
				break;
			case PlayerData.GateOpenState.Lock2_Clear :
				break;
		}
	}

	/// <summary>
	/// Used by both the lock clicks and the quest button. This panel closes first, then the quest
	/// panel opens.
	/// </summary>
	void CallQuestImmediately()
	{
		OnClickedExit();
		PanelManager.GetInstance().OnShowQuestPanel(true);
	}
}
