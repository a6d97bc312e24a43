/*
 * Holds the equipment table as a map from id to EquipInfo, built by parsing with LitJson the JSON
 * text that CSVLoad delivers for "equipconfig". Init registers the singleton with GameManager.
 * LoadConfig fills the map, and GetInfo and GetEquipArray read it afterwards. Until LoadConfig has
 * run the map is still null, so those readers need it first.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using System;


public class EquipConfig:IConfigLoad
{
    //单例
    private static EquipConfig inst;

    public static EquipConfig Instance
    {
        get
        {
            if (inst == null)
            {
                inst = new EquipConfig();
            }
            return inst;
        }
    }

    /// <summary>
    /// Null until LoadConfig runs; after that it is rebuilt in place on each load that receives
    /// text.
    /// </summary>
    private Dictionary<int, EquipInfo> ConfigDic;

    public void Init()
    {
        GameManager.Instance.AddConfig(this);
    }

    public void LoadConfig(Action loadaction)
    {
        Debug.Log("EquipConfig 开始加载");

        if (ConfigDic == null)
        {
            ConfigDic = new Dictionary<int, EquipInfo>();
        }

        CSVLoad.Instance.LoadFile("equipconfig",(configArray)=>
        {
            if (!string.IsNullOrEmpty(configArray))
            {
                // Clearing first makes a reload replace the table; null or empty text skips this
                // block and keeps the old entries.
                ConfigDic.Clear();
                List<EquipInfo> temArr = JsonMapper.ToObject<List<EquipInfo>>(configArray);
                for (int i = 0; i < temArr.Count; i++)
                {
                    var item = temArr[i];
                    // Rows with id 0 or below are dropped. A repeated positive id makes
                    // Dictionary.Add throw, which stops the loop before loadaction is reached.
                    if(item.id > 0)
                    {
                        ConfigDic.Add(item.id, item);
                    }
                }
                Debug.Log("EquipConfig 加载完成:"+ConfigDic.Count);
            }

            // Runs even when no text arrived, so the caller hears that the step ended either way.
            loadaction?.Invoke();
        });
    }

    public EquipInfo GetInfo(int id)
    {
        if (ConfigDic.ContainsKey(id))
        {
            return ConfigDic[id];
        }
        return null;
    }

    public List<int> GetEquipArray()
    {
        List<int> arr = new List<int>();
        // Keys come back in the dictionary's enumeration order, not sorted.
        foreach(var item in ConfigDic)
        {
            arr.Add(item.Key);
        }
        return arr;
    }
}
