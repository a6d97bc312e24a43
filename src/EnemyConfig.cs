/*
 * Keeps EnemyDataStruct entries keyed by id, loaded from the "enemyconfig" JSON array through
 * CSVLoad.LoadFile. LoadConfig creates the dictionary, so it must run before GetItem, clear or
 * GetScriptName. Rows with id zero or below are dropped, and a repeated positive id makes
 * Dictionary.Add throw. Empty text keeps the old data, and the callback runs either way.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class EnemyConfig : IConfigLoad
{
    private static EnemyConfig _instance;
    public static EnemyConfig Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new EnemyConfig();
            }
            return _instance;
        }
    }

    private Dictionary<int, EnemyDataStruct> _configDic;

    public void Init()
    {
        GameManager.Instance.AddConfig(this);
    }

    public EnemyDataStruct GetItem(int id)
    {
        if (_configDic.ContainsKey(id))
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
        Debug.Log("加载EnemyConfig");
        if (_configDic == null)
        {
            _configDic = new Dictionary<int, EnemyDataStruct>();
        }

        CSVLoad.Instance.LoadFile("enemyconfig", (configArr) =>
        {
            if (!string.IsNullOrEmpty(configArr))
            {
                _configDic.Clear();
                var dt = JsonMapper.ToObject<List<EnemyDataStruct>>(configArr);
                for (int i = 0; i < dt.Count; i++)
                {
                    var ig = dt[i];
                    if (ig.id > 0)
                    {
                        _configDic.Add(ig.id, ig);
                    }
                }
                Debug.Log("EnemyConfig加载完成");
            }
            loadaction?.Invoke();
        });
    }

    /// <summary>
    /// Scans all values for one whose id equals type. Keys equal ids, so this returns the same
    /// entry's script_name as a GetItem lookup would, or null.
    /// </summary>
    public string GetScriptName(int type) 
    {
        foreach (var item in _configDic) 
        {
            if (item.Value.id == type) 
            {
                return item.Value.script_name;
            }
        }
        return null;
    }
}
