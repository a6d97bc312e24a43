/*
 * Seven-day task progress: a start time plus each task's id, current count and claim status.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class NewTaskInfo
{
    public int startTime;
    public List<NewTask> tasks;
}

public class NewTask
{
    //任务Id
    public int sevenDayTaskId;
    //当前任务进⾏个数
    public int nowNum;
    //1已⽅便领取 2已领取
    public int status;
}
