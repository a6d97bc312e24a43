/*
 * Defines reward-output rows, each listing possible outputs with their chances, and a singleton
 * table loaded from the JSON text for "storeoutputconfig". GetAwardItems turns a list of output
 * ids into AwardItem results. For each id, GetRange draws one output by weight and a random amount
 * is drawn from its range. ItemConfig then decides whether the item is swapped for a random
 * equipment, ship or soldier id from EquipConfig, FlyShipConfig or SoldierConfig, so those tables
 * must already be loaded.
 */
using System;
using LitJson;
using UnityEngine;
using System.Collections.Generic;

public class StoreOutputInfo {

    public int id;  // ID
    /// <summary>
    /// For each entry, x is the item id and y and z bound the amount drawn in GetAwardItems.
    /// out_rate holds the chance for the entry at the same index.
    /// </summary>
    public List<Vector3Int> out_content;  // 产出内容arr
    public List<float> out_rate;  // 产出概率arr
    public string name; // 名称
    public string desc; // 描述

}

public class StoreOutputConfig:IConfigLoad {

    private static StoreOutputConfig _instance;

    public static StoreOutputConfig Instance{
        get{
            if(_instance == null)
            {
                _instance = new StoreOutputConfig();
            }
            return _instance;
        }
    }


    private Dictionary<int,StoreOutputInfo> _configDic;

    public void Init()
    {
        GameManager.Instance.AddConfig(this);
    }

    public void LoadConfig(Action loadaction)
    {
        Debug.Log("加载 storeoutputconfig");

        if (_configDic == null)
        {
            _configDic = new Dictionary<int, StoreOutputInfo>();
        }
        
        CSVLoad.Instance.LoadFile("storeoutputconfig",(configArr)=>{

            if (!string.IsNullOrEmpty(configArr))
            {
                _configDic.Clear();
                List<StoreOutputInfo> arr = JsonMapper.ToObject<List<StoreOutputInfo>>(configArr);
                    for (int i = 0; i < arr.Count; i++)
                    {
                        var item = arr[i];
                        // Only id 0 is skipped; a repeated id makes Add throw.
                        if(item.id != 0)
                        {
                            _configDic.Add(item.id,item);
                        }
                    }
            
                    Debug.Log("storeconfig 加载完成");
            }

            loadaction?.Invoke();
            

        });
    }

    public StoreOutputInfo GetInfo(int id)
    {
        if(_configDic.ContainsKey(id))
        {
            return _configDic[id];
        }
        return null;
    }

    /// <summary>
    /// Output ids with no row are skipped, and every other id yields exactly one AwardItem, so the
    /// result can be shorter than ids.
    /// </summary>
    public List<AwardItem> GetAwardItems(List<int> ids)
    {
        List<AwardItem> arr = new List<AwardItem>();
        for(int i = 0;i < ids.Count;i++)
        {
            int id = ids[i];
            Debug.Log("获取"+id);
            StoreOutputInfo info = GetInfo(id);
            if(info != null)
            {
                List<Vector3Int> out_content = info.out_content;
                List<float> out_rate = info.out_rate;
                // out_content needs an entry at every index GetRange can return, so it must have
                // at least as many entries as out_rate.
                int range = GetRange(out_rate);
                Vector3Int data = out_content[range];
                AwardItem item = new AwardItem();
                
                item.itemId = data.x;
                // Unity's integer Random.Range excludes its upper bound: y = 5 and z = 10 give 5
                // to 9, and y = z gives y.
                item.itemNum = UnityEngine.Random.Range(data.y,data.z);

                // The drawn item id must exist in ItemConfig, because sinfo is used without a null
                // check.
                ItemInfo sinfo = ItemConfig.Instance.GetInfo(item.itemId);

                if(sinfo._type == ItemType.equip)
                {
                    item.type = 2;
                    item.itemQuility = sinfo.contentnum;
                    // For equipment, quality does not limit the choice: any equipment id may be
                    // picked, while itemQuility still records contentnum.
                    List<int> arrs = EquipConfig.Instance.GetEquipArray();
                    var ran = UnityEngine.Random.Range(0,arrs.Count);
                    item.itemId = arrs[ran];
                }else if(sinfo._type == ItemType.ship)
                {
                    item.type = 3;
                    item.itemQuility = sinfo.contentnum;
                    // Needs at least one ship of quality contentnum, since indexing an empty list
                    // throws.
                    List<int> arrs = FlyShipConfig.Instance.GetArryQuility(sinfo.contentnum);
                    var ran = UnityEngine.Random.Range(0,arrs.Count);
                    item.itemId = arrs[ran];

                }else if(sinfo._type == ItemType.soldier)
                {
                    item.type = 4;
                    item.itemQuility = sinfo.contentnum;
                    // Needs at least one soldier of quality contentnum for the same reason.
                    List<int> arrs = SoldierConfig.Instance.GetAllHerosByQuility(sinfo.contentnum);
                    var ran = UnityEngine.Random.Range(0,arrs.Count);
                    item.itemId = arrs[ran];
                }

             
                // Items of any other ItemType keep the id from out_content and get no type or
                // quality set here.
                arr.Add(item);
            }
        }


        return arr;
    }

    /// <summary>
    /// Weighted pick that adds up the rates in order until the running sum reaches the roll. With
    /// rates 0.2, 0.5 and 0.3 and a roll of 0.6, the sums are 0.2 and then 0.7, so index 1 is
    /// returned. If the rates add up to less than the roll, or the list is empty, index 0 is
    /// returned.
    /// </summary>
    private int GetRange(List<float> rates)
    {
        float rate = UnityEngine.Random.Range(0f,1f);
        float temp = 0;
        for(int i = 0;i < rates.Count;i++)
        {
            temp += rates[i];
            if(rate <= temp)
            {
                return i;
            }
        }

        return 0;
    }
    
}
