/*
 * Drives millisecond countdown timers from the frame loop and provides Unix-epoch time helpers.
 * TimeManager.OnInit hooks UpdateTime into Init's update action. Each UpdateTime call measures
 * real UTC time since the previous call and passes it to every registered timer.
 * TimeCalculationInfo registers itself when started and counts down to zero, firing its end action
 * once. Finished timers stay registered and ignore later steps.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TimeManager
{
    static TimeManager instance;
    public static TimeManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new TimeManager();
            }
            return instance;
        }
    }


    public void OnInit()
    {
        Init.Instance.OnUpdateAction = UpdateTime;
        // Sets the baseline for the first step. Without it, the first step would be measured from
        // DateTime.MinValue.
        curtime = System.DateTime.UtcNow;
    }

    DateTime curtime;

    List<ITimerCalculation> TimeArray = new List<ITimerCalculation>();

    /// <summary>
    /// 加入计时器
    /// </summary>
    /// <param name="itimer"></param>
    public void AddITimerUpdate(ITimerCalculation itimer)
    {
        // Registering the same timer twice has no effect, so each timer receives one step per
        // update.
        if (!TimeArray.Contains(itimer))
            TimeArray.Add(itimer);
    }

    /// <summary>
    /// 移除计时器
    /// </summary>
    /// <param name="itimer"></param>
    public void RemoveITimerUpdate(ITimerCalculation itimer)
    {
        if (TimeArray.Contains(itimer))
            TimeArray.Remove(itimer);
    }

    public void UpdateTime()
    {
        DateTime cur_t = System.DateTime.UtcNow;
        // Steps use wall-clock UTC time and are not scaled by Time.timeScale; each timer checks
        // timeScale itself.
        TimeSpan timeStep = cur_t - curtime;
        curtime = cur_t;
        for (int i = 0; i < TimeArray.Count; i++)
        {
            TimeArray[i].UpdateTime(timeStep.TotalMilliseconds);
        }
    }

    public void Dispose()
    {
        instance = null;
    }

    public long Time()
    {
        // Whole seconds since the Unix epoch, in UTC.
        return (long)(DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalSeconds);
    }

    public int Time_day()
    {
        // Whole days since the Unix epoch, in UTC.
        return (int)((long)DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).Days);
    }
}

public class TimeCalculationInfo : ITimerCalculation
{
    int id;
    int maxTime;
    int curTime;
    Action<int> EndAction;
    Action<int, int> UpdateAction;
    bool isPause = false;
    bool isStop;
    bool ignoretime;
    public void SetInfo(int _id, int _maxtime, Action<int> _endaction = null, Action<int, int> _updateaction = null, bool _ignoretime = false)
    {
        this.id = _id;
        this.maxTime = _maxtime;
        this.curTime = maxTime;
        this.EndAction = _endaction;
        this.UpdateAction = _updateaction;
        this.isPause = false;
        this.isStop = false;
        this.ignoretime = _ignoretime;
        BegainTime();
    }

    public void ResetTime()
    {
        this.curTime = maxTime;
        isPause = false;
        isStop = false;
        BegainTime();
    }

    public void UpdateResetTime()
    {
        // Refills the time but, unlike ResetTime, does not clear the stop flag or re-register the
        // timer.
        this.curTime = maxTime;
    }

    public void SetPause(bool _isPause)
    {
        this.isPause = _isPause;
    }


    public void SetStop()
    {
        // Zeroes the time but sets isStop, so UpdateTime returns early and EndAction does not
        // fire.
        this.curTime = 0;
        this.isStop = true;
    }

    void BegainTime()
    {
        isStop = false;
        TimeManager.Instance.AddITimerUpdate(this);
    }

    public void CutTime(int cuttime)
    {
        // Reduces the remaining time by maxTime minus cuttime, clamped at 0. For example, maxTime
        // 10000 and cuttime 7000 take 3000 ms off.
        int num = maxTime - cuttime;
        curTime -= num;
        if (curTime < 0) curTime = 0;
    }




    public void UpdateTime(double timestep)
    {
        // No progress is made while timeScale is 0 or less unless ignoretime was set. The
        // fractional part of each step is dropped, so 16.7 ms counts as 16.
        if (Time.timeScale <= 0 && !ignoretime) return;
        if (isStop) return;
        if (maxTime > 0)
        {
            curTime -= (int)timestep;
            if (curTime < 0) curTime = 0;
        }

        if (UpdateAction != null)
        {
            UpdateAction(this.id, this.curTime);
        }
        // A maxTime of zero or less never counts down or ends; only UpdateAction is called on each
        // step.
        if (curTime <= 0 && maxTime > 0)
        {
            isStop = true;
            if (EndAction != null)
            {
                EndAction(this.id);
            }
        }
    }


    /// <summary>
    /// Advances by a fixed 100 ms regardless of timeScale, for callers that tick the timer
    /// themselves.
    /// </summary>
    public void UpdateIgnoreTime()
    {
        if (isStop) return;
        if (maxTime > 0)
        {
            curTime -= 100;
            if (curTime < 0) curTime = 0;
        }

        if (UpdateAction != null)
        {
            UpdateAction(this.id, this.curTime);
        }
        if (curTime <= 0 && maxTime > 0)
        {
            isStop = true;
            if (EndAction != null)
            {
                EndAction(this.id);
            }
            return;
        }
    }

    public bool isTimeEnd()
    {
        // Also true after SetStop and for a timer whose maxTime is 0.
        return curTime <= 0;
    }
}
