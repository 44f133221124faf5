/*
 * Holds one cell move step as a move type, integer time and position.
 */
using UnityEngine;

public class CellMoveInfo
{
	public CellMoveType m_type;
	public int m_time;
	
	public Vector3 m_Pos;
	
	public CellMoveInfo( CellMoveType _type, int _time, Vector3 _Pos )
	{
		m_type = _type;
		m_time = _time;
		m_Pos = _Pos;
	}
	
}
