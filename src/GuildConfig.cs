/*
 * Maps guild id to GuildInfo, loaded with LitJson from the JSON text for "guildconfig", and
 * answers which enabled guild should fire for a given trigger type. GetGuildInType checks the
 * table against PlayerManager's record of guilds the player already has. It returns the first
 * entry that is enabled, matches the type and is not yet owned.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class GuildInfo
{
    public int id;  // 公会ID
    public bool isstart;    // 是否开启
    public int condition;   // 公会触发方式
    public int showtype;    // 弹出哪种公会弹窗
    public string des;  // 公会描述
    public int nextid;
}
public class GuildConfig:IConfigLoad
{
    //单例
    private static GuildConfig inst;

    public static GuildConfig Instance
    {
        get
        {
            if (inst == null)
            {
                inst = new GuildConfig();
            }
            return inst;
        }
    }

    private Dictionary<int, GuildInfo> ConfigDic;

    public void Init()
    {
        GameManager.Instance.AddConfig(this);
    }

    public void LoadConfig(Action loadaction)
    {
        Debug.Log("GuildConfig 开始加载");

        if (ConfigDic == null)
        {
            ConfigDic = new Dictionary<int, GuildInfo>();
        }
        
        CSVLoad.Instance.LoadFile("guildconfig",(configArray)=>{

            if (!string.IsNullOrEmpty(configArray))
            {
                ConfigDic.Clear();
                List<GuildInfo> temArr = JsonMapper.ToObject<List<GuildInfo>>(configArray);
                for (int i = 0; i < temArr.Count; i++)
                {
                      var item = temArr[i];
                      // Only id 0 is skipped, so negative ids are stored; a repeated id makes Add
                      // throw.
                      if (item.id != 0)
                      {
                          ConfigDic.Add(item.id, item);
                      }
                }

                Debug.Log("GuildConfig 加载完成:"+ConfigDic.Count);
             
            }

            loadaction?.Invoke();

        });
    }

    /// <summary>
    /// Returns null for an unknown id; the map must have been created by LoadConfig.
    /// </summary>
    public GuildInfo GetInfo(int id)
    {
        if (ConfigDic.ContainsKey(id))
        {
            return ConfigDic[id];
        }
        
        return null;
    }

    /// <summary>
    /// Scans in dictionary enumeration order, which is not sorted, and returns the first key that
    /// meets all three tests: isstart is true, condition equals type, and PlayerManager.isHaveGuild
    /// reports false. A result of 0 means no entry qualifies, and it cannot clash with a real entry
    /// because rows with id 0 are never stored.
    /// </summary>
    public int GetGuildInType(int type)
    {
        foreach(var item in ConfigDic)
        {
            if(item.Value.isstart && type == item.Value.condition && !PlayerManager.Instance.isHaveGuild(item.Key))
            {
                return item.Key;
            }
        }
        return 0;
    }


}
