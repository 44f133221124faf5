/*
 * Runs a lobby screen built as a vertical scroll list of episode rows, each holding stage buttons,
 * and tracks which stage is current. Awake finds the UI objects, loads episode data and calls
 * MakeScrollList, which places the rows and enables each stage from the clear state of the map
 * before it. Each frame, Update refreshes the life, time and gold labels and steps the m_NextOpen
 * state machine. That machine shows the bonus, fairy, new-chapter and store panels in turn, then
 * slides the player icon to the current stage before opening the inventory or gate panel. Clearing
 * a stage through SetMapClear and StageClear enables the next map and hands it to SetCurrentMap,
 * which starts that slide. A comma- and slash-separated rank string places friend icons on stages
 * and downloads their pictures.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class LobbyPanelVer3 : PanelBase
{
	public LobbyPanelVer3()
	{
	}

	/// <summary>
	/// Upper clamp for the scroll offset in ScrollToMyItem, set in Awake to half an item height
	/// minus half the view height: an item height of 200 and a view height of 800 give 100 - 400 =
	/// -300.
	/// </summary>
	private int MinToScroll;
	private GameObject m_objListContainer;
	private Transform m_trListScrollView;
	private UIPanel m_ScrollViewPanel;
	private UIScrollView m_ScrollView;
	/// <summary>
	/// Marker that is reparented to the current stage together with the player icon; ScrollToMyItem
	/// measures the scroll target from its position.
	/// </summary>
	private GameObject m_objEpisodeCurrentEffect;
	private GameObject m_objEpisodeCurrentGateEffect;

	/// <summary>
	/// Shown on a newly reached regular stage when the icon slide ends, and hidden again when the
	/// OpenWait countdown runs out.
	/// </summary>
	private GameObject m_objEpisodeOpenEffect;
	private GameObject m_objEpisodeGateOpenEffect;

	/// <summary>
	/// The player's marker; the Moving state moves it a step each frame and reparents it to the
	/// stage when it arrives.
	/// </summary>
	private GameObject m_objEpisodeMyIcon;
	/// <summary>
	/// Texture three children deep under the icon; it stays hidden until UpdateLogin finds a
	/// Facebook picture.
	/// </summary>
	private UITexture m_EpisodeMyIconTexture;

	private UIButton m_BtnOption;
	private UIButton m_LobbyBtnStingPlus;
	private UIButton m_LobbyBtnGoldPlus;
	private UILabel m_LobbyLifeLabel;
	private UILabel m_LobbyTimeLabel;
	private UILabel m_LobbyGoldLabel;
	private UISprite m_LobbyEpisodeDot_on;
	private UISprite m_LobbyGatePassedSprite;
	/// <summary>
	/// Set as the last step of Awake, so OnEnable refreshes the labels only after every label
	/// reference has been found.
	/// </summary>
	private bool m_bInited;
	/// <summary>
	/// Icon step for one frame of the slide, recomputed from the remaining distance on every Moving
	/// frame.
	/// </summary>
	private Vector3 m_posPerFrame = Vector3.zero;

	/// <summary>
	/// Set only by the NewStage and default branches of SetCurrentMap; until then OpenNext opens no
	/// panel, so loading the list alone never pops up the inventory or gate.
	/// </summary>
	private bool m_bInitedLoadEnd = false;
	/// <summary>
	/// States of UpdateAutoOpen. The chain from OnEnable runs DailyBonus, FairyHelped, NewChapter,
	/// PlayStore, CheckMove, Moving, OpenWait and then None; GateOpen and Inventory only reset it
	/// to None.
	/// </summary>
	public enum OpenPanelType
	{
		None,
		CheckMove,
		Moving,
		OpenWait,
		DailyBonus,
		FairyHelped,
		NewChapter,
		PlayStore,
		GateOpen,
		Inventory,
	}
	private OpenPanelType m_NextOpen;
	private Transform m_trCurrentMap;
	/// <summary>
	/// Frames left in the icon slide, set to 40 by a NewStage call; while it is above zero, stage
	/// clicks are ignored.
	/// </summary>
	private int m_moveFrameLeft;
	/// <summary>
	/// Frames to wait after the slide before OpenNext runs; it counts down only on frames when no
	/// scroll is starting.
	/// </summary>
	private int m_OpenFrameLeft;
	private bool m_bNextIsGate;
	/// <summary>
	/// Whether the stage that was just cleared was a gate; it is passed on to the store prompt.
	/// </summary>
	private bool m_bPreIsGate;
	private bool m_bOpenNextInventory = true;
	/// <summary>
	/// Raised when a gate counts as cleared and consumed once by the NewChapter state, which clears
	/// it after showing the panel.
	/// </summary>
	private bool m_bGateCleared;
	/// <summary>
	/// True from the start of ScrollToMyItem until the spring has been started at the end of that
	/// frame; it holds back the OpenWait countdown.
	/// </summary>
	private bool m_bScrolling = false;

	/// <summary>
	/// Makes MakeUserRank build the friend icons at most once per instance, counted from the first
	/// call that finds data.
	/// </summary>
	private bool m_bUserRankLoaded = false;
	/// <summary>
	/// Raw rank text given to FacebookUserStages: comma-separated entries, each with three
	/// slash-separated fields, the first of which is compared with the player's own Facebook id.
	/// </summary>
	private string m_strUserData = string.Empty;
	private List<FacebookUserRank> m_ranks = new List<FacebookUserRank>();

	//Facebook
	private bool m_bFacebookButtonOn = false;
	private UIButton m_LobbyBtnFacebookLogin;
	private UIButton m_LobbyBtnFacebookLogout;
	private UIButton m_LobbyBtnFacebookPost;
	private UIButton m_LobbyBtnFacebookCapture;
	private UIButton m_LobbyBtnFacebookBrag;
	private UIButton m_LobbyBtnFacebookFriend;
	private UIButton m_LobbyBtnFacebookInvite;
	private UIButton m_LobbyBtnFacebookInviteSuggest;
	private UIButton m_LobbyBtnFacebookFriend2;
	private UIButton m_LobbyBtnFacebookReadScore;
	private UIButton m_LobbyBtnFacebookWriteScore;


	/// <summary>
	/// Name of the first friend icon object created, stored so later friends on the same stage can
	/// find that container by name.
	/// </summary>
	private string m_strFriendsPrefabName = string.Empty;
	/// <summary>
	/// Slot names inside a friend container; the slot index equals the number of friends already
	/// shown there, so a stage holds at most three.
	/// </summary>
	private static readonly string[] FriendsIconSubs = {"frame0","frame1","frame2"};

//----------------------------------------------------- Facebook

	private void Awake()
	{
		SetPanelType(PanelType.Lobby);

		UIButton btn;
		btn = GameObject.Find("LobbyBtnExit").GetComponent<UIButton>();
		EventDelegate.Add(btn.onClick, new EventDelegate.Callback(OnClickedExit) );

		m_BtnOption = GameObject.Find("LobbyBtnOption").GetComponent<UIButton>();
		EventDelegate.Add(m_BtnOption.onClick, new EventDelegate.Callback(OnClickedBtnOption) );

		m_LobbyBtnStingPlus = GameObject.Find("LobbyBtnStingPlus").GetComponent<UIButton>();
		EventDelegate.Add(m_LobbyBtnStingPlus.onClick, new EventDelegate.Callback(OnClickedStingPlus) );

		m_LobbyBtnGoldPlus = GameObject.Find("LobbyBtnGoldPlus").GetComponent<UIButton>();
		EventDelegate.Add(m_LobbyBtnGoldPlus.onClick, new EventDelegate.Callback(OnClickedGoldPlus) );

		AwakeFacebookButtons();

		m_LobbyLifeLabel = GameObject.Find("LobbyLifeLabel").GetComponent<UILabel>();
		m_LobbyTimeLabel = GameObject.Find("LobbyTimeLabel").GetComponent<UILabel>();
		m_LobbyGoldLabel = GameObject.Find("LobbyGoldLabel").GetComponent<UILabel>();

		// Episode data must be loaded before MakeScrollList looks up maps by their "Episode-Stage"
		// names.
		MapDataManager.GetInstance().LoadEpisodeFile();

		m_objListContainer = GameObject.Find("EpisodeContainer");
		m_trListScrollView = m_objListContainer.transform.Find("EpisodeScrollView");
		m_ScrollViewPanel = m_trListScrollView.GetComponent<UIPanel>();
		m_ScrollView = m_trListScrollView.GetComponent<UIScrollView>();

		UIScrollBar scrollBar = m_objListContainer.transform.Find("EpisodeScrollBar").GetComponent<UIScrollBar>();
		// Moving the scroll bar turns off the episode rows that are out of view.
		EventDelegate.Add(scrollBar.onChange, onScrollBar_onChange);

		m_objEpisodeCurrentEffect = GameObject.Find("EpisodeCurrentEffect");
		m_objEpisodeOpenEffect = GameObject.Find("EpisodeOpenEffect");
		m_objEpisodeOpenEffect.SetActive(false);

		m_objEpisodeGateOpenEffect = GameObject.Find("EpisodeGateOpenEffect");
		m_objEpisodeGateOpenEffect.SetActive(false);

		m_objEpisodeMyIcon = GameObject.Find("EpisodeMyIcon");
		// Fixed hierarchy path: the texture is the first child, three levels down under the icon
		// object.
		m_EpisodeMyIconTexture = m_objEpisodeMyIcon.transform.GetChild(0).GetChild(0).GetChild(0).GetComponent<UITexture>();
		m_EpisodeMyIconTexture.gameObject.SetActive(false);

		m_objEpisodeCurrentGateEffect = GameObject.Find("EpisodeCurrentGateEffect");
		m_objEpisodeCurrentGateEffect.SetActive(false);

		m_LobbyEpisodeDot_on = GameObject.Find("LobbyEpisodeDot_on").GetComponent<UISprite>();
		m_LobbyEpisodeDot_on.gameObject.SetActive(false);

		m_LobbyGatePassedSprite = GameObject.Find("LobbyGatePassedSprite").GetComponent<UISprite>();
		m_LobbyGatePassedSprite.gameObject.SetActive(false);

		// Uses the panel's view size as set up in the scene at Awake time.
		MinToScroll = ConstantObj.Instance.m_LobbyEpisodeItemHeight/2 -  (int)m_trListScrollView.GetComponent<UIPanel>().GetViewSize().y / 2;

		// While m_LastMapIndex is still -1, every InitLoad call made here takes the branch that
		// uses the scanned stage itself; the saved last map is fetched only afterwards.
		MakeScrollList();

		MapDataManager.GetInstance().LoadFacebookPostCSV();

		if( PlayerData.GetInstance().m_LastMapIndex == -1 )
		{
			PlayerData.GetInstance().GetLastMap();
		}
		m_bInited = true;
	}

	void OnEnable()
	{
		// Labels are refreshed here only once Awake has finished and the game controller reports
		// it is ready; Update refreshes them every frame after that.
		if( m_bInited && GameController.GetInstance().IsInited() )
		{
			UpdateLifeTime();
		}
		// The Facebook test buttons are hidden each time the panel is shown.
		ShowFacebookTest(false);
		PanelManager.GetInstance().ShowStingUseEffect(false);

		StartCoroutine( ScrollToMyItem() );

		UpdateLogin();
		// Does nothing after its first successful run or while no rank data has arrived.
		MakeUserRank();

		// Restarts the auto-open chain from the daily bonus on every enable.
		m_NextOpen = OpenPanelType.DailyBonus;
	}

	void Update()
	{
		UpdateLifeTime();
		UpdateAutoOpen();
	}

	/// <summary>
	/// Copies the remaining refill time, the life count and the gold from PlayerData into the three
	/// labels.
	/// </summary>
	public void UpdateLifeTime()
	{
		m_LobbyTimeLabel.text = PlayerData.GetInstance().ComputeRemainedTime();
		m_LobbyLifeLabel.text = PlayerData.GetInstance().Lifes.ToString();
		m_LobbyGoldLabel.text = PlayerData.GetInstance().PlayerGold.ToString();
	}

	private void OnClickedBtnOption()
	{
		// ValidPanel comes from PanelBase; clicks are ignored when it reports false.
		if( !ValidPanel() )
		{
			return;
		}

		PanelManager.GetInstance().ShowHidePanel(PanelType.Option, true);
	}

	private void OnClickedStingPlus()
	{
		// The lives purchase panel opens only over the lobby or the inventory; clicks on any other
		// panel are ignored.
		switch(PanelManager.GetInstance().PanelCurrent)
		{
		case PanelType.Lobby:
		case PanelType.Inventory:
			PanelManager.GetInstance().ShowHidePanel(PanelType.AskLivesPurchase, true);
			break;
		}
	}

	private void OnClickedGoldPlus()
	{
		// Gold purchase can also be reached from the lives purchase and item purchase panels.
		switch(PanelManager.GetInstance().PanelCurrent)
		{
		case PanelType.Lobby:
		case PanelType.Inventory:
		case PanelType.AskLivesPurchase:
		case PanelType.ItemPurchase:
			PanelManager.GetInstance().ShowHidePanel(PanelType.GoldPurchase, true);
			break;
		}
	}

	/// <summary>
	/// Lets callers move the auto-open chain to another state; SetMapClear uses it to restart from
	/// FairyHelped after a gate is cleared.
	/// </summary>
	public void SetNextOpen( OpenPanelType _type )
	{
		m_NextOpen = _type;
	}

	private void UpdateAutoOpen()
	{
		// The chain pauses whenever another panel is on top. Each of the first four states opens
		// at most one panel and moves on, so a panel opened here stops the chain until it closes.
		if ( PanelManager.GetInstance().PanelCurrent != PanelType.Lobby )
		{
			return;
		}

		switch(m_NextOpen)
		{
		case OpenPanelType.DailyBonus:
			if( PlayerData.GetInstance().CheckStamp() )
			{
				PanelManager.GetInstance().ShowHidePanel(PanelType.DailyBonus, true);
			}
			m_NextOpen = OpenPanelType.FairyHelped;
			break;

		case OpenPanelType.FairyHelped:
			if ( PlayerData.GetInstance().m_strLatestStage == "G" && PlayerData.GetInstance().IsGateAutoOpenTimePassed() )
			{
				PanelManager.GetInstance().OnShowFairyHelpedPanel(true);
			}
			m_NextOpen = OpenPanelType.NewChapter;
			break;

		case OpenPanelType.NewChapter:
			if( m_bGateCleared )
			{
				PanelManager.GetInstance().ShowHidePanel(PanelType.NewChapter, true);
				m_bGateCleared = false;
			}
			m_NextOpen = OpenPanelType.PlayStore;
			break;

		case OpenPanelType.PlayStore:
			// The store prompt appears only if the player has not reviewed yet and the current map
			// index is at least 13.
			if( !PlayerData.GetInstance().PlayStore_Reviewed && MapDataManager.GetInstance().GetMapIndex() >= 13)
			{
				PanelManager.GetInstance().OnShowPlayStore( true, m_bPreIsGate );
			}
			m_NextOpen = OpenPanelType.CheckMove;
			break;

		// Only passes control to Moving on the next frame.
		case OpenPanelType.CheckMove:
			m_NextOpen = OpenPanelType.Moving;
			break;

		case OpenPanelType.Moving:
			// With no slide pending, the machine stays in Moving until a NewStage call to
			// SetCurrentMap sets the frame count.
			if ( m_moveFrameLeft > 0 )
			{
				// The step is the remaining distance divided by the remaining frames, so the icon
				// lands exactly on the stage on the last frame even if the list moves. Over 400
				// units with 40 frames left, it moves 10 units per frame.
				m_posPerFrame = (m_trCurrentMap.position - m_objEpisodeMyIcon.transform.position) / (float)m_moveFrameLeft;
				m_objEpisodeMyIcon.transform.position += m_posPerFrame;

				if (--m_moveFrameLeft <= 0)
				{
					// After arrival the icon and marker become children of the stage, so they
					// scroll with it.
					m_objEpisodeMyIcon.transform.parent = m_objEpisodeCurrentEffect.transform.parent = m_trCurrentMap;
					m_objEpisodeMyIcon.transform.localPosition = m_objEpisodeCurrentEffect.transform.localPosition = Vector3.zero;

					m_OpenFrameLeft = 40;
					if( !m_bNextIsGate )
					{
						m_objEpisodeOpenEffect.SetActive(true);
					}

					// The scroll view was turned off by SetCurrentMap for the slide; it is turned
					// back on before scrolling to the new stage.
					m_ScrollView.enabled = true;
					StartCoroutine(ScrollToMyItem());
					m_NextOpen = OpenPanelType.OpenWait;
				}
			}
			break;

		case OpenPanelType.OpenWait:
			// With a wait still pending, the countdown runs only while no scroll is starting; with
			// none pending, OpenNext runs at once.
			if ( m_OpenFrameLeft > 0 )
			{
				if( !m_bScrolling )
				{
					if (--m_OpenFrameLeft <= 0)
					{
						m_objEpisodeGateOpenEffect.SetActive(false);
						m_objEpisodeOpenEffect.SetActive(false);
						OpenNext();
					}
				}
			}
			else
			{
				OpenNext();
			}
			break;

		case OpenPanelType.GateOpen:
		case OpenPanelType.Inventory:
			m_NextOpen = OpenPanelType.None;
			break;
		}
	}


	/// <summary>
	/// Opens the gate panel when the loaded stage is "G" and the inventory otherwise, but only
	/// after a NewStage or click load; in every case the chain ends at None.
	/// </summary>
	public void OpenNext()
	{
		if ( m_bOpenNextInventory && m_bInitedLoadEnd )
		{
			bool bGate = ( MapDataManager.GetInstance().m_strStage == "G" );
			PanelManager.GetInstance().ShowHidePanel( (bGate ? PanelType.GateOpen : PanelType.Inventory), true);
			m_NextOpen = OpenPanelType.None;
		}
		else
		{
			m_NextOpen = OpenPanelType.None;
		}
	}

	/// <summary>
	/// Stacks the episode rows at i times the item height, so row 3 sits at three item heights. It
	/// adds the stage click handler to every button and enables each stage from map data. Each
	/// stage that has no previous map, or whose previous map is cleared, is passed to
	/// SetCurrentMap, so the last such stage in child order ends up as m_trCurrentMap.
	/// </summary>
	private void MakeScrollList()
	{
		for( int i = 0; i < m_trListScrollView.childCount; ++i )
		{
			Transform trEpisode = m_trListScrollView.GetChild(i);
			trEpisode.localPosition = new Vector3(0, i * ConstantObj.Instance.m_LobbyEpisodeItemHeight, 0);
			
			for( int j = 0; j < trEpisode.childCount; ++j )
			{
				Transform trMap = trEpisode.GetChild(j);
				UIButton btnMap = trMap.GetComponent<UIButton>();
				if ( btnMap != null )
				{
					// The handler is added before the map lookup, so a button with no map data
					// still reacts to clicks.
					EventDelegate.Add(btnMap.onClick, OnClickedStage);
					
					{
						string strMapName = trEpisode.name + "-" + trMap.name;
						NodeEpisodeMap tmpMap = MapDataManager.GetInstance().GetMap( strMapName );
						if ( tmpMap == null )
						{
							continue;
						}

						// A first stage with no previous map is always enabled, unless it is a
						// cleared gate.
						if ( string.IsNullOrEmpty(tmpMap.Prev1) )
						{
							SetCurrentMap(trMap, CurrentMapExecution.InitLoad);
							// A cleared gate is shown with the passed sprite and can no longer be
							// pressed.
							if(  trMap.name == "G" && ( tmpMap.Cleared == true ) )
							{
								btnMap.isEnabled = false;
								btnMap.normalSprite = m_LobbyGatePassedSprite.spriteName ;
							}
							else
							{
								btnMap.isEnabled = true;
							}
						}
						else
						{
							NodeEpisodeMap prev = MapDataManager.GetInstance().GetMap(tmpMap.Prev1);
							if ( prev.Cleared == true )
							{
								SetCurrentMap(trMap, CurrentMapExecution.InitLoad);
							}

							// A stage whose previous map is not cleared is enabled only when the
							// global all-stages flag is set.
							bool bEnable = ConstantObj.Instance.m_AllStageEnable;
							if( prev.Cleared == true )
							{
								bEnable = true;
							}
							if( trMap.name == "G" && tmpMap.Cleared )
							{
								btnMap.isEnabled = false;
								btnMap.normalSprite = m_LobbyGatePassedSprite.spriteName;
							}
							else
							{
								btnMap.isEnabled = bEnable;
							}
						}
					}
				}//if( btnMap != null )
			}//for j
		}
		MakeUserRank();
	}

	/// <summary>
	/// Resolves an "Episode-Stage" name and enables that button; a name that does not resolve, or a
	/// stage with no button, is left alone.
	/// </summary>
	private void EnableMap( string _strMap )
	{
		Transform trMap = MapNameToTransform(_strMap);
		if ( trMap != null )
		{
			UIButton btnMap = trMap.GetComponent<UIButton>();
			if ( btnMap != null )
			{
				btnMap.isEnabled = true;
			}
		}
	}

	private void onScrollBar_onChange()
	{
		// fPosY is the centre of the visible area in scroll-view space. Rows stay active only
		// within one view height plus half an item on either side. With centre 1000, view 800 and
		// item 200, rows with y strictly between 100 and 1900 stay on.
		float fPosY = m_ScrollViewPanel.clipOffset.y + m_ScrollViewPanel.baseClipRegion.y;

		float CheckOverY = fPosY + m_ScrollViewPanel.GetViewSize().y +  ConstantObj.Instance.m_LobbyEpisodeItemHeight/2;
		float CheckUnderY = fPosY - m_ScrollViewPanel.GetViewSize().y  - ConstantObj.Instance.m_LobbyEpisodeItemHeight/2;

		for(int i=0; i<m_trListScrollView.childCount; ++i)
		{
			Transform trEpisode = m_trListScrollView.GetChild(i);

			// Episode names that sort at or before the latest episode lose their locked overlay;
			// nothing here turns it back on.
			if( string.Compare(trEpisode.name, PlayerData.GetInstance().m_strLatestEpisode) <= 0)
			{
				if( trEpisode.Find("UnopenSprite") != null )
				{	
					trEpisode.Find("UnopenSprite").gameObject.SetActive(false);
				}
			}

			if( trEpisode.localPosition.y < CheckOverY && trEpisode.localPosition.y > CheckUnderY)
			{
				trEpisode.gameObject.SetActive(true);
				continue;
			}

			trEpisode.gameObject.SetActive(false);
		}	
		MakeUserRank();
	}

	/// <summary>
	/// Waits until the end of the frame so that layout and reparenting have settled before
	/// measuring.
	/// </summary>
	private IEnumerator ScrollToMyItem()
	{
		m_bScrolling = true;

		yield return new WaitForEndOfFrame();

		if (m_trCurrentMap != null )
		{
			// The scroll view's position, expressed in the marker's local space, is the offset
			// that brings the marker to the panel's origin. Only y is kept, and it is capped at
			// MinToScroll so the list does not scroll past its start.
			Vector3 offset = m_objEpisodeCurrentEffect.transform.InverseTransformPoint(m_trListScrollView.position);
			offset.x = 0f;
			offset.z = 0f;
			
			if (offset.y > MinToScroll)
			offset.y = MinToScroll;
			
			SpringPanel.Begin(m_trListScrollView.gameObject, offset, 6f);
		}

		// The flag drops as soon as the spring has been started, not when the spring motion ends.
		m_bScrolling = false;

		yield return null;
	}

	private void OnClickedStage()
	{
		// Clicks are ignored during the icon slide and the following wait, so the current stage
		// cannot change mid-animation.
		if( !ValidPanel() || m_moveFrameLeft > 0 || m_OpenFrameLeft > 0 )
		{
			return;
		}

		Transform trStage = UIButton.current.transform;
		// For a gate, only an uncleared one becomes current and opens the gate panel; a click on a
		// cleared gate just hides the marker and plays the sound.
		if ( trStage.name == "G" )
		{
			m_objEpisodeCurrentEffect.gameObject.SetActive(false);
			SoundManager.GetInstance().PlaySound(true, SoundType.Sounds_UI_Basic);			

			string strMapName = trStage.parent.name + "-" + trStage.name;
			NodeEpisodeMap nodeMap = MapDataManager.GetInstance().GetMap(strMapName);
			if( nodeMap.Cleared == false )
			{
				SetCurrentMap(trStage, CurrentMapExecution.StageClicked);
				PanelManager.GetInstance().ShowHidePanel(PanelType.GateOpen, true);
			}
		}
		else
		{
			m_objEpisodeCurrentEffect.gameObject.SetActive(true);
			// A StageClicked call takes the default branch of SetCurrentMap: it snaps the icon to
			// the stage and allows OpenNext to open panels later.
			SetCurrentMap(trStage, CurrentMapExecution.StageClicked);

			SoundManager.GetInstance().PlaySound(true, SoundType.Sounds_UI_Basic);

			// In edit mode a click only selects the stage and opens no inventory.
			if (!ConstantObj.Instance.m_bEditMode)
			{
				PanelManager.GetInstance().ShowHidePanel(PanelType.Inventory, true);
			}
		}
	}

	//GateOpen
	public void SetMapClear(bool bGate = false, bool _bGateCleared = false)
	{
		// A gate counts as cleared when the caller says so, which also records the clear in
		// PlayerData, or when NextStateOnStageCleared returns true with the gate state at
		// Lock2_Clear. Only then is the processing gate cleared and the chain restarted at
		// FairyHelped, so NewChapter will show. The non-gate path clears the map file that was
		// last loaded.
		if ( bGate )
		{
			if ( _bGateCleared )
			{
				m_bGateCleared = true;
				PlayerData.GetInstance().SetGateClear();
			}
			else if(	PlayerData.GetInstance().NextStateOnStageCleared() 
				&&		PlayerData.GetInstance().m_GateState == PlayerData.GateOpenState.Lock2_Clear)
			{
				m_bGateCleared = true;
			}


			if( m_bGateCleared == true )
			{
				SetNextOpen( OpenPanelType.FairyHelped );
				StageClear( PlayerData.GetInstance().m_strProcessingGate );
				m_bGateCleared = true;
			}
		}
		else
		{
			StageClear( MapDataManager.GetInstance().m_strMapFile );
		}
	}

	private void StageClear(string strMap)
	{
		// Order matters: the next stage's button is enabled and the clear is recorded before
		// SetCurrentMap moves the current stage to Next1 and loads it.
		NodeEpisodeMap tmpMap = MapDataManager.GetInstance().GetMap(strMap);
		if( tmpMap == null )
		{
			Debug.LogError("MapNode not found : " + strMap);
		}

		Transform trMap = MapNameToTransform(tmpMap.Name);
		bool bGate = (trMap.name == "G");

		EnableMap(tmpMap.Next1);

		// A cleared gate gets the gate-open effect at its position and becomes a disabled button
		// with the passed sprite.
		if ( bGate )
		{
			m_objEpisodeGateOpenEffect.transform.position = trMap.position;
			m_objEpisodeGateOpenEffect.SetActive(true);

			UIButton btn = trMap.GetComponent<UIButton>();
			btn.isEnabled = false;
			btn.normalSprite = m_LobbyGatePassedSprite.spriteName;
		}
		else
		{
			m_objEpisodeGateOpenEffect.SetActive(false);
		}

		MapDataManager.GetInstance().SetStageCleared(tmpMap);
		
		// If Next1 does not resolve, the current stage stays unchanged; GoToStage relies on this
		// to stop its loop.
		Transform trMapNext = MapNameToTransform(tmpMap.Next1);
		if ( trMapNext == null )
		{
			Debug.Log("Map[" + tmpMap.Name + "] Next 1 Not found : " + tmpMap.Next1);
		}
		else
		{
			SetCurrentMap(trMapNext, CurrentMapExecution.NewStage, bGate);
		}
	}

	/// <summary>
	/// The layer is copied so the icon and marker are drawn with the stage. They are then
	/// reparented with a zero local position so they sit on it. A gate shows the gate marker in
	/// place of the normal one.
	/// </summary>
	private void SetIconParent(Transform _trMap, bool _bGate)
	{
		m_objEpisodeMyIcon.layer = m_objEpisodeCurrentEffect.layer = _trMap.gameObject.layer;

		m_objEpisodeMyIcon.transform.parent =	m_objEpisodeCurrentEffect.transform.parent = _trMap;
		m_objEpisodeMyIcon.transform.localPosition = m_objEpisodeCurrentEffect.transform.localPosition = Vector3.zero;

		if ( _bGate )
		{
			m_objEpisodeCurrentGateEffect.SetActive(true);
			m_objEpisodeCurrentGateEffect.transform.parent = _trMap;
			m_objEpisodeCurrentGateEffect.transform.localPosition = Vector3.zero;
			
			m_objEpisodeOpenEffect.SetActive(false);
			m_objEpisodeCurrentEffect.gameObject.SetActive(false);
		}
		else
		{
			m_objEpisodeCurrentGateEffect.SetActive(false);
			m_objEpisodeOpenEffect.SetActive(false);
			m_objEpisodeCurrentEffect.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// InitLoad comes from MakeScrollList, StageClicked from stage clicks through the default
	/// branch, and NewStage from StageClear.
	/// </summary>
	enum CurrentMapExecution
	{
		InitLoad,
		StageClicked,
		NewStage,
	}
	private void SetCurrentMap(Transform _trMap, CurrentMapExecution _execute, bool _bOldIsGate = false )
	{
		// m_trCurrentMap is set before any branch, so even an InitLoad call that returns early
		// leaves it pointing at this stage.
		m_trCurrentMap = _trMap;

		string strMap = m_trCurrentMap.parent.name +"-" + _trMap.name;
		if( m_objEpisodeMyIcon && m_objEpisodeCurrentEffect )
		{

			switch( _execute )
			{
			case CurrentMapExecution.NewStage:					//ClearStage
				{
					m_bInitedLoadEnd = true;
					m_ScrollView.enabled = false;
					m_bPreIsGate = _bOldIsGate;

					// The icon is not reparented here; the Moving state slides it over these 40
					// frames and attaches it when it arrives.
					m_moveFrameLeft = 40;
					m_posPerFrame = (m_trCurrentMap.position - m_objEpisodeMyIcon.transform.position) / (float)m_moveFrameLeft;

					m_bOpenNextInventory = true;
					m_bNextIsGate = (_trMap.name == "G");

					m_objEpisodeOpenEffect.transform.position = m_trCurrentMap.position;
					
					if ( m_bNextIsGate )
					{
						m_objEpisodeCurrentGateEffect.SetActive(true);
						m_objEpisodeCurrentGateEffect.transform.parent = _trMap;
						m_objEpisodeCurrentGateEffect.transform.localPosition = Vector3.zero;
						
						m_objEpisodeOpenEffect.SetActive(false);
						m_objEpisodeCurrentEffect.gameObject.SetActive(false);
					}
					else
					{
						m_objEpisodeCurrentGateEffect.SetActive(false);
						m_objEpisodeOpenEffect.SetActive(false);
						m_objEpisodeCurrentEffect.gameObject.SetActive(true);
					}

					// Loads the new stage and saves it as the player's current map in one step.
					MapDataManager.GetInstance().LoadStageMap(strMap, m_trCurrentMap.parent.name, _trMap.name);
					PlayerData.GetInstance().SaveCurrentMap(strMap, m_trCurrentMap.parent.name, _trMap.name);	

					// Speed Up
					if ( m_NextOpen == OpenPanelType.None)
					{
						m_NextOpen = OpenPanelType.Moving;
					}
					// Speed Up
					
					
				}
				break;
			case CurrentMapExecution.InitLoad:
				// With no saved last map, the scanned stage becomes the loaded map file.
				if (PlayerData.GetInstance().m_LastMapIndex < 0)
				{
					MapDataManager.GetInstance().m_strMapFile = strMap;
					SetIconParent(_trMap, _trMap.name == "G");
					MapDataManager.GetInstance().LoadStageMap(strMap, m_trCurrentMap.parent.name, _trMap.name);
				}
				else if( ((MapDataManager.GetInstance().GetMapIndex(strMap) <= PlayerData.GetInstance().m_LastMapIndex) ) )
				{
					// For a stage at or below the saved last index, the icon goes to the saved
					// latest map, while m_trCurrentMap stays the scanned stage.
					MapDataManager.GetInstance().m_strMapFile = PlayerData.GetInstance().m_strLatestMap ;

					Transform trCurrentMapFromMemory = MapNameToTransform(PlayerData.GetInstance().m_strLatestMap);

					SetIconParent( trCurrentMapFromMemory, trCurrentMapFromMemory.name == "G" );
					
					MapDataManager.GetInstance().LoadStageMap(PlayerData.GetInstance().m_strLatestMap, m_trCurrentMap.parent.name, _trMap.name);
				}
				else
				{
					// Stages beyond the saved index return without starting a scroll.
					return;
				}
				break;
			default:
				m_bInitedLoadEnd = true;
				SetIconParent(_trMap, _trMap.name == "G" );
				MapDataManager.GetInstance().LoadStageMap(strMap, m_trCurrentMap.parent.name, _trMap.name);
				break;
			}
		}

		StartCoroutine( ScrollToMyItem() );
	}

	/// <summary>
	/// Expects exactly one dash: "3-G" finds the episode child "3" and then its stage child "G";
	/// any other dash count, or an empty name, gives null.
	/// </summary>
	private Transform MapNameToTransform( string _MapName )
	{
		if( !string.IsNullOrEmpty(_MapName) )
		{
			string[] split = _MapName.Split('-');
			if ( split.Length == 2 )
			{
				return m_trListScrollView.FindChild(split[0]).FindChild(split[1]);
			}
		}
		return null;
	}

	/// <summary>
	/// Returns the first stage with that name in episode order, whatever its episode, so a name
	/// repeated across episodes resolves to the earliest one.
	/// </summary>
	private Transform StageToTransform( string _StageName)
	{
		if( string.IsNullOrEmpty(_StageName) )
		{
			return null;
		}

		for(int i = 0; i < m_trListScrollView.childCount; ++ i)
		{
			Transform trEpisode = m_trListScrollView.GetChild(i);
			for(int j = 0; j < trEpisode.childCount; ++ j)
			{
				Transform trMap = trEpisode.GetChild(j);
				if( trMap.name == _StageName )
				{
					return trMap;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Advances by clearing the current stage through the non-gate path of SetMapClear, one stage
	/// at a time. It stops on reaching the target or when a clear leaves the current stage
	/// unchanged.
	/// </summary>
	private void GoToStage( string _StageName )
	{
		Transform trMap = StageToTransform(_StageName);
		if( trMap == null )
		{
			return;
		}
		// 같은 이름의 스테이지가 지난 에피소드에 있으면 앞으로 가지 않는다
		if( MapDataManager.GetInstance().GetMapIndex(trMap.parent.name + "-" + trMap.name) < MapDataManager.GetInstance().GetMapIndex() )
		{
			return;
		}
		while(m_trCurrentMap != trMap)
		 {
			Transform trCleared = m_trCurrentMap;
			SetMapClear();
			if( m_trCurrentMap == trCleared )
			{
				break;
			}
		}
	}

	/// <summary>
	/// Only stores the text; an empty string keeps the previous data. Icons are built later by
	/// MakeUserRank, which is called from OnEnable, MakeScrollList and scrolling.
	/// </summary>
	public void FacebookUserStages( string _strData )
	{
		if ( string.IsNullOrEmpty(_strData) )
		{
			return;
		}

		m_strUserData = _strData;
	}

	private void MakeUserRank()
	{
		if ( m_bUserRankLoaded || string.IsNullOrEmpty(m_strUserData))
		{
			return;
		}

		m_bUserRankLoaded = true;
		m_ranks.Clear();
		// Empty entries between commas are dropped; entries without exactly three slash fields are
		// logged and skipped.
		string[] split = m_strUserData.Split(",".ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries );
		foreach( string str in split )
		{
			string[] strSplit = str.Split("/".ToCharArray());

			if ( strSplit.Length != 3 )
			{
				DeviceManager.GetInstance().Log("MakeUserRank() strData.Length = " + strSplit.Length);
				continue;
			}
			if( strSplit[0] == FacebookManager.GetInstance().MyFacebookId )
			{
				FacebookUserRank myInfo = new FacebookUserRank(strSplit);
				DeviceManager.GetInstance().Log("Stage from facebook = " + myInfo.Stage);
				string strLocal = DeviceManager.GetInstance().stageToIndexString();
				DeviceManager.GetInstance().Log("Stage from memory = " + strLocal);
				// For the player's own entry, a remote stage that sorts after the local stage
				// string moves the local progress forward to it.
				if ( !string.IsNullOrEmpty(strLocal) && System.String.Compare( myInfo.Stage, strLocal) > 0 )
				{
					DeviceManager.GetInstance().Log("GoToStage() : " + myInfo.Stage);
					GoToStage(myInfo.Stage);
				}
			}
			else
			{
				FacebookUserRank rank = new FacebookUserRank(strSplit);
				
				Transform trMap = StageToTransform(rank.Stage);
				if( trMap == null )
				{
					continue;
				}
				
				DeviceManager.GetInstance().Log( "rank.Name = " + rank.Name + " / rank.Stage = " + rank.Stage + " / trMap.name = " + trMap.name );
				
				int iMapFriendsCount = 0;
				Transform trFriendsContainer = null;
				if ( !string.IsNullOrEmpty(m_strFriendsPrefabName) )
				{
					DeviceManager.GetInstance().Log( "trMap.childCount = "+trMap.childCount);
					for ( int i = 0; i < trMap.childCount; ++ i )
					{
						Transform trMapChild = trMap.GetChild(i);
						if ( trMapChild.name == m_strFriendsPrefabName )
						{
							DeviceManager.GetInstance().Log( "trMapChild["+i+"] found = " + trMapChild.name );
						}
						else
						{
							DeviceManager.GetInstance().Log( "trMapChild["+i+"] = " + trMapChild.name );
						}
					}
					
					trFriendsContainer = trMap.FindChild(m_strFriendsPrefabName);
					if ( trFriendsContainer )
					{
						// The friend count is read from the highest active slot: slot 2 active
						// means 3, slot 1 active means 2, otherwise 1. A missing container means
						// 0.
						if( trFriendsContainer.FindChild( FriendsIconSubs[2] ).gameObject.activeSelf == true )
						{
							iMapFriendsCount = 3;
						}
						else if( trFriendsContainer.FindChild( FriendsIconSubs[1] ).gameObject.activeSelf == true )
						{
							iMapFriendsCount = 2;
						}
						else
						{
							iMapFriendsCount = 1;
						}
					}
					DeviceManager.GetInstance().Log( "iMapFriendsCount = " + iMapFriendsCount );
				}
				
				// A stage shows at most three friends; further friends on it are skipped.
				if( iMapFriendsCount == 3 )
				{
					DeviceManager.GetInstance().Log( "Icon Full - skip friend : " + rank.Name );
					continue;
				}

				Transform trIcon = null;

				// The first friend on a stage creates the icon prefab under it, and its name is
				// kept so later friends find that container.
				if( iMapFriendsCount == 0 )
				{
					GameObject newFriendMapIcon = NGUITools.AddChild(trMap.gameObject,ConstantObj.Instance.m_pfLobbyUserIcon);
					if( string.IsNullOrEmpty(m_strFriendsPrefabName) )
					{
						m_strFriendsPrefabName = newFriendMapIcon.name;
					}
					trIcon = newFriendMapIcon.transform.FindChild(FriendsIconSubs[0]).GetChild(0).GetChild(0);
				}
				else
				{
					// The slot index equals the current count, so with one friend shown, the
					// second slot is activated for the next.
					Transform trIconContainer = trFriendsContainer.FindChild(FriendsIconSubs[iMapFriendsCount]);
					trIconContainer.gameObject.SetActive(true);
					DeviceManager.GetInstance().Log( "icon Find activated" );
					
					trIcon = trIconContainer.GetChild(0).GetChild(0);
					DeviceManager.GetInstance().Log( "icon Find child : " + trIcon.name );
				}

				if ( trIcon != null )
				{
					DeviceManager.GetInstance().Log( "trIcon find : call DownIconPic");
					// The rank keeps the icon object so DownIconPic can place the picture on it
					// after the download.
					rank.Icon = trIcon.gameObject;
					m_ranks.Add(rank);

					StartCoroutine( DownIconPic(rank) );
				}
				else
				{
					DeviceManager.GetInstance().Log( "trIcon find fail" );
				}
			}
		}
	}

	public IEnumerator DownIconPic(FacebookUserRank _rank)
	{
		// The coroutine resumes when the request finishes; a failed request only logs the URL and
		// leaves the icon unchanged.
		WWW www = new WWW( _rank.PicUrl );
		yield return www;
		
		if( www.error != null )
		{
			DeviceManager.GetInstance().Log("Picture error : " + _rank.PicUrl );
		}
		else
		{
			_rank.PicTex = new Texture2D(64, 64, TextureFormat.DXT1, false);
			// LoadImageIntoTexture replaces the placeholder 64x64 size with the size of the
			// downloaded image.
			www.LoadImageIntoTexture(_rank.PicTex);		
			_rank.Icon.GetComponent<UITexture>().mainTexture = _rank.PicTex;

			DeviceManager.GetInstance().Log("Picture ok : " + _rank.PicUrl );
		}

		yield return null;
	}
	
	/// <summary>
	/// Depth-first: checks the node itself, then each child subtree in order, and returns the first
	/// match or null.
	/// </summary>
	public Transform SearchTransformHierarchy(Transform current, string name)
	{
	    if (current.name ==name)
	        return current;
	
	    for (int i=0; i < current.childCount; i++) 
	    {
	        Transform found = SearchTransformHierarchy(current.GetChild(i), name);
	        if(found != null)
	            return found;
	    }
	
	    return null;
	}
	#region FACEBOOK

	/// <summary>
	/// The test toggle starts hidden; both invite buttons call the same no-suggestion invite.
	/// </summary>
	private void AwakeFacebookButtons()
	{
		UIButton btn;
		
		btn = GameObject.Find("LobbyFBinvite").GetComponent<UIButton>();
		EventDelegate.Add(btn.onClick, new EventDelegate.Callback(OnClickedFacebookInviteNoSuggest) );

		btn = GameObject.Find("LobbyBtnFacebookTest").GetComponent<UIButton>();
		EventDelegate.Add(btn.onClick, new EventDelegate.Callback(OnClickFacebookTest));
		btn.gameObject.SetActive(false);
		
		m_LobbyBtnFacebookLogin = GameObject.Find("LobbyBtnFacebookLogin").GetComponent<UIButton>();
		EventDelegate.Add(m_LobbyBtnFacebookLogin.onClick, new EventDelegate.Callback(OnClickedFacebookLogin) );
		
		m_LobbyBtnFacebookLogout = GameObject.Find("LobbyBtnFacebookLogout").GetComponent<UIButton>();
		EventDelegate.Add(m_LobbyBtnFacebookLogout.onClick, new EventDelegate.Callback(OnClickedFacebookLogout) );
		
		m_LobbyBtnFacebookPost = GameObject.Find("LobbyBtnFacebookPost").GetComponent<UIButton>();
		EventDelegate.Add(m_LobbyBtnFacebookPost.onClick, new EventDelegate.Callback(OnClickedFacebookPostToMeWall) );
		
		m_LobbyBtnFacebookCapture = GameObject.Find("LobbyBtnFacebookCapture").GetComponent<UIButton>();
		EventDelegate.Add(m_LobbyBtnFacebookCapture.onClick, new EventDelegate.Callback(OnClickedFacebookScreenshot) );
		
		m_LobbyBtnFacebookBrag = GameObject.Find("LobbyBtnFacebookBrag").GetComponent<UIButton>();
		EventDelegate.Add(m_LobbyBtnFacebookBrag.onClick, new EventDelegate.Callback(OnClickedFacebookRequestBrag) );
		
		m_LobbyBtnFacebookFriend = GameObject.Find("LobbyBtnFacebookFriend").GetComponent<UIButton>();
		EventDelegate.Add(m_LobbyBtnFacebookFriend.onClick, new EventDelegate.Callback(OnClickedFacebookRequestFriends) );
		
		m_LobbyBtnFacebookInvite = GameObject.Find("LobbyBtnFacebookInvite").GetComponent<UIButton>();
		EventDelegate.Add(m_LobbyBtnFacebookInvite.onClick, new EventDelegate.Callback(OnClickedFacebookInviteNoSuggest) );
		
		m_LobbyBtnFacebookInviteSuggest = GameObject.Find("LobbyBtnFacebookInviteSuggest").GetComponent<UIButton>();
		EventDelegate.Add(m_LobbyBtnFacebookInviteSuggest.onClick, new EventDelegate.Callback(OnClickedFacebookInviteSuggested) );
		
		m_LobbyBtnFacebookFriend2 = GameObject.Find("LobbyBtnFacebookFriend2").GetComponent<UIButton>();
		EventDelegate.Add(m_LobbyBtnFacebookFriend2.onClick, new EventDelegate.Callback(OnClickedFacebookRequestFriends2) );
		
		m_LobbyBtnFacebookReadScore = GameObject.Find("LobbyBtnFacebookReadScore").GetComponent<UIButton>();
		EventDelegate.Add(m_LobbyBtnFacebookReadScore.onClick, new EventDelegate.Callback(OnClickedFacebookReadScore) );
		
		m_LobbyBtnFacebookWriteScore = GameObject.Find("LobbyBtnFacebookWriteScore").GetComponent<UIButton>();
		EventDelegate.Add(m_LobbyBtnFacebookWriteScore.onClick, new EventDelegate.Callback(OnClickedFacebookWriteScore) );
	}

	private void OnClickFacebookTest()
	{
		ShowFacebookTest(!m_bFacebookButtonOn);
	}
	
	/// <summary>
	/// Keeps the flag in step with the button visibility, so the next toggle flips the real state.
	/// </summary>
	private void ShowFacebookTest(bool _bShow)
	{
		m_bFacebookButtonOn = _bShow;
		ShowFacebookButtons(m_bFacebookButtonOn);
	}
	
	private void ShowFacebookButtons(bool _bShow)
	{
		m_LobbyBtnFacebookLogin.gameObject.SetActive(_bShow);
		m_LobbyBtnFacebookLogout.gameObject.SetActive(_bShow);
		m_LobbyBtnFacebookPost.gameObject.SetActive(_bShow);
		m_LobbyBtnFacebookCapture.gameObject.SetActive(_bShow);
		m_LobbyBtnFacebookBrag.gameObject.SetActive(_bShow);
		m_LobbyBtnFacebookFriend.gameObject.SetActive(_bShow);
		m_LobbyBtnFacebookInvite.gameObject.SetActive(_bShow);
		m_LobbyBtnFacebookInviteSuggest.gameObject.SetActive(_bShow);
		m_LobbyBtnFacebookFriend2.gameObject.SetActive(_bShow);
		m_LobbyBtnFacebookReadScore.gameObject.SetActive(_bShow);
		m_LobbyBtnFacebookWriteScore.gameObject.SetActive(_bShow);
	}
	
	private void OnClickedFacebookLogin()
	{
		FacebookManager.GetInstance().LoginFacebook();
	}

	/// <summary>
	/// Shows the player's Facebook picture once FacebookManager has one; nothing here hides it
	/// again.
	/// </summary>
	public void UpdateLogin()
	{
		if( FacebookManager.GetInstance().MyPicTex != null)
		{
			m_EpisodeMyIconTexture.mainTexture = FacebookManager.GetInstance().MyPicTex;
			m_EpisodeMyIconTexture.gameObject.SetActive(true);
		}
	}
	
	private void OnClickedFacebookLogout()
	{
		FacebookManager.GetInstance().LogoutFacebook();
	}
	
	private void OnClickedFacebookPostToMeWall()
	{
		FacebookManager.GetInstance().PostToMeWall("facebook post test");
	}
	
	private void OnClickedFacebookScreenshot()
	{
		FileManager.GetInstance().ScreenShot(Application.persistentDataPath, "screenshot");
		StartCoroutine( CaptureAndFeed() );
	}
	
	/// <summary>
	/// Polls every 0.1 seconds until the capture is finished, then posts the saved file.
	/// </summary>
	private IEnumerator CaptureAndFeed()
	{
		while(FileManager.GetInstance().NeedCapture == true)
		{
			yield return new WaitForSeconds(0.1f);
		}
		FacebookManager.GetInstance().PostImage(FileManager.GetInstance().strFileName);

		yield return null;
	}

	private void OnClickedFacebookRequestBrag()
	{
		FacebookManager.GetInstance().RequestBrag(FacebookManager.GetInstance().MyFacebookName, "Unity3D Facebook Android", "Request Brag!!", "http://services.example/facebook/fb_192.png");
	}
	
	private void OnClickedFacebookRequestFriends()
	{
		FacebookManager.GetInstance().RequestFriends();
	}
	
	private void OnClickedFacebookInviteNoSuggest()
	{
		// Without an open session this tap only starts the login, so the player has to tap again
		// to invite.
		if( FacebookManager.GetInstance().SessionOpened == false)
		{
			FacebookManager.GetInstance().LoginFacebook();
			return;
		}
		FacebookManager.GetInstance().InviteFriends("Facebook Android Invite Friend test", false);
	}
	
	/// <summary>
	/// Unlike the no-suggestion invite, this path does not check the session first.
	/// </summary>
	private void OnClickedFacebookInviteSuggested()
	{
		FacebookManager.GetInstance().InviteFriends("Facebook Android Invite Friend test", true);
	}
	
	private void OnClickedFacebookRequestFriends2()
	{
		FacebookManager.GetInstance().RequestFriends2();
	}

	private void OnClickedFacebookReadScore()
	{
		FacebookManager.GetInstance().ReadAllScore();
	}

	private void OnClickedFacebookWriteScore()
	{
		DeviceManager.GetInstance().WriteScoreToFacebook();
	}

	#endregion
}
