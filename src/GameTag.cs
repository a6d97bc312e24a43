/*
 * Constant tag strings for enemy, soldier, outside and wall markers.
 */
using UnityEngine;

public static class GameTag
{
    //消除的关键点
    public const string enemy = "Enemy";
    public const string soldier = "Soldier";
    //外部的标记
    public const string outSide = "OutSide";
    public const string wall = "Wall";
}
