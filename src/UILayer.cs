using UnityEngine;

public enum uiLayer
{
    /// <summary>
    /// Implicit values 0 to 4 in back-to-front order; later members are layered above earlier ones.
    /// </summary>
    back,//后面
    ui,//UI
    topui,//顶部界面
    draglayer,//拖拽效果层
    tip,//弹出窗口层
}
