/*
 * Defines the flying-ship row type and a singleton table that maps ship id to FlyShipInfo, filled
 * from the JSON text CSVLoad returns for "flyshipconfig". After LoadConfig, callers can look ships
 * up by id, list all ids, or list the ids of one quality. A quality of 1, 2 or 3 can also be
 * turned into a text, icon or frame string read from TextConfig. The map is created where it is
 * declared, so lookups before loading return null or empty lists rather than failing.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using LitJson;

/// <summary>
/// LitJson fills these public fields by matching JSON keys to field names, so a renamed field stops
/// receiving its column and keeps its default value.
/// </summary>
public class FlyShipInfo
{
    public int id;
    public string name;
    public string res;
    public List<int> skilllist;
    public int atk;
    public int hp;
    public int quality;
    public int maxlv;
    public int gold;
    public int dimond;


}

public class FlyShipConfig:IConfigLoad
{
    //单例
    private static FlyShipConfig inst;

    public static FlyShipConfig Instance
    {
        get
        {
            if (inst == null)
            {
                inst = new FlyShipConfig();
            }
            return inst;
        }
    }

    //配置字典
    private Dictionary<int, FlyShipInfo> ConfigDic = new Dictionary<int, FlyShipInfo>();


    //初始化
    public void Init()
    {
        GameManager.Instance.AddConfig(this);
    }

    //加载配置
    public void LoadConfig(Action loadaction)
    {
        Debug.Log("FlyShipConfig 开始加载");

        if (ConfigDic == null)
        {
            ConfigDic = new Dictionary<int, FlyShipInfo>();
        }

        CSVLoad.Instance.LoadFile("flyshipconfig",(configArray)=>{

            if (!string.IsNullOrEmpty(configArray))
            {
                // A reload replaces every entry; null or empty text leaves the previous ships in
                // place.
                ConfigDic.Clear();
                List<FlyShipInfo> temArr = JsonMapper.ToObject<List<FlyShipInfo>>(configArray);
                for (int i = 0; i < temArr.Count; i++)
                {
                    var item = temArr[i];
                    // Ids of 0 or below are skipped; a repeated id makes Add throw and ends the
                    // load before loadaction runs.
                    if(item.id > 0)
                    {
                        ConfigDic.Add(item.id, item);
                    }
                }

                Debug.Log("FlyShipConfig 加载完成:"+ConfigDic.Count);
                 
            }

            // Invoked whether or not text arrived.
            loadaction?.Invoke();

        });
    }

    /// <summary>
    /// Returns null for an unknown id instead of throwing.
    /// </summary>
    public FlyShipInfo GetInfo(int id)
    {
        if (ConfigDic.ContainsKey(id))
        {
            return ConfigDic[id];
        }
        return null;
    }

    public List<int> GetArray()
    {
        List<int> arr = new List<int>();
        foreach(var item in ConfigDic)
        {
            arr.Add(item.Key);
        }
        return arr;
    }

    /// <summary>
    /// Exact match on quality. For example, ships 1 and 5 with quality 2 and ship 7 with quality 3
    /// give [1, 5] for quality 2, in dictionary order. A quality no ship has gives an empty list.
    /// </summary>
    public List<int> GetArryQuility(int quility)
    {
        List<int> arr = new List<int>();
        foreach(var item in ConfigDic)
        {
            if(item.Value.quality == quility)
            {
                arr.Add(item.Key);
            }
        }
        return arr;
    }

    /// <summary>
    /// Qualities outside 1 to 3 fall through the switch and yield an empty string. The two methods
    /// below use the same mapping, each with its own TextConfig keys.
    /// </summary>
    public string GetQualityText(int quality)
    {
        string text = "";
        switch (quality)
        {
            case 1:
                text = TextConfig.Instance.GetText("text_1268");
                break;
            case 2:
                text = TextConfig.Instance.GetText("text_1269");
                break;
            case 3:
                text = TextConfig.Instance.GetText("text_1270");
                break;
        }
        return text;
    }

    /// <summary>
    /// Same 1 to 3 mapping as GetQualityText; any other quality returns an empty string.
    /// </summary>
    public string GetQualityIcon(int quality)
    {
        string icon = "";
        switch (quality)
        {
            case 1:
                icon = TextConfig.Instance.GetText("com_ggg-b");
                break;
            case 2:
                icon = TextConfig.Instance.GetText("com_bbb-a");
                break;
            case 3:
                icon = TextConfig.Instance.GetText("com-ppp-s");
                break;
        }
        return icon;
    }

    /// <summary>
    /// Same 1 to 3 mapping again, with different TextConfig keys; any other value returns an empty
    /// string.
    /// </summary>
    public string GetQualityKuang(int quality)
    {
        string icon = "";
        switch (quality)
        {
            case 1:
                icon = TextConfig.Instance.GetText("feichuan_gk");
                break;
            case 2:
                icon = TextConfig.Instance.GetText("feichuan_bk");
                break;
            case 3:
                icon = TextConfig.Instance.GetText("feichuan_pk");
                break;
        }
        return icon;
    }


}
