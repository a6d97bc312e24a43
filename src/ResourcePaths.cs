/*
 * Constant relative paths for war map, enemy, soldier, bullet and item assets under a war folder,
 * plus an effect folder.
 */
using UnityEngine;

public static class ResourcePaths
{
    //战斗地图
    public const string warmap = "war/warmap";
    //士兵
    public const string enemy = "war/enemy";
    public const string soldier = "war/soldier";
    //子弹
    public const string bullet = "war/bullet";
    //道具
    public const string item = "war/item";

    //特效路径
    public const string effect = "effect";
}
