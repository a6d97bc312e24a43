using UnityEngine;
/// <summary>
/// 定时计算接口
/// </summary>
public interface ITimerCalculation
{
    /// <summary>
    /// 驱动更新数值计算
    /// </summary>
    /// <param name="timestep">步长，也就是多少秒调用一次互相驱动更新</param>
    void UpdateTime(double timestep);
}
