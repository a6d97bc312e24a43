/*
 * Keeps buff definitions in a dictionary keyed by id. LoadConfig fetches the "buffconfig" JSON
 * array through CSVLoad.LoadFile and turns it into BuffInfo objects with LitJson. Init only
 * registers the singleton with GameManager. LoadConfig must have run before GetItem or clear,
 * because it is what creates the dictionary. A reload replaces the contents only when the fetched
 * text is non-empty, and the completion callback runs in both cases.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

[Serializable]
public class BuffInfo
{
    public int id;
    public string name;
    public int type;
    public int interval_round;
    public int effect_type;
    public float effect_value;
    public int overlay;
    public string desc;

}

public class BuffConfig : IConfigLoad
{
    private static BuffConfig _instance;
    public static BuffConfig Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new BuffConfig();
            }
            return _instance;
        }
    }

    private Dictionary<int, BuffInfo> _configDic;

    public void Init()
    {
        GameManager.Instance.AddConfig(this);
    }

    public BuffInfo GetItem(int id)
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
        Debug.Log("加载buffconfig");
        if (_configDic == null)
        {
            _configDic = new Dictionary<int, BuffInfo>();
        }

        CSVLoad.Instance.LoadFile("buffconfig", (configArr) =>
        {
            if (!string.IsNullOrEmpty(configArr))
            {
                _configDic.Clear();
                var dt = JsonMapper.ToObject<List<BuffInfo>>(configArr);
                for (int i = 0; i < dt.Count; i++)
                {
                    var ig = dt[i];
                    // Rows whose id is zero or negative are dropped. A repeated positive id makes
                    // Dictionary.Add throw, which ends the loop before the log line and the
                    // callback run.
                    if (ig.id > 0)
                    {
                        _configDic.Add(ig.id, ig);
                    }
                }
                Debug.Log("buffconfig加载完成");
            }
            loadaction?.Invoke();
        });
    }
}
