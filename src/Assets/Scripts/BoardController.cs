/*
 * Runs a match-three stage on a hex grid of 9x9 tiles and cells kept by BoardCommon. It builds the
 * board from MapDataManager arrays, then runs each turn as a state machine held in
 * m_boardPlayStep, which moves forward on each UpdateIdle call. When the board is idle in a match
 * step, UpdateIdle starts the FindMatch coroutine. FindMatch resolves swaps, line matches, bomb
 * chains, scoring, refill drops and roter and moving-block tiles, and calls EndTurn once nothing
 * more matches. EndTurn checks win and limit outcomes. Match work passes between methods through
 * shared lists, and m_bProcessRunning and m_pauseCallers decide when the next step may start.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BoardController : MonoBehaviour {
	/// <summary>
	/// Set by CellIndexAndDrop1 and CellIndexAndDrop11 when a mission royal jelly passes an SOut
	/// portal while dropping. While it is true, Coroutine_Drop stops repeating its fill passes.
	/// Coroutine_NormalMatch sets it back to false once it matches the cleared jelly.
	/// </summary>
	private bool m_bRoyalJelly_DropAndDestory=false;

	// Singleton instance
	private static BoardController _instance;
	/// <summary>
	/// Lazy singleton. It reuses the cached component, otherwise finds one in the scene, and only
	/// as a last resort creates a new GameObject carrying the component. Unity's overloaded == also
	/// treats a destroyed component as null, so a destroyed instance is looked up again.
	/// </summary>
	public static BoardController GetInstance() {
		if (_instance == null)
		{
			_instance = FindObjectOfType(typeof(BoardController)) as BoardController;
			if (_instance == null) 
			{
				_instance = new GameObject("BoardController").AddComponent<BoardController>() ;
			}
		}
		return _instance;
	}

	/// <summary>
	/// UpdateIdle starts FindMatch in any of the MATCH_* steps and in PREPARE_END. WAIT is the
	/// resting step in which input is on and the hint timer runs. IsUIButtonEnable blocks UI
	/// buttons in NONE, PREPARE_END and END.
	/// </summary>
	public enum BoardPlayStep
	{
		NONE,
		WAIT,
		GAME_START,
		MATCH_NORMAL,
		MATCH_SWITCH,
		MATCH_DROP_FIRST,
		PREPARE_END,
		END
	};
	
	/// <summary>
	/// TimeScale maps these values to Time.timeScale values of 1, 0 and 0.88. Stop also hides the
	/// cell panel, and Normal shows it again.
	/// </summary>
	private enum TimeScaleType {
		Normal, Stop, Slow
	}
	
	/// <summary>
	/// Each value is an independent reason for pausing. The board counts as paused while any reason
	/// is listed in m_pauseCallers, so one caller resuming does not undo another caller's pause.
	/// </summary>
	private enum PauseCaller {
		Default, PausePanel, Shuffle
	}
	
	/* Data */
	public int m_totalscore {get; private set;}
	
	/*Script Local Value*/
	static int Direction_plusSize = 7;
	/// <summary>
	/// Ring length for a single moving block: the block cell, its target, then the block cell again
	/// to close the ring.
	/// </summary>
	static int MovingBlock1_plusSize = 3;
	/// <summary>
	/// Ring length for a two-tile moving block: both block cells and the target, plus a closing
	/// copy of the first entry.
	/// </summary>
	static int MovingBlock2_plusSize = 4;
	
	/// <summary>
	/// Indexes matched so far this turn, cleared by StartTurn. CheckCellMatch compares them with
	/// each cell's stored match vectors so that an axis already matched is not counted twice.
	/// </summary>
	List<int> m_allMatches = new List<int> ();	
	/// <summary>
	/// Indexes waiting to be crashed by the next MatchCellDie call, which empties the list after
	/// processing it.
	/// </summary>
	List<int> m_MatchesGroups = new List<int> ();
	/// <summary>
	/// Indexes reached by bomb blasts. Coroutine_MatchCellDie moves the live ones into
	/// m_MatchesGroups one wave at a time.
	/// </summary>
	List<int> m_NextMatchesGroups = new List<int> ();
	/// <summary>
	/// Crashed cells waiting for ComputeScore to score them and order them to die. Cells are
	/// removed early when they are force-killed or report death through OnCellDead.
	/// </summary>
	List<BoardCell> m_DyingCells = new List<BoardCell>();
	/// <summary>
	/// The two swapped cells, source first. CheckSwitchArray reads them for bomb combos, and
	/// MakeLineArrToBomb reads them to decide where a new bomb appears. EndTurn empties the list.
	/// </summary>
	List<BoardCell> m_SwitchArr = new List<BoardCell> ();
	/// <summary>
	/// Cells lit by ShowHint. MakeHint fills the list, and ClearHint(true) empties it.
	/// </summary>
	List<BoardCell> m_HintArr = new List<BoardCell>();
	/// <summary>
	/// Replacement cells returned by GetNextCell from dying cells. PrepareDrop writes them onto the
	/// board before refilling.
	/// </summary>
	List<BoardCell> m_NextCells = new List<BoardCell>();
	/// <summary>
	/// Cells in a drop or slide transition. CellDropEnded removes each one when it lands, and the
	/// drop loops wait until the list is empty.
	/// </summary>
	List<BoardCell> m_DroppingCells = new List<BoardCell> ();
	/// <summary>
	/// Cells queued for destruction by items and butterflies. Coroutine_NormalMatch crashes them
	/// before it scans the board.
	/// </summary>
	List<BoardCell> m_CrashCellsByItem = new List<BoardCell>();
	
	/// <summary>
	/// True while a board coroutine owns the board. IsIdle is false then, so UpdateIdle does not
	/// start another FindMatch.
	/// </summary>
	private bool m_bProcessRunning;
	private bool m_bShuffling;
	/// <summary>
	/// Incremented on each shuffle and reset to 0 when a normal match is found. EndTurn ends the
	/// game when it reaches 3, and EndTurn only takes a turn away while it is 0.
	/// </summary>
	private int m_iShufflingCount;
	/// <summary>
	/// Set when a swap or board build needs a match search. UpdateIdle clears it when it starts
	/// FindMatch, and EndTurn only logs a warning if it is still set.
	/// </summary>
	private bool m_bNeedFindMatch;
	/// <summary>
	/// Result flag of Coroutine_NormalMatch. Swap combos and colour clears set it too, and
	/// FindMatch reads it to choose between dropping and EndTurn.
	/// </summary>
	private bool m_bNormalMatchFound;
	/// <summary>
	/// Set when a blast wave reaches a dot bomb. The matching code then clears every live cell of
	/// m_DotColor, the colour of the bomb that hit it.
	/// </summary>
	private bool m_bHadDotBomb;
	private CellType m_DotColor = CellType.None;

	// Playing varialbes
	private BoardPlayStep m_boardPlayStep = BoardPlayStep.NONE;
	/// <summary>
	/// Score the stage requires. InitMission marks the score goal done straight away when this is
	/// 0.
	/// </summary>
	public int m_MissionScore = 0;
	/// <summary>
	/// True once every mission count is used up and the score goal is met. It chooses the success
	/// result in EndTurn and gates saving the best score.
	/// </summary>
	private bool m_bMissionClear;
	/// <summary>
	/// One-shot flag that AddScore sets when m_score first reaches m_MissionScore.
	/// </summary>
	private bool m_bScoreClear;
	
	private int m_score;
	private int m_comboCount;
	/// <summary>
	/// Index into ConstantObj.Bonus_Combos. PrepareDrop advances it by at most one each time it
	/// runs.
	/// </summary>
	private int m_lastComboBonus;
	
	/// <summary>
	/// Remaining mission targets. Tile, wilt and royal jelly missions keep one running total at
	/// index 0. Colour missions keep one entry per colour, plus bomb entries at the BoardCommon
	/// mission-colour indexes.
	/// </summary>
	public List<int> m_MissionItemCounts= new List<int>();
	/// <summary>
	/// When true for the current turn, ProcessInfect skips spreading wilt. CrashTile sets it when a
	/// wilt tile is cleared.
	/// </summary>
	bool m_bWiltDecreased = false;
	/// <summary>
	/// Royal jelly cells on the board that count toward the mission. CellCrash removes each one as
	/// it is cleared.
	/// </summary>
	List<BoardCell> m_MissionCurrentCells= new List<BoardCell>();
	/// <summary>
	/// Copied into m_bWiltDecreased at the start of each turn and then reset.
	/// </summary>
	bool m_bWiltCrashedByItem = false;
	
	/// <summary>
	/// Makes StartTurn run its setup once per turn, even though FindMatch calls it on every pass.
	/// </summary>
	private bool m_bTurnStart;
	/// <summary>
	/// Makes roter and moving-block tiles act only once per turn, after the first drop that follows
	/// a match.
	/// </summary>
	private bool m_bSpecialTileChecked;
	/// <summary>
	/// False until the first EndTurn after the board is built. ComputeTime does not count time
	/// before then, and that first EndTurn starts the clock and the turn count.
	/// </summary>
	private bool m_bFirstDropsEnd;
	
	private int m_iTurnLeft;
	/// <summary>
	/// Reference point for the countdown in realtimeSinceStartup seconds. Remaining time is the
	/// limit minus the seconds elapsed since this mark, so pauses and AddTime move the mark rather
	/// than the remaining value.
	/// </summary>
	private float m_fTimeStartMain;
	private float m_fTimeStartCount;
	private float m_fTimeRemain;
	private float m_fTimeLastChecked;
	private float m_fTimeLastTurn;
	private float m_fTimeLastHint;
	/// <summary>
	/// The first time a limit runs out, the game offers a purchase (TimeFailBuy or TurnFailBuy).
	/// Later run-outs give the final fail result.
	/// </summary>
	private bool m_bfailFirst = true;
	private float m_fTimePause;
	
	private bool m_bHintShowing;
	
	private List<PauseCaller> m_pauseCallers = new List<PauseCaller>();
	public bool IsIdle()
	{
		// Idle means neither a board coroutine nor a shuffle is running.
		return !m_bProcessRunning && !m_bShuffling;
	}
	public void SetBest(int _score)
	{
		m_totalscore = _score;
	}
	void SetComboZero()
	{
		m_comboCount = 0;
		m_lastComboBonus = 0;
	}
	void IncreaseCombo()
	{
		m_comboCount++;
	}
	/// <summary>
	/// Moves the start mark forward so later ComputeTime calls keep the extra seconds. Example:
	/// limit 60, start 0, now 50 gives 10 left; AddTime(5) moves start to 5, so 15 are left.
	/// Setting m_fTimeRemain too shows the new value before the next ComputeTime call.
	/// </summary>
	public void AddTime(int _val)
	{
		m_fTimeStartMain += _val;
		m_fTimeRemain += _val;
	}
	public void AddTurn(int _val)
	{
		// Adds turns directly. EndTurn and the end-of-stage branches of FindMatch read m_iTurnLeft
		// afterwards.
		m_iTurnLeft += _val;
	}

	public void UpdateTime()
	{
		GamePanel.GetInstance().SetLabelTime(m_fTimeRemain);
	}
	public void UpdateTurn()
	{
		GamePanel.GetInstance().SetLabelTurn(m_iTurnLeft);
	}
	public bool IsPaused()
	{
		return m_pauseCallers.Count > 0;
	}

	void TimeScale(TimeScaleType _type)
	{
		switch( _type )
		{
		case TimeScaleType.Normal:
			GamePanel.GetInstance().GetPanelCells().SetActive(true);
			Time.timeScale = 1.0f;
			break;
		case TimeScaleType.Stop:
			Time.timeScale = 0.0f;
			GamePanel.GetInstance().GetPanelCells().SetActive(false);
			break;
		case TimeScaleType.Slow:
			Time.timeScale = 0.88f;
			break;
		}
	}

	public bool IsUIButtonEnable()
	{
		switch ( m_boardPlayStep )
		{
		case BoardPlayStep.PREPARE_END:
		case BoardPlayStep.END:
		case BoardPlayStep.NONE:
			return false;
		}
		// Outside the blocked steps, buttons follow idleness, so they stay off while FindMatch or
		// a shuffle is running.
		return GetInstance().IsIdle();
	}

	/// <summary>
	/// When pausing, the pause is recorded before time stops. When resuming, time scale returns
	/// before SetPause(false), so the paused span is measured against the real clock either way. On
	/// resume, input comes back only in WAIT, because input during a match step would interfere
	/// with FindMatch.
	/// </summary>
	public void OnShowPausePanel(bool _bPause)
	{
		if ( _bPause)
		{
			SetPause(true, PauseCaller.PausePanel);
			// SetPause(true) has just added a caller, so this turns input off.
			PlayerInput.GetInstance().EnableInput(!IsPaused());
			TimeScale(TimeScaleType.Stop);
		}
		else
		{
			TimeScale(TimeScaleType.Normal);
			SetPause(false, PauseCaller.PausePanel);
			if(m_boardPlayStep == BoardPlayStep.WAIT )
			{
				PlayerInput.GetInstance().EnableInput(true);
			}
		}
	}
	
	/// <summary>
	/// On resume, every time mark moves forward by the paused span, so the timer, hint delay and
	/// combo window skip it. Example: paused at 100 s, resumed at 130 s, a start mark of 40 becomes
	/// 70. A single timestamp is shared by all callers, and the most recent pause call sets it.
	/// </summary>
	void SetPause(bool _bPause, PauseCaller _caller)
	{
		if( _bPause )
		{
			m_fTimePause = Time.realtimeSinceStartup;
		}else{
			float fPausedTime = Time.realtimeSinceStartup - m_fTimePause;
			m_fTimeStartMain += fPausedTime;
			m_fTimeStartCount += fPausedTime;
			m_fTimeLastHint += fPausedTime;
			m_fTimeLastTurn += fPausedTime;
			m_fTimeLastChecked += fPausedTime;
		}
		
		if (_bPause) {
			// The list holds no duplicates, so each caller counts once however many times it
			// pauses.
			if (!m_pauseCallers.Contains (_caller)) {
				m_pauseCallers.Add (_caller);
			}
		} else if (m_pauseCallers.Contains (_caller)) {
			m_pauseCallers.Remove (_caller);
		}
	}

	/// <summary>
	/// Recomputes the remaining time from the real clock. This is done only while unpaused, after
	/// the first drops have ended, and outside the end steps. Example: limit 60, start mark 10, now
	/// 75 gives -5. A time-limited stage clamps this to 0 and ends the game. A move-limited stage
	/// resets it to the limit so the value stays positive.
	/// </summary>
	void ComputeTime()
	{
		if(IsPaused())
			return;

		if(GamePanel.GetInstance().ValidPanel()
		   && m_boardPlayStep != BoardPlayStep.PREPARE_END
		   && m_boardPlayStep != BoardPlayStep.END
		   && m_bFirstDropsEnd
		   )
		{
			// The other clocks measure from this timestamp. CheckComboing and the hint delay in
			// UpdateIdle compare against it.
			m_fTimeLastChecked = Time.realtimeSinceStartup;
			m_fTimeRemain = BoardCommon.GetInstance().m_LimitValue - (m_fTimeLastChecked - m_fTimeStartMain);
			if(m_fTimeRemain < 0)
			{
				if(BoardCommon.GetInstance().m_LimitType == MapPreferences.LimitType.Time )
				{
					m_fTimeRemain = 0;
					if(m_bfailFirst)
					{
						// The first time-out offers a purchase; m_bfailFirst makes later time-outs
						// final.
						PrepareGameEnd(BoardCommon.GameResultType.TimeFailBuy);
						m_bfailFirst = false;
					}
					else
					{
						PrepareGameEnd(BoardCommon.GameResultType.TimeFail);
					}
				}
				else
				{
					m_fTimeRemain = BoardCommon.GetInstance().m_LimitValue;
				}
			}
		}
		// The time label updates only on timed stages that are still in the Playing state.
		if( BoardCommon.GetInstance().m_LimitType == MapPreferences.LimitType.Time
		   && BoardCommon.GetInstance().m_PlayingState == BoardCommon.GameResultType.Playing
		   )
		{
			UpdateTime();
		}
	}

	/// <summary>
	/// Ends the combo chain once more than 1.5 s have passed since the last EndTurn without another
	/// turn.
	/// </summary>
	void CheckComboing()
	{
		float fElapsed = m_fTimeLastChecked - m_fTimeLastTurn;
		
		if(fElapsed > 1.5f)
		{
			SetComboZero();
		}
	}
	
	/// <summary>
	/// FindMatch calls this on every pass, and the m_bTurnStart guard makes only the first pass of
	/// a turn clear hints, disable input, reset the combo and clear the per-turn match lists.
	/// </summary>
	void StartTurn()
	{
		if(m_bTurnStart)
		{
			return;
		}
		ClearHint(true);
		ComputeTime();
		
		m_bTurnStart = true;
		m_bSpecialTileChecked = false;
		
		PlayerInput.GetInstance().EnableInput(false);
		
		SetComboZero();
		
		// A wilt crushed by an item since the last turn counts as a wilt decrease for this turn,
		// which stops ProcessInfect from spreading wilt.
		m_bWiltDecreased = m_bWiltCrashedByItem;
		m_bWiltCrashedByItem = false;
		m_allMatches.Clear();
		m_DroppingCells.Clear();
	}
	
	/// <summary>
	/// Ends a turn's match chain. Input comes back and the step returns to WAIT, unless a new match
	/// search is pending in MATCH_NORMAL or PREPARE_END; in that case the step is left alone so
	/// UpdateIdle runs FindMatch again. It then applies the turn cost and checks outcomes in
	/// priority order: too many shuffles, mission clear, moves used up, and otherwise wilt spread
	/// and a new hint.
	/// </summary>
	void EndTurn()
	{
		m_SwitchArr.Clear();
		m_bTurnStart = false;
		
		if(m_bNeedFindMatch
		   && (m_boardPlayStep == BoardPlayStep.MATCH_NORMAL || m_boardPlayStep == BoardPlayStep.PREPARE_END) 
		   )
		{
			Debug.LogWarning("m_bNeedFindMatch In EndTurn()");
		}
		else
		{
			m_boardPlayStep = BoardPlayStep.WAIT;	
			PlayerInput.GetInstance().EnableInput(true);
		}
		
		GamePanel.GetInstance().ShowComboResult(m_comboCount);
		
		// The first EndTurn after building the board only starts the clock and the turn count. The
		// opening cascade of matches therefore costs no turn and no time.
		if(!m_bFirstDropsEnd)
		{
			m_bFirstDropsEnd = true;
			m_fTimeRemain = m_iTurnLeft = BoardCommon.GetInstance().m_LimitValue;
			m_fTimeStartCount = m_fTimeStartMain = m_fTimeLastChecked = Time.realtimeSinceStartup;
			GamePanel.GetInstance().ActivateTutorial();
		}
		else
		{
			// A turn whose pass shuffled the board is not charged.
			if (m_iShufflingCount == 0) {
				m_iTurnLeft--;
			}
			GamePanel.GetInstance().TutorialNext();
		}
		
		if(BoardCommon.GetInstance().m_LimitType == MapPreferences.LimitType.Move )
		{
			UpdateTurn();
		}
		
		// Restarts the hint delay and the combo window from the moment this turn ended.
		m_fTimeLastHint = m_fTimeLastTurn = m_fTimeLastChecked;
		
		//-----------------------------------------------------
		if (m_iShufflingCount >= 3) {
			PrepareGameEnd(BoardCommon.GameResultType.TooManyShuffle);
			
		}
		else if(m_bMissionClear)
		{
			if(BoardCommon.GetInstance().m_LimitType == MapPreferences.LimitType.Time )
			{
				PrepareGameEnd(BoardCommon.GameResultType.TimeSuccess);
			}
			else
			{
				PrepareGameEnd(BoardCommon.GameResultType.TurnSuccess);
			}
		}
		else if(m_iTurnLeft == 0 && BoardCommon.GetInstance().m_LimitType == MapPreferences.LimitType.Move)
		{
			if(m_bfailFirst)
			{
				PrepareGameEnd(BoardCommon.GameResultType.TurnFailBuy);
				m_bfailFirst = false;
			}
			else
			{
				PrepareGameEnd(BoardCommon.GameResultType.TurnFail);
			}
		}
		else
		{
			ComputeTime();
			
			// Right after the first EndTurn, m_iTurnLeft equals the limit, so wilt only begins to
			// spread once at least one turn has been spent.
			if(m_iTurnLeft < BoardCommon.GetInstance().m_LimitValue)
			{
				ProcessInfect();
			}
			
			// MakeHint also starts a shuffle when it finds no possible move.
			MakeHint();
			
		}
		System.GC.Collect();

	}
	
	/// <summary>
	/// Moves the game into PREPARE_END once; later calls while already there are only logged.
	/// UpdateIdle then runs FindMatch in its end branch, which plays the result and any bonus.
	/// </summary>
	public void PrepareGameEnd( BoardCommon.GameResultType _type )
	{
		if(GamePanel.GetInstance().ValidPanel()
		   && m_boardPlayStep != BoardPlayStep.PREPARE_END)
		{
			BoardCommon.GetInstance().m_PlayingState = _type;
			GamePanel.GetInstance().Show_GameOver();
			PlayerInput.GetInstance().EnableInput(false);
			m_boardPlayStep = BoardPlayStep.PREPARE_END;
			ComputeTime();		
		}
		else
		{
			DeviceManager.GetInstance().Log(m_boardPlayStep, false);
		}

	}
	
	/// <summary>
	/// Final step of a stage. It pauses, stops every coroutine on this component, switches the
	/// music to the ending track, and either hands back to the map editor or clears the board and
	/// shows the result panel.
	/// </summary>
	public void ShowGameEnd()
	{
		SetPause(true,PauseCaller.Default);
		PlayerInput.GetInstance().EnableInput(!IsPaused());
		ComputeTime();
		m_boardPlayStep = BoardPlayStep.END;
		StopAllCoroutines();
		m_bProcessRunning = false;

		SoundManager.GetInstance().PlaySound(true, SoundType.Sounds_Cell_Ending);
		SoundManager.GetInstance().PlaySound(false, SoundType.Sounds_BG_game);
		SoundManager.GetInstance().PlaySound(false, SoundType.Sounds_BG_lobby);
		SoundManager.GetInstance().PlaySound(true, SoundType.Sounds_BG_Ending);

		if(ConstantObj.Instance.m_bEditMode)
		{
			TimeScale(TimeScaleType.Normal);
			MapEditorPanel.GetInstance().OnEndPlay();
		}
		else
		{
			ClearBoard();
			m_totalscore = m_score;
			if(MapDataManager.GetInstance().m_strMapFile == PlayerData.GetInstance().m_strGateQuestStage)
			{
				PanelManager.GetInstance().OnShowResultPanel(true,true);
			}
			else
			{
				NodeEpisodeMap OpenMapNode=MapDataManager.GetInstance().GetMap();
				if(OpenMapNode == null)
				{
					Debug.LogError("MapNode not found : "+MapDataManager.GetInstance().m_strMapFile);
				}
				int BestScore = OpenMapNode.UserBestScore;
				// The stored best score changes only when the stage was cleared and the new score
				// is higher.
				if(m_bMissionClear && BestScore < m_totalscore )
				{
					OpenMapNode.UserBestScore = m_totalscore;
				}
				PanelManager.GetInstance().OnShowResultPanel(true,OpenMapNode.Cleared);
			}
		}	
	}
	
	public bool CloseGame()
	{
		// The clear result is read before ClearBoard, so the return value reflects the finished
		// stage.
		bool bRet = m_bMissionClear;
	
		TimeScale(TimeScaleType.Normal);
		StopAllCoroutines();
		m_bProcessRunning = false;

		ClearBoard();
		return bRet;
	}
	
	
	/// <summary>
	/// Polled entry point of the state machine. When nothing is running and the step is a match
	/// step, it starts FindMatch and returns without updating the clock. In WAIT it updates the
	/// clock, lights the hint after 2 s without a turn, and ends a combo that has gone stale.
	/// </summary>
	public void UpdateIdle()
	{
		if(!GamePanel.GetInstance().ValidPanel() || IsPaused())
		{
			return;
		}
		
		if(IsIdle())
		{
			switch(m_boardPlayStep)
			{
			case BoardPlayStep.MATCH_NORMAL:
			case BoardPlayStep.MATCH_SWITCH:
			case BoardPlayStep.MATCH_DROP_FIRST:
			case BoardPlayStep.PREPARE_END:
				// Cleared before FindMatch starts, so that EndTurn can tell whether something
				// asked for another search while it ran.
				m_bNeedFindMatch = false;
				StartCoroutine("FindMatch");
				return;
			}
		}
		
		ComputeTime();
		
		if(m_boardPlayStep == BoardPlayStep.WAIT )
		{
			float fElapsedHint = m_fTimeLastChecked - m_fTimeLastHint;
			if(fElapsedHint > 2.0f)
			{
				ShowHint();
				m_fTimeLastHint = m_fTimeLastChecked;
			}
			if(m_comboCount > 0)
			{
				CheckComboing();
			}
		}
	}
	
	
	/// <summary>
	/// Called as each cell finishes its transition. The drop and build coroutines wait for
	/// m_DroppingCells to empty.
	/// </summary>
	public void CellDropEnded( BoardCell _cell)
	{
		m_DroppingCells.Remove(_cell);
	}
	
	/// <summary>
	/// Resets the score, combo, clock, turn count, pauses and shuffle state. With _bMission false
	/// the mission counts and flags survive, which NewStage4Map_Coroutine relies on when it resets
	/// timers again after InitMission.
	/// </summary>
	void ResetVariables( bool _bMission = true )
	{
		m_boardPlayStep = BoardPlayStep.NONE;
		
		m_score = 0;
		SetComboZero();
		
		m_bFirstDropsEnd = false;
		// The int limit is assigned to m_iTurnLeft and then widened to float for m_fTimeRemain, so
		// both start at the same value.
		m_fTimeRemain = m_iTurnLeft = BoardCommon.GetInstance().m_LimitValue;
		m_fTimeLastChecked = Time.realtimeSinceStartup;
		
		m_pauseCallers.Clear();
		
		if(_bMission)
		{
			m_MissionItemCounts.Clear();
			m_MissionScore = 0;
			m_bMissionClear = false;
			m_bScoreClear = false;
		}
		m_MissionCurrentCells.Clear();

		m_iShufflingCount = 0;
		m_bfailFirst = true;
		
		RestartTime();
	}
	
	void RestartTime()
	{
		m_fTimeStartCount = m_fTimeStartMain = Time.realtimeSinceStartup;
		if(BoardCommon.GetInstance().m_LimitType == MapPreferences.LimitType.Time )
		{
			UpdateTime();
		}
		GamePanel.GetInstance().SetLabelScore(m_score);	
	}
	
	/// <summary>
	/// Starts a stage from the map. It stops any running coroutines, restores time and music,
	/// disables input, clears all pauses and resets state. The step becomes GAME_START and the
	/// state Playing before the build coroutine runs, and a life is spent at the end.
	/// </summary>
	public void NewStage4Map()
	{
		StopAllCoroutines();
		m_bProcessRunning = false;
		
		PlayerData.GetInstance().GetPlayerData();
		PanelManager.GetInstance().OnNewStage();
		GamePanel.GetInstance().RepaintItems();
		
		TimeScale(TimeScaleType.Normal);
		SoundManager.GetInstance().PlaySound(false, SoundType.Sounds_BG_lobby);
		SoundManager.GetInstance().PlaySound(false, SoundType.Sounds_BG_Ending);
		SoundManager.GetInstance().PlaySound(true, SoundType.Sounds_BG_game);
		
		PlayerInput.GetInstance().EnableInput(false);
		
		m_pauseCallers.Clear();
		// m_pauseCallers is already empty here, so this only moves the time marks by the span
		// since the last recorded pause time.
		SetPause(false, PauseCaller.Default);
		
		ResetVariables();
		m_boardPlayStep = BoardPlayStep.GAME_START;
		BoardCommon.GetInstance().m_PlayingState = BoardCommon.GameResultType.Playing;
		StartCoroutine(NewStage4Map_Coroutine());
		PlayerData.GetInstance().DecreaseLives();
	}
	
	/// <summary>
	/// Editor play-test start. It matches NewStage4Map except that it skips player data and lives,
	/// sets up the mission right away, builds the tiles without waiting for an intro animation, and
	/// does not change m_PlayingState.
	/// </summary>
	public void StartStage4PlayTest()
	{
		StopAllCoroutines();
		m_bProcessRunning = false;

		GamePanel.GetInstance().RepaintItems();
		
		TimeScale(TimeScaleType.Normal);
		SoundManager.GetInstance().PlaySound(false, SoundType.Sounds_BG_lobby);
		SoundManager.GetInstance().PlaySound(false, SoundType.Sounds_BG_Ending);
		SoundManager.GetInstance().PlaySound(true, SoundType.Sounds_BG_game);
		
		PlayerInput.GetInstance().EnableInput(false);
		
		m_pauseCallers.Clear();
		SetPause(false, PauseCaller.Default);
		
		ResetVariables();
		InitMission();
		GamePanel.GetInstance().DisplayMission(m_bMissionClear, true);
		m_boardPlayStep = BoardPlayStep.GAME_START;
		
		CreateTileFromTiletypes();
		
		StartCoroutine(CreateBoardCells4PlayTest());
	}

	/// <summary>
	/// Copies the score target and, for colour and royal jelly missions, the configured item
	/// counts. It then adds one to index 0 for every map tile or cell of the mission's kind. A
	/// layered tile counts once whatever its level: a Web mission over Web1, Web3 and Web1Propolis1
	/// tiles starts at 3. Combined tiles count toward either of their two mission kinds.
	/// </summary>
	private void InitMission()
	{
		m_MissionScore = BoardCommon.GetInstance().m_MissionScore;
		if( m_MissionScore == 0 )
		{
			m_bScoreClear = true;
		}
		
		switch(BoardCommon.GetInstance().m_MissionType)
		{
		case MapPreferences.MissionType.Color:
		case MapPreferences.MissionType.RoyalJelly:
			// For royal jelly missions, the jelly cells counted below are added on top of the
			// first configured count.
			m_MissionItemCounts.AddRange(BoardCommon.GetInstance().m_MissionItems);
			break;
		}
		
		for(int at=0; at<BoardCommon.m_BoardSize; at++)
		{
			switch((TileType)MapDataManager.GetInstance().m_MapTiles[at])
			{
			case TileType.Web1:
			case TileType.Web2:
			case TileType.Web3:
				if( BoardCommon.GetInstance().m_MissionType == MapPreferences.MissionType.Web )
				{
					if(m_MissionItemCounts.Count == 0)
					{
						m_MissionItemCounts.Add(1);
					}
					else
					{
						m_MissionItemCounts[0]++;
                    }
				}
				break;
			case TileType.Propolis1:
			case TileType.Propolis2:
			case TileType.Propolis3:
				if( BoardCommon.GetInstance().m_MissionType == MapPreferences.MissionType.Propolis )
				{
					if(m_MissionItemCounts.Count == 0)
					{
						m_MissionItemCounts.Add(1);
					}
					else
					{
						m_MissionItemCounts[0]++;
					}
				}
				break;
			case TileType.Jail1:
			case TileType.Jail2:
			case TileType.Jail3:
				if( BoardCommon.GetInstance().m_MissionType == MapPreferences.MissionType.Jail )
				{
					if(m_MissionItemCounts.Count == 0)
					{
						m_MissionItemCounts.Add(1);
					}
					else
					{
						m_MissionItemCounts[0]++;
					}
				}
				break;
			case TileType.Wilt:
				if( BoardCommon.GetInstance().m_MissionType == MapPreferences.MissionType.Wilt)
				{
					if(m_MissionItemCounts.Count == 0)
					{
						m_MissionItemCounts.Add(1);
					}
					else
					{
						m_MissionItemCounts[0]++;
					}
				}
				break;
			case TileType.Web1Propolis1:
				if( BoardCommon.GetInstance().m_MissionType == MapPreferences.MissionType.Web )
				{
					if(m_MissionItemCounts.Count == 0)
					{
						m_MissionItemCounts.Add(1);
					}
					else
					{
						m_MissionItemCounts[0]++;
					}
				}
				if( BoardCommon.GetInstance().m_MissionType == MapPreferences.MissionType.Propolis )
				{
					if(m_MissionItemCounts.Count == 0)
					{
						m_MissionItemCounts.Add(1);
					}
					else
					{
						m_MissionItemCounts[0]++;
					}
				}
				break;
			case TileType.Jail1Propolis1:
				if( BoardCommon.GetInstance().m_MissionType == MapPreferences.MissionType.Jail )
				{
					if(m_MissionItemCounts.Count == 0)
					{
						m_MissionItemCounts.Add(1);
					}
					else
					{
						m_MissionItemCounts[0]++;
					}
				}
				if( BoardCommon.GetInstance().m_MissionType == MapPreferences.MissionType.Propolis )
				{
					if(m_MissionItemCounts.Count == 0)
					{
						m_MissionItemCounts.Add(1);
					}
					else
					{
						m_MissionItemCounts[0]++;
					}
				}
				break;
			}
			
			if( (CellType)MapDataManager.GetInstance().m_MapCells[at] == CellType.RoyalJelly && BoardCommon.GetInstance().m_MissionType == MapPreferences.MissionType.RoyalJelly)
			{
				if(m_MissionItemCounts.Count == 0)
				{
					m_MissionItemCounts.Add(1);
				}
				else
				{
					m_MissionItemCounts[0]++;
				}
			}
		}
	}
	
	/// <summary>
	/// Build sequence for a map stage. The mission is set up and shown first, then the coroutine
	/// waits for the start animation. Timers are reset again without touching the mission so the
	/// intro time is not counted. Tiles are built next, and the cells drop in last.
	/// </summary>
	private IEnumerator NewStage4Map_Coroutine()
	{
		m_bProcessRunning = true;
		ResetVariables();
		InitMission();
		GamePanel.GetInstance().DisplayMission(m_bMissionClear, true);
		
		while(!GamePanel.GetInstance().IsEndGameStartAni()){
			yield return new WaitForEndOfFrame();
		}
		SetPause(false,PauseCaller.Default);	
		
		ResetVariables( false );
		CreateTileFromTiletypes();
		
		yield return StartCoroutine(CreateBoardCells4PlayTest());
		
		yield return null;
	}
	
	/// <summary>
	/// Creates every cell and drops it in from nine steps above its tile, then waits for all drops
	/// and any pause to finish. It finally sets MATCH_NORMAL with a pending search, so UpdateIdle
	/// runs the first FindMatch over the new board.
	/// </summary>
	private IEnumerator CreateBoardCells4PlayTest()
	{
		List<int> randomColors = new List<int>();
		List<int> randomRemains = new List<int>();
		for( int i = 0 ; i < BoardCommon.GetInstance().m_MaxColors ; i++ )
		{
			randomColors.Add (-1);
			randomRemains.Add(i);
		}
		
		int nCell = 0;
		for(int col=0; col<9; col++)
		{	
			for(int row=0; row<9; row++)
			{
				BoardTile tile = BoardCommon.GetInstance().GetTile(nCell);
				CellType cellType = (CellType)MapDataManager.GetInstance().m_MapCells[nCell];
				
				if(BoardCell.IsRandomColor(cellType))
				{
					// Random-colour placeholders RandC1 and up each map to a distinct real colour.
					// The first time a placeholder index appears it takes an unused colour, and
					// every later cell with that placeholder gets the same colour. Example with 5
					// colours: the first RandC1 might draw colour 3, after which every RandC1
					// becomes Color1+3 and only colours 0, 1, 2 and 4 remain for RandC2.
					int ranArIdx = (int)cellType - (int)CellType.RandC1 ;
					if( ranArIdx >= BoardCommon.GetInstance().m_MaxColors )
					{
						Debug.LogError("Error : Random Color >= m_MaxColors");
						// Clamping keeps the index below m_MaxColors, and randomRemains starts
						// with m_MaxColors entries, so a draw can only happen while colours
						// remain.
						ranArIdx = BoardCommon.GetInstance().m_MaxColors - 1;
					}
					if( randomColors[ranArIdx] == -1 )
					{
						int randomColorIdx = Random.Range(0, randomRemains.Count);
						randomColors[ranArIdx] = randomRemains[randomColorIdx];
						randomRemains.RemoveAt(randomColorIdx);
					}
					cellType = CellType.Color1 + randomColors[ranArIdx];
				}
				
				BoardCell cell = BoardCommon.GetInstance().CreateCell(nCell, row, col, cellType);
				if(cellType == CellType.RoyalJelly && BoardCommon.GetInstance().m_MissionType == MapPreferences.MissionType.RoyalJelly)
				{
					// Royal jelly placed by the map counts toward the mission from the start.
					m_MissionCurrentCells.Add(cell);
				}
				CellBombType bombType = (CellBombType)MapDataManager.GetInstance().m_MapBombs[nCell];
				if( bombType != CellBombType.NONE )
				{
					CellChangeToBomb( nCell, cell, bombType);
				}
				
				CellDrop(cell, tile.transform.localPosition, 9, BoardCell.CellTransType.NewCell);
				nCell++;
			}
		}
		GamePanel.GetInstance().DisplayMission(m_bMissionClear, true);
		
		MakeHint();
		
		while( m_DroppingCells.Count > 0 || IsPaused()){
			yield return new WaitForFixedUpdate();
		}

		m_boardPlayStep = BoardPlayStep.MATCH_NORMAL;
		m_bNeedFindMatch = true;
		m_bProcessRunning = false;
		
		yield return null;
	}
	
	/// <summary>
	/// Rebuilds the tile layer from the map arrays and places portals. It creates cells only while
	/// m_PlayingState holds the enum's default value. After all tiles exist, it resolves start and
	/// paired portals and roter and moving-block tiles. The outline comes last because it depends
	/// on the final tile types.
	/// </summary>
	public void CreateTileFromTiletypes()
	{
		BoardCommon.GetInstance().ClearBoard();
		int nCell = 0;
		for(int row=0; row<9; row++)
		{	
			for(int col=0; col<9; col++)
			{
				BoardCommon.GetInstance().CreateTile(nCell, col, row, (TileType)MapDataManager.GetInstance().m_MapTiles[nCell]);
                
                BoardCommon.GetInstance().CreatePortal(nCell, col, row, (PortalType)MapDataManager.GetInstance().m_MapPortals[nCell]);

				if( BoardCommon.GetInstance().m_PlayingState == default(BoardCommon.GameResultType) )
				{
					BoardCell cell = BoardCommon.GetInstance().CreateCell(nCell, col, row, (CellType)MapDataManager.GetInstance().m_MapCells[nCell]);
					cell.SetPosition(BoardCommon.GetInstance().GetTile(nCell).transform.localPosition);
	
					CellBombType bombType = (CellBombType)MapDataManager.GetInstance().m_MapBombs[nCell];
					if( bombType != CellBombType.NONE )
					{
						CellChangeToBomb( nCell, cell, bombType);
					}
				}
				nCell++;
			}
		}
        PrepareStartPortal();
        PrepareInOutPortal();
        PreparePostProcessingTiles();
        
		CreateBoarderOutline();
	}

    /// <summary>
    /// Records for each column the row of its Start portal, or -1 when there is none. Runs of nine
    /// consecutive indexes are treated as one column. A second Start portal in the same column
    /// makes it return false without storing anything.
    /// </summary>
    public bool PrepareStartPortal()
    {
        int[] newStarts = new int[BoardCommon.m_cols];
        for (int i = 0; i < newStarts.Length; i++)
        {
            newStarts[i] = -1;
        }
        int nCell = 0;
        for (int c = 0; c < 9; c++)
        {
            for (int r = 0; r < 9; r++, nCell++)
            {
                PortalType type = (PortalType)MapDataManager.GetInstance().m_MapPortals[nCell];
                if (type == PortalType.Start)
                {
                    if (newStarts[c] != -1)
                    {
                        return false;
                    }
                    newStarts[c] = r;
                }
            }
        }

        BoardCommon.GetInstance().SetStartRows(newStarts);
        return true;
    }

    /// <summary>
    /// Pairs In and Out portals by their number. It returns 0 and stores the pairs on success, or
    /// the 1-based number of the first pair that is duplicated or has only one end. Example: In3 at
    /// index 10 with no Out3 returns 3. Out values are tested first, so the enum must list every
    /// Out value above every In value.
    /// </summary>
    public int PrepareInOutPortal()
    {
        int[] sout = new int[16];
        int[] sin = new int[16];

        for (int i = 0; i < sout.Length; i++)
        {
            sout[i] = sin[i] = -1;
        }
        for (int nCell = 0; nCell < BoardCommon.m_BoardSize; nCell++)
        {
            PortalType type = (PortalType)MapDataManager.GetInstance().m_MapPortals[nCell];
            if (type >= PortalType.Out1)
            {
                if (sin[(int)type - (int)PortalType.Out1] >= 0)
                {
                    return (((int)type - (int)PortalType.Out1) + 1);
                }
                // The cell index of an Out portal goes into sin and that of an In portal into
                // sout. SetInOutPortals receives them in that order, and FindCellCreateDrop11
                // looks up m_InPortals by Out number.
                sin[(int)type - (int)PortalType.Out1] = nCell;
            }
            else if (type >= PortalType.In1)
            {
                if (sout[(int)type - (int)PortalType.In1] >= 0)
                {
                    return (((int)type - (int)PortalType.In1) + 1);
                }
                sout[(int)type - (int)PortalType.In1] = nCell;
            }
        }

        for (int i = 0; i < sout.Length; i++)
        {
            if ((sout[i] < 0 && sin[i] >= 0) || (sout[i] >= 0 && sin[i] < 0))
            {
                return (i + 1);
            }
        }
        BoardCommon.GetInstance().SetInOutPortals(sout, sin);
        return 0;
    }

    /// <summary>
    /// Registers moving blocks and turns roter tiles into blade tiles, unless _bCheckOnly is set.
    /// Moving-block tile values fall into groups of six: value/6 gives the kind (0, 1 or 2) and
    /// value%6 the facing direction. Every kind-1 tile needs a kind-2 tile on its opposite side.
    /// The method returns 1 when the counts differ, 2 when one kind-1 tile lacks that partner, and
    /// 0 when all pair up.
    /// </summary>
    public int PreparePostProcessingTiles(bool _bCheckOnly = false)
    {
        BoardCommon.GetInstance().m_RoterIndexes.Clear();
        BoardCommon.GetInstance().m_MovingBlocks.Clear();

        List<BoardTile> pairTiles = new List<BoardTile>();
        List<int> pairBased = new List<int>();
        for (int nCell = 0; nCell < BoardCommon.m_BoardSize; nCell++)
        {
            BoardTile tile = BoardCommon.GetInstance().GetTile(nCell);
            if (tile.m_tileType >= TileType.MovingBlock1_0 && tile.m_tileType <= TileType.MovingBlock2T_10)
            {
                if (!_bCheckOnly)
                {
                    BoardCommon.GetInstance().m_MovingBlocks.Add(nCell);
                }

                int type = (((int)tile.m_tileType) - (int)TileType.MovingBlock1_0) / 6;
                switch (type)
                {
                    case 1:
                        pairTiles.Add(tile);
                        break;
                    case 2:
                        pairBased.Add(nCell);
                        break;
                }
            }
            else if (!_bCheckOnly)
            {
                switch (tile.m_tileType)
                {
                    case TileType.RoterCounterClockwise:
                    case TileType.RoterClockwise:
                        BoardCommon.GetInstance().Change2RoterBlades(nCell);
                        break;
                }
            }
        }

        if (pairTiles.Count != pairBased.Count)
        {
            return 1;
        }

        while (pairTiles.Count > 0)
        {
            BoardTile pairTile = pairTiles[0];
            int direction = ((int)pairTile.m_tileType - (int)TileType.MovingBlock1_0) % 6;
            // Adding 3 modulo 6 gives the opposite direction. Example: a kind-1 tile at offset 8
            // has direction 2 and must find its kind-2 partner in direction 5.
            int direction2 = (direction + 3) % 6;
            int based = BoardCommon.GetInstance().GetNeighbourIndex(pairTile.GetBoardIndex(), (BoardNeighborNames)direction2);
            if (based == -1 || !pairBased.Contains(based))
            {
                return 2;
            }
            // Each kind-2 tile is used by at most one kind-1 tile.
            pairBased.Remove(based);
            pairTiles.RemoveAt(0);
        }

        return 0;
    }

	/// <summary>
	/// Draws an outline segment on every side of a non-empty tile that faces the board edge or an
	/// empty tile.
	/// </summary>
	public void CreateBoarderOutline()
	{
		GamePanel.GetInstance().ClearBoardHierarchy(true);
		int nCell = 0;
		for(int row=0; row<9; row++)
		{	
			for(int col=0; col<9; col++)
			{
				BoardTile tile = BoardCommon.GetInstance().GetTile(nCell);
				if( tile.m_tileType != TileType.Empty )
				{
					for( int dir = 0 ; dir < (int)BoardNeighborNames.BNN_MAX ; dir++)
					{
						int idx = BoardCommon.GetInstance().GetNeighbourIndex(tile,(BoardNeighborNames)dir);
						if( idx == -1 )
						{
							BoardCommon.GetInstance().CreateOutline(nCell, col, row, dir);
						}
						else
						{
							BoardTile tileN = BoardCommon.GetInstance().GetTile(idx);
							if( tileN.m_tileType == TileType.Empty )
							{
								BoardCommon.GetInstance().CreateOutline(nCell, col, row, dir);
							}
						}
					}
				}
				nCell++;
			}
		}
	}
	
	/// <summary>
	/// Enum values from LINE_V up are treated as line bombs, and CIRCLE_BOMB as a circle bomb. Any
	/// other value leaves the cell unchanged. The map array is updated so the map keeps the cell's
	/// bomb.
	/// </summary>
	public void CellChangeToBomb(int _idx, BoardCell _cell, CellBombType _bombType)
	{
		if(_bombType >= CellBombType.LINE_V)
		{
			_cell.ChangeToLineBomb( _bombType );
			MapDataManager.GetInstance().m_MapBombs[_idx] = (int)_bombType;
		}	
		else if(_bombType == CellBombType.CIRCLE_BOMB)
		{
			_cell.ChangeToCircleBomb();
			MapDataManager.GetInstance().m_MapBombs[_idx] = (int)_bombType;
		}
	}

	/// <summary>
	/// Makes the cell at _idx match a tile's cell type and bomb. An empty slot gets a new cell. A
	/// cell of another type is replaced and destroyed, unless _cellType is None. A cell of the same
	/// type only gets its bomb changed. The map arrays are written only when _bSetToMap is true,
	/// except that a newly filled slot always records its cell type.
	/// </summary>
	public void ChangeCellDefendOnTile( CellType _cellType, CellBombType _bombType, Vector3 _pos, int _idx, int _row, int _col, bool _bSetToMap = true )
	{
		BoardCell cell = BoardCommon.GetInstance().GetCell(_idx);
		
		if(!cell)
		{
			BoardCell newCell = BoardCommon.GetInstance().GetNewCell(_cellType);
			newCell.SetPosition(_pos);
			newCell.SetBoardIndex(_idx, _row, _col);
			BoardCommon.GetInstance().SetCell(newCell);
			
			MapDataManager.GetInstance().m_MapCells[_idx] = (int)newCell.m_cellType;
			
			if(newCell.m_bombType != _bombType)
			{
				CellChangeToBomb( _idx, newCell, _bombType);
			}
			if( _bSetToMap )
			{
				MapDataManager.GetInstance().m_MapBombs[_idx] = (int)newCell.m_bombType;
			}
		}
		else if(cell.m_cellType != _cellType && _cellType != CellType.None)
		{
			BoardCell newCell = BoardCommon.GetInstance().GetNewCell(_cellType);
			newCell.SetPosition(_pos);
			newCell.SetBoardIndex(_idx, _row, _col);
			BoardCommon.GetInstance().SetCell(newCell);
			
			GameObject.Destroy(cell.gameObject);

			if( _bSetToMap )
			{
				MapDataManager.GetInstance().m_MapCells[_idx] = (int)newCell.m_cellType;
				MapDataManager.GetInstance().m_MapBombs[_idx] = (int)newCell.m_bombType;
			}
		}
		else if(cell.m_bombType != _bombType )
		{
			CellChangeToBomb( _idx, cell, _bombType);
			
			if( _bSetToMap )
			{
				MapDataManager.GetInstance().m_MapBombs[_idx] = (int)_bombType;
			}
		}
	}
	
	/// <summary>
	/// Chooses the cell type that the tile type requires and applies it with no bomb.
	/// </summary>
	public void ChangeCellDefendOnTile( BoardTile _tile,  bool _bSetToMap = true )
	{
		CellType cellType = BoardTile.GetCellType_DefendOnTile( _tile.m_tileType );
		
		ChangeCellDefendOnTile( cellType, CellBombType.NONE, _tile.transform.localPosition, _tile.GetBoardIndex(), _tile.GetBoardRow(), _tile.GetBoardColumn(), _bSetToMap );
	}
	
	/// <summary>
	/// Fills all 81 positions with No tiles and random cells, each dropping from nine steps above.
	/// </summary>
	private void CreateBoard()
	{
		ComputeTime();
		int nCell = 0;
		for(int row=0; row<9; row++)
		{	
			for(int col=0; col<9; col++)
			{
				BoardCommon.GetInstance().CreateTile(nCell, col, row, TileType.No);
				BoardTile tile = BoardCommon.GetInstance().GetTile(nCell);
				BoardCell cell = BoardCommon.GetInstance().CreateCell(nCell, col, row, CellType.Random);
				CellDrop(cell, tile.transform.localPosition, 9, BoardCell.CellTransType.NewCell);
				nCell++;
			}
		}
	}
	
	/// <summary>
	/// Stops ending animations, destroys their parent objects after 0.1 s, then clears
	/// BoardCommon's board.
	/// </summary>
	public void ClearBoard()
	{
		AnimationEvent[] anievtArr = GamePanel.GetInstance().GameFrontAniRoot.GetComponentsInChildren<AnimationEvent>();
		for(int i = 0 ; i < anievtArr.Length ; i++)
        {
            anievtArr[i].StopAnimation();
            GameObject.Destroy(anievtArr[i].transform.parent.gameObject, 0.1f);
		}
		
		BoardCommon.GetInstance().ClearBoard();
		System.GC.Collect();
	}
	
	/// <summary>
	/// One pass of the turn loop, started by UpdateIdle. In PREPARE_END it plays the end sequence:
	/// a purchase offer, a bonus round, or the result screen. In MATCH_DROP_FIRST it only drops.
	/// Otherwise it resolves one round of matches and drops; FindMatch runs again while the step
	/// stays MATCH_NORMAL, and calls EndTurn once nothing matched.
	/// </summary>
	private IEnumerator FindMatch()
	{
		m_bProcessRunning = true;
		
		StartTurn();
		
		m_MatchesGroups.Clear();
		m_NextMatchesGroups.Clear();
		m_NextCells.Clear();
		
		if(m_boardPlayStep == BoardPlayStep.PREPARE_END )
		{
			while(!GamePanel.GetInstance().IsEndAniGameOver())
			{
				yield return new WaitForEndOfFrame();
			}
			
			bool bonusMatch = false;
			bool showEnd = true;
			switch( BoardCommon.GetInstance().m_PlayingState )
			{
			case BoardCommon.GameResultType.TimeSuccess:
			case BoardCommon.GameResultType.TurnSuccess:
				bonusMatch = true;
				break;
				
			case BoardCommon.GameResultType.TimeFailBuy:
				if(!ConstantObj.Instance.m_bEditMode)
				{
					// Pauses while the purchase panel is open, then waits until the current panel
					// is the game panel again.
					OnShowPausePanel(true);
					
					PanelManager.GetInstance().ShowHidePanel(PanelType.TimePurchase, true);
					while(PanelManager.GetInstance().PanelCurrent != PanelType.Game)
					{
						yield return new WaitForEndOfFrame();
					}
					OnShowPausePanel(false);
					// A purchase that added time leaves m_fTimeRemain above zero. The stage then
					// returns to Playing with one extra second and resumes matching instead of
					// ending.
					if(m_fTimeRemain > 0)
					{
						m_fTimeRemain++;
						BoardCommon.GetInstance().m_PlayingState = BoardCommon.GameResultType.Playing;
						showEnd = false;
						m_boardPlayStep = BoardPlayStep.MATCH_NORMAL;
					}
				}
				break;

			case BoardCommon.GameResultType.TurnFailBuy:
				if(!ConstantObj.Instance.m_bEditMode)
				{
					OnShowPausePanel(true);
					PanelManager.GetInstance().ShowHidePanel(PanelType.TurnPurchase, true);
					while(PanelManager.GetInstance().PanelCurrent != PanelType.Game)
					{
						yield return new WaitForEndOfFrame();
					}
					OnShowPausePanel(false);
					if(m_iTurnLeft > 0)
					{
						m_iTurnLeft++;
						BoardCommon.GetInstance().m_PlayingState = BoardCommon.GameResultType.Playing;
						showEnd = false;
						m_boardPlayStep = BoardPlayStep.MATCH_NORMAL;
					}
				}
				break;
			}
			
			// Ending bonus after a win. Remaining bombs go off first. On timed stages each
			// remaining second then becomes 1000 points. On move stages each remaining turn turns
			// a random plain coloured cell on a Normal tile into a line bomb. Example: 3 turns
			// left and 10 such cells gives 3 bombs, 0 turns, then a detonation round.
			if(bonusMatch)
			{
				GamePanel.GetInstance().ShowEndingBonusAni(true);
				do
				{
					yield return new WaitForSeconds(0.1f);
				}while(!GamePanel.GetInstance().IsEndEndingBonusAni());
				
				// The values at the moment of clearing are captured before the bonus changes the
				// score and the counters, for the editor's message.
				int iClearedTimeTurn = BoardCommon.GetInstance().m_LimitType == MapPreferences.LimitType.Time ? (int)(BoardCommon.GetInstance().m_LimitValue - m_fTimeRemain) : BoardCommon.GetInstance().m_LimitValue - m_iTurnLeft;
				int iClearedScore = m_score;
				yield return StartCoroutine(Coroutine_RemainedBombMatch());
				
				if(BoardCommon.GetInstance().m_LimitType == MapPreferences.LimitType.Time )
				{
					while( m_fTimeRemain > 0)
					{
						GamePanel.GetInstance().ShowHideAniTimeToBonus(true);
						while(!GamePanel.GetInstance().IsEndAniTimeToBonus())
						{
							yield return new WaitForEndOfFrame();
						}
						GamePanel.GetInstance().ShowHideAniTimeToBonus(false);
						m_fTimeRemain--;
						UpdateTime();
						AddScore(1000);
					}
				}
				else
				{
					while( m_iTurnLeft > 0 )
					{
						List<BoardCell> remainedCells = new List<BoardCell>();
						for(int nCell = 0 ; nCell < BoardCommon.m_BoardSize ; nCell++)
						{
							BoardTile tile = BoardCommon.GetInstance().GetTile(nCell);
							if(tile.m_tileType == TileType.Normal)
							{
								BoardCell cell = BoardCommon.GetInstance().GetCell(nCell);
								if(cell && BoardCell.IsColor(cell.m_cellType) && cell.m_bombType == CellBombType.NONE)
								{
									remainedCells.Add(cell);
								}
							}
						}
						// With no plain coloured cell left, the remaining turns are not converted.
						if( remainedCells.Count == 0 )
							break;
						while( m_iTurnLeft > 0 && remainedCells.Count > 0)
						{
							int rand = Random.Range(0,remainedCells.Count);
							NGUITools.AddChild(GamePanel.GetInstance().GetPanelTiles1(),ConstantObj.Instance.m_EffectRemainedTurnFly).GetComponent<TweenPosition>().to = remainedCells[rand].GetPosition();
							yield return new WaitForSeconds(0.1f);
							remainedCells[rand].ChangeToLineBomb((BoardNeighborNames)Random.Range(0, 3));
							remainedCells.RemoveAt(rand);
							SoundManager.GetInstance().PlaySound(true, SoundType.Sounds_Ending_Bonus_Bomb);
							m_iTurnLeft--;
							UpdateTurn();
							yield return new WaitForSeconds(0.05f);
						}
						yield return StartCoroutine(Coroutine_RemainedBombMatch());
					}
				}

				if(ConstantObj.Instance.m_bEditMode)
				{
					MapEditorPanel.GetInstance().SetMessage("TimeTurn["+iClearedTimeTurn+"]\r\nClear["+iClearedScore+"]/Final["+m_score+"]");
				}

				GamePanel.GetInstance().ShowEndingBonusAni(false);
				
			}
			
			if(showEnd)
			{
				yield return new WaitForSeconds(1.5f);
				ShowGameEnd();
			}
		}
		else if(m_boardPlayStep == BoardPlayStep.MATCH_DROP_FIRST)
		{
			yield return StartCoroutine(Coroutine_Drop());
			m_boardPlayStep = BoardPlayStep.MATCH_NORMAL;
		}
		else
		{
			// NoFirst tiles turn into Normal tiles on every pass until the first drops have ended.
			if(!m_bFirstDropsEnd)
			{
				NoFirstToNormal();
			}
			
			yield return StartCoroutine(Coroutine_NormalMatch());
			
			if(m_bNormalMatchFound)
			{	
				yield return StartCoroutine(Coroutine_Drop());
				
				// Roter and moving-block tiles act once per turn, after the first drop of a turn
				// that matched. Each one that moves cells waits for the moves to land and then
				// drops again.
				if(!m_bSpecialTileChecked)
				{
					m_bSpecialTileChecked = true;
					yield return new WaitForSeconds(0.1f);
					
					if(CheckRoter())
					{
						while( m_DroppingCells.Count > 0 || IsPaused()){
							yield return new WaitForSeconds(0.1f);
						}
						yield return StartCoroutine(Coroutine_Drop());
					}
					
					if(CheckMovingBlock())
					{
						while( m_DroppingCells.Count > 0 || IsPaused()){
							yield return new WaitForSeconds(0.1f);
						}
						yield return StartCoroutine(Coroutine_Drop());
					}
				}
				
				// Staying in MATCH_NORMAL makes UpdateIdle run FindMatch again, so the cascade
				// continues until a pass finds nothing.
				m_boardPlayStep = BoardPlayStep.MATCH_NORMAL;
			}
			else
			{
				EndTurn();
			}
		}
		
		// The board is released before the coroutine waits out a pause.
		m_bProcessRunning = false;
		System.GC.Collect();

        while (IsPaused())
        {
            yield return new WaitForFixedUpdate();
        }
        yield return null;
	}

	/// <summary>
	/// Spawns the clear-bomb effect and waits, polling every 0.2 s, until its animation ends.
	/// </summary>
	IEnumerator Coroutine_ShowClearBombEffect()
	{
		GameObject obj = NGUITools.AddChild(GamePanel.GetInstance().GetPanelTiles1(),ConstantObj.Instance.m_EffectClearDie);
		AnimationEvent anim = obj.transform.GetChild(0).GetComponentInChildren<AnimationEvent>();
		yield return new WaitForSeconds(0.2f);
		while( !anim.IsAnimationEnd() )
		{
			yield return new WaitForSeconds(0.2f);
		}
		yield return null;
		
	}
	
	/// <summary>
	/// Resolves special swap combos when exactly two cells were swapped, and sets
	/// m_bNormalMatchFound for each combo it handles. A clear bomb wipes the board. Two dot bombs
	/// become a clear bomb. A dot bomb with a circle or line bomb turns every cell of that colour
	/// into that bomb type. A dot bomb with a plain cell clears that colour. Two circles make a
	/// larger blast. Two lines, or a line with a circle, become multi-line bombs.
	/// </summary>
	IEnumerator Coroutine_CheckSwitchArray()
	{
		if (m_SwitchArr.Count == 2)
		{
			if(m_SwitchArr[0].m_cellType == CellType.ClearBomb || m_SwitchArr[1].m_cellType == CellType.ClearBomb)
			{
				if(m_SwitchArr[0].m_cellType == CellType.ClearBomb)
				{
					CellForceKill(m_SwitchArr[1]);
				}
				else
				{
					CellForceKill(m_SwitchArr[0]);
				}
				
				m_bNormalMatchFound = true;
				m_SwitchArr.Clear();
				
				// Queues every bomb-effectable tile, so the die effect crashes the whole board.
				AddAll_ToMatch();
				
				yield return StartCoroutine(Coroutine_ShowClearBombEffect());
				yield return StartCoroutine(Coroutine_MatchDieEffect(0.3f));
			}
			else if(m_SwitchArr[0].m_bombType == CellBombType.DOT_BOMB || m_SwitchArr[1].m_bombType == CellBombType.DOT_BOMB)
			{
				if(m_SwitchArr[0].m_bombType == CellBombType.DOT_BOMB && m_SwitchArr[1].m_bombType == CellBombType.DOT_BOMB)
				{
					BoardCommon.GetInstance().ChangeCell(m_SwitchArr[0], CellType.ClearBomb);
					CellForceKill(m_SwitchArr[0]);
					CellForceKill(m_SwitchArr[1]);
					m_bNormalMatchFound = true;
					m_SwitchArr.Clear();
					AddAll_ToMatch();
					
					yield return StartCoroutine(Coroutine_ShowClearBombEffect());
					yield return StartCoroutine(Coroutine_MatchDieEffect(0.3f));
				}
				else
				{
					bool bDotIs0 = m_SwitchArr[0].m_bombType == CellBombType.DOT_BOMB ? true : false;
					BoardCell cellDot =  bDotIs0 ? m_SwitchArr[0] : m_SwitchArr[1];
					BoardCell bombCell = bDotIs0 ? m_SwitchArr[1] : m_SwitchArr[0];
					
					if(bombCell.m_bombType == CellBombType.CIRCLE_BOMB||bombCell.m_bombType == CellBombType.LINE_BOMB)
					{
						m_bNormalMatchFound = true;
						
						m_allMatches.Add(bombCell.GetBoardIndex());
						m_MatchesGroups.Add(bombCell.GetBoardIndex());
						
						CellType color = bombCell.m_cellType;
						
						BoardCommon.GetInstance().ChangeCell(m_SwitchArr[0], color);
						CellForceKill(m_SwitchArr[0]);
						CellForceKill(m_SwitchArr[1]);
						
						// Each cell of the bomb cell's colour without a bomb gets that bomb type,
						// and every cell of that colour is queued. The pause of 0.2 s per cell
						// staggers the effect, so a board with eight such cells takes 1.6 s.
						for(int idx = 0 ; idx < BoardCommon.m_BoardSize ; idx++)
						{
							BoardCell cell = BoardCommon.GetInstance().GetCell(idx);
							if(cell && cell.m_cellType == color)
							{
								if(cell.m_bombType == CellBombType.NONE)
								{
									if(bombCell.m_bombType == CellBombType.CIRCLE_BOMB)
									{
										cell.ChangeToCircleBomb();
									}
									else if(bombCell.m_bombType == CellBombType.LINE_BOMB)
									{
										cell.ChangeToLineBomb((BoardNeighborNames)Random.Range(0, 3));
									}
								}
								m_allMatches.Add(cell.GetBoardIndex());
								m_MatchesGroups.Add(cell.GetBoardIndex());
								
								yield return new WaitForSeconds(0.2f);
							}
						}
						
						if(bombCell.m_bombType == CellBombType.CIRCLE_BOMB)
						{
							AddScoreAndShow(bombCell,2000);
						}
						else if(bombCell.m_bombType == CellBombType.LINE_BOMB)
						{
							AddScoreAndShow(bombCell,1500);
						}
						
						m_SwitchArr.Clear();
						
						yield return StartCoroutine(Coroutine_MatchDieEffect(0.3f));
					}
					else if(bombCell.m_bombType == CellBombType.NONE)
					{
						m_bNormalMatchFound = true;
						
						m_allMatches.Add(cellDot.GetBoardIndex());
						m_MatchesGroups.Add(cellDot.GetBoardIndex());
						
						CellType type = bombCell.m_cellType;
						
						m_SwitchArr.Clear();
						
						yield return StartCoroutine(Coroutine_MatchDieEffect(0.3f));
						yield return StartCoroutine(Coroutine_CellColorMatch(type));
					}
				}
			}
			else if(m_SwitchArr[0].m_bombType == m_SwitchArr[1].m_bombType)
			{
				BoardCell newCell=null;
				
				switch(m_SwitchArr[0].m_bombType)
				{
				case CellBombType.CIRCLE_BOMB:
					m_NextMatchesGroups.Clear();
					
					// The larger blast collects cells within two steps into m_NextMatchesGroups.
					// Those are moved straight into the match lists here instead of waiting for a
					// blast wave.
					MakeCircleCellList2(m_SwitchArr[0].GetBoardIndex(), m_SwitchArr[0]);
					CellForceKill(m_SwitchArr[1]);
					
					m_SwitchArr[0].m_bombType = CellBombType.CIRCLE_BOMB2;
					m_SwitchArr[0].ShowEffect(BoardNeighborNames.BNN_NONE);
					m_bNormalMatchFound = true;
					
					m_allMatches.Add(m_SwitchArr[0].GetBoardIndex());
					m_MatchesGroups.Add(m_SwitchArr[0].GetBoardIndex());
					
					for(int i = 0 ; i < m_NextMatchesGroups.Count ; i++)
					{
						int idx = BoardCommon.GetInstance().GetCell( m_NextMatchesGroups[i]).GetBoardIndex();
						m_allMatches.Add(idx);
						m_MatchesGroups.Add(idx);
					}
					m_NextMatchesGroups.Clear();
					// The partner cell was force-killed above, so it is removed from the crash
					// list.
					m_MatchesGroups.Remove( m_SwitchArr[1].GetBoardIndex() );
					
					AddScoreAndShow(m_SwitchArr[0],1200);
					m_SwitchArr.Clear();
					
					yield return StartCoroutine(Coroutine_MatchDieEffect(0.3f));
					break;
				case CellBombType.LINE_BOMB:
					// The line bomb combines its own directions with the partner's and replaces
					// the cell on the board.
					newCell = m_SwitchArr[0].ChangeTo2LineBomb( m_SwitchArr[1].m_cellDirs );
					BoardCommon.GetInstance().SetCell(newCell);
					
					CellForceKill(m_SwitchArr[0]);
					CellForceKill(m_SwitchArr[1]);

					m_bNormalMatchFound = true;
					
					m_allMatches.Add(newCell.GetBoardIndex());
					m_MatchesGroups.Add(newCell.GetBoardIndex());
					
					AddScoreAndShow(newCell,500);
					m_SwitchArr.Clear();
					
					yield return StartCoroutine(Coroutine_MatchDieEffect(0.3f));
					break;
				}
			}
			else if((m_SwitchArr[0].m_bombType == CellBombType.CIRCLE_BOMB && m_SwitchArr[1].m_bombType == CellBombType.LINE_BOMB)
			||(m_SwitchArr[0].m_bombType == CellBombType.LINE_BOMB && m_SwitchArr[1].m_bombType == CellBombType.CIRCLE_BOMB))
			{
				BoardCell newCell = m_SwitchArr[0].ChangeTo3LineBomb();
				BoardCommon.GetInstance().SetCell(newCell);
				
				CellForceKill(m_SwitchArr[0]);
				CellForceKill(m_SwitchArr[1]);
				
				m_bNormalMatchFound = true;
				m_allMatches.Add(newCell.GetBoardIndex());
				m_MatchesGroups.Add(newCell.GetBoardIndex());
				
				AddScoreAndShow(newCell,500);
				m_SwitchArr.Clear();

				yield return StartCoroutine(Coroutine_MatchDieEffect(0.3f));
			}
		}
		yield return null;
	}
	
	/// <summary>
	/// Kills a cell immediately. It is removed from m_DyingCells first unless asked not to, so
	/// ComputeScore neither scores it nor orders it to die again.
	/// </summary>
	void CellForceKill(BoardCell _cell, bool _bRemoveFromDyingCells = true)
	{
		if(_bRemoveFromDyingCells)
		{
			int idxDC = m_DyingCells.IndexOf(_cell);
			if(idxDC > -1)
			{
				m_DyingCells.RemoveAt(idxDC);
			}
		}
		_cell.ForceKill();
	}
    
	/// <summary>
	/// Ending-bonus detonation loop. It resolves normal matches until none remain, then sets off
	/// the first live bomb found in index order and drops. The cycle repeats until a whole scan
	/// finds no bomb. A dot bomb clears a random colour from the first m_MaxColors colours.
	/// </summary>
	IEnumerator Coroutine_RemainedBombMatch()
	{
		bool bMatchFound = false;
		do
		{
		do{
			yield return StartCoroutine(Coroutine_NormalMatch());
			if(m_bNormalMatchFound)
			{	
				yield return StartCoroutine(Coroutine_Drop());
			}
		}while(m_bNormalMatchFound);
		
		bMatchFound = false;
		for(int nCell=0; nCell<BoardCommon.m_BoardSize; nCell++)
		{
			BoardCell cellMainLoop = BoardCommon.GetInstance().GetCell(nCell);
			if( !IsCellLive(cellMainLoop) || cellMainLoop.m_bombType == CellBombType.NONE )
			{
				continue;
			}
			
			bMatchFound = true;
			
			m_MatchesGroups.Add(nCell);
			switch(cellMainLoop.m_bombType)
			{
			case CellBombType.DOT_BOMB:
				CellType randomColor = (CellType)(Random.Range(0,BoardCommon.GetInstance().m_MaxColors) + (int)CellType.Color1);
				yield return StartCoroutine(Coroutine_CellColorMatch(randomColor));
				break;
				
			case CellBombType.CLEAR_BOMB:
				AddAll_ToMatch();
				yield return StartCoroutine(Coroutine_MatchDieEffect(0.3f));
				
				break;
				
			default:
				yield return StartCoroutine(Coroutine_MatchDieEffect(0.3f));
				break;
			}
			yield return StartCoroutine(Coroutine_Drop());
			break;
		}
		}while(bMatchFound);
		yield return null;
	}
	
	/// <summary>
	/// One matching round. Swap combos come first, then cells queued by items. Only if neither
	/// produced anything is the board scanned cell by cell for lines of three or more and for royal
	/// jelly that has reached its exit. Any match resets the shuffle counter.
	/// </summary>
	IEnumerator Coroutine_NormalMatch()
	{
		
		m_bNormalMatchFound = false;

		yield return StartCoroutine(Coroutine_CheckSwitchArray());
		
		if(m_CrashCellsByItem.Count > 0)
		{
			for(int i = 0 ; i < m_CrashCellsByItem.Count; i++)
			{
				if(m_CrashCellsByItem[i])
				{
					m_MatchesGroups.Add(m_CrashCellsByItem[i].GetBoardIndex());
				}
			}
			m_CrashCellsByItem.Clear();
			m_bNormalMatchFound = true;
			// Item crashes are scored from an empty dying list, so only cells crashed in this
			// round count.
			m_DyingCells.Clear();

			yield return StartCoroutine(Coroutine_MatchDieEffect(0.3f));
			
			if(m_bHadDotBomb)
			{
				yield return StartCoroutine(Coroutine_CellColorMatch(m_DotColor));
				m_bHadDotBomb = false;
			}
		}
		
		if(!m_bNormalMatchFound)
		{
			for(int nCell=0; nCell<BoardCommon.m_BoardSize; nCell++)
			{
				BoardCell cellMainLoop = BoardCommon.GetInstance().GetCell(nCell);
				if(!IsCellLive(cellMainLoop) )
				{
					continue;
				}
				
				bool bMatch=false;
				if(m_MissionCurrentCells.Contains(cellMainLoop))
				{
					if(cellMainLoop.m_cellType == CellType.RoyalJelly)
					{
						// A mission jelly standing on an SOut portal counts as cleared and is
						// removed like a match, with an eating effect at its tile.
						BoardTile portal = BoardCommon.GetInstance().GetPortal(cellMainLoop);
						if(portal.m_PortalType == PortalType.SOut)
						{
							cellMainLoop.m_cellType = CellType.RoyalJelly_Cleard;
						}
					}
					if(cellMainLoop.m_cellType == CellType.RoyalJelly_Cleard)
					{
						bMatch = true;
						m_bNormalMatchFound = true;
						
						m_allMatches.Add(nCell);
						m_MatchesGroups.Add(nCell);
						
						m_bRoyalJelly_DropAndDestory = false;
						
						GameObject objEat = NGUITools.AddChild(GamePanel.GetInstance().GetPanelTiles1(), ConstantObj.Instance.m_EffectEatRoyalJelly);
						objEat.transform.localPosition = BoardCommon.GetInstance().GetTile(nCell).transform.localPosition;
					}
				}
				else
				{
					// Direction values 0 to 2 are the three axes; CheckCellMatch also looks the
					// opposite way along each one.
					for(int nDirection = 0; nDirection< 3; nDirection ++)
					{
						if( CheckCellMatch(nCell, nDirection) )
						{
							bMatch = true;
							m_bNormalMatchFound = true;
						}
					}
				}
				
				if(bMatch)
				{
					// After one line matches, every cell queued so far is checked on all three
					// axes. A crossing line through any of them joins the same group before the
					// group dies, so T and L shapes resolve together.
					m_DyingCells.Clear();
					for(int i = 0 ; i < m_MatchesGroups.Count ; i++)
					{
						int index = m_MatchesGroups[i];
						if(index == nCell)
						{
							continue;
						}
						for(int nDirection = 0; nDirection< 3; nDirection ++)
						{
							CheckCellMatch(index, nDirection);
						}
					}
					
					yield return StartCoroutine(Coroutine_MatchDieEffect(0.3f));
					
					if(m_bHadDotBomb)
					{
						yield return StartCoroutine(Coroutine_CellColorMatch(m_DotColor));
						m_bHadDotBomb = false;
					}
				}
			}
		}
		
		if(m_bNormalMatchFound)
		{
			m_iShufflingCount = 0;
		}
		yield return null;
	}
	
	/// <summary>
	/// Crashes every live cell of one colour, one cell at a time with a 0.2 s die effect each. It
	/// also marks the round as having matched.
	/// </summary>
	IEnumerator Coroutine_CellColorMatch(CellType _cellType)
	{
		for(int nCell=0; nCell<BoardCommon.m_BoardSize; nCell++)
		{
			BoardCell cellMainLoop = BoardCommon.GetInstance().GetCell(nCell);
			if(!IsCellLive(cellMainLoop))
			{
				continue;
			}
			
			if(_cellType== cellMainLoop.m_cellType)
			{
				m_bNormalMatchFound = true;
				m_MatchesGroups.Add(nCell);
				yield return StartCoroutine(Coroutine_MatchDieEffect(0.2f));
			}
		}
		yield return null;
	}

	/// <summary>
	/// Crashes the queued cells with all their blast waves, then holds for _fDieTime seconds and
	/// through any pause.
	/// </summary>
	IEnumerator Coroutine_MatchDieEffect(float _fDieTime = 0.3f)
	{
		yield return StartCoroutine(Coroutine_MatchCellDie());
		
		yield return new WaitForSeconds(_fDieTime);
		while( IsPaused()){
			yield return new WaitForFixedUpdate();
		}
		yield return null;
	}

	/// <summary>
	/// Queues every index not already queued whose tile can be hit by a bomb.
	/// </summary>
	void AddAll_ToMatch()
	{
		for(int idx = 0 ; idx < BoardCommon.m_BoardSize ; idx++)
		{
			if(!m_MatchesGroups.Contains(idx))
			{
				BoardTile tile = BoardCommon.GetInstance().GetTile(idx);
				if(tile.IsBombEffectable())
				{
					m_MatchesGroups.Add(idx);
				}
			}
		}
	}
	
	/// <summary>
	/// Crashes the queued cells, then repeats in 0.3 s waves for cells hit by bombs in the previous
	/// wave until a wave hits nothing new. A clear bomb in a wave queues the whole board and stops
	/// that wave's scan. The round is scored once after all waves, using the combo count from
	/// before this round's increment.
	/// </summary>
	IEnumerator Coroutine_MatchCellDie()
	{
		MatchCellDie();
		// Cleared after the first crash, so only dot bombs reached by a blast wave set the flag
		// below.
		m_bHadDotBomb = false;
		while(m_NextMatchesGroups.Count>0)
		{
			yield return new WaitForSeconds(0.3f);
			while( IsPaused()){
				yield return new WaitForFixedUpdate();
			}
			for(int i = 0 ; i < m_NextMatchesGroups.Count ; i++)
			{
				int index = m_NextMatchesGroups[i];
				BoardCell cell = BoardCommon.GetInstance().GetCell(index);
				if(IsCellLive(cell))
				{
					m_MatchesGroups.Add(index);
					if(cell.m_cellType == CellType.ClearBomb)
					{
						AddAll_ToMatch();
						
						yield return StartCoroutine(Coroutine_ShowClearBombEffect());
						break;
					}
					else if(cell.m_cellType == CellType.DotBomb)
					{
						m_bHadDotBomb = true;
					}
				}
			}
			m_NextMatchesGroups.Clear();
			MatchCellDie();
		}
		ComputeScore();
		
		PlayComboSound();
		
		IncreaseCombo();
		
		yield return null;
	}
	
	/// <summary>
	/// Writes the replacement cells made by dying cells onto the board before the refill starts.
	/// The combo bonus index moves up at most one step, when the combo count has reached the next
	/// threshold in Bonus_Combos; no step is taken once the game is ending.
	/// </summary>
	void PrepareDrop()
	{
		for( int i = 0; i < m_NextCells.Count; i++ )
		{
			BoardCommon.GetInstance().SetCell(m_NextCells[i]);
		}
		m_NextCells.Clear();
		
		SoundManager.GetInstance().PlaySound(true, SoundType.Sounds_Cell_Drop);
		
		ComputeTime();
		if( m_boardPlayStep != BoardPlayStep.PREPARE_END
		   && m_lastComboBonus < ConstantObj.Bonus_Combos.Length  
		   && ConstantObj.Bonus_Combos[m_lastComboBonus] <= m_comboCount
		   )
		{
			m_lastComboBonus ++;
		}
	}
	
	/// <summary>
	/// Places the cell _iDrops steps of 48.96 units above its target, so it visibly falls into
	/// place. Example: 9 steps starts 440.64 units above.
	/// </summary>
	void SetCellMoveFrom( BoardCell _cell, Vector3 _vMoveTo, int _iDrops ) 
	{
		Vector3 moveFrom = _vMoveTo;
		moveFrom.y += 48.96f * _iDrops;
		_cell.SetPosition(moveFrom);	
	}
	
	/// <summary>
	/// Registers the cell as dropping once, even if it is already moving, and starts its
	/// transition. CellDropEnded later removes it.
	/// </summary>
	void CellDrop( BoardCell _cell, Vector3 _vMoveTo, int _iDrops, BoardCell.CellTransType _type = BoardCell.CellTransType.None )
	{
		if(_type == BoardCell.CellTransType.NewCell)
		{
			SetCellMoveFrom( _cell, _vMoveTo, _iDrops );
		}
		
		if( !m_DroppingCells.Contains(_cell) )
		{
			m_DroppingCells.Add(_cell);
		}
		_cell.TransitionBounding( _vMoveTo, _iDrops, _type );
	}

	/// <summary>
	/// Moves a cell to _SrcTile, which is its destination despite the name, and animates the move.
	/// A mission jelly that passes an SOut portal on the way becomes cleared and stops further drop
	/// passes. A new cell has its drop height recomputed from the top of the board: a target in row
	/// 2 drops 7 steps.
	/// </summary>
	void CellIndexAndDrop1( BoardCell _dropCell, BoardTile _SrcTile, int _iDrop,  bool _bNewCell, bool _bSlide = false )
	{
		if(m_MissionCurrentCells.Contains(_dropCell) && _dropCell.m_cellType == CellType.RoyalJelly)
		{
			if(_dropCell.GetBoardColumn() == _SrcTile.GetBoardColumn())
			{
				// Within one column, the indexes from the target up to the jelly's current index
				// are checked for an SOut portal.
				for(int i = _SrcTile.GetBoardIndex() ; i <= _dropCell.GetBoardIndex() ; i++)
				{
					BoardTile portal = BoardCommon.GetInstance().GetPortal(i);
					if(portal.m_PortalType == PortalType.SOut)
					{
						_dropCell.m_cellType = CellType.RoyalJelly_Cleard;
						m_bRoyalJelly_DropAndDestory=true;
						break;
					}
				}
			}
			else
			{
				BoardTile portal = BoardCommon.GetInstance().GetPortal(_SrcTile);
				if(portal.m_PortalType == PortalType.SOut)
				{
					_dropCell.m_cellType = CellType.RoyalJelly_Cleard;
					m_bRoyalJelly_DropAndDestory=true;
				}
			}
		}
		
		if( _bNewCell )
		{
			_dropCell.SetBoardIndex(_SrcTile);
			BoardCommon.GetInstance().SetCell(_SrcTile.GetBoardIndex(), _dropCell);
			_iDrop = 9 - _SrcTile.GetBoardRow();
		}
		else
		{
			// The old slot is emptied before the cell takes its new index, so the cell never
			// occupies two slots.
			BoardCommon.GetInstance().SetCell(_dropCell.GetBoardIndex(), null);
			_dropCell.SetBoardIndex(_SrcTile);
			BoardCommon.GetInstance().SetCell(_SrcTile.GetBoardIndex(), _dropCell);
		}
		
		CellDrop(_dropCell, _SrcTile.transform.localPosition, _iDrop, _bNewCell? BoardCell.CellTransType.NewCell : (_bSlide ? BoardCell.CellTransType.Slide : BoardCell.CellTransType.None));
	}
	
	/// <summary>
	/// Same as CellIndexAndDrop1, except that a new cell in a column with a Start portal drops from
	/// just above that portal. Example: Start in row 6 and target row 2 gives 6 + 1 - 2 = 5 steps
	/// instead of 7.
	/// </summary>
	void CellIndexAndDrop11( BoardCell _dropCell, BoardTile _SrcTile, int _iDrop,  bool _bNewCell, bool _bSlide = false )
	{
		if(m_MissionCurrentCells.Contains(_dropCell) && _dropCell.m_cellType == CellType.RoyalJelly)
		{
			if(_dropCell.GetBoardColumn() == _SrcTile.GetBoardColumn())
			{
				for(int i = _SrcTile.GetBoardIndex() ; i <= _dropCell.GetBoardIndex() ; i++)
				{
					BoardTile portal = BoardCommon.GetInstance().GetPortal(i);
					if(portal.m_PortalType == PortalType.SOut)
					{
						_dropCell.m_cellType = CellType.RoyalJelly_Cleard;
						m_bRoyalJelly_DropAndDestory=true;
						break;
					}
				}
			}
			else
			{
				BoardTile portal = BoardCommon.GetInstance().GetPortal(_SrcTile);
				if(portal.m_PortalType == PortalType.SOut)
				{
					_dropCell.m_cellType = CellType.RoyalJelly_Cleard;
					m_bRoyalJelly_DropAndDestory=true;
				}
			}
		}
		
		if( _bNewCell )
		{
			_dropCell.SetBoardIndex(_SrcTile);
			BoardCommon.GetInstance().SetCell(_SrcTile.GetBoardIndex(), _dropCell);
			if(BoardCommon.GetInstance().m_StartRows[_SrcTile.GetBoardColumn()] < 0)
			{
				_iDrop = 9 - _SrcTile.GetBoardRow();
			}
			else
			{
				_iDrop = BoardCommon.GetInstance().m_StartRows[_SrcTile.GetBoardColumn()] + 1 - _SrcTile.GetBoardRow();
			}
		}
		else
		{
			BoardCommon.GetInstance().SetCell(_dropCell.GetBoardIndex(), null);
			_dropCell.SetBoardIndex(_SrcTile);
			BoardCommon.GetInstance().SetCell(_SrcTile.GetBoardIndex(), _dropCell);
		}
		
		CellDrop(_dropCell, _SrcTile.transform.localPosition, _iDrop, _bNewCell? BoardCell.CellTransType.NewCell : (_bSlide ? BoardCell.CellTransType.Slide : BoardCell.CellTransType.None));
	}

	bool IsCellLive( BoardCell _cell )
	{
		if(_cell == null || _cell.IsDead())
		{
			return false;
		}
		return true;
	}
	
	bool CellMovable( BoardCell _cell )
	{
		if( !IsCellLive(_cell) || _cell.IsMoving())
		{
			return false;
		}
		return true;
	}
	
    /// <summary>
    /// A hit needs a tile that bombs can affect and a live cell that is not a cleared royal jelly
    /// waiting to be eaten.
    /// </summary>
    bool IsBombEffectable(BoardTile nxTile, BoardCell nxCell)
	{
		return nxTile.IsBombEffectable() && IsCellLive(nxCell) && nxCell.m_cellType != CellType.RoyalJelly_Cleard;
	}

	/// <summary>
	/// One refill step over the whole board. Positions are handled from row 0 upward, so lower
	/// holes are filled first. Every vertical drop and spawn is started before any diagonal slide
	/// is tried. Coroutine_Drop repeats this until the board is full and still.
	/// </summary>
	void DropLineProcess11()
	{
		for( int row = 0; row < 9; row++ )
		{
			for( int col = 0; col < 9; col++ )
			{
				FindCellCreateDrop11(col, row);
			}
		}
		
		for( int row = 0; row < 9; row++ )
		{
			for( int col = 0; col < 9; col++ )
			{
				FindCellSlide11(col, row);
			}
		}
	}
	

	/// <summary>
	/// Fills an empty position from directly above. An Out portal position pulls the cell from its
	/// paired In portal. Otherwise the column above is searched upward: a live cell on a draggable
	/// tile falls down unless something blocks it. If the column opens to the top or to a Start
	/// portal, a new cell spawns instead. A moving cell above means waiting for a later pass.
	/// </summary>
	void FindCellCreateDrop11(int _col, int _row)
	{
		int idx = BoardCommon.GetInstance().GetIndex(_col, _row);
		
		BoardCell cellDrop = BoardCommon.GetInstance().GetCell(idx);
		if( IsCellLive(cellDrop) )
		{
			return;
		}
		
		BoardCell cellNeighbour = null;
		BoardTile tileDrop = BoardCommon.GetInstance().GetTile(idx);
		BoardTile tilePortal = BoardCommon.GetInstance().GetPortal(idx);
        // Portal exit: the cell on the paired In tile moves over in a single step, if that tile is
        // draggable and holds a cell.
        if (tilePortal.m_PortalType >= PortalType.Out1)
        {
            int OutIdx = (int)tilePortal.m_PortalType - (int)PortalType.Out1;
            int InIdx = BoardCommon.GetInstance().m_InPortals[OutIdx];
            BoardTile inTile = BoardCommon.GetInstance().GetTile(InIdx);
            if (!inTile.IsDraggable())
            {
                return;
            }
            BoardCell cell = BoardCommon.GetInstance().GetCell(InIdx);

			if(cell)
			{
				BoardCommon.GetInstance().SetCell(cell.GetBoardIndex(), null);
				cell.SetBoardIndex(tileDrop);
				BoardCommon.GetInstance().SetCell(tileDrop.GetBoardIndex(), cell);
				int iDrop = 1;
				Vector3 moveFrom = tileDrop.transform.localPosition;
				moveFrom.y += 48.96f * iDrop;
				cell.SetPosition(moveFrom);	
				CellDrop(cell, tileDrop.transform.localPosition, iDrop);
			}
			return;
        }
		
        bool bFindDropCell = true;
		for(int nowRow = _row+1; bFindDropCell && nowRow < 9; nowRow ++) 
		{
			BoardTile prevPortal = BoardCommon.GetInstance().GetPortal(_col, nowRow-1);
			// The portal below each searched row is checked, starting with the target's own. A
			// Start portal there ends the search but still allows spawning; an Out portal forbids
			// it, because cells arrive only through the portal.
			if (prevPortal.m_PortalType == PortalType.Start)
			{
				break;
			}
			if (prevPortal.m_PortalType >= PortalType.Out1)
			{
				bFindDropCell = false;
				break;
			}
			cellNeighbour = BoardCommon.GetInstance().GetCell(_col, nowRow);
			
			if(!IsCellLive(cellNeighbour))
			{
				continue;
			}
			
			if(cellNeighbour.IsMoving())
			{
				return;
			}
			
			BoardTile tileOflastOccupied = BoardCommon.GetInstance().GetTile(_col, nowRow);
			if(tileOflastOccupied.IsDraggable())
			{
				bool bNotMove = false;
				// A falling royal jelly stops early at the first web tile or SOut portal between
				// it and the target. It drops onto that tile and does not fall to the target.
				if(cellNeighbour.m_cellType == CellType.RoyalJelly)
				{
					bool bCheckMissionNoMove = true;
					for(int i = _row; i < nowRow && bCheckMissionNoMove ; i++)
					{
						BoardTile tileCheckChange = BoardCommon.GetInstance().GetTile(_col, i);

						switch(tileCheckChange.m_tileType)
						{
						case TileType.Web1:
						case TileType.Web2:
						case TileType.Web3:
						case TileType.Web1Propolis1:
							{
								bNotMove = true;
								CellIndexAndDrop11(cellNeighbour, tileCheckChange, nowRow-i, false);
								bCheckMissionNoMove = false;
							}
							break;
							
						default:
							BoardTile tilePortalCheck = BoardCommon.GetInstance().GetPortal(_col, i);
							if(tilePortalCheck.m_PortalType == PortalType.SOut)
							{
								bNotMove = true;
								CellIndexAndDrop11(cellNeighbour, tileCheckChange, nowRow-i, false);
								bCheckMissionNoMove = false;
							}
							break;
						}
					}
				}
				
				
				// A NotDropDown tile between the target and the falling cell keeps the cell in
				// place.
				for( int upRow = tileDrop.GetBoardRow()+1 ; upRow < cellNeighbour.GetBoardRow() ; upRow++)
				{
					BoardTile tileUp  = BoardCommon.GetInstance().GetTile(_col, upRow);
					if( tileUp.NotDropDown() )
					{
						bNotMove = true;
						break;
					}
				}
				
				if(!bNotMove)
				{
					CellIndexAndDrop11(cellNeighbour, tileDrop, nowRow-_row, false);
				}
				
				return;
			}
			else if(tileOflastOccupied.m_tileType == TileType.Empty)
			{
				continue;
			}
			// A non-draggable tile with a live cell blocks both the drop and spawning from above.
			bFindDropCell =false;
			break;
		}
		
		// Spawning also needs the column above to be free of Out portals and NotDropDown tiles.
		for(int nowRow = _row+1; bFindDropCell && nowRow < 9; nowRow ++) 
		{
			BoardTile tilePortalCheck = BoardCommon.GetInstance().GetPortal(_col, nowRow);
			if (tilePortalCheck.m_PortalType >= PortalType.Out1)
			{
				bFindDropCell = false;
				break;
			}
			BoardTile tileOflastOccupied = BoardCommon.GetInstance().GetTile(_col, nowRow);
			if( tileOflastOccupied.NotDropDown() )
			{
				bFindDropCell = false;
				break;
			}
		}
		
		if(bFindDropCell)
		{
			// While a royal jelly mission is unfinished and no jelly is on the board, each spawn
			// has a 37 in 100 chance to be a new jelly.
			if(!m_bMissionClear && BoardCommon.GetInstance().m_MissionType == MapPreferences.MissionType.RoyalJelly && m_MissionCurrentCells.Count == 0 && Random.Range(0,100) < 37)
			{
				cellNeighbour = BoardCommon.GetInstance().GetNewCell(CellType.RoyalJelly);
				
				m_MissionCurrentCells.Add(cellNeighbour);
			}
			else
			{
				cellNeighbour = BoardCommon.GetInstance().GetNewCell(CellType.Random);
			}
			
			
			CellIndexAndDrop11(cellNeighbour, tileDrop, 9, true);
			
			return;
		}
		
	}
	
	/// <summary>
	/// Second refill stage for a still-empty position. If a live cell above sits on a draggable
	/// tile, the vertical pass handles it, so nothing happens here. Otherwise the first blocking
	/// tile above is noted. Nothing slides while any cell below is moving. Only then is a diagonal
	/// slide from a side column tried.
	/// </summary>
	void FindCellSlide11(int _col, int _row)
	{
		//DropDown to find a Space
		int idx = BoardCommon.GetInstance().GetIndex(_col, _row);
		
		BoardCell cellDrop = BoardCommon.GetInstance().GetCell(idx);
		if( IsCellLive( cellDrop ) )
		{
			return;
		}
		
		BoardCell cellNeighbour = null;
		BoardTile tileDrop = BoardCommon.GetInstance().GetTile(idx);
		
		int blockedRow = _row;
		for(int nowRow = _row+1; nowRow < 9; nowRow ++) 
		{
			cellNeighbour = BoardCommon.GetInstance().GetCell(_col, nowRow);
			if( !IsCellLive(cellNeighbour) )
			{
				continue;
			}
			else
			{
				if(cellNeighbour.IsMoving())
				{
					return;
				}
				
				BoardTile tileOflastOccupied = BoardCommon.GetInstance().GetTile(_col, nowRow);
				if(tileOflastOccupied.IsDraggable())
				{
					return;
				}
				else if(tileOflastOccupied.m_tileType == TileType.Empty)
				{
					continue;
				}
				blockedRow = nowRow;
				break;
			}
		}
		
		for(int upRow = _row-1; upRow >= 0; upRow --) 
		{
			int idxUp = BoardCommon.GetInstance().GetIndex(_col, upRow);
			BoardCell cellUp = BoardCommon.GetInstance().GetCell(idxUp);
			if( cellUp != null )
			{
				if(cellUp.IsMoving())
				{
					return;
				}
			}
		}
		
		//Try Drop Up Sides
		if( CheckDropUpperSides11(_col, _row, tileDrop, blockedRow) )
		{
			return;
		}
		
		return;
	}

	/// <summary>
	/// Looks for a cell in a neighbouring column to slide one step diagonally down into the
	/// destination. The search runs from the side neighbours of the blocking tile down to the side
	/// neighbours of the destination. A candidate must be movable, sit on a draggable tile, and
	/// have no live uncrashed cell in its own diagonal below. If both sides qualify, a coin flip
	/// chooses. It returns true when a slide has started.
	/// </summary>
	bool CheckDropUpperSides11(int _col, int _row, BoardTile _tileDest, int _blockedRow)
	{
		//Try Drop Up Sides
		int idxTopLeft = BoardCommon.GetInstance().GetNeighbourIndex(_tileDest, BoardNeighborNames.BNN_TOP_LEFT);
		int idxTopRight = BoardCommon.GetInstance().GetNeighbourIndex(_tileDest, BoardNeighborNames.BNN_TOP_RIGHT);
		
		// With no blocking tile found, _blockedRow equals _row, so the search starts beside the
		// destination itself.
		int idxNowBlockedRow = BoardCommon.GetInstance().GetIndex( _col, _blockedRow );
		BoardTile tileFromBottom = BoardCommon.GetInstance().GetTile( idxNowBlockedRow );
		
		int idxBottomLeft = BoardCommon.GetInstance().GetNeighbourIndex(tileFromBottom, BoardNeighborNames.BNN_BOTTOM_LEFT);
		int idxBottomRight = BoardCommon.GetInstance().GetNeighbourIndex(tileFromBottom, BoardNeighborNames.BNN_BOTTOM_RIGHT);
		
		BoardCell cellUpLeft = null;
		BoardCell cellUpRight = null;
		
		do
		{
			cellUpLeft = (idxBottomLeft > -1 ? BoardCommon.GetInstance().GetCell(idxBottomLeft) : null);
			cellUpRight = (idxBottomRight > -1 ? BoardCommon.GetInstance().GetCell(idxBottomRight) : null);
			
			if( !CellMovable(cellUpRight) )
			{
				cellUpRight = null;
			}
			else
			{
				BoardTile TileUpRight = (idxBottomRight > -1 ? BoardCommon.GetInstance().GetTile(idxBottomRight) : null);
				if( TileUpRight.IsDraggable())
				{
					int idxUpRightLeft = BoardCommon.GetInstance().GetNeighbourIndex(cellUpRight, BoardNeighborNames.BNN_BOTTOM_LEFT);
					BoardTile tileUpRightLeft = (idxUpRightLeft == -1 ? null : BoardCommon.GetInstance().GetTile(idxUpRightLeft));
					
					if( tileUpRightLeft == null || tileUpRightLeft.m_tileType == TileType.Empty )
					{
						
						cellUpRight = null;
					}
					else
					{
						BoardCell cellUpRightLeft = BoardCommon.GetInstance().GetCell(idxUpRightLeft);
						if(cellUpRightLeft && !cellUpRightLeft.IsCrashed() && !cellUpRightLeft.IsDead())
						{
							cellUpRight = null;
						}
					}
					
				}
				else
				{
					cellUpRight = null;
				}
			}
			
			if( !CellMovable(cellUpLeft) )
			{
				cellUpLeft = null;
			}
			else
			{
				BoardTile TileUpLeft = (idxBottomLeft > -1 ? BoardCommon.GetInstance().GetTile(idxBottomLeft) : null);
				if( TileUpLeft.IsDraggable())
				{
					int idxUpLeftRight = BoardCommon.GetInstance().GetNeighbourIndex(cellUpLeft, BoardNeighborNames.BNN_BOTTOM_RIGHT);
					BoardTile tileUpLeftRight = (idxUpLeftRight == -1 ? null :BoardCommon.GetInstance().GetTile(idxUpLeftRight));
					
					if( tileUpLeftRight == null || tileUpLeftRight.m_tileType == TileType.Empty )
					{
						cellUpLeft = null;
					}
					else
					{
						BoardCell cellUpLeftRight = BoardCommon.GetInstance().GetCell(idxUpLeftRight);
						if(cellUpLeftRight && !cellUpLeftRight.IsCrashed() && !cellUpLeftRight.IsDead())
						{
							cellUpLeft = null;
						}
					}
				}
				else
				{
					cellUpLeft = null;
				}
			}
			
			// Each index moves down by one until it passes the destination's side neighbour, and
			// the loop ends at the first pass that yields a candidate.
			if(idxBottomLeft >= idxTopLeft)
			{
				idxBottomLeft--;
			}
			if(idxBottomRight >= idxTopRight)
			{
				idxBottomRight--;
			}
		}while( cellUpLeft == null && cellUpRight == null && (idxBottomLeft >= idxTopLeft || idxBottomRight >= idxTopRight));
		
		if(cellUpLeft != null && cellUpRight != null)
		{
			if(Random.Range(0,2) == 0)
			{
				cellUpLeft = null;
			}
			else
			{
				cellUpRight = null;
			}
		}
		
		if(cellUpLeft == null && cellUpRight == null)
		{
			return false;
		}
		else if(cellUpLeft != null)
		{
			int idxUpLeftRight = BoardCommon.GetInstance().GetNeighbourIndex(cellUpLeft, BoardNeighborNames.BNN_BOTTOM_RIGHT);
			BoardTile tileUpLeftRight = (idxUpLeftRight == -1 ? null : BoardCommon.GetInstance().GetTile(idxUpLeftRight));
			if(tileUpLeftRight)
			{
				BoardCell cellUpLeftRight = BoardCommon.GetInstance().GetCell(idxUpLeftRight);
				//Don't Drop Cell lower Right
				if(cellUpLeftRight && !cellUpLeftRight.IsCrashed() && !cellUpLeftRight.IsDead())
				{
					return false;
				}
				CellIndexAndDrop1(cellUpLeft, tileUpLeftRight, 1, false, true);
				return true;
			}
			else
			{
				Debug.LogError(cellUpLeft);
			}
		}
		else if(cellUpRight != null)
		{
			int idxUpRightLeft = BoardCommon.GetInstance().GetNeighbourIndex(cellUpRight, BoardNeighborNames.BNN_BOTTOM_LEFT);
			BoardTile tileUpRightLeft = (idxUpRightLeft == -1 ? null : BoardCommon.GetInstance().GetTile(idxUpRightLeft));
			if( tileUpRightLeft )
			{
				BoardCell cellUpRightLeft = BoardCommon.GetInstance().GetCell(idxUpRightLeft);
				//Don't Drop Cell lower Left
				if(cellUpRightLeft && !cellUpRightLeft.IsCrashed() && !cellUpRightLeft.IsDead())
				{
					return false;
				}
				CellIndexAndDrop1(cellUpRight, tileUpRightLeft, 1, false, true);
				return true;
			}
			else
			{
				Debug.LogError(cellUpRight);
			}
		}
		
		return false;
	}

	/// <summary>
	/// Turns each roter's six neighbouring cells and tiles one slot around it. Clockwise roters use
	/// the ring as built; counter-clockwise roters reverse the arrays first. If any roter lacks a
	/// neighbour, the method returns false at once, after roters earlier in the list have already
	/// turned. It returns true whenever at least one roter exists and none was missing a neighbour.
	/// </summary>
	bool CheckRoter()
	{
		if(BoardCommon.GetInstance().m_RoterIndexes.Count == 0)
		{
			return false;
		}
		
		for(int i = 0 ; i < BoardCommon.GetInstance().m_RoterIndexes.Count; i++)
		{
			int nCell = BoardCommon.GetInstance().m_RoterIndexes[i];
			int[] nDirs = new int[Direction_plusSize];
			BoardTile[] Tiles = new BoardTile[Direction_plusSize];
			BoardCell[] Cells = new BoardCell[Direction_plusSize];
			Vector3[] vPosArr = new Vector3[Direction_plusSize];
			for(int dir = 0 ; dir < (int)BoardNeighborNames.BNN_MAX; dir++)
			{
				nDirs[dir] = BoardCommon.GetInstance().GetNeighbourIndex(nCell, (BoardNeighborNames)dir );
				if(nDirs[dir] == -1)
				{
					Debug.LogWarning("Roter["+nCell+"] has no neighbour : "+(BoardNeighborNames)dir);
					return false;
				}
				Tiles[dir] = BoardCommon.GetInstance().GetTile(nDirs[dir]);
				Cells[dir] = BoardCommon.GetInstance().GetCell(nDirs[dir]);
				vPosArr[dir] = Tiles[dir].transform.localPosition;
			}
			// Slot 6 repeats slot 0, so shifting by one slot carries the cell in slot 5 back to
			// slot 0's position and closes the ring.
			nDirs[6] = nDirs[0];
			Tiles[6] = Tiles[0];
			Cells[6] = Cells[0];
			vPosArr[6] = vPosArr[0];
			
			BoardTile RoterTile = BoardCommon.GetInstance().GetTile(nCell);
			if(RoterTile.m_tileType == TileType.RoterClockwise)
			{
				RotateCellTile(nDirs, Tiles, Cells, vPosArr);
				RoterTile.TransitionRotateAmount(new Vector3(0,0,-60));
			}
			else if(RoterTile.m_tileType == TileType.RoterCounterClockwise)
			{
				System.Array.Reverse(nDirs);
				System.Array.Reverse(Tiles);
				System.Array.Reverse(Cells);
				System.Array.Reverse(vPosArr);
				RotateCellTile(nDirs, Tiles, Cells, vPosArr);
				RoterTile.TransitionRotateAmount(new Vector3(0,0,60));
			}
		}
		return true;
	}
	
	/// <summary>
	/// Shifts a closed ring by one slot; the last entry must repeat the first. Cells move from slot
	/// i to slot i+1, working backward so no cell is overwritten before it moves. Tiles at slot i
	/// take the type of slot i-1. Example with the moving-block ring [block, target, block]: the
	/// cells swap, the block tile moves to the target, and the target's tile moves back to the
	/// block's old place.
	/// </summary>
	void RotateCellTile(int[] nIndexes, BoardTile[] nTiles, BoardCell[] nCells, Vector3[] vPos)
	{
		int arrLength = nIndexes.Length;
		
		for(int i= arrLength-2 ; i >= 0 ; i--)
		{
			BoardCommon.GetInstance().SetCell(nIndexes[i+1], nCells[i]);
			if(nCells[i] == null)
			{
				continue;
			}
			nCells[i].SetBoardIndex(nTiles[i+1]);
			
			CellDrop(nCells[i], vPos[i+1], 1, BoardCell.CellTransType.Roter);
		}
		
		for(int i = arrLength-1 ; i > 0 ; i--)
		{
			BoardTile newTile = BoardCommon.GetInstance().ChangeTile(nTiles[i], nTiles[i-1].m_tileType);
			newTile.transform.localPosition = vPos[i-1];
			BoardCommon.GetInstance().SetTile(nIndexes[i],newTile);
			
			newTile.TransitionBounding(vPos[i], 1);
		}
	}
	
	
	/// <summary>
	/// Moves every registered moving block one step along its direction and reports whether any
	/// moved. Kind 0 blocks move alone. Kind 1 blocks move together with their kind-2 partner on
	/// the opposite side. A block whose way is missing or uninfectable reverses, and its tiles are
	/// retyped to face the new way. Kind-2 entries go to the end of the work list and are removed
	/// when their kind-1 partner is handled.
	/// </summary>
	bool CheckMovingBlock()
	{
		if(BoardCommon.GetInstance().m_MovingBlocks.Count == 0)
		{
			return false;
		}
		
		bool bChange = false;
		// A copy is used because the loop rewrites m_MovingBlocks with the new positions while it
		// works.
		List<int> pairCells = new List<int>(BoardCommon.GetInstance().m_MovingBlocks);
		while(pairCells.Count > 0)
		{
			int nCell = pairCells[0];
			BoardTile tile = BoardCommon.GetInstance().GetTile(nCell);
			if(tile.m_tileType < TileType.MovingBlock1_0 || tile.m_tileType > TileType.MovingBlock2T_10)
			{
				pairCells.RemoveAt(0);
				continue;
			}
			int type = (((int)tile.m_tileType) - (int)TileType.MovingBlock1_0) / 6;
			BoardNeighborNames dir = (BoardNeighborNames)((((int)tile.m_tileType) - (int)TileType.MovingBlock1_0) % 6);
			switch(type)
			{
			case 0:
				BoardTile tileChanged = null;
				bool bChangeTile = false;
				int idxChanged = BoardCommon.GetInstance().GetNeighbourIndex(nCell,  dir );
				if(idxChanged != -1)
				{
					tileChanged = BoardCommon.GetInstance().GetTile(idxChanged);
					if(!tileChanged.UnInfectable())
					{
						bChangeTile = true;
					}
				}
				
				if(!bChangeTile)
				{
					dir = (BoardNeighborNames)(((int)dir+3)%6);
					idxChanged = BoardCommon.GetInstance().GetNeighbourIndex(nCell,  dir );
					if(idxChanged != -1)
					{
						tileChanged = BoardCommon.GetInstance().GetTile(idxChanged);
						if(!tileChanged.UnInfectable())
						{
							bChangeTile = true;
							tile = BoardCommon.GetInstance().ChangeTile(tile, (TileType)((int)TileType.MovingBlock1_0 + (int)dir));
						}
					}
				}
				
				if(bChangeTile)
				{
					int[] nIndexes = new int[MovingBlock1_plusSize];
					BoardTile[] Tiles = new BoardTile[MovingBlock1_plusSize];
					BoardCell[] Cells = new BoardCell[MovingBlock1_plusSize];
					Vector3[] vPosArr = new Vector3[MovingBlock1_plusSize];
					
					nIndexes[0] = nIndexes[MovingBlock1_plusSize-1] = nCell;
					Tiles[0] = Tiles[MovingBlock1_plusSize-1] = tile;
					Cells[0] = Cells[MovingBlock1_plusSize-1] = BoardCommon.GetInstance().GetCell(nCell);
					vPosArr[0] = vPosArr[MovingBlock1_plusSize-1] = BoardCommon.GetInstance().GetPosition(nCell);
					
					
					nIndexes[1] = idxChanged;
					Tiles[1] = tileChanged;
					Cells[1] = BoardCommon.GetInstance().GetCell(idxChanged);
					vPosArr[1] =  BoardCommon.GetInstance().GetPosition(idxChanged);
					
					RotateCellTile(nIndexes, Tiles, Cells, vPosArr);
					bChange = true;
					BoardCommon.GetInstance().m_MovingBlocks.Remove( nCell );
					BoardCommon.GetInstance().m_MovingBlocks.Add( idxChanged );
				}
				break;
			case 1:
				BoardNeighborNames otherDir = (BoardNeighborNames)(((int)dir+3)%6);
				int nCell2 = BoardCommon.GetInstance().GetNeighbourIndex(nCell,  otherDir );
				BoardTile tile2 = BoardCommon.GetInstance().GetTile(nCell2);
				
				BoardTile tileChanged2 = null;
				bool bChangeTile2 = false;
				int idxChanged2 = BoardCommon.GetInstance().GetNeighbourIndex(nCell,  dir );
				if(idxChanged2 != -1)
				{
					tileChanged2 = BoardCommon.GetInstance().GetTile(idxChanged2);
					if(!tileChanged2.UnInfectable())
					{
						bChangeTile2 = true;
					}
				}
				
				if(!bChangeTile2)
				{
					dir = otherDir;
					idxChanged2 = BoardCommon.GetInstance().GetNeighbourIndex(nCell2,  dir );
					if(idxChanged2 != -1)
					{
						tileChanged2 = BoardCommon.GetInstance().GetTile(idxChanged2);
						if(!tileChanged2.UnInfectable())
						{
							bChangeTile2 = true;
							tile = BoardCommon.GetInstance().ChangeTile(tile, (TileType)((int)TileType.MovingBlock2T_0 + (int)dir));
							tile2 = BoardCommon.GetInstance().ChangeTile(tile2, (TileType)((int)TileType.MovingBlock2H_0 + (int)dir));
						}
					}
				}
				
				if(bChangeTile2)
				{
					int[] nIndexes = new int[MovingBlock2_plusSize];
					BoardTile[] Tiles = new BoardTile[MovingBlock2_plusSize];
					BoardCell[] Cells = new BoardCell[MovingBlock2_plusSize];
					Vector3[] vPosArr = new Vector3[MovingBlock2_plusSize];
					// Moving away from the partner's side, the ring runs block, partner, target,
					// so both tiles shift toward the partner's side and the displaced tile wraps
					// to the back. Moving forward, the ring starts at the partner instead.
					if(dir == otherDir)
					{
						nIndexes[0] = nIndexes[MovingBlock2_plusSize-1] = nCell;
						Tiles[0] = Tiles[MovingBlock2_plusSize-1] = tile;
						Cells[0] = Cells[MovingBlock2_plusSize-1] = BoardCommon.GetInstance().GetCell(nCell);
						vPosArr[0] = vPosArr[MovingBlock2_plusSize-1] = BoardCommon.GetInstance().GetPosition(nCell);
						
						nIndexes[1] = nCell2;
						Tiles[1] = tile2;
						Cells[1] = BoardCommon.GetInstance().GetCell(nCell2);
						vPosArr[1] =  BoardCommon.GetInstance().GetPosition(nCell2);
						
						nIndexes[2] = idxChanged2;
						Tiles[2] = tileChanged2;
						Cells[2] = BoardCommon.GetInstance().GetCell(idxChanged2);
						vPosArr[2] =  BoardCommon.GetInstance().GetPosition(idxChanged2);
					}
					else
					{
						nIndexes[0] = nIndexes[MovingBlock2_plusSize-1] = nCell2;
						Tiles[0] = Tiles[MovingBlock2_plusSize-1] = tile2;
						Cells[0] = Cells[MovingBlock2_plusSize-1] = BoardCommon.GetInstance().GetCell(nCell2);
						vPosArr[0] = vPosArr[MovingBlock2_plusSize-1] = BoardCommon.GetInstance().GetPosition(nCell2);
						
						nIndexes[1] = nCell;
						Tiles[1] = tile;
						Cells[1] = BoardCommon.GetInstance().GetCell(nCell);
						vPosArr[1] =  BoardCommon.GetInstance().GetPosition(nCell);
						
						nIndexes[2] = idxChanged2;
						Tiles[2] = tileChanged2;
						Cells[2] = BoardCommon.GetInstance().GetCell(idxChanged2);
						vPosArr[2] =  BoardCommon.GetInstance().GetPosition(idxChanged2);
					}
					
					RotateCellTile(nIndexes, Tiles, Cells, vPosArr);
					bChange = true;
					
					BoardCommon.GetInstance().m_MovingBlocks.Remove( nCell );
					BoardCommon.GetInstance().m_MovingBlocks.Remove( nCell2 );
					BoardCommon.GetInstance().m_MovingBlocks.Add( idxChanged2 );
					
					if(dir == otherDir)
					{
						BoardCommon.GetInstance().m_MovingBlocks.Add( nCell2 );
					}
					else
					{
						BoardCommon.GetInstance().m_MovingBlocks.Add( nCell );
					}
				}
				pairCells.Remove( nCell2 );
				break;
			case 2:
				pairCells.Add(nCell);
				break;
			}
			pairCells.RemoveAt(0);
		}

		return bChange;
	}
	
	/// <summary>
	/// Places the replacement cells, then repeats refill passes, waiting each time until every drop
	/// lands and any pause ends. It stops once a pass starts no drops and the board holds a full
	/// count of cells, or as soon as a royal jelly has dropped onto its exit.
	/// </summary>
	IEnumerator Coroutine_Drop()
	{		
		PrepareDrop();
		
		bool bNeedDrop=true;
		do
		{
			DropLineProcess11();
			bNeedDrop = m_DroppingCells.Count > 0;
			while( m_DroppingCells.Count > 0 || IsPaused())
			{
				yield return new WaitForSeconds(0.1f);
			}
			
		}while(!m_bRoyalJelly_DropAndDestory && (bNeedDrop || BoardCommon.GetInstance().GetCellCount() != BoardCommon.m_BoardSize));
		yield return null;
	}
	
	/// <summary>
	/// Turns every NoFirst tile into a Normal tile and removes the No cell on it without showing a
	/// score.
	/// </summary>
	void NoFirstToNormal()
	{
		for(int idx = 0 ; idx < BoardCommon.m_BoardSize ; idx++)
		{
			BoardTile tile = BoardCommon.GetInstance().GetTile(idx);
			BoardCell cell = BoardCommon.GetInstance().GetCell(idx);
			
			if(tile.m_tileType == TileType.NoFirst)
			{
				BoardCommon.GetInstance().ChangeTile(tile, TileType.Normal);
				DestroyCellNo(cell, true);
			}
		}
	}

	/// <summary>
	/// Removes only No-type cells: their slot is emptied and they are force-killed. The score label
	/// appears unless the call comes from NoFirstToNormal. Returns whether a cell was removed.
	/// </summary>
	bool DestroyCellNo(BoardCell _cell,  bool _bNoFirst = false)
	{
		if( _cell && _cell.m_cellType == CellType.No)
		{
			BoardCommon.GetInstance().SetCell(_cell.GetBoardIndex(), null);
			if( ! _bNoFirst )
			{
				_cell.ShowScoreLabel(_cell.m_score);
			}
			
			CellForceKill(_cell);
			
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Queues a cell for removal by an item and starts a match round. The added turn offsets the
	/// one EndTurn normally subtracts when the round ends.
	/// </summary>
	public void DestroyCellAndGo(BoardCell _cell)
	{
		m_CrashCellsByItem.Add(_cell);
		m_iTurnLeft++;
		m_boardPlayStep = BoardPlayStep.MATCH_NORMAL;
	}
	
	public void DestroyCellForButterfly()
	{
		StartCoroutine(Coroutine_DestroyCellForButterfly());
	}
	
	/// <summary>
	/// Sends up to three butterflies, one every 0.5 s. Cells on special tiles are targeted before
	/// cells on normal tiles. Each target is queued for removal, then a turn is added back and a
	/// match round starts.
	/// </summary>
	IEnumerator Coroutine_DestroyCellForButterfly()
	{
		List<BoardTile> normalTiles = new List<BoardTile>();
		List<BoardTile> specialTiles = new List<BoardTile>();
		
		for(int idx = 0 ; idx < BoardCommon.m_BoardSize ; idx++)
		{
			BoardTile tile = BoardCommon.GetInstance().GetTile(idx);
			if(tile.IsBombEffectable())
			{
				if(tile.IsNormal())
				{
					normalTiles.Add(tile);
				}
				else
				{
					specialTiles.Add(tile);
				}
			}
		}
		
		int butterflyLeft=3;
		while(butterflyLeft>0 && specialTiles.Count > 0)
		{
			int rand = Random.Range(0,specialTiles.Count);
			GameObject objButterfly = NGUITools.AddChild(GamePanel.GetInstance().GetPanelTiles1(), ConstantObj.Instance.m_EffectButterfly);
			objButterfly.transform.localPosition = specialTiles[rand].transform.localPosition;
			m_CrashCellsByItem.Add(BoardCommon.GetInstance().GetCell(specialTiles[rand]));
			specialTiles.RemoveAt(rand);
			butterflyLeft--;
			yield return new WaitForSeconds(0.5f);
		}
		
		while(butterflyLeft>0 && normalTiles.Count > 0)
		{
			int rand = Random.Range(0,normalTiles.Count);
			GameObject objButterfly = NGUITools.AddChild(GamePanel.GetInstance().GetPanelTiles1(), ConstantObj.Instance.m_EffectButterfly);
			objButterfly.transform.localPosition = normalTiles[rand].transform.localPosition;
			m_CrashCellsByItem.Add(BoardCommon.GetInstance().GetCell(normalTiles[rand]));
			normalTiles.RemoveAt(rand);
			butterflyLeft--;
			yield return new WaitForSeconds(0.5f);
		}
		m_iTurnLeft++;
		
		m_boardPlayStep = BoardPlayStep.MATCH_NORMAL;
		yield return null;
	}
	
	/// <summary>
	/// Adds points and updates the label. The score goal is marked complete, and announced, the
	/// first time the total reaches m_MissionScore.
	/// </summary>
	void AddScore(int _score)
	{
		m_score += _score;
		GamePanel.GetInstance().SetLabelScore(m_score);
		if(!m_bScoreClear && m_score >= m_MissionScore)
		{
			m_bScoreClear = true;
			GamePanel.GetInstance().ShowScoreComplete();
		}
	}
	void AddScoreAndShow(BoardCell _cell, int _score)
	{
		AddScore(_score);
		
		if(_cell)
		{
			_cell.m_score += _score;
		}
		
	}
	
	/// <summary>
	/// Scores every crashed cell of the round at the same per-cell value. The weight comes from the
	/// first combo step above the current combo count, or the last weight when the count exceeds
	/// every step. Example with combo 2 and a weight of 150: 50 x 300 x 150 / 10000 = 225 per cell,
	/// so 4 cells give 900. The cells are then ordered to die, and their replacement cells are
	/// collected.
	/// </summary>
	void ComputeScore()
	{
		int killCount = m_DyingCells.Count;
		if(killCount == 0)
		{
			return;
		}
		
		int iMultiple = ConstantObj.ComboLevelWeights[ConstantObj.ComboLevelWeights.Length - 1];
		for (int i = 0; i < ConstantObj.ComboLevelSteps.Length; i++)
		{
			if(m_comboCount < ConstantObj.ComboLevelSteps[i])
			{
				iMultiple = ConstantObj.ComboLevelWeights[i];
				break;
			}
		}
		
		int dieScore = (int)( (long)( 50 * (100 + m_comboCount*100)) * iMultiple / 10000 );
		AddScore(dieScore * killCount);
		
		for( int i = 0; i < m_DyingCells.Count; i++ )
		{
			BoardCell cell = m_DyingCells[i];
			if(cell && cell.m_cellType != CellType.No)
			{
				// A cell that does not accept the die command is removed at once through DieCell.
				if( ! cell.CommandToDie(dieScore))
				{
					DieCell(cell);
				}
			}
			BoardCell nextCell = cell.GetNextCell();
			if(nextCell && !m_NextCells.Contains(nextCell))
			{
				m_NextCells.Add(nextCell);
			}
		}
		
		m_DyingCells.Clear();
	}
	
	/// <summary>
	/// Counts a dead cell toward the mission, then empties its slot and starts its dying animation.
	/// Colour missions count down per colour. When a colour is already done, a bomb of that colour
	/// counts toward its bomb entry if that entry still needs cells, and otherwise falls back to
	/// index 0.
	/// </summary>
	void DieCell(BoardCell _cell)
	{
		if(!m_bMissionClear)
		{
			switch(BoardCommon.GetInstance().m_MissionType)
			{
			case MapPreferences.MissionType.Color:
				
				int MissionTargetIdx = (int)_cell.m_cellType - (int)CellType.Color1;
				
				if(MissionTargetIdx >= 0 && m_MissionItemCounts.Count > MissionTargetIdx )
				{
					if(m_MissionItemCounts[MissionTargetIdx] <= 0) // if One color is already cleared
					{
						MissionTargetIdx = 0;
						switch(_cell.m_bombType)
						{
						case CellBombType.LINE_BOMB:
						case CellBombType.LINE_V:
						case CellBombType.LINE_S:
						case CellBombType.LINE_B:
						case CellBombType.LINE_VS:
						case CellBombType.LINE_VB:
						case CellBombType.LINE_SB:
						case CellBombType.LINE_VSB:
							if( m_MissionItemCounts[BoardCommon.m_MissionColorLine] > 0)
								MissionTargetIdx = BoardCommon.m_MissionColorLine;
							break;
						case CellBombType.CIRCLE_BOMB:
							if( m_MissionItemCounts[BoardCommon.m_MissionColorCircle] > 0)
								MissionTargetIdx = BoardCommon.m_MissionColorCircle;
							break;
						case CellBombType.DOT_BOMB:
							if( m_MissionItemCounts[BoardCommon.m_MissionColorDot] > 0)
								MissionTargetIdx = BoardCommon.m_MissionColorDot;
							break;
						}
					}
					
					if(MissionTargetIdx >= 0)
					{
						if(m_MissionItemCounts[MissionTargetIdx] > 0)
						{
							m_MissionItemCounts[MissionTargetIdx]--;
						}
						bool bItemsCleared = true;
						for(int i = 0 ; i < m_MissionItemCounts.Count ; i++)
						{
							if(m_MissionItemCounts[i] > 0)
							{
								bItemsCleared = false;
								break;
							}
						}
						
						// Once every count reaches zero, the mission type becomes None, so later
						// deaths go to the default branch. That branch completes the mission once
						// the score goal is met.
						if(bItemsCleared)
						{
							m_bMissionClear = (bItemsCleared && m_bScoreClear);
							BoardCommon.GetInstance().m_MissionType = MapPreferences.MissionType.None;
						}
						
						GamePanel.GetInstance().DisplayMission(m_bMissionClear, false);						
					}
				}

				break;
			// Web and royal jelly missions are counted in CrashTile and CellCrash, not here.
			case MapPreferences.MissionType.Web:
			case MapPreferences.MissionType.RoyalJelly:
				break;
			default:
				if(m_MissionScore > 0)
				{
					bool bItemsCleared = true;
					for(int i = 0 ; i < m_MissionItemCounts.Count ; i++)
					{
						if(m_MissionItemCounts[i] > 0)
						{
							bItemsCleared = false;
							break;
						}
					}
					
					if(bItemsCleared)
					{
						m_bMissionClear = m_bScoreClear;
					}
					
					GamePanel.GetInstance().DisplayMission(m_bMissionClear, false);
				}
				break;
			}
		}
		
		BoardCommon.GetInstance().SetCell(_cell.GetBoardIndex(), null);
		_cell.DyingCore();
		
	}
	
	/// <summary>
	/// Called by a cell when it finishes dying. Dropping it from m_DyingCells keeps ComputeScore
	/// from handling it again.
	/// </summary>
	public void OnCellDead(BoardCell _cell)
	{
		int idx = m_DyingCells.IndexOf( _cell );
		if(idx > -1)
		{
			m_DyingCells.RemoveAt( idx );
		}
		
		CellForceKill(_cell, false);
	}
	
	void PlayComboSound()
	{
		if(SoundManager.GetInstance())
		{
			// The combo count is capped at 8, so nine combo sounds are used starting from
			// Sounds_Cell_Combo01.
			int idxComboSounds = m_comboCount > 8 ? 8 : m_comboCount;
			
			SoundManager.GetInstance().PlaySound(true, (SoundType)((int)SoundType.Sounds_Cell_Combo01+idxComboSounds));
		}
	}
	
	/// <summary>
	/// Crashes every queued position and clears the queue. A Normal tile also marks each neighbour
	/// that breaks by neighbour, once even if several matches touch it. Other tiles crash their own
	/// layer. The marked neighbours are crashed last, and only if they hold a cell.
	/// </summary>
	void MatchCellDie()
	{
		List<int> tileSides = new List<int>();
		for(int i = 0 ; i < m_MatchesGroups.Count ; i++)
		{
			int idxCurrent = m_MatchesGroups[i];
			BoardCell cell = BoardCommon.GetInstance().GetCell(idxCurrent);
			BoardTile tile = BoardCommon.GetInstance().GetTile(idxCurrent);
			if( tile.m_tileType == TileType.Empty )
			{
				DeviceManager.GetInstance().Log(idxCurrent, false);
				continue;
			}
			CellCrash(idxCurrent, cell);
			
			if( tile.m_tileType == TileType.Normal )
			{
				for( int dir = 0 ; dir < (int)BoardNeighborNames.BNN_MAX ; dir++)
				{
					int idx = BoardCommon.GetInstance().GetNeighbourIndex(tile,(BoardNeighborNames)dir);
					
					if( idx != -1 && !tileSides.Contains(idx))
					{
						BoardTile tileSide = BoardCommon.GetInstance().GetTile(idx);
						if( tileSide.IsBreakByNeighbour() )
						{
							tileSides.Add(idx);
						}
					}
				}
			}
			else
			{
				CrashTile(idxCurrent, tile, cell);
			}
		}
		m_MatchesGroups.Clear();
		
		for(int i = 0; i < tileSides.Count ; i++ )
		{
			CrashTile(tileSides[i], null, null);
		}
		
	}
	
	/// <summary>
	/// Takes one layer off a tile. Level-2 and level-3 web, propolis and jail tiles drop one level;
	/// level-2 and level-3 jails also give points. Last-level tiles give points, and count toward a
	/// mission of their kind. Clearing a jail or wilt also frees its No cell, and clearing a wilt
	/// blocks wilt spread this turn.
	/// </summary>
	void CrashTile(int _idx, BoardTile _tile = null, BoardCell _cell = null)
	{
		if(_tile == null)
		{
			_tile = BoardCommon.GetInstance().GetTile(_idx);
		}
		if(_cell == null)
		{
			_cell = BoardCommon.GetInstance().GetCell(_idx);
			if(_cell == null)
			{
				// A tile reached only as a neighbour is skipped when its position holds no cell.
				return;
			}
		}
		switch(_tile.m_tileType)
		{
		case TileType.Jail1Propolis1:
			AddScoreAndShow(_cell,1000);
			BoardCommon.GetInstance().ChangeTile(_tile,TileType.Propolis1);
			_cell.m_oldTileType = _tile.m_tileType;
			DestroyCellNo(_cell);
			if(BoardCommon.GetInstance().m_MissionType == MapPreferences.MissionType.Jail)
			{
				DecreaseMission0();
			}
			break;
			
		case TileType.Jail1:
			AddScoreAndShow(_cell,1000);
			BoardCommon.GetInstance().ChangeTile(_tile,TileType.Normal);
			_cell.m_oldTileType = _tile.m_tileType;
			DestroyCellNo(_cell);
			if(BoardCommon.GetInstance().m_MissionType == MapPreferences.MissionType.Jail)
			{
				DecreaseMission0();
			}
			break;
			
		case TileType.Jail2:
			AddScoreAndShow(_cell,100);
			BoardCommon.GetInstance().ChangeTile(_tile,_tile.m_tileType -1);
			_cell.m_oldTileType = _tile.m_tileType;
			_cell.ShowScoreLabel(100);
			break;
			
		case TileType.Jail3:
			AddScoreAndShow(_cell,50);
			BoardCommon.GetInstance().ChangeTile(_tile,_tile.m_tileType -1);
			_cell.m_oldTileType = _tile.m_tileType;
			_cell.ShowScoreLabel(50);
			break;
			
		case TileType.Wilt:
			AddScoreAndShow(_cell,1000);
			BoardCommon.GetInstance().ChangeTile(_tile,TileType.Normal);
			_cell.m_oldTileType = _tile.m_tileType;
			DestroyCellNo(_cell);
			if(BoardCommon.GetInstance().m_MissionType == MapPreferences.MissionType.Wilt)
			{
				DecreaseMission0();
			}
			m_bWiltDecreased = true;
			break;
			
		case TileType.Web1Propolis1:
			AddScoreAndShow(_cell,500);
			_cell.m_oldTileType = _tile.m_tileType;
			BoardCommon.GetInstance().ChangeTile(_tile,TileType.Propolis1);
			if(BoardCommon.GetInstance().m_MissionType == MapPreferences.MissionType.Web)
			{
				DecreaseMission0();
			}
			break;
		case TileType.Web1:
			AddScoreAndShow(_cell,500);
			_cell.m_oldTileType = _tile.m_tileType;
			BoardCommon.GetInstance().ChangeTile(_tile,TileType.Normal);
			if(BoardCommon.GetInstance().m_MissionType == MapPreferences.MissionType.Web)
			{
				DecreaseMission0();
			}
			break;
			
		case TileType.Propolis1:
			AddScoreAndShow(_cell,500);
			_cell.m_oldTileType = _tile.m_tileType;
			BoardCommon.GetInstance().ChangeTile(_tile,TileType.Normal);
			if(BoardCommon.GetInstance().m_MissionType == MapPreferences.MissionType.Propolis)
			{
				DecreaseMission0();
			}
			break;
			
		case TileType.Web2:
		case TileType.Web3:
		case TileType.Propolis2:
		case TileType.Propolis3:
			_cell.m_oldTileType = _tile.m_tileType;
			BoardCommon.GetInstance().ChangeTile(_tile,_tile.m_tileType -1);
			break;
		case TileType.Normal:
			break;
		default:
			Debug.LogWarning("tile ["+_idx+"] type ["+_tile.m_tileType+"]");
			break;
		}
	}
	
	/// <summary>
	/// Counts one item off the shared mission total. At zero, the mission is cleared if the score
	/// goal is met. Otherwise the mission type becomes None, and DieCell's default branch finishes
	/// the mission once the score arrives.
	/// </summary>
	void DecreaseMission0()
	{
		int value = --m_MissionItemCounts[0];
		if(value <= 0)
		{
			m_bMissionClear = m_bScoreClear;
			if(!m_bMissionClear)
			{
				BoardCommon.GetInstance().m_MissionType = MapPreferences.MissionType.None;
			}
		}
		GamePanel.GetInstance().DisplayMission(m_bMissionClear, false);	
	}

	/// <summary>
	/// Adds a cell to the dying list and, the first time it is crashed, sets off its bomb and
	/// awards bomb points. A line bomb blasts both ways along each of its directions. A circle bomb
	/// hits its ring of neighbours. A cleared mission jelly counts toward the mission and gives 500
	/// points. An uncleared royal jelly is never crashed here.
	/// </summary>
	void CellCrash(int _index, BoardCell _cell)
	{
		if( _cell && _cell.m_cellType != CellType.RoyalJelly )
		{
			if( ! m_DyingCells.Contains( _cell ) )
			{
				m_DyingCells.Add(_cell);
			}
			if( ! _cell.IsCrashed() )
			{
				_cell.SetCrashFlag();
				switch(_cell.m_bombType)
				{
				case CellBombType.LINE_BOMB:
					if(SoundManager.GetInstance())
					{
						SoundManager.GetInstance().PlaySound(true,SoundType.Sounds_Cell_Line);
					}
					for(int i = 0; i < _cell.m_cellDirs.Count; i++)
					{
						MakeLineCellList(_index, _cell,_cell.m_cellDirs[i], false);
						MakeLineCellList(_index, _cell,_cell.m_cellDirs[i], true);
					}
					AddScoreAndShow(_cell,200);
					break;
				case CellBombType.CIRCLE_BOMB:
					if(SoundManager.GetInstance())
					{
						SoundManager.GetInstance().PlaySound(true,SoundType.Sounds_Cell_Bomb);
					}
					
					MakeCircleCellList1(_index, _cell);
					AddScoreAndShow(_cell,500);
					break;
					
				case CellBombType.CLOCK_BOMB:
					break;
				case CellBombType.DOT_BOMB:
					AddScoreAndShow(_cell,1000);
					break;
				case CellBombType.CLEAR_BOMB:
					AddScoreAndShow(_cell, 5000);
					break;
					
				}
				
				if( m_MissionCurrentCells.Contains(_cell) )
				{
					DecreaseMission0();
					m_MissionCurrentCells.Remove(_cell);
					AddScoreAndShow(_cell,500);
				}
				
			}
			
		}
	}
	
	/// <summary>
	/// Queues every bomb-effectable position from the cell to the board edge in one direction; when
	/// _bReserse is set, the direction is offset by 3. The blast passes over positions it cannot
	/// affect and keeps going. A dot bomb in the path takes the blasting cell's colour as the
	/// colour to clear.
	/// </summary>
	void MakeLineCellList(int _nCell, BoardCell _cell, BoardNeighborNames _dir, bool _bReserse)
	{
		int dir = _bReserse ? (int)_dir + 3 : (int)_dir;

		BoardTile tile0 = BoardCommon.GetInstance().GetTile(_nCell);
		if(tile0)
		{
			int nxIdx = BoardCommon.GetInstance().GetNeighbourIndex(tile0, (BoardNeighborNames)dir);
			if( nxIdx != -1)
			{
				BoardTile nxTile = BoardCommon.GetInstance().GetTile(nxIdx);
				BoardCell nxCell = BoardCommon.GetInstance().GetCell(nxIdx);
				if( IsBombEffectable(nxTile, nxCell) )
				{
					m_NextMatchesGroups.Add(nxIdx);
					if(nxCell.m_cellType == CellType.DotBomb)
					{
						m_DotColor = BoardCommon.GetInstance().GetCell(_nCell).m_cellType;
					}
				}
				
				while(nxTile)
				{
					int nxNxIdx = BoardCommon.GetInstance().GetNeighbourIndex(nxTile, (BoardNeighborNames)dir);
					if( nxNxIdx == -1)
					{
						break;
					}
					nxIdx = nxNxIdx;
					nxTile = BoardCommon.GetInstance().GetTile(nxIdx);
					nxCell = BoardCommon.GetInstance().GetCell(nxIdx);
					if( IsBombEffectable(nxTile, nxCell) )
					{
						m_NextMatchesGroups.Add(nxIdx);
						if(nxCell.m_cellType == CellType.DotBomb)
						{
							m_DotColor = BoardCommon.GetInstance().GetCell(_nCell).m_cellType;
						}
					}
				}
			}
		}
		_cell.ShowEffect(_dir);
	}
	
	/// <summary>
	/// Circle blast of radius one: the centre column takes rows -1 to +1, and each side column
	/// takes two rows whose offset depends on whether the centre column is even or odd. Example:
	/// centre (col 4, row 4) also hits columns 3 and 5 at rows 4 and 5. Centre (col 3, row 4) hits
	/// columns 2 and 4 at rows 3 and 4. Rows and columns outside 0 to 8 are skipped.
	/// </summary>
	void MakeCircleCellList1(int _idx, BoardCell _cell)
	{
		BoardTile tile = BoardCommon.GetInstance().GetTile(_idx);
		int Row = tile.GetBoardRow();
		int Col = tile.GetBoardColumn();
		
		int[] formula_min = {0, -1, 0};
		int[] formula_max = {1, 1, 1};
		
		if( Col % 2 != 0)
		{
			formula_min[0] = formula_min[2] = -1;
			formula_max[0] = formula_max[2] = 0;
		}
		
		int idx = -1;
		for(int tempCol = Col-1 ; tempCol <= Col+1 ; tempCol++)
		{
			idx++;
			if(tempCol < 0)
			{
				continue;
			}
			if(tempCol >= 9)
			{
				break;
			}
			for(int tempRow = Row + formula_min[idx] ; tempRow <= Row + formula_max[idx] ; tempRow++)
			{
				if(tempRow < 0)
				{
					continue;
				}
				if(tempRow >= 9)
				{
					break;
				}
				
				int nCell = BoardCommon.GetInstance().GetIndex( tempCol, tempRow );
				BoardTile tileTemp = BoardCommon.GetInstance().GetTile(nCell);
				BoardCell cellTemp = BoardCommon.GetInstance().GetCell(nCell);
				if( IsBombEffectable(tileTemp, cellTemp) )
				{
					m_NextMatchesGroups.Add(nCell);
					if(cellTemp.m_cellType == CellType.DotBomb)
					{
						m_DotColor = _cell.m_cellType;
					}
				}
			}
		}
		_cell.ShowEffect(BoardNeighborNames.BNN_NONE);
	}
	
	/// <summary>
	/// Radius-two blast over five columns, 19 positions when none is clipped. Row spans per column
	/// are -1..1, -1..2, -2..2, -1..2, -1..1 for an even centre column; for an odd one the second
	/// and fourth spans become -2..1. Positions are only queued; the effect is shown by the caller.
	/// </summary>
	void MakeCircleCellList2(int _idx, BoardCell _cell)
	{
		BoardTile tile = BoardCommon.GetInstance().GetTile(_idx);
		int Row = tile.GetBoardRow();
		int Col = tile.GetBoardColumn();
		
		int[] formula_min = { -1, -1, -2, -1, -1};
		int[] formula_max = { 1, 2, 2, 2, 1};
		
		if( Col % 2 != 0)
		{
			formula_min[1] = formula_min[3] = -2;
			formula_max[1] = formula_max[3] = 1;
		}
		
		int idx = -1;
		for(int tempCol = Col-2 ; tempCol <= Col+2 ; tempCol++)
		{
			idx++;
			if(tempCol < 0)
			{
				continue;
			}
			if(tempCol >= 9)
			{
				break;
			}
			for(int tempRow = Row + formula_min[idx] ; tempRow <= Row + formula_max[idx] ; tempRow++)
			{
				if(tempRow < 0)
				{
					continue;
				}
				if(tempRow >= 9)
				{
					break;
				}
				
				int nCell = BoardCommon.GetInstance().GetIndex(tempCol, tempRow );
				BoardTile tileTemp = BoardCommon.GetInstance().GetTile(nCell);
				BoardCell cellTemp = BoardCommon.GetInstance().GetCell(nCell);
				if( IsBombEffectable(tileTemp, cellTemp) )
				{
					m_NextMatchesGroups.Add(nCell);
					if(cellTemp.m_cellType == CellType.DotBomb)
					{
						m_DotColor = BoardCommon.GetInstance().GetCell(_idx).m_cellType;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Tests one axis through a cell. An axis this cell has already matched is skipped, and so are
	/// cells that cannot be a match base or that sit on unbreakable tiles. Same-type cells are
	/// collected in both directions, and three or more form a group.
	/// </summary>
	bool CheckCellMatch(int nCell, int nDirection)
	{
		BoardCell currentCell = BoardCommon.GetInstance().GetCell(nCell);
		
		if(m_allMatches.Contains(nCell))
		{
			List<int> matchingVectorList = currentCell.GetMatchVectors();
			
			if(matchingVectorList.Contains(nDirection) ) 
			{
				return false;
			}
		}
		
		if( ! currentCell.CanBe_MatchBase())
		{
			return false;
		}
		
		BoardTile tileCenter = BoardCommon.GetInstance().GetTile(nCell);
		
		if(!tileCenter || ! tileCenter.IsBreakable())
		{
			return false;
		}
		
		List<int> tempArr = new List<int>();
		tempArr.Add(nCell);
		
		CheckCellDir(tileCenter, currentCell, nDirection, tempArr);
		CheckCellDir(tileCenter, currentCell, nDirection+3, tempArr);
		
		if(tempArr.Count >= 3)
		{
			MakeGroupResult(currentCell, nDirection, tempArr);
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Adds consecutive neighbours with the same cell type as _cell, walking one way until the
	/// edge, a missing tile or cell, a different type, or a cleared royal jelly.
	/// </summary>
	void CheckCellDir(BoardTile _tile, BoardCell _cell, int _dir, List<int> _arr)
	{
		if(!_tile || !_cell)
		{
			return;
		}
		
		int idxNeighbour = BoardCommon.GetInstance().GetNeighbourIndex(_tile, (BoardNeighborNames)_dir);
		if( idxNeighbour == -1 )
		{
			return;
		}
		
		BoardTile tileNeighbour = BoardCommon.GetInstance().GetTile(idxNeighbour);
		BoardCell cellNeighbour = BoardCommon.GetInstance().GetCell(idxNeighbour);
		if( !tileNeighbour || !cellNeighbour || cellNeighbour.m_cellType == CellType.RoyalJelly_Cleard)
		{
			return;
		}
		
		while(_cell.m_cellType == cellNeighbour.m_cellType )
		{
			if(! _arr.Contains(idxNeighbour) )
			{
				_arr.Add(idxNeighbour);
			}
			
			idxNeighbour = BoardCommon.GetInstance().GetNeighbourIndex(tileNeighbour, (BoardNeighborNames)_dir);
			if( idxNeighbour == -1 )
			{
				break;
			}
			
			tileNeighbour = BoardCommon.GetInstance().GetTile(idxNeighbour);
			cellNeighbour = BoardCommon.GetInstance().GetCell(idxNeighbour);
			if( !tileNeighbour || !cellNeighbour || cellNeighbour.m_cellType == CellType.RoyalJelly_Cleard)
			{
				break;
			}
		}
	}
	
	/// <summary>
	/// Chooses which cell in a straight run becomes the new bomb. No bomb is made unless each
	/// sorted index's neighbour in _dir is the next index in the list. The middle index is chosen,
	/// and on even lengths the cell just before the middle is used when that one was swapped.
	/// Example: run [10, 11, 12, 13] picks 12, or 11 if the player moved 11.
	/// </summary>
	void MakeLineArrToBomb(List<int> _arr, int _dir, CellBombType _bombType)
	{
		_arr.Sort();
		for(int i = 0 ; i < _arr.Count - 1 ; i++)
		{
			if(BoardCommon.GetInstance().GetNeighbourIndex( _arr[i], (BoardNeighborNames)_dir) != _arr[i+1])
			{
				return;
			}
		}
		
		int midIdx = _arr.Count/2;
		BoardCell midCell = BoardCommon.GetInstance().GetCell(_arr[midIdx]);
		if(_arr.Count%2 == 0 && !m_SwitchArr.Contains(midCell) )
		{
			BoardCell midLeftCell = BoardCommon.GetInstance().GetCell(_arr[midIdx-1]);
			if(m_SwitchArr.Contains(midLeftCell))
			{
				midCell = midLeftCell;
			}
		}
		midCell.SetNextType( _bombType );
		
	}
	
	/// <summary>
	/// A run of five or more sets up a dot bomb, a run of four a line bomb, and a run of three no
	/// bomb. Every cell is then marked matched on this axis and queued once.
	/// </summary>
	void MakeGroupResult(BoardCell _rootCell, int _dir, List<int> _arr)
	{
		if(_arr.Count > 4 )
		{
			MakeLineArrToBomb( _arr, _dir, CellBombType.DOT_BOMB);
		}
		else if(_arr.Count > 3 )
		{
			MakeLineArrToBomb( _arr, _dir, CellBombType.LINE_BOMB);
		}
		
		for(int i = 0 ; i < _arr.Count ; i++)
		{
			int idx = _arr[i];
			SetMatched(idx, _dir);
			if(m_MatchesGroups.Contains(idx) == false)
			{
				m_MatchesGroups.Add(idx);
			}
		}
	}
	
	void SetMatched(int _nCell, int _dir)
	{
		if(m_allMatches.Contains(_nCell) == false)
		{
			m_allMatches.Add(_nCell);
		}
		
		BoardCell cell = BoardCommon.GetInstance().GetCell(_nCell);
		
		// Cells about to become dot or clear bombs do not record the axis.
		switch(cell.GetNextType())
		{
		case CellBombType.DOT_BOMB:
		case CellBombType.CLEAR_BOMB:
			break;
		default:
			cell.SetMatchInfo( _dir );
			break;
		}
	}

	/// <summary>
	/// A drag counts as a swap attempt only beyond 20 units.
	/// </summary>
	public bool IsMovableDistance(Vector3 _vMove)
	{
		return Vector3.Magnitude(_vMove) > 20.0f;
	}
	
	/// <summary>
	/// Turns a drag into a swap target. The angle from straight up is signed by the drag's x
	/// direction and split into six 60-degree sectors. Example: a drag of (10, 30) is about 18
	/// degrees, so TOP; (30, -10) is about 108 degrees, so BOTTOM_RIGHT. If the target is missing
	/// or not draggable, the cell goes back; if the target is busy, nothing happens.
	/// </summary>
	public void ComputeSwitchCell(BoardCell _CellSrc, Vector3 _vMove)
	{
		if(_CellSrc == null || _CellSrc.IsMoving() )
		{
			return;
		}
		
		BoardTile tileSrc = BoardCommon.GetInstance().GetTile(_CellSrc.GetBoardIndex());
		
		if(! tileSrc.IsDraggable())
		{
			return;
		}
		
		BoardCell CellDst = null;
		
		if( IsMovableDistance(_vMove) )
		{
			Vector3 vNormalOK = Vector3.Normalize(_vMove);
			double angle_Cos = Vector3.Dot(new Vector3(0.0f, 1.0f, 0.0f), vNormalOK);
			float angle_Rad = (float)System.Math.Acos(angle_Cos);
			
			if(vNormalOK.x < 0)
			{
				angle_Rad *= -1;
			}
			
			float angle_Deg = angle_Rad * Mathf.Rad2Deg;
			BoardNeighborNames Direction = BoardNeighborNames.BNN_NONE;
			if ( -30.0f <= angle_Deg && angle_Deg <= 30.0f )
			{
				Direction = BoardNeighborNames.BNN_TOP;
			}
			else if( 30.0f < angle_Deg && angle_Deg <= 90.0f )
			{
				Direction = BoardNeighborNames.BNN_TOP_RIGHT;
			}
			else if( -90.0f <= angle_Deg && angle_Deg < -30.0f )
			{
				Direction = BoardNeighborNames.BNN_TOP_LEFT;
			}
			else if( 90.0f < angle_Deg && angle_Deg <= 150.0f )
			{
				Direction = BoardNeighborNames.BNN_BOTTOM_RIGHT;
			}
			else if( -150.0f <= angle_Deg && angle_Deg < -90.0f )
			{
				Direction = BoardNeighborNames.BNN_BOTTOM_LEFT;
			}
			else
			{
				Direction = BoardNeighborNames.BNN_BOTTOM;
			}
			
			int indexDst = BoardCommon.GetInstance().GetNeighbourIndex(tileSrc, Direction );
			
			if( indexDst == -1 )
			{
				CellDst = null;
			}
			else
			{
				CellDst = BoardCommon.GetInstance().GetCell(indexDst);
			}
		}
		
		// if drop it in null area or no draggable cell, it is returned to board
		if(CellDst)
		{
			if(CellDst.IsMoving())
			{
				return;
			}
			
			BoardTile TileDst = BoardCommon.GetInstance().GetTile(CellDst);
			if(!TileDst.IsDraggable())
			{
				return;
			}
		}
		else
		{
			_CellSrc.transform.localScale = Vector3.one;
		}
		
		StartCoroutine(SwitchCell(_CellSrc, CellDst));
	}
	
	void RecallCellToTile( BoardCell _cell, BoardTile _tile )
	{
		_cell.SetPosition(_tile.transform.localPosition);
		
		if(SoundManager.GetInstance())
		{
			SoundManager.GetInstance().PlaySound(true,SoundType.Sounds_Cell_moving);
		}
		
		PlayerInput.GetInstance().EnableInput(true);
	}
	
	/// <summary>
	/// Counts at most two same-type cells in a row in one direction, which is enough to decide a
	/// three-match.
	/// </summary>
	int SameColorCount(CellType _cellType, BoardTile tile, int dir)
	{
		int iNum = 0;
		int nx = BoardCommon.GetInstance().GetNeighbourIndex(tile, (BoardNeighborNames)dir);
		if( nx != -1 )
		{
			BoardCell nxCell = BoardCommon.GetInstance().GetCell(nx);
			
			if( nxCell && _cellType == nxCell.m_cellType)
			{
				iNum++;
				BoardTile nxTile = BoardCommon.GetInstance().GetTile(nx);
				nx = BoardCommon.GetInstance().GetNeighbourIndex(nxTile, (BoardNeighborNames)dir);
				if( nx != -1 )
				{
					nxCell = BoardCommon.GetInstance().GetCell(nx);
					
					if( nxCell && _cellType == nxCell.m_cellType)
					{
						iNum++;
					}
				}
			}
		}
		return iNum;
	}
	
	/// <summary>
	/// Checks whether swapping two cells would line up three. The types are swapped in place and
	/// restored before every return. For each coloured cell and each axis, one side is tested
	/// alone, then both sides together. Example: one matching cell on each side gives 1 + 1 + 1 =
	/// 3.
	/// </summary>
	bool HasMatch(BoardCell _CellSrc, BoardCell _CellDst)
	{
		if( ! _CellSrc.IsSwitchEnable() || ! _CellDst.IsSwitchEnable() )
		{	
			return false;
		}
		
		List<BoardCell> cells = new List<BoardCell>();
		cells.Add(_CellSrc);
		cells.Add(_CellDst);
		
		List<CellType> cellTypes = new List<CellType>();
		cellTypes.Add(_CellSrc.m_cellType);
		cellTypes.Add(_CellDst.m_cellType);
		
		_CellSrc.m_cellType = cellTypes[1];
		_CellDst.m_cellType = cellTypes[0];
		
		for(int iCell = 0 ; iCell < 2 ; iCell++)
		{
			BoardCell cellMainLoop = cells[iCell];
			if( ! BoardCell.IsColor( cellMainLoop.m_cellType ) )
			{
				continue;
			}
			
			BoardTile tileCenter = BoardCommon.GetInstance().GetTile(cellMainLoop);
			
			for(int nDir = 0 ; nDir < 3 ; nDir++)
			{
				int tempcount = 1;
				tempcount += SameColorCount(cellMainLoop.m_cellType, tileCenter, nDir);
				if(tempcount >= 3){
					_CellSrc.m_cellType = cellTypes[0];
					_CellDst.m_cellType = cellTypes[1];
					return true;
				}
				
				tempcount += SameColorCount(cellMainLoop.m_cellType, tileCenter, nDir+3);
				if(tempcount >= 3){
					_CellSrc.m_cellType = cellTypes[0];
					_CellDst.m_cellType = cellTypes[1];
					return true;
				}
			}
		}
		
		_CellSrc.m_cellType = cellTypes[0];
		_CellDst.m_cellType = cellTypes[1];
		return false;
	}
	
	/// <summary>
	/// Plays a player swap. A missing target, or a non-neighbour when the check is on, recalls the
	/// source cell. Adjacent cells animate across. If the swap makes a match or a bomb combo, it is
	/// committed; otherwise both cells animate back and the step returns to WAIT. With the
	/// neighbour check off, cells that are not neighbours are committed at once without a match
	/// test.
	/// </summary>
	IEnumerator SwitchCell(BoardCell _CellSrc, BoardCell _CellDst, bool _bNeighbourCheck = true)
	{
		if( _CellSrc != null )
		{
			m_bProcessRunning = true;
			PlayerInput.GetInstance().EnableInput(false);
			
			BoardTile tileSrc = BoardCommon.GetInstance().GetTile(_CellSrc.GetBoardIndex());
			
			if(_CellDst == null)
			{
				RecallCellToTile(_CellSrc, tileSrc);
			}
			else
			{
				int indexDst = _CellDst.GetBoardIndex();
				BoardTile tileDst = BoardCommon.GetInstance().GetTile(indexDst );
				
				if (!BoardCommon.GetInstance().IsNeighbour(tileSrc, indexDst)) {
					if(_bNeighbourCheck)
					{
						RecallCellToTile(_CellSrc, tileSrc);
					}
					else
					{
						_CellSrc.TransitionSwap(tileDst.transform.localPosition);
						
						_CellDst.TransitionSwap(tileSrc.transform.localPosition);
						SwitchNormal( _CellSrc,  _CellDst,  tileSrc,  tileDst);
					}
				}
				else
				{
					_CellSrc.TransitionSwap(tileDst.transform.localPosition);
					
					_CellDst.TransitionSwap(tileSrc.transform.localPosition);
					ComputeTime();
					if(SoundManager.GetInstance())
					{
						SoundManager.GetInstance().PlaySound(true,SoundType.Sounds_Cell_moving);
					}
					while( _CellSrc.IsMoving() || _CellDst.IsMoving() || IsPaused() )
					{
						yield return new WaitForFixedUpdate();
					}
					
                    bool bSwitchBomb = false;
					// Two bombs always combine. A dot or clear bomb swapped with anything except
					// royal jelly also counts without a line of three.
					if( _CellSrc.m_bombType != CellBombType.NONE && _CellDst.m_bombType != CellBombType.NONE )
					{
						bSwitchBomb = true;
					}
					else if( _CellSrc.m_bombType == CellBombType.DOT_BOMB || _CellDst.m_bombType == CellBombType.DOT_BOMB 
					|| _CellSrc.m_bombType == CellBombType.CLEAR_BOMB || _CellDst.m_bombType == CellBombType.CLEAR_BOMB )
					{
						if( _CellSrc.m_cellType != CellType.RoyalJelly && _CellDst.m_cellType != CellType.RoyalJelly )
						{
							bSwitchBomb = true;
						}
					}
					
					if( bSwitchBomb || HasMatch(_CellSrc, _CellDst))
					{
						SwitchNormal( _CellSrc,  _CellDst,  tileSrc,  tileDst);
					}
					else
					{	
						_CellSrc.TransitionSwap(tileSrc.transform.localPosition);
						
						_CellDst.TransitionSwap(tileDst.transform.localPosition);
						if(SoundManager.GetInstance())
						{
							SoundManager.GetInstance().PlaySound(true,SoundType.Sounds_Cell_moving);
						}
						ComputeTime();
						while( _CellSrc.IsMoving() || _CellDst.IsMoving() || IsPaused()){
							yield return new WaitForFixedUpdate();
						}
						
						m_boardPlayStep = BoardPlayStep.WAIT;
						PlayerInput.GetInstance().EnableInput(true);
					}
					
				}
			}
			
			m_bProcessRunning = false;
		}
        while (IsPaused())
        {
            yield return new WaitForFixedUpdate();
        }
        yield return null;
	}
	
	/// <summary>
	/// Forced swap from outside the player's drag. It is committed without any match test, and the
	/// added turn offsets the turn the resulting round costs.
	/// </summary>
	public void CallForceSwitchCell(BoardCell _CellSrc, BoardCell _CellDst)
	{
		m_iTurnLeft++;
		StartCoroutine( ForceSwitchCell(_CellSrc, _CellDst) );
	}
	
	IEnumerator ForceSwitchCell(BoardCell _CellSrc, BoardCell _CellDst)
	{
		if( _CellSrc != null && _CellDst != null )
		{
			m_bProcessRunning = true;
			
			BoardTile tileSrc = BoardCommon.GetInstance().GetTile(_CellSrc.GetBoardIndex());
			
			BoardTile tileDst = BoardCommon.GetInstance().GetTile(_CellDst.GetBoardIndex() );
			
			_CellSrc.TransitionSwap(tileDst.transform.localPosition);
			
			_CellDst.TransitionSwap(tileSrc.transform.localPosition);
			
			SwitchNormal( _CellSrc,  _CellDst,  tileSrc,  tileDst);
			
			m_bProcessRunning = false;
		}
        while (IsPaused())
        {
            yield return new WaitForFixedUpdate();
        }
        yield return null;
	}
	
	/// <summary>
	/// Commits a swap into the board arrays and records both cells for CheckSwitchArray and
	/// MakeLineArrToBomb. It then sets MATCH_SWITCH with a pending search so UpdateIdle runs
	/// FindMatch.
	/// </summary>
	void SwitchNormal(BoardCell _CellSrc, BoardCell _CellDst, BoardTile _tileSrc, BoardTile _tileDst)
	{
		m_SwitchArr.Clear();
		m_SwitchArr.Add(_CellSrc);
		m_SwitchArr.Add(_CellDst);
		
		_CellSrc.SetBoardIndex(_tileDst);
		BoardCommon.GetInstance().SetCell(_tileDst, _CellSrc);
		
		_CellDst.SetBoardIndex(_tileSrc);
		BoardCommon.GetInstance().SetCell(_tileSrc, _CellDst);
		
		//need to Drop Check
		m_boardPlayStep = BoardPlayStep.MATCH_SWITCH;
		m_bNeedFindMatch = true;
		
		GamePanel.GetInstance().ShowTutorialStep(-1);
	}

	public void CellClicked( BoardCell _CellSrc )
	{
	}
	
	/// <summary>
	/// Hides the lit hint but keeps the list, and restarts the hint delay.
	/// </summary>
	public void StartDrag()
	{
		ClearHint( false );
		m_fTimeLastHint = m_fTimeLastChecked;
	}
	
	/// <summary>
	/// Spreads wilt by at most one tile per turn, and not at all in a turn that cleared a wilt.
	/// Wilt tiles are picked at random, and their directions tried in random order. The first
	/// neighbour whose tile and live cell can be infected becomes a wilt tile, and its cell is
	/// replaced to fit without changing the map. A wilt mission then gets one more target. Wilts
	/// with no such neighbour are dropped from the candidates.
	/// </summary>
	void ProcessInfect()
	{
		if(m_bWiltDecreased)
		{
			return;
		}

		List<BoardTile> wilts = new List<BoardTile>();
		for( int nCell = 0 ; nCell < BoardCommon.m_BoardSize ; nCell ++)
		{
			BoardTile Tile = BoardCommon.GetInstance().GetTile(nCell);
			if(Tile.m_tileType == TileType.Wilt )
			{
				wilts.Add(Tile);
			}
		}
		
		bool bChanged = false;
		while(wilts.Count > 0 && !bChanged)
		{
			int rand = Random.Range(0, wilts.Count);
			
			List<int> waysToChange = new List<int>();
			for(int i = 0 ; i < (int)BoardNeighborNames.BNN_MAX ; i++)
			{
				waysToChange.Add(i);
			}
			
			while(waysToChange.Count > 0 && !bChanged)
			{
				int iWay = Random.Range(0, waysToChange.Count);
				int indexNeighbour = BoardCommon.GetInstance().GetNeighbourIndex(wilts[rand], (BoardNeighborNames)waysToChange[iWay]);
				waysToChange.RemoveAt(iWay);

				if( indexNeighbour != -1)
				{
					BoardTile tileChange = BoardCommon.GetInstance().GetTile(indexNeighbour);
					
					if( ! tileChange.UnInfectable() )
					{
						BoardCell cellChange = BoardCommon.GetInstance().GetCell(indexNeighbour);
						if( IsCellLive(cellChange) && ! cellChange.UnInfectable() )
						{
							
							ChangeCellDefendOnTile ( BoardCommon.GetInstance().ChangeTile(indexNeighbour, TileType.Wilt ), false);
							if(BoardCommon.GetInstance().m_MissionType == MapPreferences.MissionType.Wilt)
							{
								m_MissionItemCounts[0]++;
							}
							bChanged = true;
							
							NGUITools.AddChild(BoardCommon.GetInstance().GetCell(indexNeighbour).gameObject, ConstantObj.Instance.m_EffectInfect);
						}
					}
				}
			}
			if(!bChanged)
			{
				wilts.RemoveAt(rand);
			}
		}
		
	}
	
	/// <summary>
	/// Wraps the direction into 0 to 5 first: -2 becomes 4 and 7 becomes 1. The neighbour in that
	/// direction is added when it has the same type as the root cell and a draggable tile.
	/// </summary>
	void CheckHintDragCell(BoardTile _tile, BoardCell _rootCell, List<int> _HintArray, int _dir)
	{
		//parameter Check
		for(; _dir < 0 ; _dir+=6)
		{
		}
		if(_dir >= 6)
		{
			_dir %= 6;
		}
		//End of Param Check
		
		int nxIdx = BoardCommon.GetInstance().GetNeighbourIndex(_tile, (BoardNeighborNames)_dir);
		if( nxIdx != -1)
		{
			BoardCell nxCell = BoardCommon.GetInstance().GetCell(nxIdx);
			if(nxCell)
			{
				if(_rootCell.m_cellType == nxCell.m_cellType)
				{
					BoardTile nxTile = BoardCommon.GetInstance().GetTile(nxIdx);
					if( nxTile.IsDraggable() )
					{
						_HintArray.Add(nxIdx);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Finds the first possible move and stores its cells as the hint, scanning each column from
	/// row 8 down. It accepts two adjacent same-colour cells where a draggable same-colour cell
	/// touches the third spot, or a same-colour pair with a gap where such a cell touches the gap.
	/// If no move exists, it starts a shuffle.
	/// </summary>
	void MakeHint()
	{
		ClearHint(true);

		for( int Col = 0; Col < 9; Col++ )
		{
            for( int Row = 8; Row >= 0; Row-- )
			{
				int idx = BoardCommon.GetInstance().GetIndex(Col, Row);
				BoardTile tile = BoardCommon.GetInstance().GetTile(idx);
				BoardCell cell = BoardCommon.GetInstance().GetCell(idx);
				
				if(!tile || !tile.IsBreakable() || !cell || !BoardCell.IsColor(cell.m_cellType))
				{
					continue;
				}
				
				for(int dir = 0 ; dir < (int)BoardNeighborNames.BNN_MAX ; dir++)
				{
					int nxIdx = BoardCommon.GetInstance().GetNeighbourIndex(tile, (BoardNeighborNames)dir);
					if(nxIdx == -1)
					{
						continue;
					}
					BoardTile nxTile = BoardCommon.GetInstance().GetTile(nxIdx);
					BoardCell nxCell = BoardCommon.GetInstance().GetCell(nxIdx);
					if(!nxTile || !nxTile.IsBreakable() || !nxCell || nxCell.UnInfectable())
					{
						continue;
					}
					
					int nx2Idx = BoardCommon.GetInstance().GetNeighbourIndex(nxTile, (BoardNeighborNames)dir);
					if(nx2Idx == -1)
					{
						continue;
					}
					BoardTile nx2Tile = BoardCommon.GetInstance().GetTile(nx2Idx);
					BoardCell nx2Cell = BoardCommon.GetInstance().GetCell(nx2Idx);
					
					if(!nx2Tile || !nx2Tile.IsBreakable() || !nx2Cell || nx2Cell.UnInfectable())
					{
						continue;
					}

					if(cell.m_cellType == nxCell.m_cellType)
					{
						if( nx2Tile.IsDraggable() )
						{
							List<int> HintArray = new List<int>();
							HintArray.Add(idx);
							HintArray.Add(nxIdx);
							// Every side of the third spot except dir+3 is tried; dir+3 leads back
							// to the second cell already in the list.
							CheckHintDragCell(nx2Tile, cell, HintArray, dir+2);
							CheckHintDragCell(nx2Tile, cell, HintArray, dir+1);
							CheckHintDragCell(nx2Tile, cell, HintArray, dir);
							CheckHintDragCell(nx2Tile, cell, HintArray, dir-1);
							CheckHintDragCell(nx2Tile, cell, HintArray, dir-2);
							
							
							// Any count of three or more means at least one movable cell was found
							// beside the pair.
							if(HintArray.Count >= 3)
							{
								for(int i = 0 ; i < HintArray.Count; i++)
								{
									m_HintArr.Add(BoardCommon.GetInstance().GetCell(HintArray[i]));
								}
								return;
							}
						}
						
					}
					else if(cell.m_cellType == nx2Cell.m_cellType)
					{
						if( tile.IsDraggable() && nxTile.IsDraggable())
						{
							
							
							List<int> HintArray = new List<int>();
							HintArray.Add(idx);
							HintArray.Add(nx2Idx);
							// Around the gap, dir and dir+3 are skipped because they hold the
							// pair's own cells. A third same-colour cell beyond the pair in
							// direction dir is added to the hint as well.
							CheckHintDragCell(nxTile, cell, HintArray, dir+2);
							CheckHintDragCell(nxTile, cell, HintArray, dir+1);
							CheckHintDragCell(nxTile, cell, HintArray, dir-1);
							CheckHintDragCell(nxTile, cell, HintArray, dir-2);
							
							int idxPlusDir = BoardCommon.GetInstance().GetNeighbourIndex(nx2Tile, (BoardNeighborNames)dir);
							if( idxPlusDir != -1)
							{
								BoardTile nxTilePlusDir = BoardCommon.GetInstance().GetTile(idxPlusDir);
								BoardCell nxCellPlusDir = BoardCommon.GetInstance().GetCell(idxPlusDir);
								if(nxTilePlusDir && nxTilePlusDir.IsBreakable() && nxCellPlusDir && !nxCellPlusDir.UnInfectable() && cell.m_cellType == nxCellPlusDir.m_cellType)
								{
									HintArray.Add(idxPlusDir);
								}
							}
							
							if(HintArray.Count >= 3)
							{
								for(int i = 0 ; i < HintArray.Count; i++)
								{
									m_HintArr.Add(BoardCommon.GetInstance().GetCell(HintArray[i]));
								}
								return;
							}
						}
					}
				}
			}
			
		}
		ShuffleCells(true);
	}
	
	void ShowHint()
	{
		if( ! m_bHintShowing )
		{
			m_bHintShowing = true;
			
			for( int i = 0; i < m_HintArr.Count; i++)
			{
				BoardCell cell = m_HintArr[i];
				if(cell)
				{
					cell.SetHint(true);
				}
			}
		}
	}
	
	/// <summary>
	/// With bClear false the cells stay listed, so ShowHint can light the same move again later.
	/// </summary>
	void ClearHint( bool bClear = true )
	{
		for( int i = 0; i < m_HintArr.Count; i++)
		{
			BoardCell cell = m_HintArr[i];
			if(cell)
			{
				cell.SetHint(false);
			}
		}
		
		if(bClear)
		{
			m_HintArr.Clear();
		}
		
		m_bHintShowing = false;
	}
	
	public void ShuffleCells(bool _bNoMove = true)
	{
		StartCoroutine( ShuffleCells_Coroutine(_bNoMove) );
	}
	
	/// <summary>
	/// Counts the shuffle, waits for any board coroutine to finish, pauses the timer under the
	/// Shuffle caller and lets BoardCommon shuffle the cells. The step is then set to MATCH_NORMAL
	/// so any lines the shuffle created are resolved. Three shuffles without a match in between end
	/// the game in EndTurn.
	/// </summary>
	IEnumerator ShuffleCells_Coroutine( bool _bNoMove = true)
	{
		m_iShufflingCount++;
		m_bShuffling = true;
		while(m_bProcessRunning){
			yield return new WaitForSeconds(0.1f);
		}
		SetPause(true, PauseCaller.Shuffle);
		PlayerInput.GetInstance().EnableInput(false);
		
		ClearHint(true);
		
		yield return new WaitForEndOfFrame();
		
		GamePanel.GetInstance().ShowShuffleLabel( true, _bNoMove );
		SoundManager.GetInstance().PlaySound(true, SoundType.Sounds_Shuffle);
		yield return new WaitForSeconds(0.3f);

		yield return StartCoroutine( BoardCommon.GetInstance().ShuffleCore() );
		
		SetPause(false, PauseCaller.Shuffle);
		PlayerInput.GetInstance().EnableInput(true);
		m_boardPlayStep = BoardPlayStep.MATCH_NORMAL;
		m_bShuffling = false;
		
		yield return null;
	}
	
	/// <summary>
	/// Picks a random bomb-free cell from a candidate region and, when asked, turns it into a bomb
	/// of the requested direction. It returns the cell, or null if no bomb-free cell is found.
	/// Diagonal searches take the first row with a bomb-free candidate. Example, back slash in row
	/// 4: only col values 0 to 6 are kept, because col + 2 must lie in 2..8.
	/// </summary>
	public BoardCell MakeRandomBomb( BombDirections _dir, bool _bChangeToBomb = true )
	{
		BoardCell randomcell = null;
		switch( _dir )
		{
		case BombDirections.BackSlash:
			bool bFindBs = false;
			for( int row = 0 ; (!bFindBs ) && row < 9 ; row++ )
			{
				List<int> colCells = new List<int>();
				for( int col = 8 ; col >= 0 ; col-- )
				{
					int realCol = col + row/2;
					if( realCol < 2 || realCol >= 9)
						continue;
					
					colCells.Add(BoardCommon.GetInstance().GetIndex(row, col));
				}
				
				while( colCells.Count > 0 )
				{
					int rand = Random.Range( 0, colCells.Count );
					randomcell = BoardCommon.GetInstance().GetCell(colCells[rand]);
					
					if(randomcell.m_bombType == CellBombType.NONE)
					{
						bFindBs = true;
						break;
					}
					colCells.RemoveAt(rand);
				}
			}
			if( bFindBs )
			{
				if( _bChangeToBomb )
				{
					randomcell.ChangeToLineBomb(BoardNeighborNames.BNN_BOTTOM_RIGHT);
				}
				return randomcell;
			}
			break;
		case BombDirections.Slash:
			bool bFindS = false;
			for( int row = 8 ; (!bFindS) && row >= 0 ; row-- )
			{
				List<int> colCells = new List<int>();
				for( int col = 8 ; col >= 0 ; col-- )
				{
					// Example for slash in row 3: col - 2 must lie in -1..3, so col values 1 to 5
					// are kept.
					int realCol = col - (row+1)/2;
					if( realCol < -1 || realCol > 3 )
						continue;
					
					colCells.Add(BoardCommon.GetInstance().GetIndex(row, col));
				}
				
				while( colCells.Count > 0 )
				{
					int rand = Random.Range( 0, colCells.Count );
					randomcell = BoardCommon.GetInstance().GetCell(colCells[rand]);
					if(randomcell.m_bombType == CellBombType.NONE)
					{
						bFindS = true;
						break;
					}
					colCells.RemoveAt(rand);
				}
			}
			if( bFindS )
			{
				if( _bChangeToBomb )
				{
					randomcell.ChangeToLineBomb(BoardNeighborNames.BNN_TOP_RIGHT);
				}
				return randomcell;
			}
			break;
			
		case BombDirections.Vertical:
			bool bFindV = false;
			
			List<int> cellIdxs = new List<int>();
			for( int nCell = 0 ; nCell < BoardCommon.m_BoardSize ; nCell++ )
			{
				cellIdxs.Add(nCell);
			}
			
			while(cellIdxs.Count > 0)
			{
				int rand = Random.Range(0,cellIdxs.Count);
				randomcell = BoardCommon.GetInstance().GetCell(cellIdxs[rand]);
				if(randomcell.m_bombType == CellBombType.NONE)
				{
					bFindV = true;
					break;
				}
				cellIdxs.RemoveAt(rand);
			}
			
			if( bFindV )
			{
				if( _bChangeToBomb )
				{
					randomcell.ChangeToLineBomb(BoardNeighborNames.BNN_TOP);
				}
				return randomcell;
			}
			break;
			
		case BombDirections.Circle:
			bool bFindCb = false;
            List<int> listCell = new List<int>();
			// Circle bombs prefer the inner 5 by 5 area (values 2 to 6). Only if that holds no
			// bomb-free cell is the ring of values 1 to 7 around it tried.
			for(int row = 2 ; !bFindCb && row < 7 ; row++ )
			{
				for(int col = 2 ; col < 7 ; col++ )
				{
					listCell.Add( BoardCommon.GetInstance().GetIndex(row, col) );
				}
			}
			
			while(listCell.Count > 0)
			{
				int rand = Random.Range(0,listCell.Count);
				randomcell = BoardCommon.GetInstance().GetCell(listCell[rand]);
				
				if(randomcell.m_bombType == CellBombType.NONE)
				{
					bFindCb = true;
					break;
				}
				listCell.RemoveAt(rand);
			}
			
			if(!bFindCb)
			{
				for(int row = 1 ; !bFindCb && row < 8 ; row++ )
				{
					for(int col = 1 ; col < 8 ; col++ )
					{
						if( row > 1 && row < 7 && col > 1 && col < 7)
						{
							continue;
						}
						listCell.Add( BoardCommon.GetInstance().GetIndex(row, col) );
					}
				}
				while(listCell.Count > 0)
				{
					int rand = Random.Range(0,listCell.Count);
					randomcell = BoardCommon.GetInstance().GetCell(listCell[rand]);
					
					if(randomcell.m_bombType == CellBombType.NONE)
					{
						bFindCb = true;
						break;
					}
					listCell.RemoveAt(rand);
				}
			}
			
			if( bFindCb )
			{
				if( _bChangeToBomb )
				{
					randomcell.ChangeToCircleBomb();
				}
				return randomcell;
			}
			break;
		}
		return null;
	}
	
	public void RandomLineBomb()
	{
		BoardCell cell = null;
		// Random.Range with int bounds excludes 4, so cases 2 and 3 both give a vertical bomb,
		// twice as likely as either diagonal.
		switch( Random.Range(0,4))
		{
		case 0:
			cell = MakeRandomBomb(BombDirections.BackSlash, true);
			break;
		case 1:
			cell = MakeRandomBomb(BombDirections.Slash, true);
			break;
		default:
			cell = MakeRandomBomb(BombDirections.Vertical, true);
			break;
		}
		
		if(cell)
		{
			// Records the bomb cell as the switched cell and starts a match round, so the new bomb
			// is resolved like a swap.
			m_SwitchArr.Clear();
			m_SwitchArr.Add(cell);
			m_boardPlayStep = BoardPlayStep.MATCH_SWITCH;
			m_bNeedFindMatch = true;

		}
	}
}
