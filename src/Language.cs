using UnityEngine;

public enum Language
{
    /// <summary>
    /// Implicit values from 0; saved language choices depend on this order.
    /// </summary>
    Chinese,                //中文
    English,                //英语
    ChineseTraditional,     //香港和台湾用繁体中文
    Spanish,                //西班牙
    Portuguese,             //葡萄牙
}
