/*
 * Patrol state: start time, counts for free intervals, claimed days and quick-collect uses, plus
 * an award list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class PatrolInfo
{
    public int startTime;
    //免费巡逻时间间隔
    public int tenCount;
    //领取天数
    public int days;
    //使用使用一键获取次数
    public int useQuikCount;

    public List<AwardItem> awardItems;
}
