/*
 * Runs the timers for energy regeneration and hanging collection. SetCfg must run first: it loads
 * the cap and intervals, derives the next due times from the last times stored in PlayerManager,
 * and registers UpdateHealthTime as the TimeCalculationInfo callback. That callback then adds
 * energy one point at a time and broadcasts the countdown.
 */
using UnityEngine;
/// <summary>
/// 角色信息基类
/// </summary>
public class PlayerData
{
    #region params

    private TimeCalculationInfo updatetime;
    private int id;
    private int version;
    private int MaxHealth = 0;
    private int MaxHangingTime = 0;
    private int HealthInterval = 0;
    private int HangingInterval = 0;
    private System.DateTime nextEnergyTime;
    private System.DateTime nextHangingTime;
    private System.DateTime nextChestTimeData;
    #endregion
    #region functions
    public void SetCfg(GameSettingData conf = null)
    {
        isEnergySend = false;
        GameInitInfo info = PlayerManager.Instance.gameInitInfo;

        if (info != null)
        {
            MaxHealth = info.max_health;
            HealthInterval = info.health_interval;
            HangingInterval = info.hanging_interval;
        }
        else
        {
            // Fallback when no init info is loaded: cap 30, hanging interval 300 seconds, energy
            // interval 1800 seconds.
            MaxHealth = 30;
            HangingInterval = 300;
            HealthInterval = 1800;
        }
        InitHealthTime();
        InitHangingTime();
        // Reused across repeated SetCfg calls; only its settings and callback are set again.
        if (updatetime == null)
        {
            updatetime = new TimeCalculationInfo();
        }
        updatetime.SetInfo(0, -1, null, UpdateHealthTime);
    }

    /// <summary>
    /// 初始化体力时间
    /// </summary>
    private void InitHealthTime()
    {
        var nowTime = PlayerManager.Instance.EnergyTimeData;
        // The next point is due one interval after the last recorded gain. With 1800 seconds, a
        // gain recorded at t is due at t + 1800.
        nextEnergyTime = nowTime.AddSeconds(HealthInterval);
    }

    /// <summary>
    /// 初始化挂机时间
    /// </summary>
    public void InitHangingTime()
    {
        // Public so the deadline can be derived again after HangingTimeData changes.
        var nowTime = PlayerManager.Instance.HangingTimeData;
        nextHangingTime = nowTime.AddSeconds(HangingInterval);
    }
    private bool isEnergySend = false;
    /// <summary>
    /// 更新体力时间
    /// </summary>
    private void UpdateHealthTime(int id, int t)
    {
        var nowTime = System.DateTime.Now;
        if (PlayerManager.Instance.Health < MaxHealth)
        {
            // Adds at most one point per callback, even when several intervals have passed,
            // because the gain time is reset to now and the next deadline is recomputed from it.
            if (nowTime.Ticks >= nextEnergyTime.Ticks && !isEnergySend)
            {
                isEnergySend = true;
                PlayerManager.Instance.Health += 1;
                PlayerManager.Instance.EnergyTimeData = nowTime;
                InitHealthTime();
                isEnergySend = false;
            }
            // Broadcast on every callback while below the cap; at the cap nothing is sent.
            EventManager.Instance.CallAction(EventEnum.UpdateHealthTime, nowTime, nextEnergyTime);
        }
    }

    /// <summary>
    /// 获取挂机更新时间
    /// </summary>
    /// <returns></returns>
    public System.TimeSpan GetUpdateHangingTime()
    {
        var nowTime = System.DateTime.Now;
        // Becomes negative once the deadline has passed.
        return nextHangingTime - nowTime;
    }

    public int GetMaxHealth() { return MaxHealth; }
    public int GetHangHealth() { return HealthInterval; }

    #endregion
}
