/*
 * Turns single-pointer drags on the game board into cell swaps or cell picks. Update begins a drag
 * on button press and passes the pointer to DragObj each frame. On the first frame over the board,
 * DragObj picks the cell and its tile. Once the pointer has moved far enough, it ends the drag
 * early, so the swap happens before release. EndDragging either asks BoardController to swap along
 * the drag vector or, when m_bForGamePanel is set, hands the cell to GameController.
 */
using UnityEngine;

// 게임플레이 입력 처리
public class PlayerInput : MonoBehaviour
{
	private static PlayerInput _instance;
	
	Vector3 m_vLastPos = Vector3.zero; // Only Top Drag
	Vector3 m_vStartPos = Vector3.zero;
	
	public bool m_bIsDragging = false;
	public BoardCell m_CellSelected = null;
	
	public bool m_bForGamePanel = false;
	
	bool m_inputActive = false;
	/// <summary>
	/// Turning input on or off also drops any drag and selection in progress.
	/// </summary>
	public void EnableInput(bool a_input)
	{
		this.m_inputActive = a_input;
		
		this.m_bIsDragging = false;
		this.m_CellSelected = null;
	}

	public static PlayerInput GetInstance()
	{
		if (_instance == null)
		{
			_instance = FindObjectOfType(typeof(PlayerInput)) as PlayerInput;
			
			if (_instance == null)
			{
				_instance = new GameObject("PlayerInput").AddComponent<PlayerInput>();
			}
		}
		
		return _instance;  
	}
	
	// Main DraggedItem processing
	void Awake()
	{
		// Only one touch is handled, and the mouse API reads it.
		Input.multiTouchEnabled = false;
	}
	
	void Update()
	{
		if (m_inputActive == false)
			return;
		
		if (GamePanel.GetInstance().ValidPanel() == false)
		{
			return;
		}

		// Press, release and drag are checked in this order within one frame.
		if (Input.GetMouseButtonDown(0))
		{
			m_bIsDragging = true;
			BoardController.GetInstance().StartDrag();
		}

		if (Input.GetMouseButtonUp(0))
		{
			// After DragObj has already ended a drag, the release finds no selected cell and only
			// resets state.
			EndDragging(m_vLastPos - m_vStartPos);
		}

		if (m_bIsDragging)
		{
			DragObj(Input.mousePosition);
		}
	}
	
	void EndDragging(Vector3 _vMove)
	{
		m_bIsDragging = false;
		
		if (m_CellSelected != null)
		{
			m_CellSelected.transform.localScale = Vector3.one;

			if (m_bForGamePanel)
			{
				// for ADV mode
				GameController.GetInstance().CellSelected = m_CellSelected;
			}
			else
			{
				BoardController.GetInstance().ComputeSwitchCell(m_CellSelected, _vMove);
			}
		}
		
		m_CellSelected = null;
	}
	
	void DragObj(Vector3 _Pos)
	{
		// The pointer is tracked only while the UI camera reports an object under it.
		if (UICamera.hoveredObject)
		{
			m_vLastPos = _Pos;
			
			if (m_CellSelected == null)
			{
				m_vStartPos = _Pos;
			
				BoardTile tile = null;
				
				// A cell can be picked directly or through the tile under it; a drag needs both,
				// or it is cancelled.
				m_CellSelected = UICamera.hoveredObject.GetComponent<BoardCell>();
				if (m_CellSelected == null)
				{
					tile = UICamera.hoveredObject.GetComponent<BoardTile>();
					
					if (tile) m_CellSelected = BoardCommon.GetInstance().GetCell(tile);
				}
				else
				{
					tile = BoardCommon.GetInstance().GetTile(m_CellSelected);
				}
				
				if (tile == null 
				    || m_CellSelected == null)
				{
					m_bIsDragging = false;
					m_CellSelected = null;
				}
				else
				{
					// The cell snaps to its tile's position; a cell still moving afterwards is not
					// picked.
					m_CellSelected.SetMoveTo(tile.transform.localPosition);
					
					if (m_CellSelected.IsMoving())
					{
						m_bIsDragging = false;
						m_CellSelected = null;
						tile = null;
					}
					else
					{
						m_CellSelected.transform.localScale = 1.2f * Vector3.one;
					}
				}
			}
			else
			{
				// Movement since the first frame; EndDragging runs once BoardController accepts it
				// as a movable distance.
				Vector3 _vMove = m_vLastPos - m_vStartPos;
				
				// min distance
				if (BoardController.GetInstance().IsMovableDistance(_vMove))
				{
					EndDragging(_vMove);
				}
			}
		}
	}

}
