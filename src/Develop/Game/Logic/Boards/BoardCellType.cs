/*
 * Holds a cell type and bomb type as editable component fields.
 */
using UnityEngine;

public class BoardCellType : MonoBehaviour
{
    public CellType m_cellType;
    public CellBombType m_bombType;
}
