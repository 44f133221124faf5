/*
 * Runs the in-game HUD for a match-puzzle board. Awake finds the scene objects it needs by name,
 * caches them and wires button callbacks, and each OnEnable calls RestartGame to reset animations,
 * background, progress bars, mission display and tutorial for the current stage. Callers push
 * state in through the public setters for score, time, turns, mission counts, combo and game over,
 * and they query the IsEnd methods for animation completion. Item buttons send clicks to
 * GameController to use or buy an item, and m_bItemActivated blocks further item clicks until
 * ActivateItemUsing(false) clears it. The tutorial keeps a current stage root and a step index,
 * which IngTutorial, TutorialNext and ShowTutorialStep share.
 */
using UnityEngine;

public class GamePanel : PanelBase
{
	/// <summary>
	/// Cached instance, null until the first GetInstance call resolves it.
	/// </summary>
	static GamePanel _instance;
	/// <summary>
	/// Looks up an existing GamePanel in the scene first and creates a new GameObject with the
	/// component only when none is found.
	/// </summary>
	public static GamePanel GetInstance()
	{
		if (_instance == null)
		{
			_instance = (GamePanel)GameObject.FindObjectOfType(typeof(GamePanel));
			
			if (_instance == null)
			{
				GameObject go = new GameObject("GamePanel");
				// AddComponent runs Awake at once on an active object, so the name lookups in
				// Awake happen before the instance is returned.
				_instance = go.AddComponent<GamePanel>();
			}
			
		}
		return _instance;
	}

	/// <summary>
	/// Root for front-layer animations, found by name in Awake; only this class can set it.
	/// </summary>
	public GameObject GameFrontAniRoot
	{
		get;
		private set;
	}

	/// <summary>
	/// Board layer roots found by name in Awake; ClearBoardHierarchy empties them and the getters
	/// below expose them.
	/// </summary>
	private GameObject m_GamePanelTiles;
	private GameObject m_GamePanelTiles0;
	private GameObject m_GamePanelOutline;
	private GameObject m_GamePanelPortals;
	private GameObject m_GamePanelCells;
	private GameObject m_GamePanelTiles1;

	public GameObject GetPanelTiles()	{ return m_GamePanelTiles; }
	public GameObject GetPanelTiles0()  { return m_GamePanelTiles0; }
	public GameObject GetPanelOutline()	{ return m_GamePanelOutline; }
	public GameObject GetPanelPortals() { return m_GamePanelPortals; }
	public GameObject GetPanelCells()	{ return m_GamePanelCells; }
	public GameObject GetPanelTiles1()	{ return m_GamePanelTiles1; }

	UIButton m_GameBtnPause;

	Transform m_trGameStageBG;

	/// <summary>
	/// Order matters: the Awake helpers cache every reference RestartGame uses, and Unity runs
	/// Awake before OnEnable, which calls RestartGame.
	/// </summary>
	void Awake()
	{
		SetPanelType(PanelType.Game);

		GameFrontAniRoot	 = GameObject.Find("GameFrontAniRoot");

		m_GamePanelTiles	 = GameObject.Find("Tiles");
		m_GamePanelTiles0	 = GameObject.Find("Tiles0");
		m_GamePanelOutline	 = GameObject.Find("Outline");
		m_GamePanelPortals   = GameObject.Find("Portals");
		m_GamePanelCells	 = GameObject.Find("Cells");
		m_GamePanelTiles1	 = GameObject.Find("Tiles1");

		// The scene must contain GameBtnPause with a UIButton, because the GetComponent result is
		// used without a check.
		m_GameBtnPause		 = GameObject.Find("GameBtnPause").GetComponent<UIButton>();
		EventDelegate.Add(m_GameBtnPause.onClick,		OnClickedPause);

		AwakeAnimation();
		AwakeProgress();
		AwakeItem();
		AwakeMission();
		AwakeTutorial();

		// All stage backgrounds start hidden; RestartGame later shows only the one named after the
		// current episode.
		m_trGameStageBG = GameObject.Find("GameStageBG").transform;
		for (int i=0;i < m_trGameStageBG.childCount; ++i) {
			m_trGameStageBG.GetChild(i).gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Every time the panel is enabled, the HUD is reset for the stage currently held by
	/// BoardCommon and MapDataManager.
	/// </summary>
	void OnEnable()
	{
		RestartGame();
	}

	/// <summary>
	/// Rebuilds HUD state from BoardCommon: hides the result animations, plays the start intro
	/// outside edit mode, picks the episode background, shows the time bar or the turn bar, shows
	/// one mission panel, and resets the tutorial and the item lock.
	/// </summary>
	public void RestartGame()
	{
		HideAllAni();

		if (ConstantObj.Instance.m_bEditMode)	// edit 모드이면 넘어간다.
		{}
		else
		{
			m_aniGameStart.gameObject.SetActive(true);
			// Only the child whose index equals the mission type's integer value stays visible, so
			// the children of GameStartMissionType must be ordered like MissionType; a type with
			// value 2 shows the third child.
			for (int i=0;i < m_trGameStartMissionType.childCount; ++i) {
				m_trGameStartMissionType.GetChild(i).gameObject.SetActive(i == (int)BoardCommon.GetInstance().m_MissionType);
			}
			// The n0 format adds group separators and no decimals, so 12345 shows as 12,345 under
			// an English culture.
			m_GameStartMissionScore.text = BoardCommon.GetInstance().m_MissionScore.ToString("n0");
			m_aniGameStart.RestartAnimation();
		}

		// If no child has the episode's name, the backgrounds are left as they were, so whichever
		// one was shown before stays visible.
		Transform trStageBG = m_trGameStageBG.FindChild(MapDataManager.GetInstance().m_strEpisode);
		if (trStageBG != null) {
			for (int i=0;i < m_trGameStageBG.childCount; ++i) {
				m_trGameStageBG.GetChild(i).gameObject.SetActive(false);
			}
			m_trGameStageBG.FindChild(MapDataManager.GetInstance().m_strEpisode).gameObject.SetActive(true);
		}

		// The two bars are mutually exclusive; SetProgressValue writes to whichever one passes
		// this same LimitType test.
		if (BoardCommon.GetInstance().m_LimitType == MapPreferences.LimitType.Time)
		{
			m_GameTimeProgress.gameObject.SetActive(true);
			m_GameTurnProgress.gameObject.SetActive(false);
		}
		else 
		{
			m_GameTimeProgress.gameObject.SetActive(false);
			m_GameTurnProgress.gameObject.SetActive(true);
		}

		m_GameTurnHighlight.SetActive(false);
		m_GameMissionHighlight.SetActive(false);

		for (int i=0; i < m_trMissions.Length; ++i)
			m_trMissions[i].gameObject.SetActive(false);
		
		// The mission type's integer value indexes m_trMissions, so it must be below
		// MapPreferences.MissionType.MAX.
		m_trMissions[(int)BoardCommon.GetInstance().m_MissionType].gameObject.SetActive(true);

		// With no current root, IngTutorial returns false until ActivateTutorial selects a stage
		// again.
		m_trTutorialCurrent = null;
		m_iTutorialStep = -1;
		ResetTutorial();

		// Unlocks the item buttons in case the restart came while an item was in use.
		m_bItemActivated = false;
	}
	
	/// <summary>
	/// Destroys every child of _panel except _except, walking from the last index down so the loop
	/// stays correct even if children leave the hierarchy during it.
	/// </summary>
	void DestroyGamePanel(Transform _panel, Transform _except) {
		for(int c = _panel.childCount-1; c >= 0; c--){ 
			Transform trSub = _panel.GetChild(c);
			if (trSub != _except)
				Destroy(trSub.gameObject); 
		}
	}

	/// <summary>
	/// In full mode, each call spares the next layer's root, which keeps that root alive when it is
	/// parented under the previous layer; Tiles1 comes last and is emptied completely.
	/// </summary>
	public void ClearBoardHierarchy(bool _bOutlineOnly = false)
	{
		// Does nothing when either root was not found in Awake.
		if (m_GamePanelTiles && m_GamePanelCells)
		{
			// Outline-only mode clears the outline layer and keeps the Portals root.
			if (_bOutlineOnly) {
				DestroyGamePanel(m_GamePanelOutline.transform, m_GamePanelPortals.transform);
			}else {
				DestroyGamePanel(m_GamePanelTiles.transform, m_GamePanelTiles0.transform);  
				DestroyGamePanel(m_GamePanelTiles0.transform, m_GamePanelOutline.transform);  
				DestroyGamePanel(m_GamePanelOutline.transform, m_GamePanelPortals.transform);  
				DestroyGamePanel(m_GamePanelPortals.transform, m_GamePanelCells.transform);  
				DestroyGamePanel(m_GamePanelCells.transform, m_GamePanelTiles1.transform);  
				DestroyGamePanel(m_GamePanelTiles1.transform, null);  
			}
		}
	}

	/// <summary>
	/// m_aniGameOver is not looked up in AwakeAnimation; Show_GameOver points it at one of the
	/// result animations, so it is null until the first game over.
	/// </summary>
	AnimationEvent m_aniGameOver;
	AnimationEvent m_aniGameTimeOver;
	AnimationEvent m_aniGameTurnOver;
	AnimationEvent m_aniGameClear;
	AnimationEvent m_aniGameShuffleEnd;
	AnimationEvent m_aniGameStart;
	Transform m_trGameStartMissionType;
	UILabel m_GameStartMissionScore;
	GameObject m_GameLabelShuffle;
	AnimationEvent m_aniGameTimeToBonus; 
	GameObject m_GameScoreComplete;
	UIToggle m_GameScoreCompleteToggle;
	Transform m_GameComboAni;
	AnimationEvent m_EndingBonusAni;

	void AwakeAnimation()
	{
		m_aniGameTimeOver		= GameObject.Find("GameTimeOver").GetComponent<AnimationEvent>();
		m_aniGameTurnOver		= GameObject.Find("GameTurnOver").GetComponent<AnimationEvent>();
		m_aniGameClear			= GameObject.Find("GameClear").GetComponent<AnimationEvent>();
		m_aniGameShuffleEnd		= GameObject.Find("GameShuffleEnd").GetComponent<AnimationEvent>();
		m_aniGameStart			= GameObject.Find("GameStart").GetComponent<AnimationEvent>();
		// The mission icons and score label are children of the GameStart animation, so they
		// appear together with the intro.
		m_trGameStartMissionType = m_aniGameStart.transform.FindChild("GameStartMissionType");
		for (int i=0;i < m_trGameStartMissionType.childCount; ++i) {
			m_trGameStartMissionType.GetChild(i).gameObject.SetActive(false);
		}
		m_GameStartMissionScore = m_aniGameStart.transform.FindChild("GameStartMissionScore").GetComponent<UILabel>();
		m_GameLabelShuffle		= GameObject.Find("GameLabelShuffle");
		m_aniGameTimeToBonus	= GameObject.Find("GameTimeToBonus").GetComponent<AnimationEvent>();
		m_GameScoreComplete		= GameObject.Find("GameScoreComplete");
		m_GameScoreCompleteToggle = GameObject.Find("GameScoreCompleteToggle").GetComponent<UIToggle>();
		m_GameComboAni			= GameObject.Find("GameComboAni").transform;
		m_EndingBonusAni		= GameObject.Find("EndingBonusAni").GetComponent<AnimationEvent>();

	}

	/// <summary>
	/// The null check covers m_aniGameOver, which stays null until Show_GameOver has run; every
	/// other reference here is set in AwakeAnimation. Resetting the toggle lets ShowScoreComplete
	/// switch it on again later.
	/// </summary>
	void HideAllAni()
	{
		if (m_aniGameOver) m_aniGameOver.gameObject.SetActive(false);
		m_aniGameTimeOver.gameObject.SetActive(false);
		m_aniGameTurnOver.gameObject.SetActive(false);
		m_aniGameClear.gameObject.SetActive(false);
		m_aniGameShuffleEnd.gameObject.SetActive(false);
		m_aniGameStart.gameObject.SetActive(false);
		m_GameLabelShuffle.SetActive(false);
		m_aniGameTimeToBonus.gameObject.SetActive(false);
		m_GameScoreComplete.gameObject.SetActive(false);
		m_GameScoreCompleteToggle.value = false;
		m_GameComboAni.gameObject.SetActive(false);
		m_EndingBonusAni.gameObject.SetActive(false);
	}

	/// <summary>
	/// Picks one banner by threshold: 10 or more shows 9fantastic, 8 or 9 shows 5Awesome, and 5 to
	/// 7 shows 3Cool. Below 5, it returns after hiding all banners and plays nothing, so a combo of
	/// 4 leaves the combo root as it was.
	/// </summary>
	public void ShowComboResult(int _comboCount)
	{
		for (int i = 0; i < this.m_GameComboAni.childCount; ++i)
		{
			m_GameComboAni.GetChild(i).gameObject.SetActive(false);
		}

		if (_comboCount >= 10)
		{
			this.m_GameComboAni.FindChild("9fantastic").gameObject.SetActive(true);
		}
		else if (_comboCount >= 8)
		{
			this.m_GameComboAni.FindChild("5Awesome").gameObject.SetActive(true);
		}
		else if (_comboCount >= 5)
		{
			this.m_GameComboAni.FindChild("3Cool").gameObject.SetActive(true);
		}
		else return;

		this.m_GameComboAni.gameObject.SetActive(true);
		this.m_GameComboAni.GetComponent<Animator>().Play(0);
	}

	/// <summary>
	/// Maps the result state to one animation: both successes go to GameClear, too many shuffles to
	/// GameShuffleEnd, time failures with or without Buy to GameTimeOver, and turn failures to
	/// GameTurnOver. Any other state is logged as an error and nothing plays, so m_aniGameOver
	/// keeps its previous value.
	/// </summary>
	public void Show_GameOver()
	{
		switch (BoardCommon.GetInstance().m_PlayingState)
		{
			case BoardCommon.GameResultType.TimeSuccess:
			case BoardCommon.GameResultType.TurnSuccess:
				m_aniGameOver = m_aniGameClear;
				break;
			case BoardCommon.GameResultType.TooManyShuffle:
				m_aniGameOver = m_aniGameShuffleEnd;
				break;

			case BoardCommon.GameResultType.TimeFail:
			case BoardCommon.GameResultType.TimeFailBuy:
				m_aniGameOver = m_aniGameTimeOver;
				break;
			case BoardCommon.GameResultType.TurnFail:
			case BoardCommon.GameResultType.TurnFailBuy:
				m_aniGameOver = m_aniGameTurnOver;
				break;
			default:
				Debug.LogError(BoardCommon.GetInstance().m_PlayingState);
				return;
		}

		m_aniGameOver.gameObject.SetActive(true);
		m_aniGameOver.RestartAnimation();
	}

	/// <summary>
	/// These report the AnimationEvent's own end flag; IsEndAniGameOver reads whichever animation
	/// Show_GameOver chose last.
	/// </summary>
	public bool IsEndGameStartAni()		{ return m_aniGameStart.IsAnimationEnd(); }
	public bool IsEndAniGameOver()		{ return m_aniGameOver.IsAnimationEnd();  }
	public bool IsEndAniTimeToBonus()	{ return m_aniGameTimeToBonus.IsAnimationEnd(); }
	/// <summary>
	/// Showing restarts the bonus animation from the start each time; hiding only deactivates it.
	/// </summary>
	public void ShowHideAniTimeToBonus(bool _bShow)
	{
		if (_bShow)
		{
			m_aniGameTimeToBonus.gameObject.SetActive(true);
			m_aniGameTimeToBonus.RestartAnimation();
		}
		else
		{
			m_aniGameTimeToBonus.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// The text is set even when hiding, so the label keeps the chosen message for its next
	/// display.
	/// </summary>
	public void ShowShuffleLabel(bool _bShow, bool _bNoMove = true)
	{
		if (_bNoMove) {
			m_GameLabelShuffle.GetComponent<UILabel>().text = "No Movable.\n\rShuffling...";
		}else {
			m_GameLabelShuffle.GetComponent<UILabel>().text = "Shuffling...";
		}
		
		m_GameLabelShuffle.SetActive(_bShow);
	}

	/// <summary>
	/// Shows the score-complete object and turns its toggle on; HideAllAni resets both.
	/// </summary>
	public void ShowScoreComplete()		{ m_GameScoreComplete.SetActive(true); m_GameScoreCompleteToggle.value = true; }
	/// <summary>
	/// Only toggles visibility and does not restart the animation; IsEndEndingBonusAni reports
	/// whether it has finished.
	/// </summary>
	public void ShowEndingBonusAni(bool _bShow)	{ m_EndingBonusAni.gameObject.SetActive(_bShow);  }
	public bool IsEndEndingBonusAni()	{ return m_EndingBonusAni.IsAnimationEnd(); }

	/// <summary>
	/// The item arrays are used from index 1: slot 0 stays empty and slot i holds the i-th child of
	/// GameItemButtons, hence ITEM_COUNT+1 entries.
	/// </summary>
	GameObject[] m_GameItems = new GameObject[ConstantObj.ITEM_COUNT+1];
	UIButton[] m_GameItemBtnUse = new UIButton[ConstantObj.ITEM_COUNT+1];
	UILabel[] m_GameItemLabelCount = new UILabel[ConstantObj.ITEM_COUNT+1];
	UIButton[] m_GameItemBtnBuy = new UIButton[ConstantObj.ITEM_COUNT+1];
	GameObject m_GameItemDesc;
	GameObject m_GameItemCancel;
	GameObject m_GameItemExplane;
	GameObject m_GameItemExplane2;
	GameObject m_GameItemExplane3;
	GameObject m_GameItemExplane50;
	GameObject m_GameItemExplane51;
	GameObject m_GameItemExplane6;
	GameObject m_GameItemOk;
	GameObject m_GameItemCancel78;
	GameObject m_GameItemExplane7;
	/// <summary>
	/// Public flag raised by OnClickedItemOk; this class never lowers it, so whoever reads it must
	/// reset it.
	/// </summary>
	public bool m_bClickedOk = false;
	/// <summary>
	/// Lock for item clicks: OnClickedItem and OnClickedPurchase return early while it is true.
	/// </summary>
	bool m_bItemActivated = false;

	void OnClickedItemOk()
	{
		m_bClickedOk = true;
	}
	/// <summary>
	/// Shared by both Cancel buttons: it stops the item in GameController first, then closes the
	/// description and clears the lock.
	/// </summary>
	void OnClickedItemCancel()
	{
		GameController.GetInstance().StopItemUsing();
		ActivateItemUsing(false);
	}

	/// <summary>
	/// Child i of GameItemButtons goes to slot i+1, so the children must be ordered like
	/// ItemIndexes starting at 1. A count mismatch only logs a warning, and the loop still fills
	/// one slot per child.
	/// </summary>
	void AwakeItem()
	{
		Transform trItems = GameObject.Find("GameItemButtons").transform;
		if (trItems.childCount != ConstantObj.ITEM_COUNT-1)
			Debug.LogWarning("Item Count is different : child["+trItems.childCount+"] / MAX["+(ConstantObj.ITEM_COUNT+1)+"]");

		for (int i=0; i<trItems.childCount; ++i)
		{
			int idx = i+1;
			m_GameItems[idx]	 = trItems.GetChild(i).gameObject;
			m_GameItemBtnUse[idx]	 = m_GameItems[idx].GetComponent<UIButton>();
			EventDelegate.Add(m_GameItemBtnUse[idx].onClick,		OnClickedItem);

			m_GameItemLabelCount[idx]  = m_GameItems[idx].transform.FindChild("ItemCount").GetComponent<UILabel>();
			m_GameItemBtnBuy[idx]		= m_GameItems[idx].transform.FindChild("PurchaseButton").GetComponent<UIButton>();
			EventDelegate.Add(m_GameItemBtnBuy[idx].onClick,	OnClickedPurchase);

			// A Highlight child is optional per item; items without one are skipped here and in
			// the default branch of ActivateItemHighlight.
			Transform trHighlight = m_GameItems[idx].transform.FindChild("Highlight");
			if (trHighlight != null)
				trHighlight.gameObject.SetActive(false);
		}

		m_GameItemDesc		= GameObject.Find("GameItemDesc");
		m_GameItemCancel	= GameObject.Find("GameItemCancel");
		UIButton btnItemCancel = m_GameItemCancel.GetComponent<UIButton>();
		EventDelegate.Add(btnItemCancel.onClick,	OnClickedItemCancel);

		m_GameItemExplane		= GameObject.Find("GameItemExplane");
		m_GameItemExplane2		= GameObject.Find("GameItemExplane2");
		m_GameItemExplane3		= GameObject.Find("GameItemExplane3");
		m_GameItemExplane50		= GameObject.Find("GameItemExplane50");
		m_GameItemExplane51		= GameObject.Find("GameItemExplane51");
		m_GameItemExplane6		= GameObject.Find("GameItemExplane6");
		m_GameItemOk			= GameObject.Find("GameItemOk");
		UIButton btnItemOk = m_GameItemOk.GetComponent<UIButton>();
		EventDelegate.Add(btnItemOk.onClick,	OnClickedItemOk);

		m_GameItemCancel78		= GameObject.Find("GameItemCancel78");
		UIButton btnItemCancel78 = m_GameItemCancel78.GetComponent<UIButton>();
		EventDelegate.Add(btnItemCancel78.onClick,	OnClickedItemCancel);
		m_GameItemExplane7		= GameObject.Find("GameItemExplane7");
		// The description panel starts hidden; ActivateItemUsing shows it.
		m_GameItemDesc.SetActive(false);
	}

	/// <summary>
	/// Time items return at once and leave the lock and panels untouched. Otherwise the lock
	/// follows _bActivate, and on activation the description tweens in with one explanation per
	/// item: LineBomb, ColorBomb, Hammer, Switch and any other index pair their text with Cancel,
	/// while Move uses the Ok and Cancel78 pair.
	/// </summary>
	public void ActivateItemUsing(bool _bActivate, ConstantObj.ItemIndexes _idx = ConstantObj.ItemIndexes.Life, int _no = 0)
	{
		if (_idx == ConstantObj.ItemIndexes.Time)
			return;

		m_bItemActivated = _bActivate;

		if (!_bActivate) {
			// The panel is enabled, its reverse tween starts, and it is disabled in the same call,
			// so it disappears at once instead of animating out.
			m_GameItemDesc.SetActive(true);
			m_GameItemDesc.GetComponent<UITweener>().PlayReverse();
			m_GameItemDesc.SetActive(false);
		}else {
			m_GameItemDesc.SetActive(true);
			m_GameItemDesc.GetComponent<UITweener>().PlayForward();

			switch (_idx) {
			case ConstantObj.ItemIndexes.LineBomb:
				m_GameItemCancel.SetActive(true);
				m_GameItemExplane.SetActive(false);
				m_GameItemExplane2.SetActive(true);
				m_GameItemExplane3.SetActive(false);
				m_GameItemExplane50.SetActive(false);
				m_GameItemExplane51.SetActive(false);
				m_GameItemExplane6.SetActive(false);
				m_GameItemOk.SetActive(false);
				m_GameItemCancel78.SetActive(false);
				m_GameItemExplane7.SetActive(false);	
				break;
			case ConstantObj.ItemIndexes.ColorBomb:
				m_GameItemCancel.SetActive(true);
				m_GameItemExplane.SetActive(false);
				m_GameItemExplane2.SetActive(false);
				m_GameItemExplane3.SetActive(true);
				m_GameItemExplane50.SetActive(false);
				m_GameItemExplane51.SetActive(false);
				m_GameItemExplane6.SetActive(false);
				m_GameItemOk.SetActive(false);
				m_GameItemCancel78.SetActive(false);
				m_GameItemExplane7.SetActive(false);	
				break;
			case ConstantObj.ItemIndexes.Switch: 
				m_GameItemCancel.SetActive(true);
				m_GameItemExplane.SetActive(false);
				m_GameItemExplane2.SetActive(false);
				m_GameItemExplane3.SetActive(false);
				// _no picks the Switch prompt: 0 shows Explane50, and any other value shows
				// Explane51.
				if (_no == 0) {
					m_GameItemExplane50.SetActive(true);
					m_GameItemExplane51.SetActive(false);
				}else {
					m_GameItemExplane50.SetActive(false);
					m_GameItemExplane51.SetActive(true);
				}
				m_GameItemExplane6.SetActive(false);
				m_GameItemOk.SetActive(false);
				m_GameItemCancel78.SetActive(false);
				m_GameItemExplane7.SetActive(false);	
				break;
			case ConstantObj.ItemIndexes.Hammer:
				m_GameItemCancel.SetActive(true);
				m_GameItemExplane.SetActive(false);
				m_GameItemExplane2.SetActive(false);
				m_GameItemExplane3.SetActive(false);
				m_GameItemExplane50.SetActive(false);
				m_GameItemExplane51.SetActive(false);
				m_GameItemExplane6.SetActive(true);
				m_GameItemOk.SetActive(false);
				m_GameItemCancel78.SetActive(false);
				m_GameItemExplane7.SetActive(false);	
				break;
			case ConstantObj.ItemIndexes.Move:
				m_GameItemCancel.SetActive(false);
				m_GameItemExplane.SetActive(false);
				m_GameItemExplane2.SetActive(false);
				m_GameItemExplane3.SetActive(false);
				m_GameItemExplane50.SetActive(false);
				m_GameItemExplane51.SetActive(false);
				m_GameItemExplane6.SetActive(false);
				m_GameItemOk.SetActive(true);
				m_GameItemCancel78.SetActive(true);
				m_GameItemExplane7.SetActive(true);	
				break;
			default:
				m_GameItemCancel.SetActive(true);
				m_GameItemExplane.SetActive(true);
				m_GameItemExplane2.SetActive(false);
				m_GameItemExplane3.SetActive(false);
				m_GameItemExplane50.SetActive(false);
				m_GameItemExplane51.SetActive(false);
				m_GameItemExplane6.SetActive(false);
				m_GameItemOk.SetActive(false);
				m_GameItemCancel78.SetActive(false);
				m_GameItemExplane7.SetActive(false);	
				break;
			}
		}
	}

	/// <summary>
	/// Refreshes UI slots 1 to ITEM_COUNT-1 from GameController counts. In time-limited stages the
	/// Move slot stands for the Time item: it keeps its UI slot at Move, reads the count at index
	/// Move+1 and swaps its Move and Time icons. A count of 0 or less hides the count label and
	/// shows the buy button; otherwise the count shows and the buy button hides.
	/// </summary>
	public void RepaintItems()
	{
		for (int i=1; i <= ConstantObj.ITEM_COUNT - 1; ++i)
		{
			int idx = i;
			if (i == (int)ConstantObj.ItemIndexes.Move)
			{
				if (BoardCommon.GetInstance().m_LimitType == MapPreferences.LimitType.Time)
				{
					idx = i+1;
					m_GameItems[i].transform.FindChild("Move").gameObject.SetActive(false);
					m_GameItems[i].transform.FindChild("Time").gameObject.SetActive(true);
				}
				else
				{
					m_GameItems[i].transform.FindChild("Move").gameObject.SetActive(true);
					m_GameItems[i].transform.FindChild("Time").gameObject.SetActive(false);
				}
			}

			int iItemCount = GameController.GetInstance().GetItemCount(idx);
			if (iItemCount <= 0)
			{
				m_GameItemLabelCount[i].text = string.Empty;
				m_GameItemLabelCount[i].gameObject.SetActive(false);
				m_GameItemBtnBuy[i].gameObject.SetActive(true);
			}
			else
			{ 
				m_GameItemLabelCount[i].text = iItemCount.ToString();
				m_GameItemLabelCount[i].gameObject.SetActive(true);
				m_GameItemBtnBuy[i].gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Move and Time share the Move slot's Highlight, which must exist; other items are highlighted
	/// only if they have a Highlight child.
	/// </summary>
	void ActivateItemHighlight(ConstantObj.ItemIndexes _idx, bool _bActivate)
	{
		switch (_idx)
		{
			case ConstantObj.ItemIndexes.Move:
			case ConstantObj.ItemIndexes.Time:
				m_GameItems[(int)ConstantObj.ItemIndexes.Move].transform.FindChild("Highlight").gameObject.SetActive(_bActivate);
				break;
			default:
				if (m_GameItems[(int)_idx].transform.FindChild("Highlight") != null)
					m_GameItems[(int)_idx].transform.FindChild("Highlight").gameObject.SetActive(_bActivate);
				break;
		}
	}

	/// <summary>
	/// The buy button is a child of its item, so the clicked button's parent is matched against
	/// each slot, and the Move slot maps to index Move+1 in time-limited stages.
	/// </summary>
	void OnClickedPurchase()
	{
		// Ignored while the panel is not valid, while the board disables UI buttons, or while an
		// item is in use.
		if (!ValidPanel())	return;
		if (!BoardController.GetInstance().IsUIButtonEnable())	return;

		if (m_bItemActivated)	// 아이템 사용중...
			return;
		
		for (int i=1; i < ConstantObj.ITEM_COUNT; ++i)
		{
			if (UIButton.current.transform.parent.gameObject == m_GameItems[i].gameObject)
			{
				int idx = i;
				if (i == (int)ConstantObj.ItemIndexes.Move && BoardCommon.GetInstance().m_LimitType == MapPreferences.LimitType.Time)
					idx = i+1;

				GameController.GetInstance().PurchaseItem(idx, false);
				break;
			}
		}
	}

	/// <summary>
	/// Matches the clicked button object itself against each slot. Outside edit mode, an item with
	/// no stock goes to the purchase path; in edit mode, or with stock, it is used directly.
	/// </summary>
	void OnClickedItem()
	{
		if (!ValidPanel())	return;
		if (!BoardController.GetInstance().IsUIButtonEnable())	return;

		if (m_bItemActivated)	// 아이템 사용중...
			return;

		for (int i=1; i < ConstantObj.ITEM_COUNT; ++i)
		{
			if (UIButton.current.gameObject == m_GameItems[i])
			{
				int idx = i;
				if (i == (int)ConstantObj.ItemIndexes.Move && BoardCommon.GetInstance().m_LimitType == MapPreferences.LimitType.Time)
					idx = i+1;

				if (!ConstantObj.Instance.m_bEditMode && GameController.GetInstance().GetItemCount(idx) <= 0)
					GameController.GetInstance().PurchaseItem(idx, true);
				else
					GameController.GetInstance().UseItem(idx);
				break;
			}
		}
	}

	UILabel m_LabelScore;
	UILabel m_LabelTime;
	UIProgressBar m_GameTimeProgress;
	UIProgressBar m_GameTurnProgress;
	GameObject m_GameTurnHighlight;
	GameObject m_GameMissionHighlight;

	/// <summary>
	/// The mission highlight is looked up in AwakeMission, not here.
	/// </summary>
	void AwakeProgress()
	{
		m_LabelScore	= GameObject.Find("GameLabelScore").GetComponent<UILabel>();
		m_LabelTime		= GameObject.Find("GameLabelTime").GetComponent<UILabel>();
		m_GameTimeProgress		= GameObject.Find("GameTimeProgress").GetComponent<UIProgressBar>();
		m_GameTurnProgress		= GameObject.Find("GameTurnProgress").GetComponent<UIProgressBar>();
		m_GameTurnHighlight		= GameObject.Find("GameTurnHighlight");
	}

	/// <summary>
	/// Writes to the same bar that RestartGame made visible for the current limit type.
	/// </summary>
	void SetProgressValue(float _fVal)
	{
		if (BoardCommon.GetInstance().m_LimitType == MapPreferences.LimitType.Time)
			m_GameTimeProgress.value = _fVal;
		else
			m_GameTurnProgress.value = _fVal;
	}

	/// <summary>
	/// The bar shows score over mission score, so 1,500 of 3,000 gives 0.5.
	/// </summary>
	public void SetLabelScore(int _score)
	{
		m_LabelScore.text = _score.ToString("n0");
		SetProgressValue((float)_score / (float)BoardCommon.GetInstance().m_MissionScore);
	}

	/// <summary>
	/// Rounds the remaining time to whole seconds. At 5 seconds or less while the state is Playing,
	/// the warning and the Move/Time item highlight turn on; 4.6 shows 5 and highlights. Any state
	/// other than Playing turns both off.
	/// </summary>
	public void SetLabelTime(float _fTimeRemain)
	{
		m_LabelTime.text = Mathf.RoundToInt(_fTimeRemain).ToString();
		if (_fTimeRemain <= 5.0f && BoardCommon.GetInstance().m_PlayingState == BoardCommon.GameResultType.Playing)
		{
			m_GameTurnHighlight.SetActive(true);
			ActivateItemHighlight(ConstantObj.ItemIndexes.Move, true);
		}
		else
		{
			m_GameTurnHighlight.SetActive(false);
			ActivateItemHighlight(ConstantObj.ItemIndexes.Move, false);
		}
	}

	/// <summary>
	/// Turn-limited counterpart of SetLabelTime that writes into the same label; 5 turns or fewer
	/// while Playing turn the warnings on.
	/// </summary>
	public void SetLabelTurn(int _turn)
	{
		m_LabelTime.text = _turn.ToString();
		if (_turn <= 5 && BoardCommon.GetInstance().m_PlayingState == BoardCommon.GameResultType.Playing)
		{
			m_GameTurnHighlight.SetActive(true);
			ActivateItemHighlight(ConstantObj.ItemIndexes.Move, true);
		}
		else
		{
			m_GameTurnHighlight.SetActive(false);
			ActivateItemHighlight(ConstantObj.ItemIndexes.Move, false);
		}
	}

	/// <summary>
	/// One display root per MissionType value, taken from the children of GameMissionDisplay in
	/// order.
	/// </summary>
	Transform[] m_trMissions = new Transform[(int)MapPreferences.MissionType.MAX]; // Item의 이미지와 이름을 바꿔주기위한...
	void AwakeMission()
	{
		Transform trImgTextMissions = GameObject.Find("GameMissionDisplay").transform;

		// Stops at the smaller count, so extra children are ignored.
		for (int i=0; i < m_trMissions.Length && i < trImgTextMissions.childCount; ++i)
		{
			m_trMissions[i] = trImgTextMissions.GetChild(i);
		}

		m_GameMissionHighlight = GameObject.Find("GameMissionHighlight");
	}

	/// <summary>
	/// Shows the panel for the current mission type and fills it from BoardController's
	/// m_MissionItemCounts.
	/// </summary>
	public void DisplayMission(bool _bClear, bool _bInit = false)
	{
		for (int i=0; i < m_trMissions.Length; ++i)
			m_trMissions[i].gameObject.SetActive(false);

		Transform trMission = m_trMissions[(int)BoardCommon.GetInstance().m_MissionType];
		trMission.gameObject.SetActive(true);

		switch (BoardCommon.GetInstance().m_MissionType)
		{
			case MapPreferences.MissionType.Color:
				// Color missions show up to three goals. iCheckIdx scans forward to the next color
				// with a count above 0 and is moved past it after each slot, so no color repeats.
				// Counts [0,4,0,2] put Color2 with 4 in slot 1, Color4 with 2 in slot 2, and leave
				// slot 3 blank.
				int iCheckIdx = 0;
				for (int i=0; i < 3; ++i)
				{
					Transform trSprite = trMission.FindChild("Sprite" + (i + 1));
					Transform trLabel = trMission.FindChild("Count" + (i + 1));

					for(; iCheckIdx < BoardController.GetInstance().m_MissionItemCounts.Count; ++iCheckIdx)
					{
						if (BoardController.GetInstance().m_MissionItemCounts[iCheckIdx] > 0)
							break;
					}

					if (iCheckIdx < BoardController.GetInstance().m_MissionItemCounts.Count)
					{
						// The sprite name comes from the cell prefab at Color1 plus the list
						// index, so the list order must follow the color cell types.
						trSprite.GetComponent<UISprite>().spriteName = ConstantObj.Instance.m_pfCellPrefab[(int)CellType.Color1 + iCheckIdx].GetComponent<UISprite>().spriteName;
						trLabel.GetComponent<UILabel>().text = BoardController.GetInstance().m_MissionItemCounts[iCheckIdx].ToString();
					}
					else
					{
						trSprite.GetComponent<UISprite>().spriteName = string.Empty;
						trLabel.GetComponent<UILabel>().text = string.Empty;
					}
					iCheckIdx++;
				}
				break;
			case MapPreferences.MissionType.Web:
			case MapPreferences.MissionType.Propolis:
			case MapPreferences.MissionType.Jail:
				// When exactly one target remains, the mission highlight and the Hammer item
				// highlight turn on.
				if (BoardController.GetInstance().m_MissionItemCounts[0] == 1)
				{
					m_GameMissionHighlight.SetActive(true);
					ActivateItemHighlight(ConstantObj.ItemIndexes.Hammer, true);
				}
				else
				{
					m_GameMissionHighlight.SetActive(false);
					ActivateItemHighlight(ConstantObj.ItemIndexes.Hammer, false);
				}
				break;
		}
		// MissionCount is optional; when present it shows the first count.
		if (trMission.FindChild("MissionCount"))
			trMission.FindChild("MissionCount").GetComponent<UILabel>().text = BoardController.GetInstance().m_MissionItemCounts[0].ToString();

		trMission.FindChild("MissionScore").GetComponent<UILabel>().text = BoardController.GetInstance().m_MissionScore.ToString("n0");
	}

	/// <summary>
	/// Opens the Pause panel through PanelManager, except in edit mode.
	/// </summary>
	void OnClickedPause()
	{
		if (!ValidPanel())	return;
		if (!BoardController.GetInstance().IsUIButtonEnable())	return;

		if (!ConstantObj.Instance.m_bEditMode)
		{
			PanelManager.GetInstance().ShowHidePanel(PanelType.Pause, true);
		}
	}

	/// <summary>
	/// m_trTutorial holds one child per stage, named after the map node, and each of those holds
	/// one child per step.
	/// </summary>
	Transform m_trTutorial;
	Transform m_trTutorialCurrent;
	int m_iTutorialStep = -1;

	void AwakeTutorial()
	{
		m_trTutorial = GameObject.Find("GameTutorial").transform;
	}

	void ResetTutorial()
	{
		for (int i=0; i < m_trTutorial.childCount; ++i)
		{
			m_trTutorial.GetChild(i).gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// True only while a stage root is selected and the step index is below its step count; a step
	/// of -1 still counts as in progress.
	/// </summary>
	public bool IngTutorial()
	{
		if (!m_trTutorial)
			return false;

		if (!m_trTutorialCurrent)
			return false;

		if (m_iTutorialStep >= m_trTutorialCurrent.childCount)
			return false;

		return true;
	}

	// 튜토리얼활성.
	public bool ActivateTutorial()
	{
		m_iTutorialStep = -1;

		NodeEpisodeMap node = MapDataManager.GetInstance().GetMap();
		if (node == null)
			return false;

		if (m_trTutorialCurrent)
		{
			m_trTutorialCurrent.gameObject.SetActive(false);
		}
		m_trTutorialCurrent = m_trTutorial.FindChild(node.Name);

		if (m_trTutorialCurrent == null ||
			m_trTutorialCurrent.childCount <= 0)
			return false;

		m_trTutorialCurrent.gameObject.SetActive(true);
		m_iTutorialStep = 0;
		for (int i = 0; i < m_trTutorialCurrent.childCount; ++i)
		{
			m_trTutorialCurrent.GetChild(i).gameObject.SetActive(i == m_iTutorialStep);
		}

		return true;
	}

	// 어느 단계로 이동
	public void TutorialNext() 
	{
		if (!IngTutorial())
		{
			ResetTutorial();
			return;
		}

		if (++m_iTutorialStep >= m_trTutorialCurrent.childCount)
		{
			for (int i = 0; i < m_trTutorialCurrent.childCount; ++i)
			{
				m_trTutorialCurrent.GetChild(i).gameObject.SetActive(false);
			}
			m_trTutorialCurrent.gameObject.SetActive(false);
			return;
		}

		for (int i = 0; i < m_trTutorialCurrent.childCount; ++i)
		{
			m_trTutorialCurrent.GetChild(i).gameObject.SetActive(i == m_iTutorialStep);
		}
	}

	// 단계의 튜토리얼을 활성
	public void ShowTutorialStep(int _step = -1)
	{
		if (!IngTutorial())
			return;

		if (_step < 0)
		{
			for (int i = 0; i < m_trTutorialCurrent.childCount; ++i)
			{
				m_trTutorialCurrent.GetChild(i).gameObject.SetActive(false);
			}
			return;
		}

		for (int i = 0; i < m_trTutorialCurrent.childCount; ++i)
		{
			m_trTutorialCurrent.GetChild(i).gameObject.SetActive(i == _step);
		}
	}
}
