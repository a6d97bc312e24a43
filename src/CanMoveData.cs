/*
 * Plain data records for the match board. CanMoveData tracks whether a cell can move and how many
 * rounds it waits. The other classes carry elimination counts, elimination groups, per-cell tags
 * and special soldiers between steps of the board logic.
 */
using UnityEngine;
using System.Collections.Generic;

public class CanMoveData
{
    public Vector2Int index;
    public bool canMove;
    public int waitRound;

    public CanMoveData()
    {
        // Construction and setDefault give the same unset state: cell (-1, -1), movable, and
        // waitRound -1.
        this.setDefault();
    }
    public void setDefault()
    {
        this.index = new Vector2Int(-1, -1);
        this.canMove = true;
        this.waitRound = -1;
    }
    /// <summary>
    /// Copies all three fields, so a reused instance can take another's state. Vector2Int is a
    /// value type, so the index is copied by value.
    /// </summary>
    public void copyValue(CanMoveData data)
    {
        this.canMove = data.canMove;
        this.waitRound = data.waitRound;
        this.index = data.index;
    }

}

public class ItemEleminateCount
{
    public Vector2Int index;
    public int count;
    /// <summary>
    /// Defaults to (-1, -1), the same unset marker CanMoveData uses for its index.
    /// </summary>
    public Vector2Int eleminateByIndex = new Vector2Int(-1, -1);
    public int skill_id;
}

public class EleminateSoldierList
{
    public bool allHide;
    public bool allEleminate;
    public EleminateType type;
    public Vector2Int keyIndex;
    public SoldierType soldierType;
    public List<EleminateTag> tagList;
    public List<Vector2Int> indexArr;
    public bool isSpecialCombo;
}

public class EleminateTag
{
    public Vector2Int index;
    public bool canHide;
    public bool canEleminate;
    public EleminateType type;
    public List<int> addSkillId;
    public Creature creature;
}

public class SpecialSoldier
{
    public EleminateType eType;
    public Vector2Int index;
    public SoldierType sType;
    public int eForword;
    public bool used;
}
