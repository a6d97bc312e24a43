/*
 * Reply and record shapes for tasks. Replies pair msg and code with a payload. Task items carry
 * targets, rewards and the user's progress, and reward claims return currency amounts plus goods.
 * AwardItem is a general typed reward entry.
 */
using UnityEngine;
using System.Collections.Generic;


public class TaskTempData
{   
    public string msg;
    public int code;
    public TaskObjTempData data;
}


public class TaskActionData
{
    public string msg;
    public int code;
    public List<TaskItemTempData> data;
}

public class TaskObjTempData
{
    public int start_time;
    public int end_time;
    /// <summary>
    /// The task list comes with the start_time and end_time of its window and a count.
    /// </summary>
    public List<TaskItemTempData> data;
    public int count;
}

public class TaskItemTempData
{
    public int id;  //任务配置id
    public string title;  //任务标题
    public int type;  //任务类型 1累计 2日常
    public int type2;   //任务分支 0.通关指定章节 1.无特殊要求 2.条件更新 3.阵营限定  
    public string describe;  //任务描述
    public int target_type;   //任务目标条件
    public int target_number;   //任务目标数量
    public int activation;    //活跃度
    public int coins;   //奖励
    public int diamonds;
    public int energy;
    /// <summary>
    /// Holds a TaskItemInfoTempData record, which is a user task id with its progress count and
    /// status.
    /// </summary>
    public TaskItemInfoTempData user_task;   //必须依赖的上一个任务
    public List<TaskRewardTempData> reward;
    public string type_text;   //类型值
    public string target_type_text;    //任务目标类型值
}


public class TaskRewardTempData
{
    public int task_id;
    public int goods_id;
    public int goods_num;
}


public class TaskInfoTempData
{
    public string msg;
    public int code;
    public TaskItemTempData data;
}


public class TaskItemInfoTempData
{
    public int id; //用户任务id
    public int user_target_num;   //用户任务进行个数
    public int status;   //任务状态 1不可接 2进行中 3可领取 4已完成
    public string status_text;
}

public class TaskHuobi
{
    public int activation;
    public int coins;
    public int diamonds;
    public int energy;
}

public class TaskItemAward
{
    public int goods_id;   //物品const
    public int goods_num;  //数量
    public string type;    //任务类型
}


public class GetTaskRewardTempData
{
    public string msg;
    public int code;
    public TaskAllAward data;
}

public class TaskAllAward
{
    /// <summary>
    /// user carries the activation and currency amounts, and annex carries the goods entries.
    /// </summary>
    public TaskHuobi user;
    public List<TaskItemAward> annex;
}


public class TaskUpdate
{
    public int code;
    public string msg;
    /// <summary>
    /// TaskUpdate nests a complete GetTaskRewardTempData, so code and msg appear at two levels.
    /// </summary>
    public GetTaskRewardTempData data;
}

public class AwardItem
{
    public int type;//类型    //                 1 金币，2 钻石，3  军资, 4  能量   5水晶   10 累计活跃值
    public int itemId;
    public int itemQuility;     
    public int itemNum;
}

public class HealthReceiveTempData
{
    public HealthTempData data;
    public string msg;
    public int code;
}

public class HealthTempData
{
    public int energy;
}
