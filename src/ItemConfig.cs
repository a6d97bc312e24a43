/*
 * Defines the item row type and a singleton table that maps item id to ItemInfo, rebuilt from the
 * JSON text for "itemconfig". Other tables read it through GetInfo, as StoreOutputConfig does to
 * learn an item's _type and contentnum. GetTypeIds lists every id of one ItemType. Dispose empties
 * the table, and lookups then return null until LoadConfig runs again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class ItemInfo {

    public int id;
    public string name;
    public string icon;
    public ItemType _type;
    public string desc;
    public int contentnum;
    public int num;
    public string remark;
    public List<int> useItemList;
    
}



public class ItemConfig:IConfigLoad
{
    //单例
    private static ItemConfig inst;

    public static ItemConfig Instance
    {
        get
        {
            if (inst == null)
            {
                inst = new ItemConfig();
            }
            return inst;
        }
    }

    private Dictionary<int, ItemInfo> ConfigDic;

    public void Init()
    {
        GameManager.Instance.AddConfig(this);
    }

    public void LoadConfig(Action loadaction)
    {
        Debug.Log("ItemConfig开始加载");

        if (ConfigDic == null)
        {
            ConfigDic = new Dictionary<int, ItemInfo>();
        }

        CSVLoad.Instance.LoadFile("itemconfig",(configArray)=>{

            if (!string.IsNullOrEmpty(configArray))
            {
                // A reload replaces every item; null or empty text keeps the previous table.
                ConfigDic.Clear();
                List<ItemInfo> temArr = JsonMapper.ToObject<List<ItemInfo>>(configArray);
                for (int i = 0; i < temArr.Count; i++)
                {
                    var item = temArr[i];
                    // Ids of 0 or below are dropped; a repeated id throws from Add and skips
                    // loadaction.
                    if(item.id > 0)
                    {
                        ConfigDic.Add(item.id, item);
                    }
                }
                Debug.Log("ItemConfig加载完成:"+ConfigDic.Count);

            }

            loadaction?.Invoke();

        });
    }

    public ItemInfo GetInfo(int id)
    {
        if (ConfigDic.ContainsKey(id))
        {
            return ConfigDic[id];
        }
        return null;
    }

    /// <summary>
    /// Clears the entries but keeps the dictionary object, so later calls return null or empty
    /// lists rather than throwing.
    /// </summary>
    public void Dispose()
    {
        ConfigDic.Clear();
    }

    /// <summary>
    /// Compares each row's _type with type; the ids come back in dictionary enumeration order.
    /// </summary>
    public List<int> GetTypeIds(ItemType type)
    {
        List<int> arr = new List<int>();
        foreach(var item in ConfigDic)
        {
            if (item.Value._type == type)
            {
                arr.Add(item.Key);
            }
        }
        return arr;
    }
}
