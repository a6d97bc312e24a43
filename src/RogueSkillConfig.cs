/*
 * Maps rogue skill id to RogueSkillDataStruct, loaded from the JSON text for "rogueconfig". Unlike
 * most sibling tables, it exposes the dictionary itself through configDic. While loading, it
 * copies each row's name and desc into tempName and tempDesc.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class RogueSkillConfig:IConfigLoad {
    
    private static RogueSkillConfig _instance;
    private Dictionary<int, RogueSkillDataStruct> _configDic;

    public static RogueSkillConfig Instance{
        get{
            if(_instance == null)
            {
                _instance = new RogueSkillConfig();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Returns the live dictionary, not a copy, so a caller's changes alter the table every other
    /// reader sees. It is null before the first LoadConfig.
    /// </summary>
    public Dictionary<int,RogueSkillDataStruct> configDic
    {
        get{
            return _configDic;
        }
    }

    public RogueSkillDataStruct GetItem(int id)
    {
        if(_configDic.ContainsKey(id))
        {
            return _configDic[id];
        }
        return null;
    }

    /// <summary>
    /// Empties the table but keeps the object, so GetItem returns null until the next load. Calling
    /// it before LoadConfig has created the map throws.
    /// </summary>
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
        Debug.Log("加载RogueSkillConfig");

        if (_configDic == null)
        {
            _configDic = new Dictionary<int, RogueSkillDataStruct>();
        }
        
        CSVLoad.Instance.LoadFile("rogueconfig",(configArr)=>{

            if (!string.IsNullOrEmpty(configArr))
            {
                _configDic.Clear();
                List<RogueSkillDataStruct> arr = JsonMapper.ToObject<List<RogueSkillDataStruct>>(configArr);
                for (int i = 0; i < arr.Count; i++)
                {
                    var item = arr[i];
                    // Rows with id 0 or below are dropped; a repeated id makes Add throw.
                    if(item.id > 0)
                    {
                        // The copies are made on every load, so each reload resets tempName and
                        // tempDesc to the values in the file.
                        item.tempName = item.name;
                        item.tempDesc = item.desc;
                        _configDic.Add(item.id,item);
                    }
                }
            
                Debug.Log("RogueSkillConfig加载完成");
            }

            loadaction?.Invoke();
            

        });
    }

}
