/*
 * Describes a soldier's movement as a list of grid cells with index, endIndex and type. Init
 * resets it to an empty path at (0, 0) with type 0.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoldierMovePath
{
    public List<Vector2Int> path;
    public Vector2Int index;
    public Vector2Int endIndex;
    public int type;


    public void Init()
    {
        this.path = new List<Vector2Int>();
        this.index = new Vector2Int();
        this.endIndex = new Vector2Int();
        this.type = 0;
    }
}
