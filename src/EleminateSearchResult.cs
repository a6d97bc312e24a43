/*
 * Plain result records for match searching. EleminateSearchResult holds the cells and metadata of
 * one found match, and Combination counts vertical and horizontal runs at a cell.
 */
using UnityEngine;
using System.Collections.Generic;

public class EleminateSearchResult
{
    public EleminateType eType;
    public Vector2Int changeIndex;
    public Vector2Int keyIndex;
    public SoldierType soldierType;
    public int eleminateForword;
    public bool canMakeSpecial;
    public bool isFCombo;
    public bool isUsedSpecail;
    public List<Vector2Int> arr = new List<Vector2Int>();
    public List<int> addSkillId = new List<int>();
}

public class Combination
{
    public Vector2Int index;
    public int type;//-1.h 1.v
    public int vCount;
    public int hCount;
}
