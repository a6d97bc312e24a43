using System;
using UnityEngine;
/// <summary>
/// 配置加载接口
/// </summary>
public interface IConfigLoad
{
    //加载配置数据，LoadComplete配置数据读取完成
    void LoadConfig(Action LoadComplete);
}
