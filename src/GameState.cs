using UnityEngine;

//游戏状态
public enum GameState
{
    /// <summary>
    /// Members have no explicit values, so inserting one shifts the numbers of all that follow.
    /// </summary>
    NULL,
    CHOOSESOLDIER,
    CHANGESOLDIER,
    //消除士兵
    ELEMINATESOLIDER,
    //填充士兵
    FILLSOLIDER,
    //填充怪物
    FILLENEMY,
    //Tips消除
    TIPSELEMINATE,
    //检查消除
    SEARCHELEMINATE,
    ENEMYATTACK,
    //游戏结束   
    GAMEOVER,
}
