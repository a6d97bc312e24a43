/*
 * Keeps chapter definitions keyed by id, loaded from the "chapterconfig" JSON array through
 * CSVLoad.LoadFile. Init registers the singleton with GameManager, and LoadConfig creates the
 * dictionary, so it must run before any lookup. Rows with id 0 are skipped, while negative ids are
 * kept. A repeated id makes Dictionary.Add throw, which aborts the load before the callback runs.
 * GetValue returns null for unknown ids, and the two list methods copy out either the keys or the
 * ChapterInfo objects.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class ChapterInfo
{
    public int id;
    public int chapterid;
    public int health;
    public int waves;
    public string name;
    public int fightreward;
    public string icon;
    public int nextid;
    public int beforeid;
    public string des;
    public string map;
    public int charactorid;
    public string name_report;
}
public class ChapterConfig : IConfigLoad
{
    private static ChapterConfig _instance;
    public static ChapterConfig Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new ChapterConfig();
            }
            return _instance;
        }
    }

    private Dictionary<int, ChapterInfo> _configDic;

    public void Init()
    {
        GameManager.Instance.AddConfig(this);
    }

    public void LoadConfig(Action loadaction)
    {
        Debug.Log("加载 ChapterConfig");
        if (_configDic == null)
        {
            _configDic = new Dictionary<int, ChapterInfo>();
        }

        CSVLoad.Instance.LoadFile("chapterconfig", (configArr) =>
        {
            // Empty text, from a failed or missing load, leaves the previous entries in place.
            if (!string.IsNullOrEmpty(configArr))
            {
                _configDic.Clear();
                var dt = JsonMapper.ToObject<List<ChapterInfo>>(configArr);
                for (int i = 0; i < dt.Count; i++)
                {
                    var ig = dt[i];
                    if (ig.id != 0)
                    {
                        _configDic.Add(ig.id, ig);
                    }
                }
                Debug.Log("ChapterConfig 加载完成");
            }
            loadaction?.Invoke();
        });
    }

    public ChapterInfo GetValue(int id)
    {
        if (_configDic.ContainsKey(id))
        {
            return _configDic[id];
        }
        return null;
    }

    /// <summary>
    /// Builds a new list on each call, so callers may change it freely. The order follows
    /// dictionary enumeration and is not sorted by id.
    /// </summary>
    public List<int> GetChapterList() 
    {
        List<int> arr = new List<int>();
        foreach (var item in _configDic) 
        {
            arr.Add(item.Key);
        }
        return arr;
    }
    /// <summary>
    /// The list is new, but the ChapterInfo objects in it are the cached ones.
    /// </summary>
    public List<ChapterInfo> GetChapterAllList()
    {
        List<ChapterInfo> arr = new List<ChapterInfo>();
        foreach (var item in _configDic)
        {
            arr.Add(item.Value);
        }

        return arr;
    }

}
