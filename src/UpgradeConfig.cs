using System;
using LitJson;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Growth curve row: value[level - 1] is the curve's value at that level.
/// </summary>
public class UpgradeInfo {
    public int id;  // 成长ID
    public List<int> value; // 各等级数值
}

/// <summary>
/// Growth curves (attack, life, exp, costs ...) keyed by id, loaded from "upgradeconfig".
/// </summary>
public class UpgradeConfig:IConfigLoad {

    private static UpgradeConfig _instance;

    public static UpgradeConfig Instance{
        get{
            if(_instance == null)
            {
                _instance = new UpgradeConfig();
            }
            return _instance;
        }
    }

    private Dictionary<int,List<int>> _configDic = new Dictionary<int, List<int>>();

    public void Init()
    {
        GameManager.Instance.AddConfig(this);
    }

    public void LoadConfig(Action loadaction)
    {
        Debug.Log("加载 UpgradeConfig");

        CSVLoad.Instance.LoadFile("upgradeconfig",(configArr)=>{

            // Empty data keeps previous entries; loadaction always fires.
            if (!string.IsNullOrEmpty(configArr))
            {
                _configDic.Clear();
                List<UpgradeInfo> arr = JsonMapper.ToObject<List<UpgradeInfo>>(configArr);
                    for (int i = 0; i < arr.Count; i++)
                    {
                        var item = arr[i];
                        // Rows without values are skipped; a duplicate id throws from Add.
                        if(item.id != 0 && item.value != null && item.value.Count > 0)
                        {
                            _configDic.Add(item.id,item.value);
                        }
                    }

                    Debug.Log("upgradeconfig 加载完成");
            }

            loadaction?.Invoke();

        });
    }

    /// <summary>
    /// Value of curve id at level (from 1). Levels past the end of the curve keep its last value;
    /// an unknown curve gives 0.
    /// </summary>
    public int GetLevelValue(int id, int level)
    {
        if(!_configDic.TryGetValue(id, out List<int> values))
        {
            return 0;
        }
        return values[Mathf.Clamp(level, 1, values.Count) - 1];
    }

}
