/*
 * Defines the skill buff row type and a singleton table that maps row id to SkillBuffInfo, rebuilt
 * from the JSON text for "skillbuffconfig". GetItem reads the table by id and clear empties it.
 * Both need LoadConfig to have created the dictionary first.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

[Serializable] 
public class SkillBuffInfo {

    /// <summary>
    /// id is the dictionary key and must be unique; buff_id is a separate field, so several rows
    /// may share one buff_id.
    /// </summary>
    public int id;
    public int buff_id;
    public int target;
    public int round;
    public string desc;
    public string precondition;
    public int prefix_value;
    public string pretable;
    public float rate;
    public string effect_res;
    public float effect_time;
}

public class SkillBuffConfig:IConfigLoad {
    
    private static SkillBuffConfig _instance;
    private Dictionary<int, SkillBuffInfo> _configDic;

    public static SkillBuffConfig Instance{
        get{
            if(_instance == null)
            {
                _instance = new SkillBuffConfig();
            }
            return _instance;
        }
    }

    public void Init()
    {
        GameManager.Instance.AddConfig(this);
    }

    /// <summary>
    /// Returns null for an id that was never stored.
    /// </summary>
    public SkillBuffInfo GetItem(int id)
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

    public void LoadConfig(Action loadaction)
    {
        Debug.Log("加载SkillBuffConfig");

        if (_configDic == null)
        {
            _configDic = new Dictionary<int, SkillBuffInfo>();
        }
        
        CSVLoad.Instance.LoadFile("skillbuffconfig",(configArr)=>{

            if (!string.IsNullOrEmpty(configArr))
            {
                // A reload replaces all buffs; null or empty text keeps the previous ones.
                _configDic.Clear();
                List<SkillBuffInfo> arr = JsonMapper.ToObject<List<SkillBuffInfo>>(configArr);
                for (int i = 0; i < arr.Count; i++)
                {
                    var item = arr[i];
                    // Rows with id 0 or below are left out; a repeated id throws from Add before
                    // loadaction runs.
                    if(item.id > 0)
                    {
                        _configDic.Add(item.id,item);
                    }
                }
            
                Debug.Log("SkillBuffConfig加载完成");
            }

            loadaction?.Invoke();
            

        });
    }

}
