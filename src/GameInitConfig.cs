/*
 * Defines the row type for game-wide starting and tuning values, and a singleton table that maps
 * row id to GameInitInfo. LoadConfig parses the JSON text CSVLoad returns for "gameconfig" with
 * LitJson and rebuilds the table. GetValue then looks a row up by id. The map is null until
 * LoadConfig creates it, so GetValue must not be called before that.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// LitJson fills each public field from the JSON key with the same name; the formula fields stay as
/// raw strings and are not evaluated in this file.
/// </summary>
public class GameInitInfo
{
    public int id;      // ID
    public int max_health;  // 最大体力
    public int hanging_interval;    // 挂机间隔
    public int health_interval; // 体力恢复间隔时间
    public List<int> init_soldier_list;    // 初始战斗斗兽arr
    public List<Vector3Int> init_bag;   // 初始背包
    public string patrol_gold;   // 巡逻掉落金币公式
    public string patrol_exp;    // 巡逻掉落经验公式
    public string gold_formula;  // 每日金币公式
    public string exp_formula;   // 每日经验公式
    public string scroll_formula;    // 每日卷轴公式
    public string equip_formula; // 每日装备公式
    public string white_formula; // 白炼魂石掉落概率公式
    public string green_formula; // 绿炼魂石掉落概率公式
    public string blue_formula;  // 蓝炼魂石掉落概率公式
    public int patrol_to_kill;    // 巡逻多少次必定击杀BOSS
    public int init_flyship;    // 初始飞船ID
    public Vector3Int dimond_buy_health;    // 花钻石买血
    public Vector3Int ad_buy_health;    // 花广告买血
    public int doubleget_patrol;    // 巡逻点击收益加速按钮收益翻倍
    public int fast_patrol;    // 巡逻点击手动加速时长 (分钟)
    public int ad_buy_gold;    // 花广告买金币
    public int ad_buy_treasure; // 花广告买宝箱
    public int ad_buy_ship;    // 花广告买飞船
    public int ad_buy_diamond;  // 花广告买钻石
    public int reborn_count;    // 复活次数
    public int gift_bag;        // 新手礼包id
    public int free_buy_skill; //  免费技能点购买次数
    public int ad_buy_skill;    // 花广告购买技能点次数
}

public class GameInitConfig:IConfigLoad
{
    private static GameInitConfig _instance;

    public static GameInitConfig Instance{
        get{
            if(_instance == null)
            {
                _instance = new GameInitConfig();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Created lazily inside LoadConfig rather than at declaration.
    /// </summary>
    private Dictionary<int,GameInitInfo> _configDic;

    public void Init()
    {
        GameManager.Instance.AddConfig(this);
    }

    public void LoadConfig(Action loadaction)
    {
        Debug.Log("加载 GameInitConfig");

        if (_configDic == null)
        {
            _configDic = new Dictionary<int, GameInitInfo>();
        }
        
        CSVLoad.Instance.LoadFile("gameconfig",(configArr)=>{

            if (!string.IsNullOrEmpty(configArr))
            {
                // A reload replaces the whole table; null or empty text keeps the previous rows.
                _configDic.Clear();
                List<GameInitInfo> arr = JsonMapper.ToObject<List<GameInitInfo>>(configArr);
                for (int i = 0; i < arr.Count; i++)
                {
                    var item = arr[i];
                    // Only id 0 is skipped, so negative ids are kept, unlike the tables that
                    // require an id above 0. A repeated id makes Add throw and stops the loop
                    // before loadaction is called.
                    if(item.id != 0)
                    {
                        _configDic.Add(item.id,item);
                    }
                }
            
                Debug.Log("GameInitConfig 加载完成");
            }

            // Called whether or not text arrived.
            loadaction?.Invoke();
            

        });
    }

    /// <summary>
    /// Returns null for an unknown id rather than throwing.
    /// </summary>
    public GameInitInfo GetValue(int id)
    {
        if(_configDic.ContainsKey(id))
        {
            return _configDic[id];
        }
        return null;
    }

           
}
