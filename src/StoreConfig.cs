/*
 * Defines the shop row type and a singleton table that maps shop entry id to StoreInfo, rebuilt
 * from the JSON text for "storeconfig". GetInfo reads one entry. GetTypeOfList gives the entries
 * of one purchase channel sorted by item amount, and GetProductList gathers the store product ids.
 * All of them need LoadConfig to have created the dictionary.
 */
using System;
using LitJson;
using UnityEngine;
using System.Collections.Generic;

public class StoreInfo {

    public int id;  // ID
    public string name; // 物品名称
    public StoreType stype; // 购买途径
    public int itemid; // 物品ID
    public GoodsType gtype;   // 物品类型
    public int itemnum;    // 物品数量
    public float money;  // 消费金额
    public CurrencyType currencyType; // 消费类型
    public string currencyName;    // 消费类型名字
    public int quality;   // 品质
    public string goodsid;  // 商品id 可以是iosID或android id
    public List<int> out_id;    // out config id
    public string shop_report;   // 商城埋点名称
    public string charge_report;    // 充值埋点名称
}

public class StoreConfig:IConfigLoad {

    private static StoreConfig _instance;

    public static StoreConfig Instance{
        get{
            if(_instance == null)
            {
                _instance = new StoreConfig();
            }
            return _instance;
        }
    }


    private Dictionary<int,StoreInfo> _configDic;

    public void Init()
    {
        GameManager.Instance.AddConfig(this);
    }

    public void LoadConfig(Action loadaction)
    {
        Debug.Log("加载 storeconfig");

        if (_configDic == null)
        {
            _configDic = new Dictionary<int, StoreInfo>();
        }
        
        CSVLoad.Instance.LoadFile("storeconfig",(configArr)=>{

            if (!string.IsNullOrEmpty(configArr))
            {
                // A reload replaces all entries; null or empty text keeps the previous shop table.
                _configDic.Clear();
                List<StoreInfo> arr = JsonMapper.ToObject<List<StoreInfo>>(configArr);
                    for (int i = 0; i < arr.Count; i++)
                    {
                        var item = arr[i];
                        // Only id 0 is skipped; duplicates throw from Add and skip loadaction.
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

    public StoreInfo GetInfo(int id)
    {
        if(_configDic.ContainsKey(id))
        {
            return _configDic[id];
        }
        return null;
    }

    /// <summary>
    /// Filters by stype, then sorts by itemnum in ascending order; for example, entries with
    /// itemnum 100, 10 and 50 come back as 10, 50, 100. List.Sort is not stable, so entries with
    /// equal itemnum may come back in any order.
    /// </summary>
    public List<StoreInfo> GetTypeOfList(StoreType stype)
    {
        List<StoreInfo> arr = new List<StoreInfo>();
        foreach(StoreInfo item in _configDic.Values)
        {
            if(item.stype == stype)
            {
                arr.Add(item);
            }
        }
 
        arr.Sort(delegate(StoreInfo a ,StoreInfo b){

            return a.itemnum.CompareTo(b.itemnum);

        });
        

        return arr;
    }


    /// <summary>
    /// Skips entries whose goodsid is null or empty and keeps duplicates, so two entries sharing a
    /// goodsid add it twice. The order follows dictionary enumeration.
    /// </summary>
    public List<string> GetProductList()
    {
        List<string> ids = new List<string>();
        foreach(StoreInfo item in _configDic.Values)
        {
            if(!String.IsNullOrEmpty(item.goodsid))
            {
                ids.Add(item.goodsid);
            }
        }

        return ids;
    }



}
