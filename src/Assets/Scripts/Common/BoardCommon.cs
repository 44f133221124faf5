/*
 * Holds the state of a 9×9 hexagonal puzzle board as one shared scene object. The state is kept in
 * lists of tiles, portals and cells addressed by board index col*9+row, alongside mission and
 * limit settings and the start-row and portal tables. Create* methods instantiate NGUI prefabs
 * under GamePanel panels, place them with GetPosition and append them to the lists. Because the
 * Set, Get and Change methods index those lists directly, creation must run in board-index order.
 * Change* methods build a replacement at the same index and position and destroy the old object.
 * ShuffleCore is a coroutine that gathers movable cells, swaps them in random pairs and waits for
 * their animations.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BoardCommon : MonoBehaviour
{
	/// <summary>
	/// GetNewCell checks for None, meaning before play, and the click handlers check for Playing.
	/// </summary>
	public enum GameResultType { None, Playing, TooManyShuffle, TimeSuccess, TimeFail, TimeFailBuy, TurnSuccess, TurnFail, TurnFailBuy };

	[HideInInspector]
	public const int m_rows = 9, m_cols = 9;
	/// <summary>
	/// Equals m_rows * m_cols; ShuffleCore walks every index below it, so the cell and tile lists
	/// must hold at least this many entries.
	/// </summary>
	public const int m_BoardSize = 81;

	public const int m_MissionColorLine = 7;
	public const int m_MissionColorCircle = 8;
	public const int m_MissionColorDot = 9;

	/// <summary>
	/// Cached by GetInstance.
	/// </summary>
	private static BoardCommon _instance;

	[HideInInspector]
	public GameResultType m_PlayingState = GameResultType.None;
	[HideInInspector]
	public MapPreferences.LimitType m_LimitType;
	[HideInInspector]
	public MapPreferences.MissionType m_MissionType;
	[HideInInspector]
	public int m_MissionScore = 0;
	[HideInInspector]
	public int m_MaxColors = 7;
	[HideInInspector]
	public int m_LimitValue = 60;
	[HideInInspector]
	public List<int> m_MissionItems = new List<int>();

	/// <summary>
	/// Plain background tile objects, one per board index, grown on demand by GetNewTile and reused
	/// when a tile is changed, so only the overlay object is replaced.
	/// </summary>
	private List<GameObject> m_NormalTiles = new List<GameObject>{ };
	/// <summary>
	/// Filled by appending in creation order; SetTile, GetTile and ShuffleCore index it by board
	/// index.
	/// </summary>
	private List<BoardTile> m_boardTiles = new List<BoardTile>{ };
	private List<BoardTile> m_boardPortals = new List<BoardTile>{ };
	/// <summary>
	/// SetStartRows copies level data here, and ClearBoard resets every entry to -1.
	/// </summary>
	public int[] m_StartRows = new int[m_cols];
	/// <summary>
	/// SetInOutPortals copies exactly 16 entries into each; Array.Copy throws if a source array is
	/// shorter.
	/// </summary>
	public int[] m_InPortals = new int[16];
	public int[] m_OutPortals = new int[16];
	public List<int> m_RoterIndexes = new List<int>{ };
	public List<int> m_MovingBlocks = new List<int>{ };
	private List<BoardCell> m_boardCells = new List<BoardCell>{ };
	/// <summary>
	/// GetPosition adds the x value and subtracts the y value, so row 0, column 0 lands at
	/// (-167.04, -185.84).
	/// </summary>
	private Vector3 m_boardPosStartPos = new Vector3(-167.04f, 185.84f, 0f);

	/// <summary>
	/// Returns the cached instance, else the first BoardCommon found in the scene, else one added
	/// to a new GameObject; later calls reuse it.
	/// </summary>
	public static BoardCommon GetInstance()
	{
		if (_instance == null)
		{
			_instance = FindObjectOfType(typeof(BoardCommon)) as BoardCommon;

			if (_instance == null)
			{
				GameObject go = new GameObject("BoardCommon");
				_instance = go.AddComponent<BoardCommon>();
			}
		}
		return _instance;
	}

	public void SetTile(int _idx, BoardTile _tile)
	{
		m_boardTiles[_idx] = _tile;
	}

	public int GetTileCount()
	{
		return m_boardTiles.Count;
	}

	/// <summary>
	/// Copies the first 9 entries and throws if _ar is shorter.
	/// </summary>
	public void SetStartRows(Array _ar)
	{
		Array.Copy(_ar, m_StartRows,  m_cols);
	}
	public void SetInOutPortals(Array _In, Array _Out)
	{
		Array.Copy(_In, m_InPortals,  16);
		Array.Copy(_Out, m_OutPortals,  16);
	}

	public int GetCellCount()
	{
		return m_boardCells.Count;
	}

	public void SetCell(BoardCell _cell)
	{
		m_boardCells[_cell.GetBoardIndex()] = _cell;
	}

	public void SetCell(int _idx, BoardCell _cell)
	{
		m_boardCells[_idx] = _cell;
	}

	public void SetCell(TileCellBase _tilecell, BoardCell _cell)
	{
		m_boardCells[_tilecell.GetBoardIndex()] = _cell;
	}
	public int GetBoardSize()
	{
		return m_BoardSize;
	}

	/// <summary>
	/// Column-major: col 2, row 3 gives 2*9+3 = 21, and GetRow(21) = 21%9 = 3, GetCol(21) = 21/9 =
	/// 2 reverse it. Both dimensions are 9, so mixing m_rows and m_cols gives the same result.
	/// </summary>
	public int GetIndex( int _col, int _row )
	{
		return _col * m_cols + _row;
	}

	public int GetRow( int _idx )
	{
		return _idx % m_rows;
	}

	public int GetCol( int _idx )
	{
		return _idx / m_cols;
	}

	public BoardCell GetCell(int _index)
	{
		return m_boardCells[ _index ];
	}

	public BoardCell GetCell(int _col, int _row)
	{
		return m_boardCells[GetIndex( _col, _row )];
	}

	public BoardCell GetCell(TileCellBase _base)
	{
		return m_boardCells[_base.GetBoardIndex()];
	}

	public BoardTile GetTile(int _index)
	{
		return m_boardTiles[_index];
	}

	public BoardTile GetTile(int _col, int _row)
	{
		return m_boardTiles[GetIndex( _col, _row )];
	}

	public BoardTile GetTile(TileCellBase _base)
	{
		return m_boardTiles[_base.GetBoardIndex()];
	}

	public BoardTile GetPortal(int _index)
	{
		return m_boardPortals[_index];
	}

	public BoardTile GetPortal(int _col, int _row)
	{
		return m_boardPortals[GetIndex( _col, _row )];
	}

	public BoardTile GetPortal(TileCellBase _base)
	{
		return m_boardPortals[_base.GetBoardIndex()];
	}

	/// <summary>
	/// Rows grow upward (GetPosition raises y with row) and odd columns sit half a row lower. So
	/// the next column's diagonal neighbours are the same row or row+1 from an even column, and the
	/// same row or row-1 from an odd one. Returns -1 when the step leaves the board or the
	/// direction has no case. Example: idx 21 (col 2, row 3) TOP_RIGHT gives 21+1+9 = 31 (col 3,
	/// row 4), and from 31 BOTTOM_LEFT gives 31-1-9 = 21.
	/// </summary>
	public int GetNeighbourIndex(int _idx, int _row, int _col, BoardNeighborNames _dir)
	{
		switch( _dir )
		{
			case BoardNeighborNames.BNN_TOP :
				if (_row + 1 == m_rows ) return -1;
				return _idx + 1;

			case BoardNeighborNames.BNN_TOP_RIGHT :
				if (_col + 1 == m_cols ) return -1;
				if( _col % 2 == 0 )
				{
					if (_row + 1 == m_rows ) return -1;
					return _idx + 1 + m_rows;
				}
				return _idx + m_rows;

			case BoardNeighborNames.BNN_BOTTOM_RIGHT :
				if (_col + 1 == m_cols ) return -1;
				if( _col % 2 == 0 )
				{
					return _idx + m_rows;
				}
				else
				{
					if (_row == 0 ) return -1;
					return _idx - 1 + m_rows;
				}

			case BoardNeighborNames.BNN_BOTTOM :
				if( _row == 0 ) return -1;
				return _idx - 1;

			case BoardNeighborNames.BNN_BOTTOM_LEFT :
				if( _col == 0 ) return -1;
				if( _col % 2 == 0 )
				{
					return _idx - m_rows;
				}
				else
				{
					if( _row == 0 ) return -1;
					return _idx - 1 - m_rows;
				}

			case BoardNeighborNames.BNN_TOP_LEFT :
				if( _col == 0 ) return -1;
				if( _col % 2 == 0 )
				{
					if( _row + 1 == m_rows ) return -1;
					return _idx + 1 - m_rows;
				}
				return _idx - m_rows;
		}

		return -1;
	}

	public int GetNeighbourIndex(int _idx, BoardNeighborNames _dir)
	{
		return GetNeighbourIndex(_idx, GetRow(_idx), GetCol(_idx), _dir);
	}

	public int GetNeighbourIndex(TileCellBase _src, BoardNeighborNames _dir)
	{
		return GetNeighbourIndex(_src.GetBoardIndex(), _src.GetBoardRow(), _src.GetBoardColumn(), _dir);
	}

	/// <summary>
	/// Tries every direction value below BNN_MAX and returns true on the first whose neighbour
	/// index equals _index.
	/// </summary>
	public bool IsNeighbour(TileCellBase _src, int _index)
	{
		for( int i = 0; i < (int)BoardNeighborNames.BNN_MAX ; i++ )
		{
			if( GetNeighbourIndex(_src, (BoardNeighborNames)i) == _index )
				return true;
		}
		return false;
	}

	/// <summary>
	/// Records a board index at most once.
	/// </summary>
	public void Change2RoterBlades(int _idx)
	{
		if( m_RoterIndexes.Contains(_idx) )
			return;
		m_RoterIndexes.Add(_idx);
	}

	public BoardTile GetNewTile(int nCell, int rIndex, int cIndex, int _type, Vector3 _pos)
	{
		GameObject obj = null, secondObj;

	//create normal tile
		while( m_NormalTiles.Count <= nCell )
		{
			// Grows the pool until index nCell exists, so a high index first creates every lower
			// background object too.
			obj = NGUITools.AddChild(GamePanel.GetInstance().GetPanelTiles(), ConstantObj.Instance.m_NormalTileSprite);
			m_NormalTiles.Add(obj);
		}
		obj = m_NormalTiles[nCell];
	//create special tile
		if( _type >= (int)TileType.ArrowDown && _type <= (int)TileType.ArrowTopLeft )
		{
			// All arrow types share the ArrowDown prefab, with the direction set through
			// m_tileType and a -60° turn per step: ArrowDown+2 gives rot 2 and a -120° rotation.
			// The background tile is hidden.
			secondObj = NGUITools.AddChild(GamePanel.GetInstance().GetPanelTiles(), ConstantObj.Instance.m_pfTilePrefab[ (int)TileType.ArrowDown ]);
			secondObj.GetComponent<BoardTile>().m_tileType = (TileType)_type;
			obj.SetActive(false);

			int rot = (_type - (int)TileType.ArrowDown) % 6;
			secondObj.transform.Rotate(new Vector3(0,0, -60 * rot));
		}
		else
		switch( (TileType)_type )
		{
			// These overlay types go on their own panels and keep the background tile visible
			// beneath them; the default branch hides it.
			case TileType.Web1:
			case TileType.Web2:
			case TileType.Web3:
			case TileType.Jail1:
			case TileType.Jail2:
			case TileType.Jail3:
			case TileType.Wilt:
			case TileType.Web1Propolis1:
			case TileType.Jail1Propolis1:
				secondObj = NGUITools.AddChild(GamePanel.GetInstance().GetPanelTiles1(), ConstantObj.Instance.m_pfTilePrefab[ _type ]);
				obj.SetActive(true);
				break;
			case TileType.Propolis1:
			case TileType.Propolis2:
			case TileType.Propolis3:
				secondObj = NGUITools.AddChild(GamePanel.GetInstance().GetPanelTiles0(), ConstantObj.Instance.m_pfTilePrefab[ _type ]);
				obj.SetActive(true);
				break;
			default:
				secondObj = NGUITools.AddChild(GamePanel.GetInstance().GetPanelTiles(), ConstantObj.Instance.m_pfTilePrefab[ _type ]);
				obj.SetActive(false);
				break;
		}

		// Both objects share the position, but the click handler goes only on the overlay object,
		// whose BoardTile is returned.
		secondObj.transform.localPosition = _pos;
		obj.transform.localPosition = _pos;
		EventDelegate.Add( secondObj.GetComponent<UIButton>().onClick, GameTileClicked );

		BoardTile ret = secondObj.GetComponent<BoardTile>();
		ret.SetBoardIndex(nCell, rIndex, cIndex);

		return ret;
	}

	public BoardTile GetNewPortal( int nCell, int rIndex, int cIndex, PortalType _type, Vector3 _pos )
	{
		GameObject obj = NGUITools.AddChild(GamePanel.GetInstance().GetPanelPortals(), ConstantObj.Instance.m_pfPortalPrefab[ (int)_type ]);
		obj.transform.localPosition = _pos;
		// Outside edit mode the Label child of portal types GoToRight through GoToDownRight is
		// hidden.
		if( !ConstantObj.Instance.m_bEditMode && (int)_type >= (int)PortalType.GoToRight && (int)_type <= (int)PortalType.GoToDownRight )
		{
			// make invisible arrow images
			obj.transform.FindChild("Label").gameObject.SetActive(false);
		}

		BoardTile ret = obj.GetComponent<BoardTile>();
		ret.SetBoardIndex(nCell, rIndex, cIndex);

		return ret;
	}

	public BoardCell GetNewCell(CellType _cellType = CellType.Random)
	{
		GameObject prefab = null, cell = null;
		BoardCell retBc = null;
		switch( _cellType )
		{
			case CellType.Random :
				// In state None a Random cell uses the Random prefab itself; otherwise a colour is
				// drawn. With m_MaxColors 7, Range(0,7) yields 0–6, so Color1 to Color1+6.
				if( m_PlayingState != GameResultType.None )
					prefab = ConstantObj.Instance.m_pfCellPrefab[UnityEngine.Random.Range(0, m_MaxColors) + (int)CellType.Color1];
				else
					prefab = ConstantObj.Instance.m_pfCellPrefab[(int)_cellType];
				cell = NGUITools.AddChild( GamePanel.GetInstance().GetPanelCells(), prefab );
				retBc = cell.GetComponent<BoardCell>();
			break;
			default:
				prefab = ConstantObj.Instance.m_pfCellPrefab[(int)_cellType];
				cell = NGUITools.AddChild( GamePanel.GetInstance().GetPanelCells(), prefab );
				retBc = cell.GetComponent<BoardCell>();
			break;
		}
		// Click forwarding is attached to each cell created while not Playing.
		if( m_PlayingState != GameResultType.Playing )
			EventDelegate.Add( cell.GetComponent<UIButton>().onClick, GameCellClicked );
		return retBc;
	}

	public Vector3 GetPosition( int row, int col )
	{
		// x = -167.04 + 41.76*col, y = 48.96*row - 185.84, with odd columns shifted down half a
		// row. Row 0, col 1 gives x = -125.28, y = -210.32. The other two overloads repeat this
		// formula and must be kept in step.
		Vector3 pos = new Vector3( m_boardPosStartPos.x + 41.76f * col, 48.96f * row - m_boardPosStartPos.y, m_boardPosStartPos.z );
		if( col % 2 != 0 )
			pos.y -= 24.48f;
		return pos;
	}

	public Vector3 GetPosition( int _index )
	{
		int row = GetRow(_index), col = GetCol(_index);
		Vector3 pos = new Vector3( m_boardPosStartPos.x + 41.76f * col, 48.96f * row - m_boardPosStartPos.y, m_boardPosStartPos.z );
		if( col % 2 != 0 )
			pos.y -= 24.48f;
		return pos;
	}

	public Vector3 GetPosition( TileCellBase _cell )
	{
		int row = _cell.GetBoardRow(), col = _cell.GetBoardColumn();
		Vector3 pos = new Vector3( m_boardPosStartPos.x + 41.76f * col, 48.96f * row - m_boardPosStartPos.y, m_boardPosStartPos.z );
		if( col % 2 != 0 )
			pos.y -= 24.48f;
		return pos;
	}

	public void CreateTile( int nCell, int rIndex, int cIndex, TileType _type )
	{
		Vector3 pos = GetPosition( rIndex, cIndex );
		BoardTile bt = GetNewTile(nCell, rIndex, cIndex, (int)_type, pos); 
		// Appends, so the list position equals nCell only when tiles are created in index order.
		m_boardTiles.Add(bt);
	}

	public BoardTile ChangeTile(BoardTile _oldTile, TileType _type)
	{
		// The replacement keeps the old index and position; GetNewTile reuses that index's
		// background tile and only toggles its visibility.
		BoardTile newTile = GetNewTile(_oldTile.GetBoardIndex(), _oldTile.GetBoardRow(), _oldTile.GetBoardColumn(), (int)_type, _oldTile.transform.localPosition);
		SetTile( _oldTile.GetBoardIndex(), newTile );
		Destroy( _oldTile.gameObject ) ;

		return newTile;
	}

	public BoardTile ChangeTile(int _nCell, TileType _type)
	{
		return ChangeTile(GetTile(_nCell), _type);
	}

	public void CreateOutline( int nCell, int rIndex, int cIndex, int _dir )
	{
		GameObject obj = NGUITools.AddChild(GamePanel.GetInstance().GetPanelOutline(), ConstantObj.Instance.m_PrefabOutline[_dir] );
		obj.transform.localPosition = GetPosition( rIndex, cIndex );
	}

	public void CreatePortal( int nCell, int rIndex, int cIndex, PortalType _type )
	{
		Vector3 pos = GetPosition( rIndex, cIndex );
		BoardTile bt = GetNewPortal(nCell, rIndex, cIndex, _type, pos); 
		m_boardPortals.Add(bt);
	}

	public BoardTile ChangePortal(BoardTile _oldTile, PortalType _type)
	{
		BoardTile newTile = GetNewPortal(_oldTile.GetBoardIndex(), _oldTile.GetBoardRow(), _oldTile.GetBoardColumn(), _type, _oldTile.transform.localPosition);
		// Assigns by board index, so the portal list must already hold an entry at this index.
		m_boardPortals[_oldTile.GetBoardIndex()] = newTile;
		Destroy( _oldTile.gameObject ) ;

		return newTile;
	}

	public BoardCell CreateCell( int nCell, int rIndex, int cIndex, CellType _cellType = CellType.Random )
	{
		BoardCell bc = GetNewCell(_cellType);
		bc.SetBoardIndex(nCell, rIndex, cIndex);
		m_boardCells.Add(bc);

		return bc;
	}

	public void ChangeCell(BoardCell _oldCell, CellType _type)
	{
		// Unity's bool conversion also treats a destroyed cell as absent.
		if( ! _oldCell )
			return;

		int bidx = _oldCell.GetBoardIndex() ;
		BoardCell bc = GetNewCell(_type); 
		bc.SetBoardIndex(_oldCell);
		// The new cell takes the position of the tile at that index rather than the old cell's
		// position.
		bc.SetPosition(GetTile(bidx).transform.localPosition);
		SetCell( bidx, bc );
		Destroy( _oldCell.gameObject ) ;
	}

	/// <summary>
	/// Clicks reach the map editor only in edit mode outside Playing; true marks a tile, false a
	/// cell.
	/// </summary>
	void GameTileClicked()
	{
		if( ConstantObj.Instance.m_bEditMode == false ) return ;
		if( m_PlayingState != GameResultType.Playing )
		{
			MapEditorPanel.GetInstance().TileCellClicked( true );
		}
	}

	void GameCellClicked()
	{
		if( ConstantObj.Instance.m_bEditMode == false ) return ;
		if( m_PlayingState != GameResultType.Playing )
			MapEditorPanel.GetInstance().TileCellClicked( false );
	}

	void DestroyGamePanel(Transform _panel, Transform _except)
	{
		int i;
		Transform tr;
		// Walks the children from last to first and destroys each one except _except.
		for(i=_panel.childCount-1; i>=0; i--)
		{
			tr = _panel.GetChild(i);
			if( tr != _except )
				Destroy(tr.gameObject);
		}
	}

	public void ClearBoard()
	{
		GamePanel.GetInstance().ClearBoardHierarchy(false);

		// Listeners are removed while the list still holds the tiles; the cleared lists let the
		// next Create* calls start again at index 0.
		for( int i = 0; i < m_boardTiles.Count ; i++ )
		{
			EventDelegate.Remove( m_boardTiles[i].GetComponent<UIButton>().onClick, GameTileClicked );
		}
		m_NormalTiles.Clear();
		m_boardTiles.Clear();
		m_boardPortals.Clear();
		m_boardCells.Clear();

		for(int i=0; i<m_StartRows.Length; i++)	m_StartRows[i] = -1;
	}

	public void ShowHideCellPanel(bool _bShow)	// show/hide cells
	{
		Transform _panel = GamePanel.GetInstance().GetPanelCells().transform;
		Transform tr;
		int i;
		for(i=0; i<_panel.childCount; i++)
		{
			tr = _panel.GetChild(i);
			// The Tiles1 panel is skipped when found among the cells panel's children, so its
			// overlays keep their visibility.
			if( tr != GamePanel.GetInstance().GetPanelTiles1().transform )
				tr.gameObject.SetActive(_bShow);
		}
	}

	public IEnumerator ShuffleCore()
	{
		Vector3 collectPos = new Vector3(0, 1.2f, 0);
		List<BoardCell> moveCells = new List<BoardCell>();
		int i;
		for(i=0; i<m_BoardSize; i++)
		{
			BoardCell cell = GetCell(i);
			if( cell )
			{
				// A cell moves only if it is shuffleable and its tile is draggable; each starts
				// flying to collectPos on its own frame.
				bool bMove = cell.IsShuffleable();
				if( bMove )
				{
					BoardTile tile = GetTile(i);
					if( ! tile.IsDraggable() )
						bMove = false;
				}
				if( bMove )
				{
					moveCells.Add(cell);
					cell.TransitionSwap(collectPos);
					yield return new WaitForEndOfFrame();
				}
			}
		}
		// With nothing to move, the label is hidden and the coroutine ends without touching the
		// board.
		if( moveCells.Count == 0 )
		{
			GamePanel.GetInstance().ShowShuffleLabel(false, true);
			yield break;
		}
		BoardCell lastCell = moveCells[moveCells.Count - 1];
		// Only the last collected cell is polled, every 0.1 s, followed by a further 0.3 s pause.
		while( lastCell.IsMoving() )
		{
			yield return new WaitForSeconds(0.1f);
		}
		yield return new WaitForSeconds(0.3f);
		GamePanel.GetInstance().ShowShuffleLabel(false, true);
		while( moveCells.Count > 1 )
		{
			// Each pass removes two random cells that trade index, list slot and tile position.
			// Both indices are read before SetBoardIndex changes them. For example, 5 movable
			// cells give two swaps and one leftover.
			int idx1 = UnityEngine.Random.Range(0, moveCells.Count), idx2;
			BoardCell cell1 = moveCells[idx1];
			moveCells.RemoveAt(idx1);

			idx2 = UnityEngine.Random.Range(0, moveCells.Count);
			BoardCell cell2 = moveCells[idx2];
			moveCells.RemoveAt(idx2);

			int nCell1 = cell2.GetBoardIndex(), nCell2 = cell1.GetBoardIndex();
			BoardTile tile1 = m_boardTiles[nCell1];
			BoardTile tile2 = m_boardTiles[nCell2];

			SetCell(nCell1, cell1);
			cell1.TransitionSwap( tile1.transform.localPosition );
			cell1.SetBoardIndex(tile1);

			SetCell(nCell2, cell2);
			cell2.TransitionSwap( tile2.transform.localPosition );
			cell2.SetBoardIndex(tile2);

			lastCell = cell2;
			yield return new WaitForEndOfFrame();
		}
		// An odd leftover returns to its own tile without changing index.
		if( moveCells.Count > 0 )
		{
			int idx1 = 0;
			BoardCell cell1 = moveCells[idx1];
			moveCells.RemoveAt(idx1);
			cell1.TransitionSwap( m_boardTiles[cell1.GetBoardIndex()].transform.localPosition );
			lastCell = cell1;
			yield return new WaitForEndOfFrame();
		}

		// Polls on each fixed update until the transition started last has stopped.
		while( lastCell.IsMoving() || lastCell.IsMoving() )
		{
			yield return new WaitForFixedUpdate();
		}
		yield return null;
	}
}
