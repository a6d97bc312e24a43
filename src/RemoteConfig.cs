/*
 * Loads remote ad and skill-choice settings through the SDK and answers gameplay questions from
 * them. InitInfo clears the current settings and requests the config. In the callback it either
 * parses the config or falls back to built-in defaults, then reports every field as a user
 * property. Until that callback runs, Info is null and each query gives its "off" answer: no
 * interstitials except on the win and lose panels, no skill choice, and zero delay. The
 * page-switch counter lives on the singleton and survives later InitInfo calls.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using XGame;

public class ReqRemoteConfig
{
    public string RemoteConfig;
}

public class RemoteInfo
{
    public string rc_version;
    public float rc_inters_delay;
    public string rc_skill;
    public int rc_boss_inters;
    public int rc_skill_inters;
    public int rc_page_inters;
    public int rc_pagenumber_inters;
}

public class RemoteManager
{
    static RemoteManager _instance;

    /// <summary>
    /// Counts qualifying page switches. It is incremented only when page interstitials are enabled
    /// with a positive interval, and nothing here resets it.
    /// </summary>
    private int switchCount;

    /// <summary>
    /// Maps a chapter index to the rounds on which a skill choice may be shown, parsed from
    /// rc_skill. It stays null when defaults are used and when the version is LOCAL.
    /// </summary>
    private Dictionary<int, List<int>> ChooseSkillPageDic;

    public static RemoteManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new RemoteManager();
            }
            return _instance;
        }
    }

    RemoteManager() { }

    public RemoteInfo Info { get; private set; }

    public void InitInfo()
    {
        ChooseSkillPageDic = null;
        Info = null;
        SDKManager.Instance.RequestRemoteConfig(info =>
        {
            if (!string.IsNullOrEmpty(info))
            {
                Debug.Log(string.Format("云控参数：---{0}---, info 信息长度{1}", info, info.Length));
                // The response is a wrapper whose RemoteConfig field holds a second JSON string,
                // and that string is parsed into RemoteInfo below.
                var remoteconf = JsonMapper.ToObject<ReqRemoteConfig>(info);
                if (remoteconf != null && !string.IsNullOrEmpty(remoteconf.RemoteConfig))
                {
                    Info = JsonMapper.ToObject<RemoteInfo>(remoteconf.RemoteConfig);
                    // A version of LOCAL discards the received values and uses the defaults
                    // instead, so rc_skill is not parsed.
                    if (Info.rc_version != null && Info.rc_version.Equals("LOCAL"))
                    {
                        Debug.Log("云控版本：" + Info.rc_version);
                        InitData();
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(Info.rc_skill))
                        {
                            ChooseSkillPageDic = JsonMapper.ToObject<Dictionary<int, List<int>>>(Info.rc_skill);
                        }
                    }
                }
                else
                {
                    InitData();
                }
            }
            else
            {
                InitData();
            }
            // Runs after every path above, including the fallbacks, so the reported values are
            // either the received ones or the defaults.
            DoReport();
        });
    }

    void DoReport()
    {
        KVItems item = new KVItems();
        item.Add("rc_version", Info.rc_version);
        item.Add("rc_inters_delay", Info.rc_inters_delay);
        item.Add("rc_skill", Info.rc_skill);
        item.Add("rc_boss_inters", Info.rc_boss_inters);
        item.Add("rc_skill_inters", Info.rc_skill_inters);
        item.Add("rc_page_inters", Info.rc_page_inters);
        item.Add("rc_pagenumber_inters", Info.rc_pagenumber_inters);
        SDKManager.Instance.ReportUserPropertyEvent(item);
    }

    void InitData()
    {
        Debug.Log("写入默认云控参数");
        Info = new RemoteInfo();
        Info.rc_version = "DEFAULT";
        Info.rc_inters_delay = 0;
        Info.rc_skill = "";
        Info.rc_boss_inters = 0;
        Info.rc_skill_inters = 0;
        Info.rc_page_inters = 1;
        Info.rc_pagenumber_inters = 3;
    }

    public bool CanPlayInsertWhenSwitchPage()
    {
        if (Info == null) { return false; }
        if (Info.rc_page_inters != 1) { return false; }
        // A value of 0 shows an interstitial on every switch. A positive n shows one on every nth
        // switch: with n = 3, the 3rd, 6th and 9th calls return true. A negative value never shows
        // one.
        if (Info.rc_pagenumber_inters == 0) { return true; }
        if (Info.rc_pagenumber_inters > 0)
        {
            switchCount++;
            return switchCount % Info.rc_pagenumber_inters == 0;
        }
        return false;
    }

    public bool CanPlayInsert(string eventName)
    {
        switch (eventName)
        {
            case "boss_panel":
                if (Info == null) { return false; }
                return Info.rc_boss_inters == 1;
            case "skill_panel":
                if (Info == null) { return false; }
                return Info.rc_skill_inters == 1;
            case "win_panel":
            case "lose_panel":
                // Win and lose panels always allow an interstitial, even before settings load. Any
                // other event name is treated as a page switch and advances the counter.
                return true;
        }
        return CanPlayInsertWhenSwitchPage();
    }

    public bool CanShowChoose(int chapterindex, int round)
    {
        if (Info == null) { return false; }
        if (ChooseSkillPageDic == null) { return false; }
        if (!ChooseSkillPageDic.ContainsKey(chapterindex)) { return false; }
        // True only when rc_skill was parsed and the chapter's list contains the round. With the
        // defaults, rc_skill is empty, so this is always false.
        return ChooseSkillPageDic[chapterindex].Contains(round);
    }

    public float IntersDelay()
    {
        if (Info == null) { return 0; }
        return Info.rc_inters_delay;
    }
}
