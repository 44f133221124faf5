/*
 * Drives the map editor UI. It wires NGUI buttons, tabs and toggles found by object name, and
 * turns clicks on board tiles and cells into edits of the shared MapDataManager lists and
 * BoardCommon state. Play-testing and saving only go ahead after the map passes validation. Awake
 * must build the tab panel list first, because every per-tab setup indexes m_TabPanels by
 * TabEnums. Toggle callbacks store the selected tab, tile, portal and cell types in fields, and
 * TileCellClicked reads them. Play, Stop and OnEndPlay move BoardCommon.m_PlayingState between
 * None and Playing and keep the Remake, Play and Stop buttons enabled to match it.
 */
using UnityEngine;
using System.Collections.Generic;

// ----------------------------------------------------------------------------------
public class MapEditorPanel : MonoBehaviour
{
	/// <summary>
	/// Cached singleton, filled lazily by GetInstance.
	/// </summary>
	private	static	MapEditorPanel	_instance;

	/// <summary>
	/// The values double as indices into m_TabPanels, so the child order under _MapTabPanels must
	/// match this order.
	/// </summary>
	enum TabEnums { OverView=0, MapTile=1, StartCell=2 };
	
	List<UIToggle>		m_TabToggles = new List<UIToggle>();
	List<GameObject>	m_TabPanels = new List<GameObject>();

	UIButton	m_BtnPlay;
	UIButton	m_BtnStop;
	
	/// <summary>
	/// The tab last shown by ShowTabs. TileCellClicked routes board clicks by it; it starts at
	/// OverView (0), where clicks do nothing.
	/// </summary>
	TabEnums	m_SelTab;

	private	UILabel		m_MessageLabel;
			/// <summary>
			/// Counts OnTabChanged calls until the count equals the number of tab toggles. It is
			/// then pushed one past that count, so the first-tab default runs just once.
			/// </summary>
			int			m_iTabChangeCount = 0;

//	 * @01 : OverView ----------------------------
	string		m_strMapFileName = string.Empty;
	
	UIInput		m_0MapFileInput;
	UIButton	m_0MapFile_Load;
	UIButton	m_0MapFile_Save;
	UIButton	m_0MapFile_Screenshot;
	UIButton	m_0MapFile_OpenFolder;
	
	UIButton	m_0MapRemake;
	
	UIInput		m_0MapInputColors;
	
	UIPopupList	m_0MapLimitType;
	UIInput		m_0MapInputLimit;
	
	List<UIToggle>	m_0MapMissionToggle = new List<UIToggle>();
	
	List<UIInput>	m_0MapMissionColors = new List<UIInput>();
	UIInput			m_0MapMissionRoyalJelly;
	
	UIInput		m_0MapMissionScore0;
	
	
	UIButton	m_OptionBtnBgm;
	UIButton	m_OptionBtnBgmDisable;
	UIButton	m_OptionBtnSound;
	UIButton	m_OptionBtnSoundDisable;

//	 * @02 : MapTile ----------------------------

	List<UIToggle>	m_1TileTypeLists = new List<UIToggle>();
	/// <summary>
	/// The tile type chosen in the MapTile tab. GameTileClicked_Core ignores clicks while this
	/// casts below zero and no portal is chosen.
	/// </summary>
	TileType		m_iSelTileType = TileType.None;

	List<UIToggle>	m_1PortalTypeLists = new List<UIToggle>();
	PortalType		m_iSelPortalType = PortalType.None;

	/// <summary>
	/// True when the last MapTile choice was a portal toggle and false after a tile toggle; it
	/// decides which of the two selections a tile click applies.
	/// </summary>
	bool			m_bSelIsPortal = false;

//	 * @03 : StartCell --------------------------
	
	List<UIToggle>	m_2CellTypeLists = new List<UIToggle>();
	CellType		m_iSelCellType = CellType.None;
	/// <summary>
	/// The bomb type picked together with m_iSelCellType from the same StartCell toggle. A cell
	/// click is ignored only when both are none.
	/// </summary>
	CellBombType	m_bombType = CellBombType.NONE;

// --------------------------------------------------------------
// ------------------ Init -------------------------------------
// ---------------------------------------------------------------

	public static MapEditorPanel GetInstance()
	{
		// Returns the cached instance, else the first MapEditorPanel in the scene, else a fresh
		// one on a new GameObject.
		if (_instance == null)
		{
			// new instance
			_instance = FindObjectOfType(typeof(MapEditorPanel)) as MapEditorPanel;
			if (_instance == null)
			{
				GameObject container = new GameObject("MapEditorPanel");
				_instance = container.AddComponent<MapEditorPanel>();
			}
		}
		return _instance;
	}

	/// <summary>
	/// Marks edit mode and clears the playing state before any UI is wired. AwakeTotalPanels runs
	/// first because the tab setups below look up their panels in m_TabPanels.
	/// </summary>
	void Awake()
	{
		// setting ...
		ConstantObj.Instance.m_bEditMode = true;
		BoardCommon.GetInstance().m_PlayingState = BoardCommon.GameResultType.None;
		
		// userinterface
		AwakeTotalPanels();
		
		Awake0OverView();
		Awake1MapTile();
		Awake2StartCell();
	}
	
	/// <summary>
	/// Hides the map list whenever the editor panel becomes active.
	/// </summary>
	void	OnEnable()
	{
		MapListPanel.GetInstance().gameObject.SetActive(false);
	}

	/// <summary>
	/// Replaces the label text, so when several checks fail in one pass only the last message stays
	/// visible.
	/// </summary>
	public void SetMessage(string _str)
	{
		m_MessageLabel.text = _str;
	}

	// * @01 : Total panel frames...
	void AwakeTotalPanels()
	{
        // The shared frame controls are found by scene object name. Play and Stop start disabled
        // until a map is made or loaded.
        UIButton btnclose = GameObject.Find("MapBtnClose").GetComponent<UIButton>();
        EventDelegate.Add(btnclose.onClick, OnClickedBtnExit);
		
		// bottom buttons
		m_BtnPlay = GameObject.Find("TestBtnPlay").GetComponent<UIButton>();
		EventDelegate.Add(m_BtnPlay.onClick, OnClickedPlay);
		m_BtnPlay.isEnabled = false;
		
		m_BtnStop = GameObject.Find("TestBtnStop").GetComponent<UIButton>();
		EventDelegate.Add(m_BtnStop.onClick, OnClickedStop);
		m_BtnStop.isEnabled = false;

		// 3 tabs
		Transform	trTabLists = GameObject.Find("_MapTabBtns").transform;
		// Only children that have a UIToggle become tabs, and each one reports to OnTabChanged.
		for (int i=0; i<trTabLists.childCount; ++i)
		{
			Transform	trToggle = trTabLists.GetChild(i);
			if (trToggle.GetComponent<UIToggle>() != null)
			{
				m_TabToggles.Add(trToggle.GetComponent<UIToggle>());
				EventDelegate.Add(m_TabToggles[m_TabToggles.Count - 1].onChange, OnTabChanged);
			}
		}
		
		// tab contents
		Transform	trContents = GameObject.Find("_MapTabPanels").transform;
		// Every child is taken as a tab panel, in child order, and starts hidden; OnTabChanged
		// later shows the first one.
		for (int i=0; i<trContents.childCount; ++i)
		{
			Transform	trContent = trContents.GetChild(i);
			m_TabPanels.Add(trContent.gameObject);
			m_TabPanels[i].SetActive(false);
		}
		
		m_MessageLabel = GameObject.Find("MessageLabel").GetComponent<UILabel>();
	}

	void	OnClickedBtnExit()
	{
		Application.Quit();
	}

	/// <summary>
	/// Starts a play test. It is ignored while a test is already running. Otherwise it runs the
	/// checks in order (map variables, start portals per line, in/out portal counts, head-tail
	/// moving block pairs) and stops at the first failure with a message. Here
	/// PreparePostProcessingTiles gets false, while OnClickedSave passes true; a result of 1 or 2
	/// is an error, and any other value lets play start.
	/// </summary>
	void	OnClickedPlay()
	{
		if (BoardCommon.GetInstance().m_PlayingState == BoardCommon.GameResultType.Playing)
			return;
		
		if (CheckMapVariables() == false)
			return;
		
		// 1. Portal들끼리 Target을 연결시켜 준다
		if (BoardController.GetInstance().PrepareStartPortal() == false)
		{
			SetMessage("Error : 한 줄에 두개 이상의 Start 포탈이 존재함");
			return;
		}
		
		// 2. Portal들 in-out연결 수 체크
		int	iInOutNum = BoardController.GetInstance().PrepareInOutPortal();
		// A positive result is the mismatch count and is put into the message; for example, 2
		// gives an error ending in "2 번".
		if (iInOutNum > 0)
		{
			SetMessage("Error : In Out포탈의 수가 맞지 않습니다 : " + iInOutNum.ToString() + " 번");
			return;
		}
		
		int	iPrepNum = BoardController.GetInstance().PreparePostProcessingTiles(false);
		if (iPrepNum == 1)
		{
			SetMessage("Error : Head-Tail MovingBlock의 수가 맞지 않습니다");
			return;
		}
		if (iPrepNum == 2)
		{
			SetMessage("Error : Head-Tail MovingBlock에 짝이 맞지 않는 블럭이 있습니다");
			return;
		}
		
		// The game is restarted before the state becomes Playing. Remake and Play are then
		// disabled and Stop is enabled for the run.
		GamePanel.GetInstance().RestartGame();
		
		BoardCommon.GetInstance().m_PlayingState = BoardCommon.GameResultType.Playing;
		m_0MapRemake.isEnabled = m_BtnPlay.isEnabled = false;
		m_BtnStop.isEnabled = true;

		BoardController.GetInstance().StartStage4PlayTest();
	}

	/// <summary>
	/// The buttons are restored before the state check, so pressing Stop while idle still resets
	/// them. Only a running test asks the board to show its end.
	/// </summary>
	void	OnClickedStop()
	{
		m_0MapRemake.isEnabled = m_BtnPlay.isEnabled = true;
		m_BtnStop.isEnabled = false;
		
		if (BoardCommon.GetInstance().m_PlayingState == BoardCommon.GameResultType.None)
			return;
		
		BoardController.GetInstance().ShowGameEnd();
	}

	/// <summary>
	/// Public end-of-test hook. It does nothing when not playing. Otherwise it returns to idle,
	/// restores the buttons and rebuilds the board from the stored tile types, which discards the
	/// played board.
	/// </summary>
	public void OnEndPlay()
	{
		if (BoardCommon.GetInstance().m_PlayingState == BoardCommon.GameResultType.None)
			return;
		
 		BoardCommon.GetInstance().m_PlayingState = BoardCommon.GameResultType.None;

		m_0MapRemake.isEnabled = m_BtnPlay.isEnabled = true;
		m_BtnStop.isEnabled = false;
		GamePanel.GetInstance().RestartGame();
		
		BoardController.GetInstance().CreateTileFromTiletypes();
	}

	/// <summary>
	/// Runs on every tab toggle change. A panel is shown only for the toggle that raised the event
	/// and is now on; all others are hidden. With three tabs, the third call sets the counter to 3,
	/// so tab 0 is turned on and the counter goes to 4, which no later call can match.
	/// </summary>
	void	OnTabChanged()
	{
		for (int i=0; i<m_TabToggles.Count; ++i)
		{
			ShowTabs(i, UIToggle.current == m_TabToggles[i] && UIToggle.current.value);
		}

		if (++m_iTabChangeCount == m_TabToggles.Count)
		{
			++m_iTabChangeCount;
			m_TabToggles[0].value = true;
			m_TabPanels[0].SetActive(true);
		}
	}
	
	/// <summary>
	/// Showing the MapTile panel hides the board's cell panel; showing any other tab shows it
	/// again. m_SelTab changes only when a hidden panel is being shown.
	/// </summary>
	void ShowTabs(int _idx, bool _bShow)
	{
		// _bShow가 do와 맞지 않는 경우만 처리한다 (Panel을 가리지 않았는데 가리는 경우 Effect 때문에 문제가 생긴다)
		if (_bShow == true)
		{
			if (m_TabPanels[_idx].activeSelf == false)
			{
				m_TabPanels[_idx].SetActive(_bShow);
				m_SelTab = (TabEnums)_idx;

				if (m_SelTab == TabEnums.MapTile)
					BoardCommon.GetInstance().ShowHideCellPanel(false);
				else
					BoardCommon.GetInstance().ShowHideCellPanel(true);
			}
		}
		else
		{
			if (m_TabPanels[_idx].activeSelf == true)
				m_TabPanels[_idx].SetActive(_bShow);
		}
	}

#region @01 : OverView --------------------------------------------------
	/// <summary>
	/// Binds the OverView controls by child name under their panel and fills the inputs from the
	/// current BoardCommon values. Save starts disabled until a map is made or loaded.
	/// </summary>
	void	Awake0OverView()
	{
		// Map File input/load/save/screenshot/folder
		Transform	trMapFileName = m_TabPanels[(int)TabEnums.OverView].transform.Find("MapFileName");
		m_0MapFileInput = trMapFileName.GetComponent<UIInput>();
		m_0MapFile_Load = trMapFileName.Find("MapBtnLoad").GetComponent<UIButton>();
		EventDelegate.Add(m_0MapFile_Load.onClick, OnClickedLoad);
		
        m_0MapFile_Save = trMapFileName.Find("MapBtnSave").GetComponent<UIButton>();
        EventDelegate.Add(m_0MapFile_Save.onClick, OnClickedSave);
		m_0MapFile_Save.isEnabled = false;
        
        m_0MapFile_Screenshot = trMapFileName.Find("MapBtnScreenShot").GetComponent<UIButton>();
		EventDelegate.Add(m_0MapFile_Screenshot.onClick, OnClickedScreenShot);
        
		m_0MapFile_OpenFolder = trMapFileName.Find("MapBtnFolder").GetComponent<UIButton>();
		EventDelegate.Add(m_0MapFile_OpenFolder.onClick, OnClickedOpenFolder);
        
        
		// Map Size : Column / Row / Remake
		Transform	trMapSize = m_TabPanels[(int)TabEnums.OverView].transform.Find("MapSize");
		m_0MapRemake = trMapSize.Find("MapBtnRemake").GetComponent<UIButton>();
		EventDelegate.Add(m_0MapRemake.onClick, OnClickedMapRemake);
		
		
		// Map Variables : For Clear-Colors
		m_0MapInputColors = m_TabPanels[(int)TabEnums.OverView].transform.Find("MapInputColors").GetComponent<UIInput>();
		m_0MapInputColors.value = BoardCommon.GetInstance().m_MaxColors.ToString();

		
		// Map Variables : Limit
		Transform	trMapLimit = m_TabPanels[(int)TabEnums.OverView].transform.Find("MapLimit");
		m_0MapLimitType = trMapLimit.Find("MapLimitType").GetComponent<UIPopupList>();
		// The popup items follow LimitTypeString order, so an item's index equals its LimitType
		// value. CheckMapVariables relies on this when it reads the choice back with IndexOf.
		for (int i=0; i<MapPreferences.LimitTypeString.Length; ++i)
			m_0MapLimitType.AddItem(MapPreferences.LimitTypeString[i]);
		m_0MapLimitType.value = MapPreferences.LimitTypeString[(int)BoardCommon.GetInstance().m_LimitType];
		
		m_0MapInputLimit = trMapLimit.Find("MapInputLimit").GetComponent<UIInput>();
		m_0MapInputLimit.value = BoardCommon.GetInstance().m_LimitValue.ToString();


		// Map Variables : Mission
		Transform	trMapMission = m_TabPanels[(int)TabEnums.OverView].transform.Find("MapMission");
		// Adds one entry per child, in child order. CheckMapVariables and OnFileLoaded both read
		// an entry's index as a MissionType.
		for (int i=0; i<trMapMission.childCount; ++i)
		{
			m_0MapMissionToggle.Add(trMapMission.GetChild(i).GetComponent<UIToggle>());
		}
		
		Transform	trColorClear = trMapMission.Find("ColorClear");
		// A ColorClear child counts only if it has exactly one child and that child carries a
		// UIInput. The order of these inputs is the order of the mission color items.
		for (int i=0; i<trColorClear.childCount; ++i)
		{
			Transform	tr = trColorClear.GetChild(i);
			if (tr.childCount == 1)
			{
				UIInput	input = tr.GetChild(0).GetComponent<UIInput>();
				if(input)
					m_0MapMissionColors.Add(input);
			}
		}
		Transform	trRoyalJelly = trMapMission.Find("RoyalJelly");
		m_0MapMissionRoyalJelly = trRoyalJelly.Find("Color1").GetComponent<UIInput>();


		// Map Variables : missionscore
		Transform	trMapMissionScore = m_TabPanels[(int)TabEnums.OverView].transform.Find("MapMissionScore");
		m_0MapMissionScore0 = trMapMissionScore.Find("Score0").GetComponent<UIInput>();

		
		// Sounds
		m_OptionBtnBgm = m_TabPanels[(int)TabEnums.OverView].transform.Find("OptionBtnBgm").GetComponent<UIButton>();
		// The normal and the muted button both flip the same flag; UpdateBtnBgm keeps only one of
		// them visible.
		EventDelegate.Add(m_OptionBtnBgm.onClick, OnClickedBgm);
		
		m_OptionBtnBgmDisable = m_TabPanels[(int)TabEnums.OverView].transform.Find("OptionBtnBgmDisable").GetComponent<UIButton>();
		EventDelegate.Add(m_OptionBtnBgmDisable.onClick, OnClickedBgm);
		
		m_OptionBtnSound = m_TabPanels[(int)TabEnums.OverView].transform.Find("OptionBtnSound").GetComponent<UIButton>();
		EventDelegate.Add(m_OptionBtnSound.onClick, OnClickedSound);
		
		m_OptionBtnSoundDisable = m_TabPanels[(int)TabEnums.OverView].transform.Find("OptionBtnSoundDisable").GetComponent<UIButton>();
		EventDelegate.Add(m_OptionBtnSoundDisable.onClick, OnClickedSound);
	}

	/// <summary>
	/// Allowed only while idle and after the map variables pass. It enables Play and Save, then
	/// resets the board to defaults.
	/// </summary>
	void OnClickedMapRemake()
	{
		if (BoardCommon.GetInstance().m_PlayingState != BoardCommon.GameResultType.None)
			return;
		
		if (CheckMapVariables() == false)
			return;
		
		m_0MapRemake.isEnabled = m_BtnPlay.isEnabled = true;
		m_BtnStop.isEnabled = false;
		m_0MapFile_Save.isEnabled = true;

		MakeMap();
	}

	/// <summary>
	/// Clears the four parallel MapDataManager lists and refills each with m_BoardSize defaults
	/// (normal tile, no portal, random cell, no bomb). Each index then stands for the same board
	/// position in all four lists, and the board is rebuilt from them.
	/// </summary>
	void	MakeMap()
	{
		// create 9x9 tiles
		MapDataManager.GetInstance().m_MapTiles.Clear();
		MapDataManager.GetInstance().m_MapPortals.Clear();
		MapDataManager.GetInstance().m_MapCells.Clear();
		MapDataManager.GetInstance().m_MapBombs.Clear();
		for (int i=0; i<BoardCommon.m_BoardSize; ++i)
		{						
			MapDataManager.GetInstance().m_MapTiles.Add((int)TileType.Normal);
			MapDataManager.GetInstance().m_MapPortals.Add((int)PortalType.None);
			MapDataManager.GetInstance().m_MapCells.Add((int)CellType.Random);
			MapDataManager.GetInstance().m_MapBombs.Add((int)CellBombType.NONE);
		}
		
		BoardController.GetInstance().CreateTileFromTiletypes();
	}
	
	/// <summary>
	/// Opens the map list; a chosen file comes back through OnFileLoaded.
	/// </summary>
	void	OnClickedLoad()
	{
		MapListPanel.GetInstance().gameObject.SetActive(true);
	}

	/// <summary>
	/// Called by MapListPanel after MapDataManager has loaded a file. If the tile list length
	/// differs from m_BoardSize, the tiles are cleared and the UI stays as it was. Otherwise the
	/// inputs are refilled from BoardCommon and the board is rebuilt.
	/// </summary>
	public void	OnFileLoaded()
	{
		// 잘못된 맵 file이라면
		if (MapDataManager.GetInstance().m_MapTiles.Count != BoardCommon.m_BoardSize)
		{
			MapDataManager.GetInstance().m_MapTiles.Clear();
			return;
		}

		m_0MapRemake.isEnabled = m_BtnPlay.isEnabled = true;
		m_0MapFile_Save.isEnabled = true;

		// variables
		m_0MapInputColors.value = BoardCommon.GetInstance().m_MaxColors.ToString();
		// m_0MapFile_Input
		m_0MapFileInput.value = MapDataManager.GetInstance().m_strMapFile;

		// m_0MapLimitType
		m_0MapLimitType.value = MapPreferences.LimitTypeString[(int)BoardCommon.GetInstance().m_LimitType];
		
		// m_0MapInputLimit
		m_0MapInputLimit.value = BoardCommon.GetInstance().m_LimitValue.ToString();
		
		// Mission
		m_0MapMissionToggle[(int)BoardCommon.GetInstance().m_MissionType].value = true;
		// All color inputs are zeroed first, so values from an earlier map do not remain when the
		// new map has fewer items or another mission type.
		for (int i=0; i<m_0MapMissionColors.Count; ++i)
			m_0MapMissionColors[i].value = "0";

		switch (BoardCommon.GetInstance().m_MissionType)
		{
		case MapPreferences.MissionType.Color:
			// Copies up to the shorter of the two lists; for example, 5 inputs and 3 items fill
			// the first 3 and leave 2 at "0".
			for (int i=0; i<m_0MapMissionColors.Count && i<BoardCommon.GetInstance().m_MissionItems.Count; ++i)
				m_0MapMissionColors[i].value = BoardCommon.GetInstance().m_MissionItems[i].ToString();
			break;
		case MapPreferences.MissionType.RoyalJelly:
			// A RoyalJelly mission uses only the first mission item.
			m_0MapMissionRoyalJelly.value = BoardCommon.GetInstance().m_MissionItems[0].ToString();
			break;
		}
		
		// m_0MapMissionScore0
		m_0MapMissionScore0.value = BoardCommon.GetInstance().m_MissionScore.ToString();
		
		// finaly, refreash stage cells
		BoardController.GetInstance().CreateTileFromTiletypes();
	}

	/// <summary>
	/// Parses every OverView input into BoardCommon, checks that a file name is set, and returns
	/// false if any check failed. Each value is stored even when parsing fails, so a bad entry
	/// stores 0 from TryParse. Later fields are still processed after an error.
	/// </summary>
	bool	CheckMapVariables()
	{
		bool	bValid = true;
		SetMessage(string.Empty);


		// m_0MapInputColors
		int	iTryParseInt = 0;
		if (int.TryParse(m_0MapInputColors.value, out iTryParseInt) == false)
		{
			SetMessage( "MapInputColors Error");
			bValid = false;
		}
		BoardCommon.GetInstance().m_MaxColors = iTryParseInt;

		
		// m_0MapFile_Input
		if (m_0MapFileInput.value == string.Empty)
		{
			SetMessage("MapFileName is null");
			bValid = false;
		}
		m_strMapFileName = m_0MapFileInput.value;

		
		// m_0MapLimitType
		BoardCommon.GetInstance().m_LimitType = (MapPreferences.LimitType)m_0MapLimitType.items.IndexOf(m_0MapLimitType.value);
		
		// m_0MapInputLimit
		if (int.TryParse(m_0MapInputLimit.value, out iTryParseInt) == false)
		{
			SetMessage("MapLimit s/turn Error");
			bValid = false;
		}
		BoardCommon.GetInstance().m_LimitValue = iTryParseInt;
		
		
		// m_0MapMission
		BoardCommon.GetInstance().m_MissionType = MapPreferences.MissionType.None;
		// The first toggle that is on sets the mission type; if none is on, the type stays None
		// and no mission items are collected.
		for (int i=0; i<m_0MapMissionToggle.Count; ++i)
		{
			if (m_0MapMissionToggle[i].value)
			{
				BoardCommon.GetInstance().m_MissionType = (MapPreferences.MissionType)i;
				break;
			}
		}

		// The items are rebuilt from scratch: one per color input for Color, a single value for
		// RoyalJelly, and none otherwise.
		BoardCommon.GetInstance().m_MissionItems.Clear();
		switch (BoardCommon.GetInstance().m_MissionType)
		{
		case MapPreferences.MissionType.Color:
			for (int i=0; i<m_0MapMissionColors.Count; ++i)
			{
				if (int.TryParse(m_0MapMissionColors[i].value, out iTryParseInt) == false)
				{
					SetMessage("MapMissionColors Error");
					bValid = false;
				}
				BoardCommon.GetInstance().m_MissionItems.Add(iTryParseInt);
			}
			break;
		case MapPreferences.MissionType.RoyalJelly:
			if (int.TryParse(m_0MapMissionRoyalJelly.value, out iTryParseInt) == false)
			{
				SetMessage("MapMissionRoyalJelly Error");
				bValid = false;
			}
			BoardCommon.GetInstance().m_MissionItems.Add(iTryParseInt);
			break;
		}
		


		// m_0MapMissionScore0
		if (int.TryParse(m_0MapMissionScore0.value, out iTryParseInt) == false)
		{
			SetMessage("m_MissionScore Error");
			bValid = false;
		}
		BoardCommon.GetInstance().m_MissionScore = iTryParseInt;


		if (bValid == true)
			SetMessage(string.Empty);

		return bValid;
	}

	/// <summary>
	/// Runs the same checks in the same order as OnClickedPlay but passes true to
	/// PreparePostProcessingTiles. It then saves under the name that CheckMapVariables took from
	/// the file input.
	/// </summary>
	void	OnClickedSave()
	{
		if (CheckMapVariables() == false)
			return;
		
		// 1. portal들 끼리 연결시켜 준다
		if (BoardController.GetInstance().PrepareStartPortal() == false)
		{
			SetMessage("Error : 한 줄에 두개 이상의 Start 포탈이 존재함");
			return;
		}
		
		// 2. Portal들 in-out연결 수 체크
		int	iInOutNum = BoardController.GetInstance().PrepareInOutPortal();
		if (iInOutNum > 0)
		{
			SetMessage("Error : In Out포탈의 수가 맞지 않습니다 : " + iInOutNum.ToString() + " 번");
			return;
		}
		
		int	iPrepNum = BoardController.GetInstance().PreparePostProcessingTiles(true);
		if (iPrepNum == 1)
		{
			SetMessage("Error : Head-Tail MovingBlock의 수가 맞지 않습니다");
			return;
		}
		if (iPrepNum == 2)
		{
			SetMessage("Error : Head-Tail MovingBlock에 짝이 맞지 않는 블럭이 있습니다");
			return;
		}

		MapDataManager.GetInstance().SaveMap(m_strMapFileName);
	}

	/// <summary>
	/// Uses the raw input text as the file name without running CheckMapVariables, and writes under
	/// the persistent data path.
	/// </summary>
	void	OnClickedScreenShot()
	{
		FileManager.GetInstance().ScreenShot(Application.persistentDataPath, m_0MapFileInput.value);
	}
	
	void	OnClickedOpenFolder()
	{
		// Opens the map resource folder through a file URL.
		Application.OpenURL("file://" + MapDataManager.getResMapPath());
	}
	
	void	OnClickedBgm()
	{
		PlayerData.GetInstance().SetBgmMute(!PlayerData.GetInstance().m_bBgmMute);
		UpdateBtnBgm();
	}

	void	OnClickedSound()
	{
		PlayerData.GetInstance().SetEffectMute(!PlayerData.GetInstance().m_bEffectMute);
		UpdateBtnEffect();
	}
	
	/// <summary>
	/// Public, so the sound buttons can be synced with PlayerData from outside this panel.
	/// </summary>
	public void	UpdateSoundsButtons()
	{
		UpdateBtnBgm();
		UpdateBtnEffect();
	}
	
	/// <summary>
	/// The mute flag decides which one of the two BGM buttons is active; the other is hidden.
	/// </summary>
	void	UpdateBtnBgm()
	{
		if (PlayerData.GetInstance().m_bBgmMute == true)
		{
			m_OptionBtnBgm.gameObject.SetActive(false);
			m_OptionBtnBgmDisable.gameObject.SetActive(true);
		}
		else
		{
			m_OptionBtnBgm.gameObject.SetActive(true);
			m_OptionBtnBgmDisable.gameObject.SetActive(false);
		}
	}

	void	UpdateBtnEffect()
	{
		if (PlayerData.GetInstance().m_bEffectMute == true)
		{
			m_OptionBtnSound.gameObject.SetActive(false);
			m_OptionBtnSoundDisable.gameObject.SetActive(true);
		}
		else
		{
			m_OptionBtnSound.gameObject.SetActive(true);
			m_OptionBtnSoundDisable.gameObject.SetActive(false);
		}
	}
#endregion // @01

#region @02 : MapTile --------------------------------------------------
	/// <summary>
	/// Collects the tile and portal toggles of the MapTile tab. Each toggle's object carries a
	/// BoardTile, whose type is read when the toggle is selected.
	/// </summary>
	void	Awake1MapTile()
	{
		Transform	trTileType = m_TabPanels[(int)TabEnums.MapTile].transform.Find("TileType");
		for (int i=0; i<trTileType.childCount; ++i)
		{
			Transform	trToggle = trTileType.GetChild(i);
			if (trToggle.GetComponent<UIToggle>() != null)
			{
				m_1TileTypeLists.Add(trToggle.GetComponent<UIToggle>());
				
				EventDelegate.Add(m_1TileTypeLists[m_1TileTypeLists.Count - 1].onChange, OnSelTileTypeChanged);
			}
		}

		Transform	trPortalType = m_TabPanels[(int)TabEnums.MapTile].transform.Find("PortalType");
		for (int i=0; i<trPortalType.childCount; ++i)
		{
			Transform	trToggle = trPortalType.GetChild(i);
			if (trToggle.GetComponent<UIToggle>() != null)
			{
				m_1PortalTypeLists.Add(trToggle.GetComponent<UIToggle>());
				
				EventDelegate.Add(m_1PortalTypeLists[m_1PortalTypeLists.Count - 1].onChange, OnSelPortalTypeChanged);
			}
		}
	}

	/// <summary>
	/// Matches UIToggle.current against the tile toggles. A match takes that toggle's BoardTile
	/// type and puts tile clicks into tile mode.
	/// </summary>
	void	OnSelTileTypeChanged()
	{
		for (int i=0; i<m_1TileTypeLists.Count; ++i)
		{
			if (UIToggle.current == m_1TileTypeLists[i])
			{
				m_iSelTileType = m_1TileTypeLists[i].GetComponent<BoardTile>().m_tileType;
				// 다른 것을 사용 했다면 Portal이 아니다
				m_bSelIsPortal = false;
				break;
			}
		}
	}

	/// <summary>
	/// Does the same lookup for portal toggles; a match puts tile clicks into portal mode.
	/// </summary>
	void	OnSelPortalTypeChanged()
	{
		for (int i=0; i<m_1PortalTypeLists.Count; ++i)
		{
			if (UIToggle.current == m_1PortalTypeLists[i])
			{
				m_iSelPortalType = m_1PortalTypeLists[i].GetComponent<BoardTile>().m_PortalType;
				m_bSelIsPortal = true;
				break;
			}
		}
	}
#endregion // @02

	/// <summary>
	/// Entry point for clicks on board buttons. _bTile decides whether the clicked UIButton is read
	/// as a BoardTile or a BoardCell, and the current tab decides the edit. On the OverView tab the
	/// click does nothing.
	/// </summary>
	public void		TileCellClicked(bool _bTile)
	{
		TileCellBase	Clicked;
		
		if (_bTile == true)
		{
			Clicked = UIButton.current.GetComponent<BoardTile>();
		}
		else
		{
			Clicked = UIButton.current.GetComponent<BoardCell>();
		}
		
		switch (m_SelTab)
		{
		case TabEnums.MapTile	: GameTileClicked_Core(Clicked);	break;
		case TabEnums.StartCell	: GameCellClicked_Core(Clicked);	break;
		}
	}
	
	/// <summary>
	/// Portal mode replaces the portal at the clicked index. Tile mode replaces the tile and then
	/// updates the cell on it. Either way, the matching MapDataManager list is written at the same
	/// index so that a save keeps the edit.
	/// </summary>
	void	GameTileClicked_Core(TileCellBase _Clicked)
	{
		if (m_bSelIsPortal == false && (int)m_iSelTileType < 0)
			return;
		
		int	idx = _Clicked.GetBoardIndex();
		
		if (m_bSelIsPortal == true)
		{
			BoardTile	tilePortal = BoardCommon.GetInstance().GetPortal(idx);
			BoardCommon.GetInstance().ChangePortal(tilePortal, m_iSelPortalType);
			MapDataManager.GetInstance().m_MapPortals[idx] = (int)m_iSelPortalType;
		}
		else
		{
			BoardTile	tileOld = BoardCommon.GetInstance().GetTile(idx);
			BoardTile	tileNew = BoardCommon.GetInstance().ChangeTile(tileOld, m_iSelTileType);
			MapDataManager.GetInstance().m_MapTiles[idx] = (int)m_iSelTileType;
			
			BoardController.GetInstance().ChangeCellDefendOnTile(tileNew, true);
		}
	}

	/// <summary>
	/// Passes the selected cell and bomb types to the board controller, together with the clicked
	/// object's local position and its board index, row and column.
	/// </summary>
	void GameCellClicked_Core(TileCellBase _Clicked)
	{
		if (m_iSelCellType == CellType.None && m_bombType == CellBombType.NONE)
			return;

		int	iBoardIdx = _Clicked.GetBoardIndex();
		int	iBoardRow = _Clicked.GetBoardRow();
		int	iBoardCol = _Clicked.GetBoardColumn();
		Vector3	vPosition = _Clicked.transform.localPosition;
		
		BoardController.GetInstance().ChangeCellDefendOnTile(m_iSelCellType, m_bombType, vPosition, iBoardIdx, iBoardRow, iBoardCol, true);
	}
	
#region @03 : Start Cell
	/// <summary>
	/// Walks two levels, each row child and then each toggle inside it, so m_2CellTypeLists is
	/// filled row by row.
	/// </summary>
	void	Awake2StartCell()
	{
		Transform	trCells = m_TabPanels[(int)TabEnums.StartCell].transform;
		for (int row=0; row<trCells.childCount; ++row)
		{
			Transform	trRow = trCells.GetChild(row);
			if (trRow.name == "_x")		// 3x4 이란 pattern이 깨지는 경우에만... 즉, skip
				continue;
			for (int col=0; col<trRow.childCount; ++col)
			{
				Transform	trToggle = trRow.GetChild(col);
				if (trToggle.GetComponent<UIToggle>() != null)
				{
					m_2CellTypeLists.Add(trToggle.GetComponent<UIToggle>());
					
					EventDelegate.Add(m_2CellTypeLists[m_2CellTypeLists.Count - 1].onChange, OnSelCellTypeChanged);
				}
			}
		}
	}

	/// <summary>
	/// Reads both the cell type and the bomb type from the BoardCellType on the matching toggle.
	/// </summary>
	void	OnSelCellTypeChanged()
	{
		for (int i=0; i<m_2CellTypeLists.Count; ++i)
		{
			if (UIToggle.current == m_2CellTypeLists[i])
			{
				m_iSelCellType = m_2CellTypeLists[i].GetComponent<BoardCellType>().m_cellType;
				m_bombType = m_2CellTypeLists[i].GetComponent<BoardCellType>().m_bombType;
				break;
			}
		}
	}
#endregion // @03
}
