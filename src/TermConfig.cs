using System;
using LitJson;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Extra property of equipment and ships. TermManager picks the handler by type and child_type and
/// runs it when takeTime comes; extraData holds the handler's numbers.
/// </summary>
public class TermInfo {
    public int id;  // 词条ID
    public int type;    // 词条类型
    public int child_type;  // 词条子类型
    public int takeTime;    // 生效时机
    public List<int> extraData; // 参数
    public string desc; // 描述文本ID

    /// <summary>
    /// The desc text with extraData filled into its placeholders.
    /// </summary>
    public string GetDesc()
    {
        object[] args = extraData == null ? new object[0] : extraData.ConvertAll(v => (object)v).ToArray();
        return TextConfig.Instance.GetText(desc, args);
    }
}

/// <summary>
/// Term table keyed by id, loaded from "termconfig".
/// </summary>
public class TermConfig:IConfigLoad {

    private static TermConfig _instance;

    public static TermConfig Instance{
        get{
            if(_instance == null)
            {
                _instance = new TermConfig();
            }
            return _instance;
        }
    }

    private Dictionary<int,TermInfo> _configDic = new Dictionary<int, TermInfo>();

    public void Init()
    {
        GameManager.Instance.AddConfig(this);
    }

    public void LoadConfig(Action loadaction)
    {
        Debug.Log("加载 TermConfig");

        CSVLoad.Instance.LoadFile("termconfig",(configArr)=>{

            // Empty data keeps previous entries; loadaction always fires.
            if (!string.IsNullOrEmpty(configArr))
            {
                _configDic.Clear();
                List<TermInfo> arr = JsonMapper.ToObject<List<TermInfo>>(configArr);
                    for (int i = 0; i < arr.Count; i++)
                    {
                        var item = arr[i];
                        // A duplicate id throws from Add.
                        if(item.id != 0)
                        {
                            _configDic.Add(item.id,item);
                        }
                    }

                    Debug.Log("termconfig 加载完成");
            }

            loadaction?.Invoke();

        });
    }

    /// <summary>
    /// Returns null for an unknown id.
    /// </summary>
    public TermInfo GetItem(int id)
    {
        _configDic.TryGetValue(id, out TermInfo info);
        return info;
    }

}
