using System;
using LitJson;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Text row: a key such as "text_1001" and its text in the language of the folder.
/// </summary>
public class TextInfo {
    public string id;   // 文本ID
    public string text; // 文本
}

/// <summary>
/// Localised texts keyed by string id, loaded from "textconfig". Texts may hold string.Format
/// placeholders for the arguments of GetText.
/// </summary>
public class TextConfig:IConfigLoad {

    private static TextConfig _instance;

    public static TextConfig Instance{
        get{
            if(_instance == null)
            {
                _instance = new TextConfig();
            }
            return _instance;
        }
    }

    // Created at once: UI texts are looked up before the tables are loaded.
    private Dictionary<string,string> _configDic = new Dictionary<string, string>();

    public void Init()
    {
        GameManager.Instance.AddConfig(this);
    }

    public void LoadConfig(Action loadaction)
    {
        Debug.Log("加载 TextConfig");

        CSVLoad.Instance.LoadFile("textconfig",(configArr)=>{

            // Empty data keeps previous entries; loadaction always fires.
            if (!string.IsNullOrEmpty(configArr))
            {
                _configDic.Clear();
                List<TextInfo> arr = JsonMapper.ToObject<List<TextInfo>>(configArr);
                    for (int i = 0; i < arr.Count; i++)
                    {
                        var item = arr[i];
                        // A duplicate id throws from Add.
                        if(!string.IsNullOrEmpty(item.id))
                        {
                            _configDic.Add(item.id,item.text);
                        }
                    }

                    Debug.Log("textconfig 加载完成");
            }

            loadaction?.Invoke();

        });
    }

    /// <summary>
    /// Returns an empty string for an unknown key; with args the text is filled by string.Format.
    /// </summary>
    public string GetText(string key, params object[] args)
    {
        if(key == null || !_configDic.TryGetValue(key, out string text))
        {
            return "";
        }
        return args != null && args.Length > 0 ? string.Format(text, args) : text;
    }

}
