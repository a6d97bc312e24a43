/*
 * Maps soldier id to SoldierDataStruct, loaded from the JSON text for "soldierconfig", and offers
 * several views of it. The views are all rows, all ids, the ids of one quality, a soldier's growth
 * skill ids and its script name. Every method reads _configDic, so LoadConfig must have created it
 * before any of them is called.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;

public class SoldierConfig:IConfigLoad {
    private static SoldierConfig _instance;
    private Dictionary<int, SoldierDataStruct> _configDic;

    //单例模式
    public static SoldierConfig Instance{
        get{
            if(_instance == null)
            {
                _instance = new SoldierConfig();
            }
            return _instance;
        }
    }

    public SoldierDataStruct GetItem(int id)
    {
        if(_configDic.ContainsKey(id)){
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
        Debug.Log("加载SoldierConfig");
        if (_configDic == null)
        {
            _configDic = new Dictionary<int, SoldierDataStruct>();
        }
                
        CSVLoad.Instance.LoadFile("soldierconfig",(configArr)=>{

            // Only null skips the reload here; an empty string still clears the table and is
            // passed to the parser.
            if (configArr != null){
                _configDic.Clear();
                List<SoldierDataStruct> arr = JsonMapper.ToObject<List<SoldierDataStruct>>(configArr);
                for (int i = 0; i < arr.Count; i++)
                {
                    var item = arr[i];
                    // Ids of 0 or below are dropped; a repeated id throws from Add.
                    if(item.id > 0)
                    {
                        _configDic.Add(item.id,item);
                    }
                }
            
                Debug.Log("SoldierConfig加载完成");
            }

            loadaction?.Invoke();
            
        });
    }

    /// <summary>
    /// Returns a new list holding the same row objects, so editing a row changes the table itself.
    /// </summary>
    public List<SoldierDataStruct> GetCardList()
    {
        List<SoldierDataStruct> arr = new List<SoldierDataStruct>();
        foreach (var item in _configDic)
        {
            arr.Add(item.Value);
        }
        return arr;
    }

    /// <summary>
    /// Returns the row's own growthSkillIdArr list, not a copy. An unknown cardid gives a fresh
    /// empty list.
    /// </summary>
    public List<int> GetSkillList(int cardid)
    {
        SoldierDataStruct data = GetItem(cardid);
        if(data != null)
        {
            return data.growthSkillIdArr;
        }

        return new List<int>();
    }

    /// <summary>
    /// Walks every row comparing id with type. Because keys equal ids, this finds the same row a
    /// direct lookup would; it returns null when none matches.
    /// </summary>
    public string GetScriptName(int type)
    {
        foreach(var item in _configDic)
        {
            if(item.Value.id == type)
            {
                return item.Value.script_name;
            }
        }
        
        return null;
    }

    public List<int> GetAllHeros()
    {
        List<int> arr = new List<int>();
        foreach(var item in _configDic)
        {
            arr.Add(item.Value.id);
        }
        return arr;
    }

    /// <summary>
    /// Exact match on quality. StoreOutputConfig uses this to draw a random soldier of a given
    /// quality.
    /// </summary>
    public List<int> GetAllHerosByQuility(int quility)
    {
        List<int> arr = new List<int>();
        foreach(var item in _configDic)
        {
            if(item.Value.quality == quility)
            {
                arr.Add(item.Value.id);
            }
        }
        return arr;
    }
}
