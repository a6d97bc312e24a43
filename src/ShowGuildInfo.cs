/*
 * Holds one guide step's target rect, positions, click callback and record flag.
 */
using System;
using UnityEngine;
public class ShowGuildInfo
{
    public int guildid;
    public RectTransform showRect;
    public Vector3 contentpos;
    public Vector3 offsetpos;
    public Action clickAction;
    public bool record;
    public Vector3 handpos;
}
