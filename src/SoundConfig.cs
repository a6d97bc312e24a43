/*
 * Maps sound id to a name string, built from the JSON text for "soundconfig". Rows are parsed as
 * SoundInfo, but only the name is kept. The table therefore holds plain strings, and GetText
 * returns one of them or an empty string.
 */
using System;
using LitJson;
using UnityEngine;
using System.Collections.Generic;

public class SoundInfo {
    public int id;  // 文本ID
    public string name; // 文本
}

public class SoundConfig:IConfigLoad {

    private static SoundConfig _instance;

    public static SoundConfig Instance{
        get{
            if(_instance == null)
            {
                _instance = new SoundConfig();
            }
            return _instance;
        }
    }


    private Dictionary<int,string> _configDic;

    public void Init()
    {
        GameManager.Instance.AddConfig(this);
    }

    public void LoadConfig(Action loadaction)
    {
        Debug.Log("加载 SoundConfig");

        if (_configDic == null)
        {
            _configDic = new Dictionary<int, string>();
        }
        
        CSVLoad.Instance.LoadFile("soundconfig",(configArr)=>{

            if (!string.IsNullOrEmpty(configArr))
            {
                // A reload replaces every entry; null or empty text keeps the previous names.
                _configDic.Clear();
                List<SoundInfo> arr = JsonMapper.ToObject<List<SoundInfo>>(configArr);
                    for (int i = 0; i < arr.Count; i++)
                    {
                        var item = arr[i];
                        // Only id 0 is skipped; a repeated id makes Add throw before loadaction
                        // runs.
                        if(item.id != 0)
                        {
                            _configDic.Add(item.id,item.name);
                        }
                    }
            
                    Debug.Log("soundconfig 加载完成");
            }

            loadaction?.Invoke();
            
        });
    }

    /// <summary>
    /// Returns "" rather than null for an unknown id, so callers can test the result with
    /// string.IsNullOrEmpty.
    /// </summary>
    public string GetText(int id)
    {
        if(_configDic.ContainsKey(id))
        {
            return _configDic[id];
        }
        return "";
    }

}
