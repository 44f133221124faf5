/*
 * Base component for a board cell that stores its board index, row and column, a position it is
 * moving to, and a list of pending move steps; the cell counts as moving while that list is not
 * empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class TileCellBase : MonoBehaviour
{
	public int m_boardIndex;
	public int m_boardColumn;
	public int m_boardRow;
	
	protected enum OnMoveDone
	{
		None,
		CallCellDropEnded,
		ReturnPosition,
		ReturnScale,
		Die,
	}
	protected OnMoveDone m_eMoveDone;
	
	protected Vector3 m_vMoveTo = Vector3.zero;
	
	protected List< CellMoveInfo > m_CellMoves = new List<CellMoveInfo>();


	public void SetBoardRow( int a_index ) { m_boardRow = a_index; }
	public int GetBoardRow() { return m_boardRow; }

	public void SetBoardColumn( int a_index ) { m_boardColumn = a_index; }
	public int GetBoardColumn() { return m_boardColumn; }

	public int GetBoardIndex() { return m_boardIndex; }

	/// <summary>
	/// Parameters come as index, row, column, which differs from the order the fields are declared
	/// in.
	/// </summary>
	public void SetBoardIndex( int _index, int _row, int _col )
	{
		m_boardIndex = _index;
		m_boardColumn = _col;
		m_boardRow = _row;
	}
	public void SetBoardIndex( TileCellBase _base )
	{
		m_boardIndex = _base.m_boardIndex;
		m_boardColumn = _base.m_boardColumn;
		m_boardRow = _base.m_boardRow;
	}
	
	public Vector3 GetMoveTo() { return m_vMoveTo; }
	public void SetMoveTo( Vector3 _v ) { m_vMoveTo = _v; }
	public void SetPosition( Vector3 _v )
	{
		m_vMoveTo = _v;
		this.transform.localPosition = _v;
	}
	public Vector3 GetPosition()
	{
		// A zero target is read as unset, so the transform's local position is returned instead; a
		// cell whose target really is the origin also falls through to its transform position.
		return ( m_vMoveTo==Vector3.zero )? transform.localPosition : m_vMoveTo;
	}
	
	public bool IsMoving()
	{
		return ( m_CellMoves.Count > 0 );
	}
	
	
}
