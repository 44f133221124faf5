using UnityEngine;

// 타일 프리팹, 포탈 프리팹(m_PortalType), 에디터 팔레트 토글에 붙는다.
public class BoardTile : TileCellBase
{
	public TileType m_tileType;
	public PortalType m_PortalType;

	private int m_iFrame = 0;

	// 타일이 처음 가지는 셀 : 색 셀이 놓이는 타일은 Random, 나머지는 자리만 차지하는 No 셀
	// (No 셀은 Jail1/Wilt 가 풀리거나 NoFirst 가 Normal 이 될 때 없어진다)
	public static CellType GetCellType_DefendOnTile(TileType _type)
	{
		switch (_type)
		{
		case TileType.No:
		case TileType.Normal:
		case TileType.SlideLeft:
		case TileType.SlideRight:
		case TileType.ArrowDown:
		case TileType.ArrowTopLeft:
		case TileType.Web1:
		case TileType.Web2:
		case TileType.Web3:
		case TileType.Propolis1:
		case TileType.Propolis2:
		case TileType.Propolis3:
		case TileType.Web1Propolis1:
			return CellType.Random;
		default:
			return CellType.No;
		}
	}

	// 아무것도 올려져 있지 않은 바닥 타일 (나비는 이런 타일보다 특수 타일을 먼저 노린다)
	public bool IsNormal()
	{
		switch (m_tileType)
		{
		case TileType.No:
		case TileType.Normal:
		case TileType.SlideLeft:
		case TileType.SlideRight:
		case TileType.ArrowDown:
		case TileType.ArrowTopLeft:
			return true;
		default:
			return false;
		}
	}

	// 셀을 바꾸거나 떨어뜨릴 수 있다 : 바닥 타일과 프로폴리스(셀 아래에 깔린다)
	// 거미줄, 감옥, 시듦, 블록, 빈칸, 로터, 움직이는 블록 위의 셀은 움직이지 않는다.
	public bool IsDraggable()
	{
		switch (m_tileType)
		{
		case TileType.Propolis1:
		case TileType.Propolis2:
		case TileType.Propolis3:
			return true;
		default:
			return IsNormal();
		}
	}

	// 셀이 매치의 중심이 될 수 있다 : 움직이는 셀 + 거미줄에 걸린 셀 (매치하면 거미줄이 벗겨진다)
	public bool IsBreakable()
	{
		switch (m_tileType)
		{
		case TileType.Web1:
		case TileType.Web2:
		case TileType.Web3:
		case TileType.Web1Propolis1:
			return true;
		default:
			return IsDraggable();
		}
	}

	// 옆 Normal 타일에서 매치가 나면 깨진다 : 감옥, 시듦
	public bool IsBreakByNeighbour()
	{
		switch (m_tileType)
		{
		case TileType.Jail1:
		case TileType.Jail2:
		case TileType.Jail3:
		case TileType.Jail1Propolis1:
		case TileType.Wilt:
			return true;
		default:
			return false;
		}
	}

	// 폭탄, 망치, 나비가 닿는다 : 매치되는 타일 + 감옥, 시듦
	// 빈칸, 블록, NoFirst, 로터, 움직이는 블록은 닿지 않는다.
	public bool IsBombEffectable()
	{
		return IsBreakable() || IsBreakByNeighbour();
	}

	// 셀이 이 타일을 지나 아래로 떨어지지 못한다 : 막힌 타일과 셀을 잡아두는 타일
	// 빈칸(Empty)은 지나가고, 바닥 타일과 프로폴리스도 지나간다.
	public bool NotDropDown()
	{
		switch (m_tileType)
		{
		case TileType.Empty:
			return false;
		default:
			return !IsDraggable();
		}
	}

	// 시듦이 번지지 못하고, 움직이는 블록이 들어가지 못한다 : 바닥 타일이 아닌 모든 타일
	public bool UnInfectable()
	{
		return !IsNormal();
	}

	// 로터/움직이는 블록으로 자리를 옮긴 타일 : 셀(CellTransType.Roter/MovingTile)과 같이 칸마다 10 프레임
	public void TransitionBounding(Vector3 _restingPos, int _iDrops)
	{
		m_vMoveTo = _restingPos;

		// Clearing drops any queued rotation as well as an unfinished move.
		m_CellMoves.Clear();
		m_iFrame = 0;

		// Ten frames per cell. For example, _iDrops = 2 gives 20 frames, each moving one twentieth
		// of the gap.
		int iFrame = 10 * _iDrops;
		Vector3 vMove = (_restingPos - transform.localPosition) / iFrame;
		m_CellMoves.Add(new CellMoveInfo(CellMoveType.Move, iFrame, vMove));
	}

	// 로터 회전 (z 축 ±60) : 10 프레임에 나눠서 돌린다.
	public void TransitionRotateAmount(Vector3 _vAmount)
	{
		int iFrame = 10;
		// Appended, so the turn runs after any queued move. For example, 60 on z turns 6 per
		// frame.
		m_CellMoves.Add(new CellMoveInfo(CellMoveType.Rotate, iFrame, _vAmount / iFrame));
	}

	void Update()
	{
		if (m_CellMoves.Count == 0)
		{
			return;
		}

		// Only the head of the queue plays; the next entry starts on the frame after the head is
		// removed.
		CellMoveInfo move = m_CellMoves[0];
		switch (move.m_type)
		{
		case CellMoveType.Move:
			transform.localPosition += move.m_Pos;
			break;
		case CellMoveType.Rotate:
			transform.Rotate(move.m_Pos);
			break;
		}

		// A finished Move snaps to m_vMoveTo, so rounding in the per-frame steps leaves no offset.
		// Rotate has no such snap.
		if (++m_iFrame >= move.m_time)
		{
			if (move.m_type == CellMoveType.Move)
			{
				transform.localPosition = m_vMoveTo;
			}
			m_CellMoves.RemoveAt(0);
			m_iFrame = 0;
		}
	}
}
