/*
 * Models one board piece: its cell and bomb type, the match directions collected for it, and its
 * frame-stepped animation. Matching code calls SetMatchInfo once per direction, and that choice
 * decides which bomb gets built. CommandToDie then marks the cell dead once, spawns a replacement
 * through SetNextCell when a bomb must be built, and shows the score effect. Line and circle bombs
 * appear as child arrow or ring objects kept in m_cellDirs and m_cellDirObjs, which ClearDirObjs
 * empties before any new set is added. Transition and scale methods queue moves in m_CellMoves,
 * Update plays the head entry each frame, and m_eMoveDone decides what runs when the queue
 * empties.
 */
using UnityEngine;
using System.Collections.Generic;

public class BoardCell : TileCellBase
{
    /// <summary>
    /// Raise applied to a newly spawned cell so it starts above the board; a queued Hide move later
    /// takes it back down in one step.
    /// </summary>
    private static readonly Vector3 vOverTop = new Vector3(0f, 720f, 0f);

    public CellType m_cellType;
    public CellBombType m_bombType;
    /// <summary>
    /// Set by the first CommandToDie call and never cleared here, so later calls return early.
    /// </summary>
    private bool m_isDead = false;
    public int m_score = 0;
    /// <summary>
    /// Distinct neighbour directions in which this cell was part of a match, stored as int values;
    /// their count picks the bomb type in SetMatchInfo.
    /// </summary>
    private List<int> m_MatchVectors = new List<int>();
    private bool m_isCrashed = false;
    /// <summary>
    /// Raised by SetNextType for every bomb kind and lowered for NONE; CommandToDie reads it to
    /// decide whether a replacement cell must be built.
    /// </summary>
    private bool m_bNeedBuildBomb = false;
    private CellBombType m_nextType = CellBombType.NONE;
    /// <summary>
    /// Replacement cell made when this one dies or merges into a multi-line bomb; it takes over
    /// this cell's target position and board index.
    /// </summary>
    private BoardCell m_nextCell = null;
    /// <summary>
    /// Frames spent so far on the head entry of m_CellMoves; reset to 0 each time an entry
    /// finishes.
    /// </summary>
    private int m_iFrame = 0;

    [HideInInspector]
    public List<BoardNeighborNames> m_cellDirs = new List<BoardNeighborNames>();
    [HideInInspector]
    public List<BoardCellDir> m_cellDirObjs = new List<BoardCellDir>();
    /// <summary>
    /// Tile type the cell sat on before it was cleared; ShowScoreLabel uses it to pick the death
    /// effect for plain cells.
    /// </summary>
    public TileType m_oldTileType = TileType.None;

    // Effect
    GameObject m_objHint;
    /// <summary>
    /// Mirrors the last SetHint value; the hint child exists only while this is true.
    /// </summary>
    bool m_isHint = false;

    public bool IsDead() { return m_isDead; }
    public void AddScore(int _score) { m_score += _score; }
    public bool IsShuffleable()
    {
        // Empty, random and royal-jelly cells, cleared or not, stay in place during a shuffle;
        // every other type may move.
        switch (m_cellType)
        {
        case CellType.No:
        case CellType.Random:
        case CellType.RoyalJelly:
        case CellType.RoyalJelly_Cleard:
            return false;
        default:
            return true;
        }
    }
    public static bool IsRandomColor(CellType _type)
    {
        // Only the fourteen RandC types count as random colours.
        switch (_type)
        {
        case CellType.RandC1:
        case CellType.RandC2:
        case CellType.RandC3:
        case CellType.RandC4:
        case CellType.RandC5:
        case CellType.RandC6:
        case CellType.RandC7:
        case CellType.RandC8:
        case CellType.RandC9:
        case CellType.RandC10:
        case CellType.RandC11:
        case CellType.RandC12:
        case CellType.RandC13:
        case CellType.RandC14:
            return true;
        default:
            return false;
        }
    }
    public static bool IsColor(CellType _type)
    {
        // random color is Color
        if (IsRandomColor(_type))
        {
            return true;
        }
        // The fixed colours Color1 to Color14 complete the set; anything else, such as bomb or
        // empty cells, is not a colour.
        switch (_type)
        {
        case CellType.Color1:
        case CellType.Color2:
        case CellType.Color3:
        case CellType.Color4:
        case CellType.Color5:
        case CellType.Color6:
        case CellType.Color7:
        case CellType.Color8:
        case CellType.Color9:
        case CellType.Color10:
        case CellType.Color11:
        case CellType.Color12:
        case CellType.Color13:
        case CellType.Color14:
            return true;
        default:
            return false;
        }
    }
    /// <summary>
    /// Relies on the declaration order of CellType: only values from Color1 up to, but not
    /// including, RandC1 pass, so random colours fail and reordering the enum changes this test.
    /// </summary>
    public bool CanBe_MatchBase() { return ( m_cellType >= CellType.Color1 && m_cellType < CellType.RandC1) ? true : false; }
    public bool IsSwitchEnable() {
        // Empty, first-empty, random and cleared royal-jelly cells report that they cannot be
        // switched.
        switch (m_cellType)
        {
        case CellType.No:
        case CellType.NoFirst:
        case CellType.Random:
        case CellType.RoyalJelly_Cleard:
            return false;
        default:
            return true;
        }
    }
    public bool UnInfectable() {
        // Only royal-jelly cells, cleared or not, resist infection.
        switch (m_cellType)
        {
        case CellType.RoyalJelly:
        case CellType.RoyalJelly_Cleard:
            return true;
        default:
            return false;
        }
    }
    public List<int> GetMatchVectors() { return m_MatchVectors; }

    /// <summary>
    /// Records one match direction and ignores -1 and repeats. The second distinct direction asks
    /// for a circle bomb, and a third or later one asks for a clear bomb. For example, directions 0
    /// then 2 give CIRCLE_BOMB, and adding 1 turns it into CLEAR_BOMB. A single direction sets
    /// nothing here.
    /// </summary>
    public void SetMatchInfo(int _dir)
    {
        if (_dir != -1 && !m_MatchVectors.Contains(_dir))
        {
            m_MatchVectors.Add(_dir);
            if (m_MatchVectors.Count > 2)
            {
                SetNextType(CellBombType.CLEAR_BOMB);
                return;
            }
            else if (m_MatchVectors.Count == 2)
            {
                SetNextType(CellBombType.CIRCLE_BOMB);
                return;
            }
        }
    }
    
    public bool IsCrashed() { return m_isCrashed; }
    public void SetCrashFlag() { m_isCrashed = true; }

    public bool NeedBuildBomb() { return m_bNeedBuildBomb; }
    public CellBombType GetNextType() { return m_nextType; }
    /// <summary>
    /// Stores the bomb to build and raises m_bNeedBuildBomb for every bomb kind. Dot and clear
    /// bombs also change m_cellType at once, so the cell is already typed as that bomb before it
    /// dies. NONE and unlisted values lower the flag.
    /// </summary>
    public void SetNextType(CellBombType _nextType)
    {
        m_nextType = _nextType;
        switch (m_nextType)
        {
        case CellBombType.LINE_BOMB:
        case CellBombType.CIRCLE_BOMB:
        case CellBombType.CIRCLE_BOMB2:
            m_bNeedBuildBomb = true;
            break;
        case CellBombType.DOT_BOMB:
            m_bNeedBuildBomb = true;
            m_cellType = CellType.DotBomb;
            break;
        case CellBombType.CLEAR_BOMB:
            m_bNeedBuildBomb = true;
            m_cellType = CellType.ClearBomb;
            break;
        case CellBombType.NONE:
        default:
            m_bNeedBuildBomb = false;
            break;
        }
    }

    /// <summary>
    /// Removes every arrow or ring child and empties both direction lists. Each object is detached
    /// and moved to y = 10000 first because Destroy only takes effect at the end of the frame, so
    /// the object would otherwise stay visible until then. Entries already destroyed fail the Unity
    /// null check and are skipped.
    /// </summary>
    private void ClearDirObjs()
    {
        for (int i = 0; i < m_cellDirObjs.Count; ++i)
        {
            BoardCellDir o = m_cellDirObjs[i];
            if (o)
            {
                // remove
                o.transform.parent = null;
                Vector3 v = o.transform.localPosition;
                v.y = 10000f;
                o.transform.localPosition = v;
                Destroy(o.gameObject);
            }
        }
        m_cellDirs.Clear();
        m_cellDirObjs.Clear();
    }

    /// <summary>
    /// Adds one arrow child pointing along _eDir and records it in both lists. Top and bottom keep
    /// the default rotation, top-right and bottom-left turn by -60 degrees, and bottom-right and
    /// top-left by +60, so both ends of one line share an arrow. Any other direction returns false
    /// and records nothing.
    /// </summary>
    private bool AddLineBombDir(BoardNeighborNames _eDir)
    {
        GameObject dirObj = NGUITools.AddChild(gameObject, ConstantObj.Instance.m_pfDirPrefab);
        Quaternion rQ = Quaternion.identity;
        switch (_eDir)
        {
        case BoardNeighborNames.BNN_TOP_RIGHT:
        case BoardNeighborNames.BNN_BOTTOM_LEFT:
            rQ = Quaternion.AngleAxis(-60, new Vector3(0, 0, 1));
            break;
        case BoardNeighborNames.BNN_BOTTOM_RIGHT:
        case BoardNeighborNames.BNN_TOP_LEFT:
            rQ = Quaternion.AngleAxis(60, new Vector3(0, 0, 1));
            break;
        case BoardNeighborNames.BNN_TOP:
        case BoardNeighborNames.BNN_BOTTOM:
            break;
        default:
            return false;
        }
        // The child is reparented, rotated and then shifted by m_vLineBomb from the position it
        // was created at.
        dirObj.transform.parent = transform;
        dirObj.transform.rotation = rQ;
        dirObj.transform.localPosition += ConstantObj.m_vLineBomb;
        m_cellDirs.Add(_eDir);
        m_cellDirObjs.Add(dirObj.GetComponent<BoardCellDir>());
        return true;
    }
    /// <summary>
    /// Replaces the arrows with a single one. The bomb type is set only if the direction was
    /// accepted, but the change effect is spawned on the tiles panel in any case.
    /// </summary>
    public void ChangeToLineBomb(BoardNeighborNames _eDir)
    {
        ClearDirObjs();
        if (AddLineBombDir(_eDir))
        {
            m_bombType = CellBombType.LINE_BOMB;
        }

        // effect
        GameObject obj = ConstantObj.Instance.m_EffectToLineBomb;

        GameObject effectObj = NGUITools.AddChild(GamePanel.GetInstance().GetPanelTiles1(), obj);
        effectObj.transform.localPosition = GetPosition() + ConstantObj.m_vScoreEffect;
    }
    /// <summary>
    /// Used by SetNextCell for a line bomb built from a single-direction match; reads only the
    /// first entry and casts it straight to a direction, so the list must not be empty.
    /// </summary>
    private void ChangeToLineBomb(List<int> _MatchVectors)
    {
        ClearDirObjs();
        AddLineBombDir((BoardNeighborNames)_MatchVectors[0]);
        m_bombType = CellBombType.LINE_BOMB;
    }
    /// <summary>
    /// Maps line-bomb codes to arrows: V adds the top arrow, S the top-right one and B the
    /// bottom-right one, and combined codes add each of their letters. Any other code leaves the
    /// cell with no arrows and keeps its old bomb type.
    /// </summary>
    public void ChangeToLineBomb(CellBombType _bombType)
    {
        ClearDirObjs();
        switch (_bombType)
        {
        case CellBombType.LINE_V:
            AddLineBombDir(BoardNeighborNames.BNN_TOP);
            break;
        case CellBombType.LINE_S:
            AddLineBombDir(BoardNeighborNames.BNN_TOP_RIGHT);
            break;
        case CellBombType.LINE_B:
            AddLineBombDir(BoardNeighborNames.BNN_BOTTOM_RIGHT);
            break;
        case CellBombType.LINE_VS:
            AddLineBombDir(BoardNeighborNames.BNN_TOP);
            AddLineBombDir(BoardNeighborNames.BNN_TOP_RIGHT);
            break;
        case CellBombType.LINE_VB:
            AddLineBombDir(BoardNeighborNames.BNN_TOP);
            AddLineBombDir(BoardNeighborNames.BNN_BOTTOM_RIGHT);
            break;
        case CellBombType.LINE_SB:
            AddLineBombDir(BoardNeighborNames.BNN_TOP_RIGHT);
            AddLineBombDir(BoardNeighborNames.BNN_BOTTOM_RIGHT);
            break;
        case CellBombType.LINE_VSB:
            AddLineBombDir(BoardNeighborNames.BNN_TOP);
            AddLineBombDir(BoardNeighborNames.BNN_TOP_RIGHT);
            AddLineBombDir(BoardNeighborNames.BNN_BOTTOM_RIGHT);
            break;
        default:
            return;
        }
        m_bombType = CellBombType.LINE_BOMB;
    }
    /// <summary>
    /// Replaces any arrows with one ring child offset by m_vCircleBomb, marks the cell as a circle
    /// bomb and spawns the change effect. No direction is recorded in m_cellDirs.
    /// </summary>
    public void ChangeToCircleBomb() {
        ClearDirObjs();
        GameObject obj = ConstantObj.Instance.m_pfCirclePrefab;
        BoardCellDir o = NGUITools.AddChild(gameObject, obj).GetComponent<BoardCellDir>();
        o.transform.parent = transform;
        o.transform.localPosition += ConstantObj.m_vCircleBomb;
        m_cellDirObjs.Add(o);

        m_bombType = CellBombType.CIRCLE_BOMB;

        // effect
        obj = ConstantObj.Instance.m_EffectToCircleBomb;
        GameObject effectObj = NGUITools.AddChild(GamePanel.GetInstance().GetPanelTiles1(), obj);
        effectObj.transform.localPosition = GetPosition() + ConstantObj.m_vScoreEffect;
    }
    public BoardCell GetNextCell() { return m_nextCell; }
    /// <summary>
    /// Takes the replacement cell, moves it to this cell's target position and board index, and
    /// turns it into the bomb chosen through SetMatchInfo. Only circle bombs and single-direction
    /// line bombs are built here; other next types leave the new cell as created. _nextCell must
    /// not be null.
    /// </summary>
    public void SetNextCell(BoardCell _nextCell)
    {
        m_nextCell = _nextCell;
        m_nextCell.SetPosition(m_vMoveTo);
        m_nextCell.SetBoardIndex(GetBoardIndex(), GetBoardRow(), GetBoardColumn());
        switch (m_nextType)
        {
        case CellBombType.CIRCLE_BOMB:
            m_nextCell.ChangeToCircleBomb();
            break;
        case CellBombType.LINE_BOMB:
            if (m_MatchVectors.Count == 1)
            {
                m_nextCell.ChangeToLineBomb(m_MatchVectors);
            }
            break;
        }
    }

    /// <summary>
    /// Builds a replacement cell with two line directions when this line bomb combines with
    /// another. Both cells must carry exactly one arrow; otherwise the count is logged and null is
    /// returned. The new cell keeps this cell's arrow and adds the other's. If both point the same
    /// way, it adds a different one of the first three directions at random instead.
    /// </summary>
    public BoardCell ChangeTo2LineBomb(List<BoardNeighborNames> _cellDirs) {
        if (m_cellDirs.Count != 1)
        {
            DeviceManager.GetInstance().Log(m_cellDirs.Count, false);
            return null;
        }
        if (_cellDirs.Count != 1)
        {
            DeviceManager.GetInstance().Log(_cellDirs.Count, false);
            return null;
        }

        m_nextCell = BoardCommon.GetInstance().GetNewCell(m_cellType);
        m_nextCell.SetPosition(m_vMoveTo);
        m_nextCell.SetBoardIndex(GetBoardIndex(), GetBoardRow(), GetBoardColumn());
        m_nextCell.ChangeToLineBomb(m_cellDirs[0]);
        if (m_cellDirs[0] == _cellDirs[0])
        {
            // Example: both arrows on direction 1 leave candidates {0, 2}; Random.Range with int
            // bounds excludes the upper bound, so idx is 0 or 1.
            List<int> myIntList = new List<int>();
            for (var i = 0; i < 3; ++i)
            {
                if (i == (int)_cellDirs[0]) continue;
                myIntList.Add(i);
            }
            var idx = Random.Range(0, myIntList.Count);
            m_nextCell.AddLineBombDir((BoardNeighborNames)myIntList[idx]);
        }
        else
        {
            m_nextCell.AddLineBombDir(_cellDirs[0]);
        }
        return m_nextCell;
    }
    /// <summary>
    /// Replacement cell with arrows on the first three directions, cast from 0, 1 and 2, and marked
    /// as a line bomb; this cell's own arrows do not matter.
    /// </summary>
    public BoardCell ChangeTo3LineBomb()
    {
        m_nextCell = BoardCommon.GetInstance().GetNewCell(m_cellType);
        m_nextCell.SetPosition(m_vMoveTo);
        m_nextCell.SetBoardIndex(GetBoardIndex(), GetBoardRow(), GetBoardColumn());
        m_nextCell.ClearDirObjs();
        for (var i = 0; i < 3; ++i)
        {
            m_nextCell.AddLineBombDir((BoardNeighborNames)i);
        }
        m_nextCell.m_bombType = CellBombType.LINE_BOMB;

        return m_nextCell;
    }

    /// <summary>
    /// Marks the cell dead and returns false on the first call; every later call returns true and
    /// does nothing more. Unless the cell is already a dot or clear bomb, a pending bomb is first
    /// built as a new cell of the same type. The score shown is the cell's collected score plus
    /// _iScore.
    /// </summary>
    public bool CommandToDie(int _iScore = 0)
    {
        if (m_isDead) return true;

        m_isDead = true;

        switch (m_bombType)
        {
        case CellBombType.DOT_BOMB:
        case CellBombType.CLEAR_BOMB:
            break;
        default:
            if (m_bNeedBuildBomb)
            {
                SetNextCell(BoardCommon.GetInstance().GetNewCell(m_cellType));
                // Lowered so the bomb is built only once.
                m_bNeedBuildBomb = false;
            }
            break;
        }

        ShowScoreLabel(m_score + _iScore);

        return false;
    }

    /// <summary>
    /// Spawns the death effect and the score label. Plain cells, with bomb type NONE, get an effect
    /// chosen by the old tile type plus a separate score label at the same spot. Bomb cells get no
    /// effect, and their score is written into the bomb score prefab's own label.
    /// </summary>
    public void ShowScoreLabel(int _iScore)
    {
        GameObject scoreObj = null;
        switch (m_bombType)
        {
        case CellBombType.NONE:
            {
                // Effect
                switch (m_oldTileType)
                {
                case TileType.Web1:
                case TileType.Web2:
                case TileType.Web3:
                case TileType.Web1Propolis1:
                    scoreObj = ConstantObj.Instance.m_EffectWebDie;
                    break;
                case TileType.Propolis1:
                    { // with Propolis Mission?
                        scoreObj = ConstantObj.Instance.m_EffectPropolisDie;
                        // On a propolis mission an extra object flies from the cell toward the
                        // tween's preset target. Its duration is the distance divided by
                        // m_PropolisFlyDivide, so 600 units at 1200 gives 0.5.
                        if (BoardCommon.GetInstance().m_MissionType == MapPreferences.MissionType.Propolis)
                        {
                            var flyObj = NGUITools.AddChild(GamePanel.GetInstance().GetPanelTiles1(), ConstantObj.Instance.m_EffectPropolisFlyToMission);
                            var tween = flyObj.GetComponent<TweenPosition>();
                            Vector3 v = GetPosition();
                            flyObj.transform.localPosition = v;
                            tween.from = v;
                            tween.duration = Vector3.Distance(tween.to, tween.from) / ConstantObj.Instance.m_PropolisFlyDivide;
                        }
                    }
                    break;
                case TileType.Propolis2:
                case TileType.Propolis3:
                    scoreObj = ConstantObj.Instance.m_EffectPropolisDie;
                    break;
                case TileType.Jail1:
                case TileType.Jail1Propolis1:
                    scoreObj = ConstantObj.Instance.m_EffectJailDie1;
                    break;
                case TileType.Jail2:
                case TileType.Jail3:
                    scoreObj = ConstantObj.Instance.m_EffectJailDie23;
                    break;
                case TileType.Wilt:
                    scoreObj = ConstantObj.Instance.m_EffectWiltDie;
                    break;
                default:
                    scoreObj = ConstantObj.Instance.m_EffectCellDie;
                    break;
                }
            }
            break;
        }


        var li = NGUITools.AddChild(GamePanel.GetInstance().GetPanelTiles1(), scoreObj ? scoreObj : ConstantObj.Instance.m_pfBombScore);
        li.transform.localPosition = GetPosition() + ConstantObj.m_vScoreEffect;

        if (scoreObj)
        {
            // default score
            var objScore = NGUITools.AddChild(GamePanel.GetInstance().GetPanelTiles1(), ConstantObj.Instance.m_pfCellScore);
            objScore.GetComponentInChildren<UILabel>().text = _iScore.ToString();
            objScore.transform.localPosition = li.transform.localPosition;
        }
        else
        {
            li.GetComponentInChildren<UILabel>().text = _iScore.ToString();
        }
    }

    /// <summary>
    /// Plays the blast effect of a bomb cell. A line bomb needs the direction that fired and spawns
    /// two line effects turned 180 degrees apart, so the blast runs both ways along that line; top
    /// or bottom, for example, uses 0 and 180 degrees. With BNN_NONE a line bomb shows nothing, and
    /// bomb types other than line and circle show nothing at all.
    /// </summary>
    public void ShowEffect(BoardNeighborNames _dir = BoardNeighborNames.BNN_NONE)
    {
        GameObject effectObj = null;
        switch (m_bombType)
        {
        case CellBombType.LINE_BOMB:
            {
                if (_dir != BoardNeighborNames.BNN_NONE)
                {
                    switch (_dir)
                    {
                    case BoardNeighborNames.BNN_TOP:
                    case BoardNeighborNames.BNN_BOTTOM:
                        {
                            Quaternion rQ1 = Quaternion.identity;
                            Quaternion rQ2 = Quaternion.AngleAxis(180, new Vector3(0, 0, 1));
                            effectObj = NGUITools.AddChild(GamePanel.GetInstance().GetPanelTiles1(), ConstantObj.Instance.m_EffectLineDie);
                            GameObject effectObj2 = NGUITools.AddChild(GamePanel.GetInstance().GetPanelTiles1(), ConstantObj.Instance.m_EffectLineDie);
                            effectObj.transform.rotation = rQ1;
                            effectObj2.transform.rotation = rQ2;

                            {
                                Vector3 vPos = GetPosition() + ConstantObj.m_vScoreEffect;
                                effectObj.transform.localPosition = vPos;
                                effectObj2.transform.localPosition = vPos;
                            }
                        }
                        break;
                    case BoardNeighborNames.BNN_TOP_RIGHT:
                    case BoardNeighborNames.BNN_BOTTOM_LEFT:
                        {
                            Quaternion rQ3 = Quaternion.AngleAxis(-60, new Vector3(0, 0, 1));
                            Quaternion rQ4 = Quaternion.AngleAxis(120, new Vector3(0, 0, 1));
                            effectObj = NGUITools.AddChild(GamePanel.GetInstance().GetPanelTiles1(), ConstantObj.Instance.m_EffectLineDie);
                            GameObject effectObj2 = NGUITools.AddChild(GamePanel.GetInstance().GetPanelTiles1(), ConstantObj.Instance.m_EffectLineDie);
                            effectObj.transform.rotation = rQ3;
                            effectObj2.transform.rotation = rQ4;

                            {
                                Vector3 vPos = GetPosition() + ConstantObj.m_vScoreEffect;
                                effectObj.transform.localPosition = vPos;
                                effectObj2.transform.localPosition = vPos;
                            }
                        }
                        break;
                    case BoardNeighborNames.BNN_BOTTOM_RIGHT:
                    case BoardNeighborNames.BNN_TOP_LEFT:
                        {
                            Quaternion rQ3 = Quaternion.AngleAxis(60, new Vector3(0, 0, 1));
                            Quaternion rQ4 = Quaternion.AngleAxis(-120, new Vector3(0, 0, 1));
                            effectObj = NGUITools.AddChild(GamePanel.GetInstance().GetPanelTiles1(), ConstantObj.Instance.m_EffectLineDie);
                            GameObject effectObj2 = NGUITools.AddChild(GamePanel.GetInstance().GetPanelTiles1(), ConstantObj.Instance.m_EffectLineDie);
                            effectObj.transform.rotation = rQ3;
                            effectObj2.transform.rotation = rQ4;

                            {
                                Vector3 vPos = GetPosition() + ConstantObj.m_vScoreEffect;
                                effectObj.transform.localPosition = vPos;
                                effectObj2.transform.localPosition = vPos;
                            }
                        }
                        break;
                    // Any other direction falls back to two unrotated effects.
                    default:
                        {
                            effectObj = NGUITools.AddChild(GamePanel.GetInstance().GetPanelTiles1(), ConstantObj.Instance.m_EffectLineDie);
                            GameObject effectObj2 = NGUITools.AddChild(GamePanel.GetInstance().GetPanelTiles1(), ConstantObj.Instance.m_EffectLineDie);
                            effectObj.transform.rotation = Quaternion.identity;
                            effectObj2.transform.rotation = Quaternion.identity;

                            Vector3 vPos = GetPosition() + ConstantObj.m_vScoreEffect;
                            effectObj.transform.localPosition = vPos;
                            effectObj2.transform.localPosition = vPos;
                        }
                        break;
                    }
                }
            }
            break;
        case CellBombType.CIRCLE_BOMB:
            {
                effectObj = NGUITools.AddChild(GamePanel.GetInstance().GetPanelTiles1(), ConstantObj.Instance.m_EffectCircleDie);
                effectObj.transform.localPosition = GetPosition() + ConstantObj.m_vScoreEffect;
            }
            break;
        case CellBombType.CIRCLE_BOMB2:
            {
                effectObj = NGUITools.AddChild(GamePanel.GetInstance().GetPanelTiles1(), ConstantObj.Instance.m_EffectCircle2Die);
                effectObj.transform.localPosition = GetPosition() + ConstantObj.m_vScoreEffect;
            }
            break;
        }
    }
    /// <summary>
    /// Starts the death animation. The arrows are removed and the cell shrinks by 0.8 on each axis
    /// over 20 frames, 0.04 per frame, taking scale 1 down to 0.2. When that move ends, Update
    /// resets the scale and calls OnCellDead.
    /// </summary>
    public void DyingCore()
    {
        // dir remove
        ClearDirObjs();

        // animation
        Vector3 vMove = -0.8f * Vector3.one;
        vMove /= 20f;
        m_CellMoves.Add(new CellMoveInfo(CellMoveType.Scale, 20, vMove));

        m_eMoveDone = OnMoveDone.Die;
    }

    /// <summary>
    /// Destroys the cell at once without the death animation, so OnCellDead is not called for it.
    /// </summary>
    public void ForceKill()
    {
        ClearDirObjs();
        Destroy(gameObject);
    }

    /// <summary>
    /// Plays the head of the move queue one frame at a time. Drop and Move add their step to the
    /// position, and Scale adds its step to the scale. Hide moves nothing until its last frame and
    /// then applies its whole offset in one jump. When the last entry ends, the scale returns to
    /// one and m_eMoveDone picks the follow-up; with an empty queue the cell is snapped to
    /// m_vMoveTo each frame.
    /// </summary>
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

            // An entry with a time of 0 or less still lasts one frame, because the counter is
            // checked after it is incremented.
            if (++m_iFrame >= move.m_time)
            {
                if (move.m_type == CellMoveType.Hide)
                {
                    transform.localPosition += move.m_Pos;
                }
                m_CellMoves.RemoveAt(0);
                m_iFrame = 0;

                if (m_CellMoves.Count == 0)
                {
                    transform.localScale = Vector3.one;

                    switch (m_eMoveDone)
                    {
                    case OnMoveDone.CallCellDropEnded:
                        // Snapping removes any drift left by summing per-frame float steps before
                        // the controller is told the drop ended.
                        transform.localPosition = m_vMoveTo;
                        BoardController.GetInstance().CellDropEnded(this);
                        break;
                    case OnMoveDone.ReturnPosition:
                        transform.localPosition = m_vMoveTo;
                        break;
                    case OnMoveDone.ReturnScale:
                        break;
                    case OnMoveDone.Die:
                        BoardController.GetInstance().OnCellDead(this);
                        break;
                    }
                }
            }
        }
        else
        {
            if (transform.localPosition != m_vMoveTo)
            {
                transform.localPosition = m_vMoveTo;
            }
        }
    }

    /// <summary>
    /// Kind of arrival passed to TransitionBounding; it sets how many frames the drop takes.
    /// </summary>
    public enum CellTransType
    {
        None = 0,
        NewCell = 1,
        Slide = 2,
        Roter = 3,
        MovingTile = 4,
    }

    /// <summary>
    /// Sends the cell to _restingPos, dropping any queued moves, and reports CellDropEnded on
    /// arrival. Slide takes 4 frames, Roter and MovingTile take 10, and the default takes 6.
    /// </summary>
    public void TransitionBounding(Vector3 _restingPos, int _iDrops, CellTransType _type = CellTransType.None)
    {
        Vector3 vRest = _restingPos;
        m_vMoveTo = vRest;

        m_CellMoves.Clear();
        int iBoundFrame = 0;

        // Taken before the NewCell raise, so the drop step covers only the real distance while the
        // Hide entry removes the raise.
        Vector3 vMove = vRest - transform.localPosition;
        switch (_type)
        {
        case CellTransType.NewCell:
            transform.localPosition += vOverTop;
            {
                float fV = 0.5555556f; // 1280*720 기본
                // A new cell waits hidden for 6 - iBoundFrame frames and then drops over
                // iBoundFrame frames, so up to 8 drops every new cell lands at frame 6. For
                // example, _iDrops 3 gives (int)1.67 + 1 = 2, which means 4 hidden frames and then
                // a 2-frame drop. From 9 drops the wait is 0 or less, which Update still plays as
                // one frame.
                iBoundFrame = (int)(_iDrops * fV) + 1;
                m_CellMoves.Add(new CellMoveInfo(CellMoveType.Hide, (6 - iBoundFrame), -vOverTop));
            }
            break;
        case CellTransType.MovingTile:
            iBoundFrame = 10;
            break;
        case CellTransType.Roter:
            iBoundFrame = 10;
            break;
        case CellTransType.Slide:
            iBoundFrame = 4;
            break;
        case CellTransType.None:
        default:
            iBoundFrame = 6;
            break;
        }


        vMove /= iBoundFrame;
        m_eMoveDone = OnMoveDone.CallCellDropEnded;

        m_CellMoves.Add(new CellMoveInfo(CellMoveType.Drop, iBoundFrame, vMove));

    }
    /// <summary>
    /// Queues an 8-frame move after any moves already queued and snaps to _restingPos when done;
    /// the step is measured from the current position, not from where earlier queued moves end.
    /// </summary>
    public void TransitionSwap(Vector3 _restingPos)
    {
        Vector3 vRest = _restingPos;
        m_vMoveTo = vRest;

        Vector3 vMove = vRest - transform.localPosition;
        vMove /= 8f;
        m_CellMoves.Add(new CellMoveInfo(CellMoveType.Move, 8, vMove));

        m_eMoveDone = OnMoveDone.ReturnPosition;
    }
    /// <summary>
    /// Queues a scale change toward _scaleTo; a frame count of one or less applies the whole change
    /// in one step. Update resets the scale to one when the queue empties, so the target only holds
    /// while the move runs.
    /// </summary>
    public void ScaleBomb(Vector3 _scaleTo, int _iFrame)
    {
        Vector3 vMove = _scaleTo - transform.localScale;
        if (_iFrame > 1)
        {
            vMove /= _iFrame;
        }
        m_CellMoves.Add(new CellMoveInfo(CellMoveType.Scale, _iFrame, vMove));
        m_eMoveDone = OnMoveDone.ReturnScale;
    }

    /// <summary>
    /// Creates the hint child only if none exists and destroys it when the hint is turned off, so
    /// repeating the same value changes nothing.
    /// </summary>
    public void SetHint(bool _bVal)
    {
        m_isHint = _bVal;
        if (m_isHint)
        {
             if (!m_objHint)
             {
                 m_objHint = NGUITools.AddChild(gameObject, ConstantObj.Instance.m_EffectHint);
             }
        }
        else
        {
             if (m_objHint)
             {
                 Destroy(m_objHint);
                 m_objHint = null;
             }
        }
    }
}
