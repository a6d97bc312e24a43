/*
 * Defines the talent row type and a singleton table that maps talent id to TalentInfo, rebuilt
 * from the JSON text for "talentconfig". After loading, callers can look talents up by id or list
 * the ids unlocked at an exact level, optionally for one talent type. They can also read the
 * highest level any talent needs. Every method needs LoadConfig to have created the dictionary
 * first.
 */
using System;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class TalentInfo {

    public int id;  // ID
    public string name; // 天赋名称
    public string icon; // 天赋图标
    public int talenttype;  // 天赋类型 1 飞船 2功能 3 贸易
    public int needlv;  // 天赋等级限制
    public int moneytype;   // 升级消费类型 1 钻石 2 金币 3飞船炼魂石 4人员炼魂石
    public int needmoney;   // 天赋升级需要的道具消耗  
    public int nextid;  // 下一个天赋id
    public int beforeid; // 上一个天赋id
    public string des;  // 天赋描述
    public int value;   // 道具增加值
    public int gain_type; // 道具增益类型  1 属性 2 功能
    
}

public class TalentConfig:IConfigLoad {

    private static TalentConfig _instance;

    public static TalentConfig Instance{
        get{
            if(_instance == null)
            {
                _instance = new TalentConfig();
            }
            return _instance;
        }
    }

    private Dictionary<int,TalentInfo> _configDic;
    public void Init()
    {
        GameManager.Instance.AddConfig(this);
    }
    public void LoadConfig(Action loadaction)
    {
        Debug.Log("加载 TalentConfig");

        if (_configDic == null)
        {
            _configDic = new Dictionary<int, TalentInfo>();
        }
        
        CSVLoad.Instance.LoadFile("talentconfig",(configArr)=>{

            if (!string.IsNullOrEmpty(configArr))
            {
                // A reload replaces all talents; null or empty text keeps the previous table.
                _configDic.Clear();
                List<TalentInfo> arr = JsonMapper.ToObject<List<TalentInfo>>(configArr);
                    for (int i = 0; i < arr.Count; i++)
                    {
                        var item = arr[i];
                        // Only id 0 is skipped; a repeated id throws from Add and skips
                        // loadaction.
                        if(item.id != 0)
                        {
                            _configDic.Add(item.id,item);
                        }
                    }
            
                    Debug.Log("talentconfig 加载完成");
            }

            loadaction?.Invoke();
            

        });
    }


    /// <summary>
    /// Returns null for an unknown id.
    /// </summary>
    public TalentInfo GetTalentInfo(int id)
    {
        if(_configDic.ContainsKey(id))
        {
            return _configDic[id];
        }
        return null;
    }

    /// <summary>
    /// Exact match on needlv, not "at or below": a talent with needlv 3 is not returned for lv 5.
    /// </summary>
    public List<int> GetTalentListInLv(int lv)
    {
        List<int> arr = new List<int>();
        foreach(var item in _configDic)
        {
            if(lv == item.Value.needlv)
            {
                arr.Add(item.Key);
            }
        }
        return arr;
    }

    /// <summary>
    /// Same as the overload above, but talenttype must also equal _type.
    /// </summary>
    public List<int> GetTalentListInLv(int lv,int _type)
    {
        List<int> arr = new List<int>();
        foreach(var item in _configDic)
        {
            if(lv == item.Value.needlv && _type == item.Value.talenttype)
            {
                arr.Add(item.Key);
            }
        }
        return arr;
    }

    /// <summary>
    /// Returns the largest needlv over all rows. Because it starts from 0, an empty table, or one
    /// where every needlv is 0 or less, gives 0. For example, needlv values 1, 4 and 2 give 4.
    /// </summary>
    public int GetMaxLv()
    {
        int lv = 0;
        foreach(var item in _configDic)
        {
            if(lv < item.Value.needlv)
            {
                lv = item.Value.needlv;
            }
        }
        return lv;
    }

    
}
