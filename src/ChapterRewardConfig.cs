/*
 * Loads chapter reward rows from the "chapterrewardconfig" JSON array and keeps them in two forms.
 * _configDic groups rows by id in file order, and _arr keeps the whole array in file order. The
 * lookups match a row by id plus its level field and return either the row or a position, where
 * the position is within the id's group or within the full array. LoadConfig must have loaded
 * non-empty text first, or both stores are missing.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class ChapterRewardInfo
{
    public int id;
    public int level;
    public List<Vector3Int> rewarddic;
}
public class ChapterRewardConfig : IConfigLoad
{
    private static ChapterRewardConfig _instance;
    public static ChapterRewardConfig Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new ChapterRewardConfig();
            }
            return _instance;
        }
    }

    private Dictionary<int, List<ChapterRewardInfo>> _configDic;
    /// <summary>
    /// Holds the full array in file order, which is what gives GetRewardIndexInAll its positions.
    /// </summary>
    private List<ChapterRewardInfo> _arr;
    public void Init()
    {
        GameManager.Instance.AddConfig(this);
    }

    public void LoadConfig(Action loadaction)
    {
        Debug.Log("加载 ChapterRewardConfig");
        if (_configDic == null)
        {
            _configDic = new Dictionary<int, List<ChapterRewardInfo>>();
        }

        CSVLoad.Instance.LoadFile("chapterrewardconfig", (configArr) =>
        {
            if (!string.IsNullOrEmpty(configArr))
            {
                _configDic.Clear();
                var dt = JsonMapper.ToObject<List<ChapterRewardInfo>>(configArr);
                _arr = dt;
                for (int i = 0; i < dt.Count; i++)
                {
                    var ig = dt[i];
                    if (_configDic.ContainsKey(ig.id))
                    {
                        _configDic[ig.id].Add(ig);
                    }
                    else
                    {
                        List<ChapterRewardInfo> arr = new List<ChapterRewardInfo>();
                        arr.Add(ig);
                        _configDic.Add(ig.id, arr);
                    }
                }
                Debug.Log("ChapterRewardConfig 加载完成");
            }
            loadaction?.Invoke();
        });
    }

    public List<ChapterRewardInfo> GetCurChapterReward(int id)
    {
        if (_configDic.ContainsKey(id))
        {
            return _configDic[id];
        }
        return new List<ChapterRewardInfo>();
    }

    /// <summary>
    /// Returns the first row in the id's group whose level equals index, or null when none matches.
    /// </summary>
    public ChapterRewardInfo GetRewardInfo(int id, int index)
    {
        var arr = GetCurChapterReward(id);
        for (int i = 0; i < arr.Count; i++) 
        {
            if (index == arr[i].level)
            {
                return arr[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Scans from the end, so it returns the last matching position in the whole array, or -1 for
    /// no match. With rows (5,1), (5,3), (6,1), GetRewardIndexInAll(6, 1) is 2.
    /// </summary>
    public int GetRewardIndexInAll(int id, int index) 
    {
        for (int i = _arr.Count - 1; i >= 0; i--) 
        {
            if (_arr[i].id == id && _arr[i].level == index) 
            {
                return i;
            }
        }
        return -1;
    }
    /// <summary>
    /// Gives the position within the id's group. With rows (5,1) and (5,3), GetRewardIndex(5, 3) is
    /// 1. A miss returns 0, the same as a match on the first row.
    /// </summary>
    public int GetRewardIndex(int id, int index)
    {
        var arr = GetCurChapterReward(id);
        for (int i = 0; i < arr.Count; i++)
        {
            if (index == arr[i].level)
            {
                return i;
            }
        }
        return 0;
    }

    /// <summary>
    /// Lists the level of each row in group order, for example [1, 3] for the rows above.
    /// </summary>
    public List<int> GetRewardIndexs(int id) 
    {
        List<int> lis = new List<int>();
        var arr = GetCurChapterReward(id);
        for (int i = 0; i < arr.Count; i++)
        {
            lis.Add(arr[i].level);
        }
        return lis;
    }
}
