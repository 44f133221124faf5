/*
 * Central singleton that routes server requests and runs in-game item use. AddPacket joins
 * arguments with commas and posts them through HttpSocket. When not logged in, it first queues a
 * LOGIN2 request. HttpSocket reports back through HttpPacketDone or HttpPacketFail, and
 * HttpPacketResult acts on successes by packet type. Item use runs as coroutines: they wait for
 * the player to pick a cell through the public CellSelected field, apply the effect and then call
 * ConsumeItem. StopItemUsing and HttpVersionDone each stop every coroutine this component runs.
 */
using UnityEngine;
using System.Collections;

public class GameController : MonoBehaviour {
	public enum  PanelStartType {
		MapEdit,
		MapTest,
		Game,
	}
	private static GameController		_instance;
	private bool								m_bTopRank;
	/// <summary>
	/// Only ever cleared in this class, so a non-null value comes from outside while
	/// Coroutine_WaitForSelect polls it. Null means no pick yet.
	/// </summary>
	public BoardCell						CellSelected	= null;
	
	private GameObject m_SelectMark = null;
	private PanelStartType m_panelStartType = PanelStartType.MapEdit;
	private bool m_bInited = false;
	
	public static GameController GetInstance(){
		if(_instance == null) {
			_instance = FindObjectOfType(typeof(GameController)) as GameController;
			if (_instance == null) {
				GameObject obj = new GameObject("GameController");
				_instance = obj.AddComponent<GameController>();
			}
		}
		return _instance;
	}
	public bool IsTopRank() {
		return m_bTopRank;
	}

	/// <summary>
	/// Runs after a successful GET_VERSION. When the server version is newer, it stops every
	/// coroutine here, including an item use or purchase in progress, before showing the update
	/// notice.
	/// </summary>
	public void HttpVersionDone() {
		if(!HttpSocket.GetInstance().VersionNeedToUpdate()) return;
		StopAllCoroutines();
		PanelManager.GetInstance().OnNeedUpdate();
	}
	
	/// <summary>
	/// Any packet other than LOGIN or LOGIN2 sent while logged out first posts a LOGIN2. LOGIN2
	/// skips this check, so the call does not recurse. The payload is always sent in the form field
	/// "P".
	/// </summary>
	public void AddPacket(HttpSocket.PacketType _type, string _strArg) {
		if(!HttpSocket.GetInstance().Loggined) {
			switch(_type) {
			case HttpSocket.PacketType.LOGIN:
			case HttpSocket.PacketType.LOGIN2:		break;
			default:																CallLoginPacket();	break;
			}
		}
		HttpSocket.GetInstance().POST(_type, "P", _strArg);
	}

	/// <summary>
	/// Joins with commas: ("k", "3", "1") becomes "k,3,1". A single argument is sent as is, and no
	/// arguments send an empty string.
	/// </summary>
	public void AddPacket(HttpSocket.PacketType _type, params string[] _Args) {
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		for(int i=0; i<_Args.Length-1; i++) {
			sb.Append(_Args[i]);
			sb.Append(",");
		}
		if(_Args.Length>0) sb.Append(_Args[_Args.Length-1]);
		AddPacket(_type, sb.ToString());
	}

	public void HttpPacketDone(HttpSocket.PacketType _type) {
		HttpPacketResult(_type, true);
	}
	
	public void HttpPacketFail(HttpSocket.PacketType _type) {
		HttpPacketResult(_type, false);
	}

	/// <summary>
	/// Failures are received but not acted on. SET_VERSION and unlisted types such as SAVE_DATA2 or
	/// SAVE_REWORD do nothing either way.
	/// </summary>
	void HttpPacketResult(HttpSocket.PacketType _type, bool _bSuccess) {
		switch(_type) {
		case HttpSocket.PacketType.LOGIN:
		case HttpSocket.PacketType.LOGIN2:
			if(_bSuccess) HttpLoginDone();
			break;
		case HttpSocket.PacketType.SAVE_DATA:
			if(_bSuccess) HttpSaveDone();
			break;
		case HttpSocket.PacketType.GET_RANK7_TOP:
		case HttpSocket.PacketType.GET_RANK9_TOP:
			if(_bSuccess) HttpRankDone(true);
			break;
		case HttpSocket.PacketType.GET_RANK7_DATA:
		case HttpSocket.PacketType.GET_RANK9_DATA:
			if(_bSuccess) HttpRankDone();
			break;
		case HttpSocket.PacketType.SET_VERSION:	break;
		case HttpSocket.PacketType.GET_VERSION:		if(_bSuccess) HttpVersionDone();		break;
		}
	}

	public void CallLoginPacket() {
		AddPacket(HttpSocket.PacketType.LOGIN2, DeviceManager.GetInstance().m_strLoginArg);			
	}
	/// <summary>
	/// A successful login immediately sends the latest progress.
	/// </summary>
	public void HttpLoginDone() {
		SendPlayData2();
	}
	
	public void HttpRankDone(bool _bTop = false) {
	}

	public void SaveRewordCounts(string _idx, string _count) {
		AddPacket(HttpSocket.PacketType.SAVE_REWORD, new string[] {HttpSocket.GetInstance().GetPlayerKey(), _idx, _count});
	}
	
	public void SendPlayData() {
		AddPacket(HttpSocket.PacketType.SAVE_DATA,
				HttpSocket.GetInstance().GetPlayerKey(),
				BoardController.GetInstance().m_totalscore.ToString(),
				string.Empty,
				"7",	// Game Mode 7 or 9
				"0",
				"0"
				);
	}

	/// <summary>
	/// Sends nothing until a latest episode is recorded. The episode's first character is dropped
	/// and the rest parsed as a number, so "x07" is sent as "7". The last field is "0" at game
	/// start and "1" otherwise. After posting, it asks DeviceManager to write the score to
	/// Facebook.
	/// </summary>
	public void SendPlayData2(bool _bGameStart = false) {
		if(string.IsNullOrEmpty(PlayerData.GetInstance().m_strLatestEpisode))	return;
		
		string strEpisode = int.Parse(PlayerData.GetInstance().m_strLatestEpisode.Substring(1)).ToString();
		string strStage = PlayerData.GetInstance().m_strLatestStage;

		AddPacket(HttpSocket.PacketType.SAVE_DATA2,
					HttpSocket.GetInstance().GetPlayerKey(),
					strEpisode,
					strStage,
					_bGameStart ? "0" : "1"
					);
		
		DeviceManager.GetInstance().WriteScoreToFacebook();
	}
	public void HttpSaveDone() {	}

	//  item related..
	public void GetItems() {
		AddPacket(HttpSocket.PacketType.GET_ITEMS, HttpSocket.GetInstance().GetPlayerKey());
	}
	
	/// <summary>
	/// In edit mode items are free: it reports success without changing any count.
	/// </summary>
	public bool ConsumeItem(int _idx) {
		if(ConstantObj.Instance.m_bEditMode)		return true;
		return DecreaseItem(_idx, -1);
	}
	
	//	아이템 구매...
	public void AddItem(int _idx, int _count = 1) {
		SaveItemCounts(_idx, _count);
	}
	
	public bool DecreaseItem(int _idx, int _count = -1) {
		return SaveItemCounts(_idx, _count);
	}

	/// <summary>
	/// Rejects a change that would go below zero: with 0 items and _count -1 it returns false and
	/// changes nothing. Otherwise it updates the count in memory and persists it under Item0 +
	/// _idx. Item indexes must therefore line up with consecutive preference keys.
	/// </summary>
	bool SaveItemCounts(int _idx, int _count) {
		if(PlayerData.GetInstance().PlayerItems[_idx]+_count < 0)	return false;
		PlayerData.GetInstance().PlayerItems[_idx] += _count;
		PlayerData.GetInstance().SetPlayerData((MapPreferences.MapPreferencesEnum)((int)MapPreferences.MapPreferencesEnum.Item0 + _idx), PlayerData.GetInstance().PlayerItems[_idx]);
		return true;
	}
	
	public int GetItemCount(int _idx) {
		return PlayerData.GetInstance().PlayerItems[_idx];
	}
	
	/// <summary>
	/// Edit mode grants 10 items directly. Otherwise the purchase panel flow runs as a coroutine.
	/// </summary>
	public void PurchaseItem(int _idx, bool _bUseImmediately = false) {
		if(ConstantObj.Instance.m_bEditMode) {
			SaveItemCounts(_idx, 10);
			if(_bUseImmediately && GetItemCount(_idx)>0) UseItem(_idx);
			return;
		}
		StartCoroutine(CoRoutine_PurchaseItem(_idx, _bUseImmediately));
	}
	/// <summary>
	/// Polls every 0.1 s until the board is idle, then shows the purchase panel and the pause
	/// panel. It resumes once the current panel is no longer ItemPurchase, then unpauses and
	/// repaints. The item is used only if the count is then above zero.
	/// </summary>
	IEnumerator CoRoutine_PurchaseItem(int _idx, bool _bUseImmediately = false) {
		while (!BoardController.GetInstance().IsIdle() )	yield return new WaitForSeconds(0.1f);
		PanelManager.GetInstance().OnShowItemPurchasePanel(true, _idx);
		BoardController.GetInstance().OnShowPausePanel(true);
		while(PanelManager.GetInstance().PanelCurrent == PanelType.ItemPurchase )
			yield return new WaitForEndOfFrame();
		BoardController.GetInstance().OnShowPausePanel(false);
		GamePanel.GetInstance().RepaintItems();
		if(_bUseImmediately && GetItemCount(_idx)>0) UseItem(_idx);
		yield return null;
	}

	public void UseItem(int _idx) {
		// Outside edit mode, nothing starts when the player owns none of the item.
		if((!ConstantObj.Instance.m_bEditMode) && GetItemCount(_idx) <=0)	return;
		StartCoroutine ( CoRoutine_UseItem(_idx) );
	}

	IEnumerator CoRoutine_UseItem(int _idx) {
		CellSelected = null;
		
		// Cases that wait for a pick call ConsumeItem only after the effect. Stopping the
		// coroutine during a wait leaves the count unchanged.
		switch((ConstantObj.ItemIndexes)_idx) {
		case ConstantObj.ItemIndexes.CircleBomb:
			yield return StartCoroutine ( Coroutine_WaitForSelect(_idx) );
			CellSelected.ChangeToCircleBomb();
			ConsumeItem(_idx);
			
			GamePanel.GetInstance().ActivateItemUsing(false);
			break;
		case ConstantObj.ItemIndexes.LineBomb:
			yield return StartCoroutine ( Coroutine_WaitForSelect(_idx) );
			// Integer Random.Range excludes its upper bound, so the direction value is 0, 1 or 2.
			CellSelected.ChangeToLineBomb( (BoardNeighborNames)Random.Range(0,3));
			ConsumeItem(_idx);
			
			GamePanel.GetInstance().ActivateItemUsing(false);
			break;
		case ConstantObj.ItemIndexes.ColorBomb:
			yield return StartCoroutine ( Coroutine_WaitForSelect(_idx) );
			BoardCommon.GetInstance().ChangeCell(CellSelected, CellType.DotBomb);
			ConsumeItem(_idx);
			
			GamePanel.GetInstance().ActivateItemUsing(false);
			break;
			
		case ConstantObj.ItemIndexes.Butterfly:
			BoardController.GetInstance().DestroyCellForButterfly();
			ConsumeItem(_idx);
			break;
		case ConstantObj.ItemIndexes.Switch:
			//	Select a tile 1
			yield return StartCoroutine ( Coroutine_WaitForSelect(_idx) );
			// The first pick is saved and marked on its tile because the second wait resets
			// CellSelected to null.
			BoardCell cell1 = CellSelected;
			Util.DestroyGameObject(m_SelectMark);
			m_SelectMark = NGUITools.AddChild(GamePanel.GetInstance().GetPanelTiles1(), ConstantObj.Instance.m_EffectSelected);
			m_SelectMark.transform.localPosition = cell1.transform.localPosition;

			//	Select a tile 2
			yield return StartCoroutine ( Coroutine_WaitForSelect(_idx, 1) );
			
			BoardController.GetInstance().CallForceSwitchCell(cell1, CellSelected);
			ConsumeItem(_idx);
			GamePanel.GetInstance().ActivateItemUsing(false);
			Util.DestroyGameObject(m_SelectMark);
			break;
		case ConstantObj.ItemIndexes.Hammer:
			//	select good tile
			yield return StartCoroutine ( Coroutine_WaitForSelect(_idx) );
			// The hammer effect plays for 0.5 s before the chosen cell is destroyed.
			yield return StartCoroutine( Coroutine_UseHammer() );
			BoardController.GetInstance().DestroyCellAndGo(CellSelected);
			ConsumeItem(_idx);
			
			GamePanel.GetInstance().ActivateItemUsing(false);
			break;
		case ConstantObj.ItemIndexes.Move:
			GamePanel.GetInstance().ActivateItemUsing(true, (ConstantObj.ItemIndexes)_idx);
			while(!GamePanel.GetInstance().m_bClickedOk)			yield return new WaitForSeconds(0.1f);
			BoardController.GetInstance().AddTurn(5);
			BoardController.GetInstance().UpdateTurn();
			ConsumeItem(_idx);
			GamePanel.GetInstance().m_bClickedOk = false;
			GamePanel.GetInstance().ActivateItemUsing(false);
			break;
		case ConstantObj.ItemIndexes.Time:
			// Applied at once with no selection: AddTime(10), then the displayed time is
			// refreshed.
			BoardController.GetInstance().AddTime(10);
			BoardController.GetInstance().UpdateTime();
			ConsumeItem(_idx);
			break;
		}
		CellSelected = null;
		GamePanel.GetInstance().RepaintItems();
		yield return null;
	}
	
	/// <summary>
	/// Cancels any item use or purchase coroutine, returns input to normal handling and removes the
	/// selection marker.
	/// </summary>
	public void	StopItemUsing() {
		StopAllCoroutines();
		PlayerInput.GetInstance().m_bForGamePanel = false;
		CellSelected = null;
		Util.DestroyGameObject(m_SelectMark);
	}
	/// <summary>
	/// Routes input to the game panel and polls every 0.1 s until CellSelected suits the item; an
	/// unsuitable pick is simply waited past. Hammer needs a tile bombs can affect. Switch needs an
	/// unbombed colour cell on a draggable tile. The bomb items need an unbombed colour cell. _no
	/// is forwarded to the panel; Switch passes 1 for its second pick.
	/// </summary>
	IEnumerator Coroutine_WaitForSelect(int _idx, int _no = 0) {
		CellSelected = null;
		PlayerInput.GetInstance().m_bForGamePanel = true;
		GamePanel.GetInstance().ActivateItemUsing(true, (ConstantObj.ItemIndexes)_idx, _no);
		switch((ConstantObj.ItemIndexes)_idx) {
		case ConstantObj.ItemIndexes.Hammer:
			while(CellSelected == null || BoardCommon.GetInstance().GetTile(CellSelected).IsBombEffectable()==false)
	            yield return new WaitForSeconds(0.1f);
			break;
		case ConstantObj.ItemIndexes.Switch:
			while(CellSelected == null || BoardCell.IsColor(CellSelected.m_cellType)==false || CellSelected.m_bombType!=CellBombType.NONE || BoardCommon.GetInstance().GetTile(CellSelected).IsDraggable()==false)
	            yield return new WaitForSeconds(0.1f);
			break;
		default:		//	CircleBomb, LineBomb, ColorBomb
			while(CellSelected == null || BoardCell.IsColor(CellSelected.m_cellType)==false || CellSelected.m_bombType!=CellBombType.NONE)
	            yield return new WaitForSeconds(0.1f);
			break;
		}
		PlayerInput.GetInstance().m_bForGamePanel = false;
		yield return null;
	}
	//	effect play
	IEnumerator Coroutine_UseHammer() {
		GameObject obj = NGUITools.AddChild(GamePanel.GetInstance().GetPanelTiles1(), ConstantObj.Instance.m_EffectUseHammer);
		obj.transform.localPosition = CellSelected.transform.localPosition;
		yield return new WaitForSeconds(0.5f);
		yield return null;
	}

////////////////////////////////////////////////////////////////////////

	public PanelStartType GetPanelStartType() {
		return m_panelStartType;
	}
	
	public void SetPanelStartType( PanelStartType _type) {
		m_panelStartType = _type;
	}

	public bool IsInited() {
		return m_bInited;
	}

	public void OnQuit() {
		QuitCore();
	}
	IEnumerator WaitAndQuit() {
		PanelManager.GetInstance().OnShowEnding(true);
		if(MapDataManager.GetInstance().AdExcepted(DeviceManager.GetInstance().m_strSimCountry, MapDataManager.AdExceptionType.main2out)==false) {
			DeviceManager.GetInstance().Log("Call ShowUnityAds() <= OnQuit()");
			AdManager.GetInstance().ShowUnityAds(AdManager.AdsCallerType.QuitGame);
			yield return new WaitForSeconds(0.5f);
		}
		QuitCore();
		yield return null;
	}
	public void QuitCore() {
		Application.Quit();
	}
	public void StartLogin() {
		SoundManager.GetInstance().PlaySound(true, SoundType.Sounds_BG_lobby);
		FacebookManager.GetInstance().InitFacebook();
		AdManager.GetInstance().Init();
		DeviceManager.GetInstance().Init();
	}
	
	/// <summary>
	/// Loads saved player data before raising the flag that IsInited reports.
	/// </summary>
	void Awake() {
		PlayerData.GetInstance().GetPlayerData();
		m_bInited = true;
	}
	
	/// <summary>
	/// Escape asks PanelManager to move back and skips the board's idle update for that frame.
	/// </summary>
	void Update() {
		if(Input.GetKeyUp(KeyCode.Escape))	{
			PanelManager.GetInstance().MoveBack();
			return;
		}
		BoardController.GetInstance().UpdateIdle();
	}
}
