/*
 * Animates one arrow or ring object of a bomb cell and destroys it once its queued moves finish.
 * MoveAndDie and ScaleAndDie queue the steps, and Update plays them head first.
 */
using UnityEngine;
using System.Collections.Generic;

public class BoardCellDir : MonoBehaviour
{
    private int m_iFrame = 0;
    private List<CellMoveInfo> m_CellMoves = new List<CellMoveInfo>();

    void Update()
    {
        if (m_CellMoves.Count > 0)
        {
            CellMoveInfo move = m_CellMoves[0];
            switch (move.m_type)
            {
            case CellMoveType.Drop:
            case CellMoveType.Move:
                transform.localPosition += move.m_Pos;
                break;
            case CellMoveType.Scale:
                transform.localScale += move.m_Pos;
                break;
            }

            // Finishing the last queued entry destroys the object; an object with nothing queued
            // stays alive.
            if (++m_iFrame >= move.m_time)
            {
                m_CellMoves.RemoveAt(0);
                m_iFrame = 0;

                if (m_CellMoves.Count == 0)
                {
                    Destroy(gameObject);
                }
            }
        }
    }

    /// <summary>
    /// Splits the distance into equal per-frame steps; one frame or less applies it all at once.
    /// </summary>
    public void MoveAndDie(Vector3 _restingPos, int _iFrame)
    {
        Vector3 vMove = _restingPos - transform.localPosition;
        if (_iFrame > 1)
        {
            vMove /= _iFrame;
        }
        m_CellMoves.Add(new CellMoveInfo(CellMoveType.Move, _iFrame, vMove));
    }
    public void ScaleAndDie(Vector3 _scaleTo, int _iFrame)
    {
        Vector3 vMove = _scaleTo - transform.localScale;
        if (_iFrame > 1)
        {
            vMove /= _iFrame;
        }
        m_CellMoves.Add(new CellMoveInfo(CellMoveType.Scale, _iFrame, vMove));
    }
}
