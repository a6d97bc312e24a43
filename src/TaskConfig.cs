/*
 * Defines the task row type and the singleton task table, which LitJson fills from the JSON text
 * CSVLoad returns for "taskconfig". GetInfo reads one task by id and GetTaskInfos returns every
 * row. Both rely on LoadConfig having created the dictionary.
 */
using System;
using LitJson;
using UnityEngine;
using System.Collections.Generic;

public class TaskInfo {

    public int id;  // ID
    public string name; // 名称
    public int type;  // 任务类型
    public int type2;   // 任务类型细分
    public int conditiontype;   // 任务触发方式
    public int condition;  // 完成条件
    public List<Vector3Int> reward;   // 奖励
    public string desc; //描述

}

/// <summary>
/// Task table keyed by id, loaded from "taskconfig".
/// </summary>
public class TaskConfig:IConfigLoad {

    private static TaskConfig _instance;

    public static TaskConfig Instance{
        get{
            if(_instance == null)
            {
                _instance = new TaskConfig();
            }
            return _instance;
        }
    }


    private Dictionary<int,TaskInfo> _configDic;

    public void Init()
    {
        GameManager.Instance.AddConfig(this);
    }

    public void LoadConfig(Action loadaction)
    {
        Debug.Log("加载 taskconfig");

        if (_configDic == null)
        {
            _configDic = new Dictionary<int, TaskInfo>();
        }
        
        CSVLoad.Instance.LoadFile("taskconfig",(configArr)=>{

            // A reload clears and refills the table; null or empty text leaves the previous tasks
            // and still calls loadaction.
            if (!string.IsNullOrEmpty(configArr))
            {
                _configDic.Clear();
                List<TaskInfo> arr = JsonMapper.ToObject<List<TaskInfo>>(configArr);
                    for (int i = 0; i < arr.Count; i++)
                    {
                        var item = arr[i];
                        // Only id 0 is excluded, so negative ids are kept; a repeated id throws
                        // from Add and skips loadaction.
                        if(item.id != 0)
                        {
                            _configDic.Add(item.id,item);
                        }
                    }
            
                    Debug.Log("taskconfig 加载完成");
            }

            loadaction?.Invoke();
            

        });
    }

    /// <summary>
    /// Returns null for an unknown id instead of throwing.
    /// </summary>
    public TaskInfo GetInfo(int id)
    {
        if(_configDic.ContainsKey(id))
        {
            return _configDic[id];
        }
        return null;
    }

    /// <summary>
    /// Returns a new list of the same TaskInfo objects in dictionary enumeration order, so changing
    /// a returned task changes the table.
    /// </summary>
    public List<TaskInfo> GetTaskInfos()
    {
        List<TaskInfo> arr = new List<TaskInfo>();
        foreach (var item in _configDic)
        {
            arr.Add(item.Value);
        }
        return arr;
    }

}
