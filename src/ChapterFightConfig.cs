/*
 * Groups fight rows from the "chapterfightconfig" JSON array by id. Each id maps to a list that
 * keeps the file order of its rows. Unlike the single-row configs, no id is filtered out and
 * repeated ids are expected. LoadConfig must run before lookups, because it creates the
 * dictionary. Empty text keeps the previous groups and still calls the completion callback.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class ChapterFightInfo
{
    public int id;
    public int index;
    public int monsterid;  
    public int level;
    public List<Vector2> pos;
    public bool isBoss;
}
public class ChapterFightConfig : IConfigLoad
{
    private static ChapterFightConfig _instance;
    public static ChapterFightConfig Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new ChapterFightConfig();
            }
            return _instance;
        }
    }

    private Dictionary<int, List<ChapterFightInfo>> _configDic;

    public void Init()
    {
        GameManager.Instance.AddConfig(this);
    }

    public void LoadConfig(Action loadaction)
    {
        Debug.Log("加载 ChapterFightConfig");
        if (_configDic == null)
        {
            _configDic = new Dictionary<int, List<ChapterFightInfo>>();
        }

        CSVLoad.Instance.LoadFile("chapterfightconfig", (configArr) =>
        {
            if (!string.IsNullOrEmpty(configArr))
            {
                _configDic.Clear();
                var dt = JsonMapper.ToObject<List<ChapterFightInfo>>(configArr);
                for (int i = 0; i < dt.Count; i++)
                {
                    var ig = dt[i];
                    if (_configDic.ContainsKey(ig.id))
                    {
                        _configDic[ig.id].Add(ig);
                    }
                    else
                    {
                        List<ChapterFightInfo> arr = new List<ChapterFightInfo>();
                        arr.Add(ig);
                        _configDic.Add(ig.id, arr);
                    }
                }
                Debug.Log("ChapterFightConfig 加载完成");
            }
            loadaction?.Invoke();
        });
    }

    /// <summary>
    /// Returns the cached list itself, so changes made by a caller alter the loaded data. An
    /// unknown id gets a fresh empty list, never null.
    /// </summary>
    public List<ChapterFightInfo> GetCurChapterFightInfo(int id)
    {
        if (_configDic.ContainsKey(id))
        {
            return _configDic[id];
        }
        return new List<ChapterFightInfo>();
    }

}
