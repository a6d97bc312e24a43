/*
 * Data holder for an occupy action: a start point and grid index, a list of covered cells, a type,
 * a count and a completion callback.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
/// <summary>
/// 占据
/// </summary>
public class MakeOccupyData
{
    public Vector3 start;
    public Vector2Int startIndex;
    public List<Vector2Int> ranges;
    public int type;
    public int num;
    public System.Action callBack;
}
