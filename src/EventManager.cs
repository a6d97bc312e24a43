/*
 * Keeps a list of handlers for each EventEnum value and, when that event is raised, calls them in
 * registration order with the event id and any arguments.
 */
using System;
using System.Collections.Generic;

//事件管理
public class EventManager
{
    private static EventManager instance;
    /// <summary>
    /// A list is created on the first AddAction for its id and is kept after its last handler is
    /// removed.
    /// </summary>
    private Dictionary<EventEnum, List<Action<EventEnum, object[]>>> ActionDic = new Dictionary<EventEnum, List<Action<EventEnum, object[]>>>();


    public static EventManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new EventManager();
            }
            return instance;
        }
    }
    public void AddAction(EventEnum id, Action<EventEnum, object[]> action)
    {
        // A delegate equal to one already registered (same method and target) is not added again,
        // so it runs once per raise.
        if (!ActionDic.ContainsKey(id))
        {
            List<Action<EventEnum, object[]>> templist = new List<Action<EventEnum, object[]>>();
            templist.Add(action);
            ActionDic.Add(id, templist);
        }
        else
        {
            List<Action<EventEnum, object[]>> templist = ActionDic[id];
            if (!templist.Contains(action))
            {
                templist.Add(action);
            }
            ActionDic[id] = templist;
        }
    }
    public void RemoveAction(EventEnum id, Action<EventEnum, object[]> action)
    {
        if (ActionDic.ContainsKey(id))
        {
            List<Action<EventEnum, object[]>> templist = ActionDic[id];
            if (templist.Contains(action))
                templist.Remove(action);
        }
    }
    public void CallAction(EventEnum id, params object[] value)
    {
        if (ActionDic.ContainsKey(id))
        {
            // Count is re-read on each pass, so handlers added during a raise are also called in
            // that raise.
            for (int i = 0; i < ActionDic[id].Count; i++)
            {
                ActionDic[id][i].Invoke(id, value);
            }
        }
    }
    public void Dispose()
    {
        // Drops every handler for every id.
        ActionDic.Clear();
    }
}
