/*
 * Singleton that owns every top-level UI panel found by name in the scene, tracks which one is
 * current, and routes show/hide requests and the back action. Awake caches the panel objects and
 * the lobby effect, and Start begins login and shows the start screen. Full-screen switches go
 * through SetAllDisactive before one screen is turned on. Most OnShowX(true) calls activate a
 * panel and set PanelCurrent, and most OnShowX(false) calls fall back to the lobby or game state.
 * Purchase popups keep PanelBefore so they can restore it on close. The gold, success and quit
 * overlays never change PanelCurrent, and PanelBase.ValidPanel relies on this.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PanelManager : MonoBehaviour 
{
	static PanelManager _instance = null;	
	/// <summary>
	/// Guards Awake so the scene lookups run once.
	/// </summary>
	bool m_bInited = false;

	[HideInInspector] public StartScene m_StartPanelScript = null;
	[HideInInspector] public LobbyPanelVer3  m_LobbyScript = null;
	
	GameObject	m_LobbyStingUseEffect = null;
	AnimationEvent m_animStingUseEffect = null;
	
	UILabel m_RootLabelMessage = null;
	public bool m_bStarted = false;
	
	// property
	public PanelType PanelCurrent {get; private set;}
	public PanelType PanelBefore {get; private set;}
	/// <summary>
	/// Changes PanelCurrent and records the old value in PanelBefore. A repeat call with the same
	/// type returns early, so PanelBefore is not overwritten with the popup itself; for example,
	/// Inventory followed by ItemPurchase leaves PanelBefore = Inventory.
	/// </summary>
	void SetCurrentPanel(PanelType _type)
	{
		if(PanelCurrent == _type)
			return; 
			
		if(PanelBefore != PanelCurrent)
		{
			PanelBefore = PanelCurrent;
		}
		PanelCurrent = _type;
	}

	/// <summary>
	/// An existing PanelManager in the scene is reused. A new GameObject is created only when none
	/// exists, and its Awake still needs every named panel to be present in the scene.
	/// </summary>
	public static PanelManager GetInstance()
	{
		if(_instance == null)
		{
			_instance = FindObjectOfType(typeof(PanelManager)) as PanelManager;
			
			if(_instance == null)
			{
				var managerObject = new GameObject("PanelManager");
				_instance = managerObject.AddComponent<PanelManager>();
			}
		}
		
		return _instance;
	}
	
	public bool IsInited() 
	{
		return m_bInited;
	}
	
	public void SetMessage(string _str)
	{
		// Does nothing when RootLabelMessage was not found in Awake.
		if(m_RootLabelMessage != null)
			m_RootLabelMessage.text = _str;
	}

	GameObject	m_StartPanel;
	GameObject m_UpdatePanel;
	GameObject m_ExpirePanel;
	GameObject	m_LobbyPanel;
	GameObject m_ResultPanel;
	GameObject m_OptionPanel;
	GameObject m_PausePanel;
	GameObject m_QuitPanel;
	GameObject m_InventoryPanel;
	GameObject m_GoldPurchasePanel;
	GameObject m_ItemPurchasePanel;
	GameObject m_SuccessPurchasePanel;
	GameObject m_AskLivesPurchasePanel;
	GameObject m_TimePurchase;
	GameObject m_TurnPurchase;
	GameObject m_DailyBonus;
	GameObject m_GateOpen;
	GameObject m_Quest;
	GameObject m_FairyHelped;
	GameObject m_PlayStore;
	GameObject m_NewChapter;
	GameObject m_Ending;
	
	/// <summary>
	/// Filled in Awake with the UISprite of each child of the first child of "_common", in
	/// hierarchy order.
	/// </summary>
	[HideInInspector] public List<UISprite> m_InventoryItemIcon = new List<UISprite>();
	
	void Awake()
	{
		if(m_bInited)
		{
			return;
		}

		AwakePanels();
		
		// AwakePanels must already have run, because these lines read the cached start and lobby
		// panels.
		m_StartPanelScript = m_StartPanel.GetComponent<StartScene>();
		m_LobbyScript = m_LobbyPanel.GetComponent<LobbyPanelVer3>();

		// RootLabelMessage is optional; every other Find result in Awake is used without a null
		// check.
		if(GameObject.Find("RootLabelMessage") != null)
		{
			m_RootLabelMessage = GameObject.Find("RootLabelMessage").GetComponent<UILabel>();
		}
		// Cleared first so the list holds only the icons found in this pass.
		m_InventoryItemIcon.Clear();
		
		Transform commBase = GameObject.Find("_common").transform.GetChild(0);
		for(int i = 0; i < commBase.childCount; i++)
		{
			m_InventoryItemIcon.Add(commBase.GetChild(i).GetComponent<UISprite>());
		}

		PanelCurrent = PanelType.None;
		
		m_LobbyStingUseEffect = GameObject.Find("StingUseEffect");
		// IsEndStingUseEffect polls this AnimationEvent, found under the effect's first child.
		m_animStingUseEffect = m_LobbyStingUseEffect.transform.GetChild (0).GetComponentInChildren<AnimationEvent>();
		
		m_bInited = true;
	}

	public void OnLaunch()
	{
		SetAllDisactive ();
		
		OnShowStartPanel (true);
	}
	
	public void OnNewStage()
	{
		SetAllDisactive ();

		// Assigned directly rather than through SetCurrentPanel, so PanelBefore keeps its earlier
		// value.
		PanelCurrent = PanelType.Game;
		GamePanel.GetInstance().gameObject.SetActive(true);
	}
	
	public void OnGotoLobby(bool _bOpenNext = false)
	{
		// The board's game is closed before the lobby is shown. Result-panel close and pause-panel
		// "end" both come through here.
		BoardController.GetInstance().CloseGame ();
		SetAllDisactive ();
		
		OnShowLobbyPanel (true);
		
		// 현재 스테이지가 다음에 열릴 스테이지를 마지막으로 클리어 하였고 이번에 해냈을 경우(mapOpenStage + 1)
		if(false == ConstantObj.Instance.m_bEditMode
			&& _bOpenNext == true)
		{
			bool bNext = (MapDataManager.GetInstance().m_strMapFile == PlayerData.GetInstance().m_strGateQuestStage);
			m_LobbyScript.SetMapClear(bNext, false);
		}
	}
	
	public void OnNeedUpdate()
	{
		SetAllDisactive ();

		PanelCurrent = PanelType.Update;
		m_UpdatePanel.SetActive(true);
	}
	
	public void OnTestingPeriodExpired()
	{
		SetAllDisactive ();

		PanelCurrent = PanelType.Expire;
		m_ExpirePanel.SetActive(true);
	}

	// Use this for initialization
	void Start () 
	{
		// Login starts before the start screen is shown; m_bStarted marks that Start has finished.
		GameController.GetInstance().StartLogin();
		OnLaunch();
		m_bStarted = true;
	}
	
	public void OnClickedStart()
	{
		SoundManager.GetInstance().PlaySound(true, SoundType.Sounds_Cell_ui);
		
		// With zero lives no stage starts; the lives popup opens through SetCurrentPanel, so
		// PanelBefore records the panel it was opened from.
		if(PlayerData.GetInstance().Lifes == 0)
        {
            GetInstance().ShowHidePanel(PanelType.AskLivesPurchase, true);
        }
        else
        {
			ShowStingUseEffect(true);
			StartCoroutine(StartGame());
		}
	}
	
	/// <summary>
	/// Waits 0.5 s, then checks the effect's animation every 0.2 s, at 0.5, 0.7, 0.9, 1.1 s and so
	/// on. An animation that ends at 1.0 s is seen at the 1.1 s check. After that the effect is
	/// hidden and the stage is built.
	/// </summary>
	IEnumerator StartGame()
	{
		yield return new WaitForSeconds (0.5f);
		
		while(IsEndStingUseEffect() == false)
		{
			yield return new WaitForSeconds (0.2f);
		}
		
		ShowStingUseEffect(false);
		
		BoardController.GetInstance().NewStage4Map ();
	}
	
	public void ShowStingUseEffect(bool _bShow)
	{
		m_LobbyStingUseEffect.SetActive (_bShow);
	}
	
	public bool IsEndStingUseEffect()
	{
		return m_animStingUseEffect.IsAnimationEnd ();
	}
	
	void AwakePanels()
	{
		m_StartPanel = GameObject.Find("StartPanel");
		m_UpdatePanel = GameObject.Find("UpdatePanel");
		m_ExpirePanel = GameObject.Find("ExpirePanel");
		m_LobbyPanel = GameObject.Find("LobbyPanel");
		m_ResultPanel = GameObject.Find("ResultPanel");
		m_OptionPanel = GameObject.Find("OptionPanel");
		m_PausePanel = GameObject.Find("PausePanel");
		m_QuitPanel = GameObject.Find("QuitPanel");
		m_InventoryPanel = GameObject.Find("InventoryPanel");
		m_GoldPurchasePanel = GameObject.Find("GoldPurchasePanel");
		m_ItemPurchasePanel = GameObject.Find("ItemPurchasePanel");
		m_SuccessPurchasePanel = GameObject.Find("SuccessPurchasePanel");
		m_AskLivesPurchasePanel = GameObject.Find("AskLivesPurchasePanel");
		m_TimePurchase = GameObject.Find ("TimePurchasePanel");
		m_TurnPurchase = GameObject.Find ("TurnPurchasePanel");
		m_DailyBonus = GameObject.Find ("DailyBonusPanel");
		m_GateOpen = GameObject.Find ("GateOpenPanel");
		m_Quest = GameObject.Find ("QuestImmediatelyPanel");     
		m_FairyHelped = GameObject.Find("FairyHelpedPanel");
		m_PlayStore = GameObject.Find("PlaystorePanel");
		m_NewChapter = GameObject.Find("NewChaperPanel");
		m_Ending = GameObject.Find("EndingPanel");
	}
	
	/// <summary>
	/// Deactivates every cached panel and the game panel, and the map list only in edit mode.
	/// PanelCurrent is left untouched, so each caller sets it after this call.
	/// </summary>
	void SetAllDisactive()
	{
		m_ResultPanel.SetActive(false);
		m_OptionPanel.SetActive(false);
		m_PausePanel.SetActive(false);
		m_QuitPanel.SetActive(false);
		m_UpdatePanel.SetActive(false);
		m_ExpirePanel.SetActive(false);
		
		m_StartPanel.SetActive(false);
		m_LobbyPanel.SetActive(false);
		GamePanel.GetInstance().gameObject.SetActive(false);
		
		if(ConstantObj.Instance.m_bEditMode)
			MapListPanel.GetInstance().gameObject.SetActive(false);
			
		m_InventoryPanel.SetActive(false);
		m_GoldPurchasePanel.SetActive(false);
		m_ItemPurchasePanel.SetActive(false);
		m_SuccessPurchasePanel.SetActive(false);
		m_AskLivesPurchasePanel.SetActive(false);	
		m_TimePurchase.SetActive(false);
		m_TurnPurchase.SetActive(false);
		m_DailyBonus.SetActive(false);
	    m_GateOpen.SetActive (false);
		m_Quest.SetActive (false);
		m_FairyHelped.SetActive(false);
		m_PlayStore.SetActive(false);
		m_NewChapter.SetActive(false);
		m_Ending.SetActive(false);
	}
	
	/// <summary>
	/// Maps a type to its OnShowX method, using default values for the extra parameters. Game,
	/// Update and Expire only log an error, since those screens are entered through OnNewStage,
	/// OnNeedUpdate and OnTestingPeriodExpired. Types with no case, such as None, do nothing.
	/// </summary>
	public void ShowHidePanel(PanelType _type, bool _bShow)
	{
		switch(_type)
		{
		case PanelType.Game:
			Debug.LogError (_type);
			break;

		case PanelType.Lobby:
			OnShowLobbyPanel (_bShow);
			break;

		case PanelType.Update:
			Debug.LogError (_type);
			break;
			
		case PanelType.Expire:
			Debug.LogError (_type);
			break;

		case PanelType.Start:
			OnShowStartPanel (_bShow);
			break;
			
		case PanelType.Pause:
			OnShowPausePanel (_bShow);
			break;

		case PanelType.Result:
			OnShowResultPanel (_bShow);
			break;
			 
		case PanelType.Option:
			OnShowOptionPanel (_bShow);
			break;
			 
		case PanelType.Quit:
			OnShowQuitPanel (_bShow);
			break;
			 
		case PanelType.Inventory:
			OnShowInventoryPanel (_bShow);
			break;
			
		case PanelType.MapList:
			OnShowMapListPanel (_bShow);
			break;
			
		case PanelType.ItemPurchase:
			OnShowItemPurchasePanel(_bShow);
			break;
		
		case PanelType.AskLivesPurchase:
			OnShowAskLivesPurchasePanel(_bShow);
			break;
			
		case PanelType.GoldPurchase:
			OnShowGoldPurchasePanel(_bShow);
			break;
			
		case PanelType.SuccessPurchase:
			OnShowSuccessPurchasePanel(_bShow);
			break;
			
		case PanelType.TimePurchase:
	   		OnShowTimePurchase(_bShow);
			break;
			
		case PanelType.TurnPurchase:
			OnShowTurnPurchase(_bShow);
			break;
		case PanelType.DailyBonus:
			OnShowDailyBonusPanel(_bShow);
			break;
		case PanelType.GateOpen:
			OnShowGateOpenPanel (_bShow);
			break;
		case PanelType.QuestImmediately:
			OnShowQuestPanel (_bShow);
			break;
		case PanelType.FairyHelped:
			OnShowFairyHelpedPanel(_bShow);
			break;
		case PanelType.PlayStore:
			OnShowPlayStore(_bShow);
			break;
		case PanelType.NewChapter:
			OnShowNewChapter(_bShow);
			break;
		case PanelType.Ending:
			OnShowEnding(_bShow);
			break;
		}
	}
	
	public void MoveBack()
	{
		// 오버레이 패널은 PanelCurrent를 바꾸지 않으므로 위에 있는 것부터 먼저 닫는다
		if (m_SuccessPurchasePanel.activeSelf || m_GoldPurchasePanel.activeSelf || m_QuitPanel.activeSelf)
		{
			// Success purchase is checked before gold purchase, then quit, so one press closes one
			// overlay. Closing success purchase also runs OnShowItemPurchasePanel(false), which
			// restores PanelBefore.
			if (m_SuccessPurchasePanel.activeSelf)
				OnShowSuccessPurchasePanel(false);
			else if (m_GoldPurchasePanel.activeSelf)
				OnShowGoldPurchasePanel(false);
			else
				OnShowQuitPanel(false);
			return;
		}
		// With no overlay open, the action depends on PanelCurrent. Most popups close, Game opens
		// pause, Start opens quit, Result returns to the lobby, and Lobby falls back to the start
		// screen.
		switch(PanelCurrent)
		{
		case PanelType.Option:
			OnShowOptionPanel(false);
			break;
		case PanelType.MapList:	
			OnShowMapListPanel(false);
			break;
		case PanelType.Inventory:	
			OnShowInventoryPanel(false);
			break;
		case PanelType.Result:	
			OnGotoLobby(false);
			break;
		case PanelType.Pause:	
			OnShowPausePanel(false);
			break;
		case PanelType.Game:	
			OnShowPausePanel(true);
			break;
		case PanelType.Lobby:	
			OnShowLobbyPanel(false);
			break;
		case PanelType.Start:	
			OnShowQuitPanel(true);
			break;
		case PanelType.Quit:	
			OnShowQuitPanel(false);
			break;
		case PanelType.ItemPurchase:	
			OnShowItemPurchasePanel(false);
			break;
		case PanelType.AskLivesPurchase:	
			OnShowAskLivesPurchasePanel(false);
			break;
		case PanelType.GoldPurchase:	
			OnShowGoldPurchasePanel(false);
			break;
		case PanelType.SuccessPurchase:	
			OnShowSuccessPurchasePanel(false);
			break;
		case PanelType.TimePurchase:	
			OnShowTimePurchase(false);
			break;
		case PanelType.TurnPurchase:	
			OnShowTurnPurchase(false);
			break;
		case PanelType.DailyBonus:
			OnShowDailyBonusPanel(false);
			break;
		case PanelType.GateOpen:
			OnShowGateOpenPanel(false);
			break;
		case PanelType.QuestImmediately:
			OnShowQuestPanel(false);
			break;
		case PanelType.FairyHelped:
			OnShowFairyHelpedPanel(false);
			break;
		case PanelType.PlayStore:
			OnShowPlayStore(false);
			break;
		case PanelType.NewChapter:
			OnShowNewChapter(false);
			break;		
		case PanelType.Ending:
			OnShowEnding(false);
			break;							
		}
	}
	
	/// <summary>
	/// Showing it stops the game and ending music and starts the lobby music. Hiding it opens the
	/// lobby instead.
	/// </summary>
	public void OnShowStartPanel(bool _bShow)
	{
		m_StartPanel.SetActive(_bShow);
		
		if(_bShow)
		{
			PanelCurrent = PanelType.Start;
			SoundManager.GetInstance().PlaySound(false, SoundType.Sounds_BG_game);
			SoundManager.GetInstance().PlaySound(false, SoundType.Sounds_BG_Ending);
			SoundManager.GetInstance().PlaySound(true, SoundType.Sounds_BG_lobby);
		}
		else
		{
			OnShowLobbyPanel(true);
		}
	}
	
	/// <summary>
	/// Showing the ending first clears all panels; closing it returns to the start screen rather
	/// than the lobby.
	/// </summary>
	public void OnShowEnding(bool _bShow)
	{
		if(_bShow)
		{
			SetAllDisactive();
			PanelCurrent = PanelType.Ending;
			m_Ending.SetActive(_bShow);
		}
		else
		{
			m_Ending.SetActive(_bShow);
			OnShowStartPanel(true);
		}
	}
	
	/// <summary>
	/// Init runs every time the panel is shown; closing returns to the lobby.
	/// </summary>
	public void OnShowDailyBonusPanel(bool _bShow)
	{
		m_DailyBonus.SetActive(_bShow);
		
		if(_bShow)
		{
			PanelCurrent = PanelType.DailyBonus;
			
			DailyBonusPanel script = m_DailyBonus.GetComponent<DailyBonusPanel>();
			script.Init();
		}
		else
		{
			OnShowLobbyPanel(true);
		}
	}
	
	/// <summary>
	/// Hiding the lobby sets PanelCurrent to Start and reactivates the start panel without changing
	/// music. MoveBack uses this from the lobby.
	/// </summary>
	public void OnShowLobbyPanel(bool _bShow)
	{
		m_LobbyPanel.SetActive(_bShow);
		
		if(_bShow)
		{
			PanelCurrent = PanelType.Lobby;
			SoundManager.GetInstance().PlaySound(false, SoundType.Sounds_BG_game);
			SoundManager.GetInstance().PlaySound(false, SoundType.Sounds_BG_Ending);
			SoundManager.GetInstance().PlaySound(true, SoundType.Sounds_BG_lobby);
		}
		else
		{
			PanelCurrent = PanelType.Start;
			m_StartPanel.SetActive(true);
		}
	}
	
	/// <summary>
	/// Closing goes through OnGotoLobby, which also closes the board's game and resets every panel.
	/// </summary>
	public void OnShowResultPanel(bool _bShow, bool _bClearedAlready = false)
	{
		m_ResultPanel.SetActive(_bShow);
		
		if(_bShow)
		{
			PanelCurrent = PanelType.Result;
            m_ResultPanel.GetComponent<ResultPanel>().Init(_bClearedAlready);
		}
		else
		{
			OnGotoLobby(false);
		}
	}

	/// <summary>
	/// Showing is ignored while BoardController reports its UI buttons disabled. Hiding always goes
	/// ahead and sets PanelCurrent back to Game. BoardController is informed in both directions.
	/// </summary>
	public void OnShowPausePanel(bool _bShow)
	{
		if(_bShow && BoardController.GetInstance().IsUIButtonEnable() == false)
			return;
		
		m_PausePanel.SetActive(_bShow);
		
		if(_bShow)
		{
			PanelCurrent = PanelType.Pause;
		}
		else
		{
			PanelCurrent = PanelType.Game;
		}
		
		BoardController.GetInstance().OnShowPausePanel(_bShow);
	}
	
	public void OnShowGateOpenPanel(bool _bShow)
	{
		m_GateOpen.SetActive(_bShow);
        
        if(_bShow)
        {
            PanelCurrent = PanelType.GateOpen;
        }
        else
        {
            OnShowLobbyPanel(true);
        }
	}

	/// <summary>
	/// Closing the quest panel reopens the gate-open panel, not the lobby.
	/// </summary>
	public void OnShowQuestPanel(bool _bShow)
	{
		m_Quest.SetActive(_bShow);
		if(_bShow)
		{
			PanelCurrent = PanelType.QuestImmediately;
		}
		else
		{
			OnShowGateOpenPanel(true);
		}
	}
	
	public void OnShowFairyHelpedPanel(bool _bShow)
	{
		m_FairyHelped.SetActive(_bShow);
		
		if(_bShow)
		{
			PanelCurrent = PanelType.FairyHelped;
		}
		else
		{
			OnShowLobbyPanel(true);
		}
	}

	public void OnShowNewChapter(bool _bShow)
	{	
		m_NewChapter.SetActive(_bShow);
		
		if(_bShow)
		{
			PanelCurrent = PanelType.NewChapter;
		}
		else
		{
			OnShowLobbyPanel(true);
		}
	}
	
	public void OnShowPlayStore(bool _bShow, bool _bGate = false)
	{
		m_PlayStore.SetActive(_bShow);
		
		if(_bShow)
		{
			PanelCurrent = PanelType.PlayStore;
		}
		else
		{
			OnShowLobbyPanel(true);
		}
	}
	
	public void OnShowInventoryPanel(bool _bShow)
	{
		m_InventoryPanel.SetActive(_bShow);
		if(_bShow)
		{
			PanelCurrent = PanelType.Inventory;
			InventoryPanel script = m_InventoryPanel.GetComponent<InventoryPanel>();
			script.Init();
		}
		else
		{
			OnShowLobbyPanel(true);
		}
	}
	 
	/// <summary>
	/// Showing uses SetCurrentPanel so PanelBefore remembers the caller. On close, Inventory is
	/// reopened, which reruns its Init; any other caller is restored only as PanelCurrent. For
	/// example, opened from Game: PanelBefore becomes Game, and closing sets PanelCurrent back to
	/// Game.
	/// </summary>
	public void OnShowItemPurchasePanel(bool _bShow, int _itemID = -1)
	{
		m_ItemPurchasePanel.SetActive(_bShow);
		
		if(_bShow)
		{
			SetCurrentPanel(PanelType.ItemPurchase);

			ItemPurchasePanel script = m_ItemPurchasePanel.GetComponent<ItemPurchasePanel>();
			script.Init(_itemID);
		}
		else
		{
			if(PanelBefore == PanelType.Inventory)
			{
				OnShowInventoryPanel (true);
			}
			else
			{
				PanelCurrent = PanelBefore;
			}
		}
	}
	
	
	/// <summary>
	/// Shown as an overlay without touching PanelCurrent. Closing always also runs the
	/// item-purchase close path, so PanelCurrent becomes PanelBefore even if item purchase was not
	/// open.
	/// </summary>
	public void OnShowSuccessPurchasePanel(bool _bShow, int _itemID = -1)
	{
		m_SuccessPurchasePanel.SetActive(_bShow);
		
		if(_bShow)
		{
			SuccessPurchasePanel script = m_SuccessPurchasePanel.GetComponent<SuccessPurchasePanel>();
			script.Init(_itemID);
		}
		else
		{
			OnShowItemPurchasePanel(false);
		}
	}
	
	
	/// <summary>
	/// An overlay that leaves PanelCurrent as it was. On close, PanelCurrent identifies the panel
	/// underneath, which is refreshed if it is inventory, item, time or turn purchase.
	/// </summary>
	public void OnShowGoldPurchasePanel(bool _bShow, bool _bGoldLack = false)
	{
		m_GoldPurchasePanel.SetActive(_bShow);
		
		if(_bShow)
		{
			GoldPurchasePanel script = m_GoldPurchasePanel.GetComponent<GoldPurchasePanel>();
			script.Init(_bGoldLack);
		}
		else
		{
			if(PanelCurrent == PanelType.Inventory)
			{
				InventoryPanel script = m_InventoryPanel.GetComponent<InventoryPanel>();
				script.Refresh();
			}
			else if(PanelCurrent == PanelType.ItemPurchase)
			{
				ItemPurchasePanel script = m_ItemPurchasePanel.GetComponent<ItemPurchasePanel>();
				script.Refresh();
			}
			else if(PanelCurrent == PanelType.TimePurchase)
			{
				TimePurchasePanel script = m_TimePurchase.GetComponent<TimePurchasePanel>();
				script.Refresh();
			}
			else if(PanelCurrent == PanelType.TurnPurchase)
			{
				TurnPurchasePanel script = m_TurnPurchase.GetComponent<TurnPurchasePanel>();
				script.Refresh();
			}
		}
	}
	
	/// <summary>
	/// In-game popup: PanelCurrent is set directly, closing always returns to Game, and
	/// BoardController gets the same call the pause panel uses.
	/// </summary>
	public void OnShowTimePurchase(bool _bShow)
	{
		m_TimePurchase.SetActive(_bShow);
		
		if(_bShow)
		{
			PanelCurrent = PanelType.TimePurchase;
			TimePurchasePanel script = m_TimePurchase.GetComponent<TimePurchasePanel>();
			script.Init();
		}
		else
		{
			PanelCurrent = PanelType.Game;
		}
		
		BoardController.GetInstance().OnShowPausePanel(_bShow);
	}
	
	public void OnShowTurnPurchase(bool _bShow)
	{
		m_TurnPurchase.SetActive(_bShow);
		
		if(_bShow)
		{
			PanelCurrent = PanelType.TurnPurchase;
			TurnPurchasePanel script = m_TurnPurchase.GetComponent<TurnPurchasePanel>();
			script.Init();
		}
		else
		{
			PanelCurrent = PanelType.Game;
		}
		
		BoardController.GetInstance().OnShowPausePanel(_bShow);
	}
	/// <summary>
	/// Uses the same PanelBefore scheme as OnShowItemPurchasePanel.
	/// </summary>
	public void OnShowAskLivesPurchasePanel(bool _bShow)
	{
		m_AskLivesPurchasePanel.SetActive(_bShow);
		
		if(_bShow)
		{
			SetCurrentPanel(PanelType.AskLivesPurchase);
		}
		else
		{
			if(PanelBefore == PanelType.Inventory)
			{
				OnShowInventoryPanel (true);
			}
			else
			{
				PanelCurrent = PanelBefore;
			}
		}
	}
	
	public void OnShowOptionPanel(bool _bShow)
	{
		m_OptionPanel.SetActive(_bShow);
		
		if(_bShow)
		{
			// UpdateBtns runs before PanelCurrent becomes Option, so handlers fired by it fail
			// ValidPanel.
			OptionPanel script = m_OptionPanel.GetComponent<OptionPanel>();
			script.UpdateBtns();
			
			PanelCurrent = PanelType.Option;
		}
		else
		{
			OnShowLobbyPanel(true);
		}
	}
	public void OnShowMapListPanel(bool _bShow)
	{
		// The map list is reached through its own singleton rather than a cached object.
		MapListPanel.GetInstance().gameObject.SetActive(_bShow);
		
		if(_bShow)
		{
			PanelCurrent = PanelType.MapList;
		}
		else
		{
			OnShowLobbyPanel(true);
		}
	}
	
	/// <summary>
	/// Only toggles the panel and leaves PanelCurrent alone. MoveBack detects it through
	/// activeSelf, and ValidPanel accepts Quit in any state.
	/// </summary>
	public void OnShowQuitPanel(bool _bShow)
	{
		m_QuitPanel.SetActive(_bShow);
	}
}
