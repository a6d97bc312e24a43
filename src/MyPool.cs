/*
 * Keeps inactive GameObjects per string key for reuse. getItem takes the first stored object or
 * creates a new one. recover deactivates an object, parks it under a shared TempLayer object and
 * stores it, but destroys it once the key already holds maxNum. Objects that are handed out are
 * not tracked.
 */
using System.Collections.Generic;
using UnityEngine;

public class MYPool
{
    private static MYPool _instance;
    /// <summary>
    /// Each list holds inactive objects ready for reuse, and the oldest one is handed out first.
    /// </summary>
    private Dictionary<string, List<GameObject>> pool;
    private GameObject tempLayer;
    /// <summary>
    /// Per-key cap on stored objects, checked by recover.
    /// </summary>
    public int maxNum = 10;

    public static MYPool Instance
    {
        get
        {
            //判断实例是否存在
            if (_instance == null)
            {
                _instance = new MYPool();
            }
            return _instance;
        }
    }

    private MYPool()
    {
        pool = new Dictionary<string, List<GameObject>>();
        // Finds or creates a scene object named TempLayer, so the first Instance access must
        // happen on Unity's main thread.
        tempLayer = GameObject.Find("TempLayer");
        if (tempLayer == null)
        {
            tempLayer = new GameObject("TempLayer");
        }
        maxNum = 10;
    }

    /// <summary>
    /// 获取物体
    /// </summary>
    /// <param name="key">对象池key</param>
    /// <param name="prefab">生成物体预制体</param>
    /// <param name="parent">生成物体父元素</param>
    /// <param name="newGameObject">是否传空物体</param>
    /// <returns></returns>
    public GameObject getItem(string key, GameObject prefab, Transform parent = null, bool newGameObject = false)
    {
        GameObject go = null;
        // Without a prefab, only newGameObject=true can supply an object.
        if (prefab == null && !newGameObject)
        {
            Debug.LogWarning("不存在" + key + "预制体");
            return null;
        }
        if (pool.ContainsKey(key))
        {
            pool.TryGetValue(key, out List<GameObject> goList);
            if (goList.Count > 0)
            {
                go = goList[0];
                goList.RemoveAt(0);
            }
            else
            {
                if (newGameObject)
                    go = new GameObject();
            }
        }
        else
        {
            // An unknown key is registered with an empty list for later recover calls.
            if (newGameObject)
                go = new GameObject();
            List<GameObject> goList = new List<GameObject>();
            pool.Add(key, goList);
        }

        // Falls back to instantiating the prefab; with newGameObject true an empty GameObject is
        // made even when a prefab is given.
        if (go == null)
        {
            go = GameObject.Instantiate(prefab);
        }
        // A null parent puts the object at the scene root.
        go.transform.SetParent(parent);
        go.SetActive(true);
        return go;
    }

    /// <summary>
    /// 回收物体// key为null 直接销毁
    /// </summary>
    /// <param name="key"></param>
    /// <param name="obj"></param>
    public void recover(string key, GameObject obj)
    {
        if (obj == null)
            return;
        // A null or empty key destroys the object instead of pooling it.
        if (string.IsNullOrEmpty(key))
        {
            GameObject.Destroy(obj);
            obj = null;
            return;
        }
        obj.transform.position = new Vector3(0, 0, 0);
        obj.transform.SetParent(tempLayer.transform);
        obj.SetActive(false);
        if (pool.ContainsKey(key))
        {
            pool.TryGetValue(key, out List<GameObject> goList);
            // Once a key holds maxNum objects, each further object is destroyed.
            if (goList.Count < maxNum)
            {
                goList.Add(obj);
            }
            else
            {
                GameObject.Destroy(obj);
                obj = null;
            }
            return;
        }
        List<GameObject> templist = new List<GameObject>();
        templist.Add(obj);
        pool.Add(key, templist);
    }


    /// <summary>
    /// 清除所有的对象池子 
    /// </summary>
    public void clearAll()
    {
        // Only stored objects are destroyed; objects in use elsewhere are left alone.
        foreach (var item in pool)
        {
            foreach (var go in item.Value)
            {
                if (go != null)
                    GameObject.Destroy(go);
            }
            item.Value.Clear();
        }
        pool.Clear();
    }
}
