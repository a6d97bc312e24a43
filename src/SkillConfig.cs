/*
 * Maps skill id to SkillDataStruct, filled from the JSON text CSVLoad returns for "skillconfig".
 * Init registers the singleton with GameManager, and LoadConfig builds the dictionary. GetItem and
 * clear use that dictionary afterwards.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class SkillConfig:IConfigLoad {
    
    private static SkillConfig _instance;
    private Dictionary<int, SkillDataStruct> _configDic;

    public static SkillConfig Instance{
        get{
            if(_instance == null)
            {
                _instance = new SkillConfig();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Returns null for unknown ids; before LoadConfig the dictionary is null and this call throws.
    /// </summary>
    public SkillDataStruct GetItem(int id)
    {
        if(_configDic.ContainsKey(id))
        {
            return _configDic[id];
        }
        return null;
    }

    public void clear()
    {
        _configDic.Clear();
    }

    public void Init()
    {
        GameManager.Instance.AddConfig(this);
    }

    public void LoadConfig(Action loadaction)
    {
        Debug.Log("加载SkillConfig");

        if (_configDic == null)
        {
            _configDic = new Dictionary<int, SkillDataStruct>();
        }
        
        CSVLoad.Instance.LoadFile("skillconfig",(configArr)=>{

            if (!string.IsNullOrEmpty(configArr))
            {
                // Replaces the whole table on reload; null or empty text keeps the previous
                // skills.
                _configDic.Clear();
                List<SkillDataStruct> arr = JsonMapper.ToObject<List<SkillDataStruct>>(configArr);
                for (int i = 0; i < arr.Count; i++)
                {
                    var item = arr[i];
                    // Ids of 0 or below are skipped; duplicates make Add throw.
                    if(item.id > 0)
                    {
                        _configDic.Add(item.id,item);
                    }
                }
            
                Debug.Log("SkillConfig加载完成");
            }

            loadaction?.Invoke();
            

        });
    }

}
