/*
 * Holds one player's local state as a lazily created singleton and stores nearly all of it in
 * PlayerPrefs, under keys ending in the player id held in uid. InitManager must run first to
 * create the collections; SetData then rebuilds everything from storage and config at login, from
 * health regeneration and daily ad counters through unlocks, bag, chapters, soldier cards,
 * talents, guides, equipment, airships, tasks and patrol. Gameplay code then calls the grouped
 * methods, which edit the in-memory maps and write them back through the Save methods. Currency
 * and level properties instead read and write PlayerPrefs directly and raise EventManager events.
 * Rewards from battles, patrols, the shop, level-ups and chapter chests are applied through
 * ChangeItemNum, AddItem, AddEquip, AddCard or the currency properties.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using XGame;

/// <summary>
/// A plain class rather than a Unity component, so nothing here loads or saves by itself. Every
/// change reaches storage only through a property setter or an explicit Save call.
/// </summary>
public class PlayerManager
{
    private static PlayerManager _instance;

    /// <summary>
    /// The single instance is created on first access and then reused by every caller, including
    /// the class's own methods that go through Instance.
    /// </summary>
    public static PlayerManager Instance {
        get {
            if (_instance == null) {
                _instance = new PlayerManager();
            }
            return _instance;
        }
    }
    /// <summary>
    /// 是否是第一次登陆
    /// </summary>
    public bool isNewPlayer = false;
    public string version;
    public int sevenDayLoginStartTime;
    public int sevenDayLoginEndTime;
    /// <summary>
    /// 上次登陆的时间
    /// </summary>
    private DateTime LastLoginTime {
        // A missing value reads as the current time rather than a past one. The setter writes
        // DateTime.ToString and the getter uses DateTime.Parse, so both sides depend on the same
        // culture settings for the round trip.
        get {
            string lastLoginTime = PlayerPrefs.GetString("LastLoginTime" + uid);
            if (string.IsNullOrEmpty(lastLoginTime)) {
                return DateTime.Now;
            }
            return DateTime.Parse(lastLoginTime);
        }
        set { PlayerPrefs.SetString("LastLoginTime" + uid, value.ToString()); }
    }
    /// <summary>
    /// Owned soldier cards keyed by card id. UpdateCardData fills it from the "card" key, and only
    /// SaveCardData writes it back.
    /// </summary>
    private Dictionary<int, CardData> cardDic;
    /// <summary>
    /// Fight line-up mapping slot index, 0 to MAX_FIGHT_CARD minus 1, to card id. It is stored as a
    /// list of Vector2Int with x the slot and y the card id.
    /// </summary>
    private Dictionary<int, int> cardFightDic;

    /// <summary>
    /// Bag counts by item id. Gold, diamonds, health and talent stones never enter it;
    /// ChangeItemNum sends them to their own PlayerPrefs keys.
    /// </summary>
    private Dictionary<int, int> itemDic;
    /// <summary>
    /// Chapter progress by chapter id, including default entries for chapters not yet reached that
    /// are filled in from config.
    /// </summary>
    private Dictionary<int, ChapterData> chapterDic;
    /// <summary>
    /// Ids of finished guides, saved under the GuildList key by GuildEnd and read back during
    /// SetData.
    /// </summary>
    private List<int> guildList;
    /// <summary>
    /// 保存每日广告数量
    /// </summary>
    private Dictionary<int, int> AdBuyNum;
    /// <summary>
    /// Daily ad ceilings per type. SetData sets types 1 to 3 back to 0 on every login.
    /// </summary>
    private Dictionary<int, int> AdBuyMaxNum;
    /// <summary>
    /// Learned talent ids in learning order; this list is what SaveTalent writes and InitTalentList
    /// reads.
    /// </summary>
    private List<int> TalentArray;
    /// <summary>
    /// Learned talent config entries grouped by their needlv. CalculateTalentGain folds each group
    /// into GainValue.
    /// </summary>
    private Dictionary<int, List<TalentInfo>> ObtainedTalentDic;
    private PatrolInfo patrolInfo;
    /// <summary>
    /// Today's remaining ad and purchase counters. UpdateAdSaveInfo loads or rebuilds them, and the
    /// getters rebuild them when the calendar date has changed.
    /// </summary>
    public AdSaveData AdSaveData { get; private set; }
    /// <summary>
    /// Task record stored under SaveTaskInfo. It stays null until InitTask creates it or
    /// InitTaskInfo loads a saved copy.
    /// </summary>
    private NewTaskInfo newTaskInfo;
    /// <summary>
    /// Progress shared by every task of one condition type. It is seeded from the first task of
    /// that type and then raised by TaskTargetAdd.
    /// </summary>
    private Dictionary<TaskEnum, int> taskProcess;
    /// <summary>
    /// Condition type to the ids of all tasks that use it, so one game event can advance several
    /// tasks at once.
    /// </summary>
    private Dictionary<TaskEnum, List<int>> taskIdDic;
    /// <summary>
    /// Task id to the live NewTask object, the same instances held in newTaskInfo.tasks, so edits
    /// made through this map are what SaveTaskInfo writes.
    /// </summary>
    private Dictionary<int, NewTask> newTaskInfDic;
    /// <summary>
    /// Key items and their counts, kept beside itemDic so GetCanOpenTheKey can scan keys without
    /// walking the whole bag.
    /// </summary>
    private Dictionary<int, int> keysDic;
    private PlayerData playerData;
    public GameInitInfo gameInitInfo;
    /// <summary>
    /// Scratch map that GetDraws reuses to merge award lists by item id; its content carries no
    /// meaning between calls.
    /// </summary>
    private Dictionary<int, AwardItem> awardDic = new Dictionary<int, AwardItem>();
    /// <summary>
    /// Equipment by string UID, so two pieces with the same config id stay separate entries.
    /// </summary>
    private Dictionary<string, EquipData> EquipDic = new Dictionary<string, EquipData>();
    /// <summary>
    /// Airships by config id; each entry keeps its own level, unlock flag and fitted equipment
    /// UIDs.
    /// </summary>
    private Dictionary<int, FlyShipData> FlyShipDic = new Dictionary<int, FlyShipData>();
    /// <summary>
    /// Upgrade scroll counts per equipment part, mirrored from the bag by ChangeItemNum and
    /// InitItemDic.
    /// </summary>
    private Dictionary<EquipPart, int> EquipUpItemDic = new Dictionary<EquipPart, int>();

    /// <summary>
    /// Number of fight slots. InitManager sets it to 4, and the line-up code only hands out slots 0
    /// to this value minus 1.
    /// </summary>
    public int MAX_FIGHT_CARD;
    private int curChapter;
    public string currewardindex;
    private int curSelectChapter;
    /// <summary>
    /// Set by ShowGuidInID for every guide found in config: true only when that guide's id is 118.
    /// </summary>
    public bool needtofight;
    /// <summary>
    /// Summed talent bonuses. It stays null until CalculateTalentGain runs with at least one
    /// learned talent.
    /// </summary>
    public TalentGainValue GainValue;

    /// <summary>
    /// Creates each collection only when missing, so a repeated call keeps existing contents. It
    /// must run before SetData, which clears and fills these maps without creating them.
    /// </summary>
    public void InitManager() {
        if (cardDic == null) {
            cardDic = new Dictionary<int, CardData>();
        }
        if (cardFightDic == null) {
            cardFightDic = new Dictionary<int, int>();
        }
        if (itemDic == null) {
            itemDic = new Dictionary<int, int>();
        }
        if (chapterDic == null) {
            chapterDic = new Dictionary<int, ChapterData>();
        }
        if (guildList == null) {
            guildList = new List<int>();
        }

        if (AdBuyNum == null) {
            AdBuyNum = new Dictionary<int, int>();
        }

        if (AdBuyMaxNum == null) {
            AdBuyMaxNum = new Dictionary<int, int>();
        }

        if (ObtainedTalentDic == null) {
            ObtainedTalentDic = new Dictionary<int, List<TalentInfo>>();
        }
        if (taskProcess == null) {
            taskProcess = new Dictionary<TaskEnum, int>();
        }

        if (taskIdDic == null) {
            taskIdDic = new Dictionary<TaskEnum, List<int>>();
        }

        if (newTaskInfDic == null) {
            newTaskInfDic = new Dictionary<int, NewTask>();
        }
        if (keysDic == null) {
            keysDic = new Dictionary<int, int>();
        }

        // These setters write 0 to PlayerPrefs under the uid current at this moment and raise the
        // gold and health refresh events.
        Dimond = 0;
        Health = 0;
        MAX_FIGHT_CARD = 4;
    }

    /// <summary>
    /// 赋值新数据
    /// </summary>
    public void SetData(UserLoginTempData data, Action action) {
        //英雄数据
        cardDic.Clear();
        // Login entry point. The order matters: config, health regeneration, ad allowances, the
        // new-player bag, unlocks, bag, chapters, cards, talents, tutorials, equipment and
        // airships, then tasks and patrol, then the callback.
        cardFightDic.Clear();
        //章节数据
        chapterDic.Clear();
        // Config row 1 supplies the health cap, starting bag, starting soldiers, starting airship,
        // ad allowances and reward formulas that the steps below read.
        gameInitInfo = GameInitConfig.Instance.GetValue(1);
        //提取玩家基础数据
        if (playerData == null) {
            // The PlayerData object is made once and reused on later logins; SetCfg refreshes it.
            playerData = new PlayerData();
        }

        playerData.SetCfg(null);
        // 计算体力的恢复 总额
        var hangHealth = playerData.GetHangHealth();
        // Each hangHealth seconds since the EnergyTimeData anchor is worth one health point,
        // counted with integer division. Example: hangHealth 300 and 1000 seconds elapsed give
        // 1000 / 300 = 3 points.
        var span = DateTime.Now - EnergyTimeData;
        var initHealth = (int)span.TotalSeconds / hangHealth;
        // A negative result means the anchor lies in the future, for instance after the device
        // clock was set back. The anchor moves to now and nothing is granted.
        if (initHealth < 0)
        {
            EnergyTimeData = DateTime.Now;
            initHealth = 0;
        }
        // Health already above max_health, for example from GM values or purchases, is left as it
        // is. Otherwise the gain is added and clamped: Health 25 plus 3 with a cap of 30 gives 28,
        // and Health 29 plus 3 gives 30.
        Health = Health >gameInitInfo.max_health ? Health : Mathf.Min(Health + initHealth, gameInitInfo.max_health);
        // The points granted use up their time, so the running refill counts from the remainder.
        EnergyTimeData = EnergyTimeData.AddSeconds(initHealth * hangHealth);
        playerData.SetCfg(null);

        // Needs gameInitInfo already set, because a fresh counter set is filled from it.
        UpdateAdSaveInfo();
        // Stamped after regeneration has already used the old energy anchor.
        LastLoginTime = DateTime.Now;

        // Only the presence of the marker key matters. It is written immediately, so every later
        // login counts as not new even if this method never finishes.
        isNewPlayer = !PlayerPrefs.HasKey("isnewplayer" + uid);
        PlayerPrefs.SetInt("isnewplayer" + uid, 1);

        //新手账户第一次进入
        if (isNewPlayer) {
            if (gameInitInfo != null) {
                // Each init_bag entry is read as x = item id and z = count; y is not used here.
                foreach (var itemId in gameInitInfo.init_bag) {
                    ChangeItemNum(itemId.x, itemId.z);
                }
            } else {
                // Starting values used when config row 1 is missing.
                Health = 30;
                Gold = 1000;
            }

            // Both setters write straight to PlayerPrefs and raise the level refresh event.
            Level = 1;
            Exp = 0;
        }

        // GM accounts get large balances here; the second GM block further down overwrites Health
        // and Gold again with 999 and 99999.
        if (Init.Instance.isGM) {
            Health = 9999;
            Gold = 9999;
            Dimond = 9999;
            TalentStone = 9999;
            Level = 99;
        }
        
        // Unlock lists are loaded before anything in this method calls isLock.
        UpdateUnLock();
        // Rebuilds itemDic, the per-part scroll counts and the key counts from the bag_item key.
        InitItemDic();
        //初始玩家数据
        UpdatePlayerData(null, true);
        //初始化章节数据
        UpdateChapterData();
        //初始化英雄数据
        UpdateCardData(null);

        // Talents load into ObtainedTalentDic, which InitManager must already have created.
        InitTalentList();

        //初始化公会数据
        string guild = PlayerPrefs.GetString("GuildList"+uid);
        // Saved guide ids are appended to guildList without clearing it first, so a second SetData
        // in the same session keeps the earlier entries as well.
        if (!string.IsNullOrEmpty(guild)) {
            List<int> guidSave = JsonMapper.ToObject<List<int>>(guild);
            if (guidSave != null) {
                foreach (var gui in guidSave)
                {
                    guildList.Add(gui);
                }
            }
        }

        if (Init.Instance.isGM) {
            Health = 999;
            Gold = 99999;
        }
        
        //每日广告免费额度 智能话填充
        AdBuyMaxNum.Clear();
        // Each login restores the ceilings for ad types 1, 2 and 3 to 0.
        AdBuyMaxNum.Add(1, 0);
        AdBuyMaxNum.Add(2, 0);
        AdBuyMaxNum.Add(3, 0);

        // Equipment uses the uidData spelling of the same player id. With nothing saved, SaveEquip
        // writes whatever EquipDic holds now so the key exists next time.
        string equips = PlayerPrefs.GetString("SaveEquip"+uidData);
        if (!string.IsNullOrEmpty(equips))
        {
            List<EquipSaveData> equipList = JsonMapper.ToObject<List<EquipSaveData>>(equips);
            for (int i = 0; i < equipList.Count; i++)
            {
                var equipid = equipList[i].id;
                var level = equipList[i].level;
                string uid = equipList[i].uid;
                int quality = equipList[i].quality;
                EquipData equip = new EquipData(uid,equipid,level,quality);
                // Saved pieces keep their UID, so airship slots that refer to them by UID still
                // find them.
                EquipDic.Add(uid, equip);
            }
        }
        else
        {
            SaveEquip();
        }
        
        // Airships are loaded after equipment because each ship's fitted list names equipment
        // UIDs.
        var saveship = PlayerPrefs.GetString("SaveShip"+uidData);
        if (!string.IsNullOrEmpty(saveship))
        {
            List<FlyShipSaveData> savelist = JsonMapper.ToObject<List<FlyShipSaveData>>(saveship);
            for (int i = 0; i < savelist.Count; i++)
            {
                var shipid = savelist[i].id;
                var shiplevel = savelist[i].level;
                var equiplist = savelist[i].equiplist;

                FlyShipData data1 = new FlyShipData(shipid, shiplevel);
                data1.UnLock = savelist[i].unlock;
                // Fitted equipment UIDs are applied again in saved order.
                for (int j = 0; j < equiplist.Count; j++)
                {
                    data1.EquipItem(equiplist[j]);
                }
                FlyShipDic.Add(shipid, data1);
            }
        }
        else
        {
            // First login: every airship in config is created, and only the one whose id equals
            // init_flyship starts unlocked.
            var idlist = FlyShipConfig.Instance.GetArray();
            for (int i = 0; i < idlist.Count; i++)
            {
                var id = idlist[i];
                AddFlyShip(id,id == gameInitInfo.init_flyship);
            }
            SaveShip();
        }
        // Tasks load after the bag and currencies because InitTaskInfoDic seeds GETCOINS progress
        // from Gold.
        InitTaskInfo();
        
        // Patrol data is only loaded here; with nothing saved, patrolInfo stays null until
        // InitPatrolInfo runs.
        SetPatrolInfo();
        // The callback runs last, once every part has been loaded.
        if (action != null)
        {
            action.Invoke();
        }
    }

    /// <summary>
    /// 精彩预告（临时解锁）队列
    /// </summary>
    private List<int> tempUnlock;

    /// <summary>
    /// Queue of features to preview, kept unique and sorted ascending so GetTempUnLock hands out
    /// the smallest id first. Returns false when the id is already queued; otherwise the whole
    /// queue is saved again.
    /// </summary>
    public bool AddLockTemp(int id)
    {
        if (this.tempUnlock == null) this.tempUnlock = new List<int>();
        if (!this.tempUnlock.Contains(id)) {
            this.tempUnlock.Add(id);
            tempUnlock.Sort();
            var tempLock = JsonMapper.ToJson(tempUnlock);
            if (!string.IsNullOrEmpty(tempLock))
            {
                PlayerPrefs.SetString("TempUnlock"+uid, tempLock);
            }
            return true;
        }
        return false;
    }

    public int TempUnlockCount()
    {
        if (tempUnlock != null)
        {
            return tempUnlock.Count;
        }

        return 0;
    }

    /// <summary>
    /// Pops the smallest queued id and saves the shorter queue. An id that is already unlocked is
    /// dropped and the next one tried recursively, so the result is a still-locked id or -1 once
    /// the queue is empty. Example: queue [2, 5, 7] with 2 unlocked returns 5 and leaves [7]. With
    /// the GM flag isLock is always false, so each call empties the queue and returns -1.
    /// </summary>
    public int GetTempUnLock()
    {
        if (this.tempUnlock == null || this.tempUnlock.Count == 0) return -1;
        var f = tempUnlock[0];
        tempUnlock.RemoveAt(0);
        var tempLock = JsonMapper.ToJson(tempUnlock);
        if (!string.IsNullOrEmpty(tempLock))
        {
            PlayerPrefs.SetString("TempUnlock"+uid, tempLock);
        }
        if (!isLock(f)) 
        {
            return GetTempUnLock();
        }

        return f;
    }

    private List<int> unlocked;
    /// <summary>
    /// Adds a permanently unlocked feature id and saves the whole list; returns false for an id
    /// already present.
    /// </summary>
    public bool UnlockFeature(int id)
    {
        if (this.unlocked == null) this.unlocked = new List<int>();
        if (!this.unlocked.Contains(id)) {
            this.unlocked.Add(id);
            var unlock = JsonMapper.ToJson(unlocked);
            if (!string.IsNullOrEmpty(unlock)) PlayerPrefs.SetString("UnlockFeature" + uid, unlock);
            return true;
        }

        return false;
    }

    /// <summary>
    /// GM accounts see every feature unlocked. Before UpdateUnLock has loaded a list, every id
    /// counts as locked.
    /// </summary>
    public bool isLock(int id)
    {
        if (Init.Instance.isGM) {
            return false;
        }
        if (unlocked == null) {
            return true;
        }
        return !this.unlocked.Contains(id);
    }

    /// <summary>
    /// With no saved list, features 1 and 3 are unlocked through UnlockFeature, which also writes
    /// the key, so this default branch runs only once per player.
    /// </summary>
    public void UpdateUnLock()
    {
        var unlock = PlayerPrefs.GetString("UnlockFeature"+uid);
        if (!string.IsNullOrEmpty(unlock))
        {
            unlocked = JsonMapper.ToObject<List<int>>(unlock);
        }
        else
        {
            UnlockFeature(1);    //暂定解锁1功能
            UnlockFeature(3);    //OS暂定解锁3
        }
        
        // The preview queue stays null when nothing is saved; TempUnlockCount and GetTempUnLock
        // treat null as empty.
        var tempLock = PlayerPrefs.GetString("TempUnlock"+uid);
        if (!string.IsNullOrEmpty(tempLock))
        {
            tempUnlock = JsonMapper.ToObject<List<int>>(tempLock);
        }
        
        // With nothing saved the soldier unlocks default to four ids; that default is not written
        // until AddUnlockSolider saves the list.
        var soliderUnlock = PlayerPrefs.GetString("UnlockSolider"+uid);
        if (!string.IsNullOrEmpty(soliderUnlock))
        {
            SoliderUnlock = JsonMapper.ToObject<List<int>>(soliderUnlock);
        }
        else
        {
            SoliderUnlock = new List<int>() {1001, 1003, 1004, 1005};
        }
    }

    private List<int> SoliderUnlock;

    /// <summary>
    /// False for every id before UpdateUnLock has run.
    /// </summary>
    public bool IsSoliderUnlock(int id)
    {
        if (SoliderUnlock == null)
        {
            return false;
        }

        return SoliderUnlock.Contains(id);
    }

    /// <summary>
    /// Saves the list under the key that loading reads.
    /// </summary>
    public void AddUnlockSolider(int id)
    {
        if (SoliderUnlock != null)
        {
            SoliderUnlock.Add(id);
        }
        else
        {
            SoliderUnlock = new List<int>() {id};
        }
        PlayerPrefs.SetString("UnlockSolider" + uid, JsonMapper.ToJson(SoliderUnlock));
    }
    
    /// <summary>
    /// True only when none of the ids is locked; an empty argument list returns true.
    /// </summary>
    public bool IsAllUnlocked(params int[] args)
    {
        for (int i = args.Length - 1; i >= 0; i--)
        {
            if (isLock(args[i]))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Creates a fresh patrol record only when none was loaded: the clock starts now, with no
    /// steps, no awards, today's day and no quick uses, and it is saved at once.
    /// </summary>
    public void InitPatrolInfo()
    {
        if (patrolInfo == null)
        {
            Debug.Log("赋值巡逻数据");
            var _Initing = new PatrolInfo();

            _Initing.startTime = (int) TimeManager.Instance.Time();
            _Initing.tenCount = 0;
            _Initing.awardItems = new List<AwardItem>();
            _Initing.days = TimeManager.Instance.Time_day();
            _Initing.useQuikCount = 0;
            patrolInfo = _Initing;
            SavePatrolInfo();
        }
    }
     

    /// <summary>
    /// 存储当前巡逻数据
    /// </summary>
    public void SavePatrolInfo()
    {
        if (patrolInfo != null)
        {
            // tenCount is refreshed to whole 600-unit steps since startTime, capped at 72.
            // Example: 4000 elapsed gives floor(4000 / 600) = 6.
            var tempInfo = Mathf.FloorToInt(((int) TimeManager.Instance.Time() - patrolInfo.startTime) / 600f);
            if (tempInfo >= 72)
            {
                tempInfo = 72;
            }

            patrolInfo.tenCount = tempInfo;
            var patrolString = JsonMapper.ToJson(patrolInfo);
            PlayerPrefs.SetString("PatrolInfo" + uid, patrolString);
        }
    }

    /// <summary>
    /// 玩家进入游戏赋值巡逻数据
    /// </summary>
    void SetPatrolInfo()
    {
        var patrolInfoString = PlayerPrefs.GetString("PatrolInfo" + uid);
        //赋值巡逻数据
        if (!string.IsNullOrEmpty(patrolInfoString)) {
            Debug.Log("初始化巡逻数据");
            patrolInfo = JsonMapper.ToObject<PatrolInfo>(patrolInfoString);
            int tempTime = TimeManager.Instance.Time_day();
            // Quick uses count per day: when the stored day differs from TimeManager's current
            // day, the count goes back to 0. The loaded record is not saved here.
            if (patrolInfo.days != tempTime) {
                patrolInfo.days = tempTime;
                patrolInfo.useQuikCount = 0;
            }
        }
    }

    public void GetPatrolAward()
    {
        // Restarts the patrol clock and drops the accumulated awards without saving; the next
        // SavePatrolInfo or GetDraws stores the reset.
        patrolInfo.startTime = (int) TimeManager.Instance.Time();
        patrolInfo.tenCount = 0;
        patrolInfo.awardItems = new List<AwardItem>();
    }
    /// <summary>
    /// Stamps today's day and counts one quick use unless isDouble is true. Nothing is saved here.
    /// </summary>
    public void SetUseQuikCount(bool isDouble)
    {
        patrolInfo.days = TimeManager.Instance.Time_day();
        if (!isDouble)
        {
            patrolInfo.useQuikCount++;
        }
    }
    /// <summary>
    /// Brings the award list up to date before returning it; returns null when no patrol record
    /// exists.
    /// </summary>
    public PatrolInfo GetPatrolInfo()
    {
        GetDraws();
        return patrolInfo;
    }

    /// <summary>
    /// Tops up awards for steps passed since the last call. The current step count, capped at 72,
    /// minus tenCount gives the new steps, and each step is passed on as 10 minutes. Example:
    /// tenCount 3 and 7 steps now give 4 steps, so GetPatrolAwardItems(40). Scroll awards are
    /// random, so equal times can give different scrolls.
    /// </summary>
    public void GetDraws()
    {
        if (patrolInfo == null)
        {
            return;
        }
        // Once 72 steps are stored, nothing more accrues until GetPatrolAward restarts the clock.
        if (patrolInfo.tenCount >= 72)
        {
            patrolInfo.tenCount = 72;
            return;
        }

        int currtenCount = Mathf.FloorToInt(((int) TimeManager.Instance.Time() - patrolInfo.startTime) / 600f);
        if (currtenCount > 72)
        {
            currtenCount = 72;
        }

        int countNum = currtenCount - patrolInfo.tenCount;
        List<AwardItem> nowfoo = GetPatrolAwardItems(countNum * 10);
        // An empty list simply takes the new batch.
        if (patrolInfo.awardItems.Count == 0)
        {
            patrolInfo.awardItems = nowfoo;
        }
        else
        {
            // Merge step one: amounts for item ids already in the stored list are added in place.
            // Example: an item stored as 100 and arriving as 40 becomes 140.
            awardDic.Clear();
            for (int i = 0; i < nowfoo.Count; i++)
            {
                awardDic[nowfoo[i].itemId] = nowfoo[i];
            }

            for (int i = 0; i < patrolInfo.awardItems.Count; i++)
            {
                var item = patrolInfo.awardItems[i];
                if (awardDic.ContainsKey(item.itemId))
                {
                    item.itemNum += awardDic[item.itemId].itemNum;
                }
            }

            // The map is rebuilt from the merged list so the next loop appends only ids that were
            // not stored before, such as a scroll first seen in this batch.
            awardDic.Clear();
            for (int i = 0; i < patrolInfo.awardItems.Count; i++)
            {
                awardDic[patrolInfo.awardItems[i].itemId] = patrolInfo.awardItems[i];
            }

            for (int i = 0; i < nowfoo.Count; i++)
            {
                if (!awardDic.ContainsKey(nowfoo[i].itemId))
                {
                    patrolInfo.awardItems.Add(nowfoo[i]);
                }
            }
        }

        // Saving also moves tenCount up to the current step count, so the steps just paid out are
        // not counted again on the next call.
        SavePatrolInfo();
    }
    
    
    public NewTaskInfo GetTaskInfo()
    {
        return newTaskInfo;
    }
   
    /// <summary>
    /// 初始任务
    /// </summary>
    public void InitTask()
    {
        // Creates the task record once, with one entry per configured task at progress 0 and
        // status 0 and the start time set to now, then saves it and builds the lookup maps. A
        // record already loaded by InitTaskInfo makes this do nothing.
        if (newTaskInfo == null)
        {
            newTaskInfo = new NewTaskInfo();
             
            newTaskInfo.startTime = (int) TimeManager.Instance.Time();
            var infors = TaskConfig.Instance.GetTaskInfos();
            var tasks = new List<NewTask>();
            for (int i = 0; i < infors.Count; i++)
            {
                NewTask newtask = new NewTask();
                newtask.sevenDayTaskId = infors[i].id;
                newtask.nowNum = 0;
                newtask.status = 0;
                tasks.Add(newtask);
            }

            newTaskInfo.tasks = tasks;
            SaveTaskInfo();
            InitTaskInfoDic();
        }
    }

    /// <summary>
    /// 存储数据
    /// </summary>
    public void SaveTaskInfo()
    {
        // taskProcess and the lookup maps are not part of the saved object; InitTaskInfoDic
        // rebuilds them from it on load.
        if (newTaskInfo != null)
        {
            var taskInf = JsonMapper.ToJson(newTaskInfo);
            PlayerPrefs.SetString("SaveTaskInfo" + uid, taskInf);
        }
    }

    /// <summary>
    /// Rebuilds the three task maps from newTaskInfo. Each task's condition type comes from
    /// TaskConfig, so every saved task id must still exist there.
    /// </summary>
    void InitTaskInfoDic()
    {
        var infos = newTaskInfo.tasks;
        newTaskInfDic.Clear();
        taskIdDic.Clear();
        taskProcess.Clear();
        for (int i = 0; i < infos.Count; i++)
        {
            newTaskInfDic[infos[i].sevenDayTaskId] = infos[i];

            var taskInfos = TaskConfig.Instance.GetInfo(infos[i].sevenDayTaskId);
            TaskEnum taskenum = (TaskEnum) taskInfos.conditiontype;
            if (!taskIdDic.ContainsKey(taskenum))
            {
                taskIdDic[taskenum] = new List<int>();
            }

            taskIdDic[taskenum].Add(taskInfos.id);

            if (!taskProcess.ContainsKey(taskenum))
            {
                // Only the first task of a type in list order seeds the shared progress. ACTION
                // progress is also copied into activetion, while GETCOINS and LOGINDAY take live
                // values (current Gold, days since start) instead of the saved number.
                taskProcess[taskenum] = infos[i].nowNum;
                if (taskenum == TaskEnum.ACTION)
                {
                    activetion = taskProcess[TaskEnum.ACTION];
                }

                if (taskenum == TaskEnum.GETCOINS)
                {
                    taskProcess[TaskEnum.GETCOINS] = Gold;
                }

                if (taskenum == TaskEnum.LOGINDAY)
                {
                    taskProcess[TaskEnum.LOGINDAY] = GetLoginDays();
                }
            }
        }
    }

    /// <summary>
    /// Whole days since the task record started, rounded up: 0 elapsed gives 0, 1 gives 1, 86400
    /// gives 1 and 90000 gives 2.
    /// </summary>
    int GetLoginDays()
    {
        var loginTime = (int) TimeManager.Instance.Time();
        var startTime = newTaskInfo.startTime;
        return Mathf.CeilToInt((loginTime - startTime) / 86400f);
    }

    /// <summary>
    /// 通过id获取任务信息
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public NewTask GetTasInfoByDic(int id)
    {
        if (newTaskInfDic.ContainsKey(id))
        {
            return newTaskInfDic[id];
        }

        return null;
    }

    /// <summary>
    /// Only loads. With no saved record, newTaskInfo stays null and the lookup maps keep whatever
    /// they held until InitTask runs.
    /// </summary>
    void InitTaskInfo()
    {
        var taskInfoString = PlayerPrefs.GetString("SaveTaskInfo" + uid);
        if (!string.IsNullOrEmpty(taskInfoString))
        {
            newTaskInfo = JsonMapper.ToObject<NewTaskInfo>(taskInfoString);
            InitTaskInfoDic();
        }
    }

    /// <summary>
    /// Adds to one task's own counter; unknown ids are ignored.
    /// </summary>
    void SetTaskProcess(int id, int num)
    {
        if (newTaskInfDic.ContainsKey(id))
        {
            newTaskInfDic[id].nowNum += num;
        }
    }

    public void SetTaskStatus(int id, int status = 3)
    {
        if (newTaskInfDic.ContainsKey(id))
        {
            newTaskInfDic[id].status = 3;
        }
    }

    /// <summary>
    /// 是否拥有这些任务 并且返回任务类的id
    /// </summary>
    /// <param name="taskEnum"></param>
    public System.Collections.Generic.List<int> IsHaveTheTask(TaskEnum taskEnum)
    {
        // Returns the live list stored in taskIdDic, not a copy; null means no task uses that
        // condition type.
        if (!taskIdDic.ContainsKey(taskEnum))
        {
            return null;
        }

        return taskIdDic[taskEnum];
    }

    /// <summary>
    /// Advances each task of the given type by addCount, and the shared progress for that type by
    /// the same amount. Example: two GETCOINS tasks and a gain of 50 add 50 to each task's nowNum
    /// and 50 to taskProcess[GETCOINS]. Nothing is saved here; SaveTaskInfo must run for the
    /// progress to persist.
    /// </summary>
    public void TaskTargetAdd(TaskEnum taskEnum, int addCount = 1)
    {
        var taskList = IsHaveTheTask(taskEnum);
        if (taskList == null)
        {
            return;
        }

        if (taskProcess.ContainsKey(taskEnum))
        {
            taskProcess[taskEnum] += addCount;
            if (taskEnum == TaskEnum.ACTION)
            {
                activetion = taskProcess[TaskEnum.ACTION];
            }
        }

        for (int i = 0; i < taskList.Count; i++)
        {
            SetTaskProcess(taskList[i], addCount);
        }
    }

    public int GetTaskProcess(TaskEnum taskEnum)
    {
        if (!taskProcess.ContainsKey(taskEnum))
        {
            return 0;
        }

        return taskProcess[taskEnum];
    }

    /// <summary>
    /// Raises the UI hint that leads the player toward a task's target; types not listed do
    /// nothing.
    /// </summary>
    public void JumpUI(TaskEnum taskEnum)
    {
        switch (taskEnum)
        {
            case TaskEnum.MAINLINEATTACK:
                EventManager.Instance.CallAction(EventEnum.HandAnimation, 2);
                break;
            case TaskEnum.GETPATROLAWARD:
                EventManager.Instance.CallAction(EventEnum.HandAnimation, 1);
                break;
            case TaskEnum.KILLENEMY:
                EventManager.Instance.CallAction(EventEnum.HandAnimation, 2);
                break;
            case TaskEnum.UPLEVELSODIER:
                EventManager.Instance.CallAction(EventEnum.ChangeMainUI, 3);
                break;
            case TaskEnum.STUDYTALENT:
                EventManager.Instance.CallAction(EventEnum.ChangeMainUI ,4);
                break;
        }
    }

    /// <summary>
    /// 赋值玩家数据
    /// </summary>
    /// <param name="user"></param>
    public void UpdatePlayerData(PlayerTempData user = null, bool isUpdateCurSelect = true)
    {
    }

    /// <summary>
    /// 存储的章节数据
    /// </summary>
    /// <param name="chapter"></param>
    public void UpdateChapterData(List<UserChapterData> chapter = null)
    {
        // The parameter is not read. Data comes from the "chapter" key, or from config alone when
        // nothing is saved.
        string chapterDicString = PlayerPrefs.GetString("chapter"+uid);
        if (!string.IsNullOrEmpty(chapterDicString))
        {
            List<ChapterSaveData> chapterSaveDatas = JsonMapper.ToObject<List<ChapterSaveData>>(chapterDicString);
            for (int i = 0; i < chapterSaveDatas.Count; i++)
            {
                ChapterData chapterData = new ChapterData(chapterSaveDatas[i]
                                                          .chapterid,
                    chapterSaveDatas[i].maxindex,
                    chapterSaveDatas[i].rewardDic,
                    chapterSaveDatas[i].chapterstate,
                    chapterSaveDatas[i].fightcount);
                chapterDic.Add(chapterSaveDatas[i].chapterid, chapterData);
            }

            // Chapters missing from the save are added as fresh entries, but only when config now
            // lists more chapters than were saved. Example: 10 configured and 7 saved adds the 3
            // missing ids.
            List<ChapterInfo> chapterList = ChapterConfig.Instance.GetChapterAllList();
            //存在的章节数据
            if (chapterList.Count > chapterSaveDatas.Count)
            {
                for (int i = 0; i < chapterList.Count; i++)
                {
                    int chapterid = chapterList[i].id;
                    if (!chapterDic.ContainsKey(chapterid))
                    {
                        ChapterData user = new ChapterData(chapterid);
                        chapterDic.Add(chapterid, user);
                    }
                }
            }
        }
        else
        {
            // No save: every configured chapter starts with default data.
            List<ChapterInfo> chapterList = ChapterConfig.Instance.GetChapterAllList();
            for (int i = 0; i < chapterList.Count; i++)
            {
                ChapterData user = new ChapterData(chapterList[i].id);
                chapterDic.Add(chapterList[i].id, user);
            }
        }
    }

    /// <summary>
    /// 初始化当前的英雄数据
    /// </summary>
    public void UpdateCardData(List<UserCardTempData> card)
    {
        // The parameter is not read. Cards come from the "card" key or, when nothing is saved,
        // each id in init_soldier_list is granted at level 1 with no exp and saved at once, so the
        // next login takes the first branch.
        string cardDataString = PlayerPrefs.GetString("card"+uid);
        if (!string.IsNullOrEmpty(cardDataString))
        {
            List<CardSaveData> cardSaveDatas = JsonMapper.ToObject<List<CardSaveData>>(cardDataString);
            for (int i = 0; i < cardSaveDatas.Count; i++)
            {
                CardData cardData = new CardData(cardSaveDatas[i]
                                                     .cardid,
                    cardSaveDatas[i].cardlv,
                    cardSaveDatas[i].cardexp,
                    cardSaveDatas[i].cardnum);
                cardDic.Add(cardSaveDatas[i].cardid, cardData);
            }
        }
        else
        {
            List<int> _Lists  = gameInitInfo.init_soldier_list;
            for (int i = 0; i < _Lists.Count; i++)
            {
                int _Cards = _Lists[i];
                int _Cardlevel = 1;
                int _Cardexp = 0;
                int _Cardnum = 0;
                CardData cardData = new CardData(_Cards,_Cardlevel,_Cardexp,_Cardnum);
                cardDic.Add(_Cards, cardData);
            }
            
            SaveCardData();
        }

        // Entries past MAX_FIGHT_CARD are dropped, so a saved list of 6 keeps its first 4.
        var fightcardString = PlayerPrefs.GetString("fightcard"+uid);
        if (!string.IsNullOrEmpty(fightcardString))
        {
            List<Vector2Int> pos = JsonMapper.ToObject<List<Vector2Int>>(fightcardString);
            for (int i = 0; i < pos.Count; i++)
            {
                if (i >= MAX_FIGHT_CARD)
                {
                    break;
                }

                cardFightDic.Add(pos[i].x, pos[i].y);
            }
        }
        else
        {
            // Default line-up: starting soldiers fill slots 0, 1, 2 and so on in list order until
            // MAX_FIGHT_CARD slots are used, and the result is saved.
            int posindex = 0;
            if (gameInitInfo != null)
            {
                for (int i = 0; i < gameInitInfo.init_soldier_list.Count; i++)
                {
                    if (cardFightDic.Count < MAX_FIGHT_CARD)
                    {
                        cardFightDic.Add(posindex++, gameInitInfo.init_soldier_list[i]);
                    }
                }
            }
            SaveFightCardData();
        }
    }

    /// <summary>
    /// 玩家基础数据
    /// </summary>
    public PlayerData PlayerData {
        get {
            return playerData;
        }
    }

    //最大章节
    private int maxchapterwavas;

    public int maxChapterWaves {
        get { return maxchapterwavas; }
        set { maxchapterwavas = value; }
    }

    private int level;
    private int exp;

    /// <summary>
    /// 金钱
    /// </summary>
    public int Gold {
        // Every read goes to PlayerPrefs and a missing key reads as 0, so Gold += n is one read
        // and one write. Every write raises the gold refresh event and two red-point events.
        get
        {
            return PlayerPrefs.GetInt("gold"+uidData);
        }

        set {
            PlayerPrefs.SetInt("gold"+uidData, value);
            EventManager.Instance.CallAction(EventEnum.UpdateGold);
            EventManager.Instance.CallAction(EventEnum.MainRedPoint, 4);
            EventManager.Instance.CallAction(EventEnum.MainRedPoint, 1);
        }
    }

    /// <summary>
    /// Shares the UpdateGold event with Gold, so listeners of that event redraw both.
    /// </summary>
    public int TalentStone {
        get
        {
            return PlayerPrefs.GetInt("TalentStone"+uidData);
        }
        set {
            PlayerPrefs.SetInt("TalentStone" + uidData, value);
            EventManager.Instance.CallAction(EventEnum.UpdateGold);
            EventManager.Instance.CallAction(EventEnum.MainRedPoint, 4);
        }
    }

    /// <summary>
    /// 钻石
    /// </summary>
    public int Dimond
    {
        get
        {
            return PlayerPrefs.GetInt("Dimond"+uidData);
        }
        set {
            PlayerPrefs.SetInt("Dimond" + uidData, value);
            EventManager.Instance.CallAction(EventEnum.UpdateGold);
        }
    }

    /// <summary>
    /// 体力
    /// </summary>
    public int Health {
        get
        {
            return PlayerPrefs.GetInt("Health"+uidData);
        }
        set {
            PlayerPrefs.SetInt("Health"+uidData, value);
            EventManager.Instance.CallAction(EventEnum.UpdateHealth);
        }
    }

    /// <summary>
    /// 玩家等级
    /// </summary>
    public int Level {
        get
        {
            return PlayerPrefs.GetInt("Level"+uidData);
        }
        set {
            PlayerPrefs.SetInt("Level"+uidData, value);
            EventManager.Instance.CallAction(EventEnum.UpdateExplevel);
        }
    }

    /// <summary>
    /// 玩家经验
    /// </summary>
    public int Exp {
        get
        {
            return PlayerPrefs.GetInt("Exp"+uidData);
        }
        set {
            PlayerPrefs.SetInt("Exp"+uidData, value);
            EventManager.Instance.CallAction(EventEnum.UpdateExplevel);
        }
    }

    /// <summary>
    /// 当前每日任务活跃度
    /// </summary>
    private int activetion = 0;

    /// <summary>
    /// Kept only in memory; it mirrors taskProcess[ACTION] whenever that entry is seeded or
    /// advanced.
    /// </summary>
    public int Activetion {
        get
        {
            return activetion;
        }
        set
        {
            activetion = value;
        }
    }

    /// <summary>
    /// 服务器上的玩家ID
    /// </summary>
    private string uid;

    /// <summary>
    /// uid and uidData are the same field, so keys built with either spelling belong to the same
    /// player. It has to be set before SetData, because every key read there is built from it.
    /// </summary>
    public string uidData {
        get { return uid; }
        set { uid = value; }
    }

    /// <summary>
    /// 是否vip
    /// </summary>
    private bool isVip;

    public bool IsVipData {
        get { return isVip; }
        set {
            isVip = value;
        }
    }

    /// <summary>
    /// 每日25个抽奖
    /// </summary>
    private bool DayChest;

    public bool DayChestData {
        get { return DayChest; }
        set {
            DayChest = value;
        }
    }

    /// <summary>
    /// Anchor for health regeneration. A missing value is saved as now on first read, so a new
    /// player starts with no elapsed time. Like LastLoginTime, it round-trips through
    /// DateTime.ToString and DateTime.Parse.
    /// </summary>
    public DateTime EnergyTimeData
    {
        get
        {
            var str = PlayerPrefs.GetString("EnergyTimeData" + uid);
            Debug.Log("日期" + str);
            if (string.IsNullOrEmpty(str))
            {
                EnergyTimeData = DateTime.Now;
                return DateTime.Now;
            }
            return DateTime.Parse(str);
        }
        set
        {
            PlayerPrefs.SetString("EnergyTimeData"+uid, value.ToString());
        }
    }
    private DateTime EnergyTime;
    //挂机时间
    private DateTime HangingTime;
    public DateTime HangingTimeData
    {
        get
        {
            return HangingTime;
        }
        set
        {
            HangingTime = value;
        }
    }

    //自动宝箱领取的时间
    private DateTime ChestTime;

    public DateTime ChestTimeData
    {
        get
        {
            return ChestTime;
        }
        set
        {
            ChestTime = value;
        }
    }
    
    /// <summary>
    /// 每次领取的金额 恒定值 配置表金额的系数
    /// </summary>
    private int add_coins;

    public int AddCoins {
        get {
            return add_coins;
        }
    }

    /// <summary>
    /// Experience goes through the bag path as item 1023, so whatever ChangeItemNum does for that
    /// item's configured type applies, including the ChangeExp call for exp-type items.
    /// </summary>
    public void AddExp(int addexp)
    {
        ChangeItemNum(1023, addexp);
    }
    /// <summary>
    /// 增加经验
    /// </summary>
    /// <param name="addexp"></param>
    public void ChangeExp(int addexp) {
        // Adds the amount, then compares Exp with the threshold UpgradeConfig gives for key 40002
        // at Level + 1. Example: Exp 80, gain 50 and threshold 100 leave Exp 30 at the next level.
        Exp += addexp;
        var upnum = UpgradeConfig.Instance.GetLevelValue(40002, Level + 1);
        //升级
        if (Exp >= upnum) {
            // One level per pass. AddExp(0) below sends zero back through ChangeItemNum; when item
            // 1023 is exp-typed that calls ChangeExp(0), which checks the leftover against the
            // following level. Example: Exp 250 with thresholds 100 then 120 ends two levels up
            // with Exp 30.
            Exp -= upnum;
            Level += 1;
            // The level's award items are granted now; only the popup waits for BeginShow.
            AddShowUpLevelPanel(Level);
            SoundManager.Instance.PlaySound(196);
            AddExp(0); //显示经验条
        } else {
            EventManager.Instance.CallAction(EventEnum.UpdateExplevel);
        }
    }

    /// <summary>
    /// Levels gained whose popup has not been shown yet, oldest first.
    /// </summary>
    List<int> saveLevel = new List<int>();

    void AddShowUpLevelPanel(int level)
    {
        saveLevel.Add(level);
        var Items = GetAwardList(level);
        AddItem(Items);
    }

    /// <summary>
    /// Shows at most one queued level popup per call, and only while UpLevelUI is not open;
    /// otherwise the level stays queued and closeCall is not invoked. With an empty queue,
    /// closeCall runs straight away.
    /// </summary>
    public void BeginShow(System.Action closeCall = null)
    {
        if (saveLevel.Count > 0)
        {
            var level = saveLevel[0];
            var _Showing = UIManager.Instance.isShowUI("UpLevelUI");
            if (!_Showing)
            {
                saveLevel.RemoveAt(0);
                UpLevelUI_C.ShowUI(level, closeCall);
            }
        }
        else
        {
            if (closeCall != null)
                closeCall();
        }
    }

    /// <summary>
    /// 玩家升级时的奖励
    /// </summary>
    /// <param name="level"></param>
    /// <returns></returns>
    List<AwardItem> GetAwardList(int level) {
        // Level-up reward: item 1004 scaled as 100 + 10 × level (level 5 gives 150) plus a flat 10
        // of item 1006, both as bag items of type 1.
        List<AwardItem> awardList = new List<AwardItem>();
        AwardItem itema = new AwardItem();
        itema.itemId = 1004;
        itema.itemNum = 100 + 10 * level;
        itema.type = 1;
        awardList.Add(itema);

        AwardItem itemb = new AwardItem();
        itemb.itemId = 1006;
        itemb.itemNum = 10;
        itemb.type = 1;
        awardList.Add(itemb);
        return awardList;
    }

    /// <summary>
    /// A zero span when PlayerData has not been created.
    /// </summary>
    public TimeSpan GetHangingTimeSpan()
    {
        if (playerData != null)
        {
            return playerData.GetUpdateHangingTime();
        }

        return default(TimeSpan);
    }

    /// <summary>
    /// Restarts the hanging timer only when the remaining span is zero or negative; a positive span
    /// leaves it alone.
    /// </summary>
    public void GetHangingTimeSpanReward()
    {
        if (playerData != null)
        {
            if (Instance.GetHangingTimeSpan().Ticks <= 0 && playerData != null)
            {
                HangingTimeData = DateTime.Now;
                playerData.InitHangingTime();
            }
        }
    }

    /// <summary>
    /// 飞行器 id
    /// </summary>
    public int ShipID
    {
        // Selected airship id, reported as 100 when nothing is saved. The key has no player id
        // suffix, so every account on the device reads the same value.
        get
        {
            var shipid = PlayerPrefs.GetInt("shipid");
            if (shipid == 0)
            {
                shipid = 100;
            }
            return shipid;
        }
        set
        {
            PlayerPrefs.SetInt("shipid", value);
        }
    }
    /// <summary>
    /// 城墙血量
    /// </summary>
    public int WallHp
    {
        // Base value from UpgradeConfig key 40001 at the current level, plus the selected
        // airship's base HP when that ship exists in FlyShipDic.
        get
        {
            var value = UpgradeConfig.Instance.GetLevelValue(40001, Level);
            var curShipData = GetFlyShipData(ShipID);
            if (curShipData != null)
            {
                value += curShipData.GetBaseHp();
            }

            return value;

        }
    }

    #region 道具系统

    /// <summary>
    /// 保存经验book的行为
    /// </summary>
    /// <param name="id"></param>
    /// <param name="num"></param>
    /// <returns></returns>
    public bool ChangeItemNum(int id, int num)
    {
        // Applies a signed change to one item, dispatched on its configured type. Returns false
        // only when a bag-tracked item would go below zero, and then nothing changes. An id
        // missing from ItemConfig, or a type not listed, changes nothing and still returns true.
        var iteminfo = ItemConfig.Instance.GetInfo(id);
        if (iteminfo != null)
        {
            switch (iteminfo._type)
            {
                // For exp-type items the bag keeps a running total, and ChangeExp applies the same
                // amount to the player's level progress.
                case ItemType.exp:
                {
                    // Shared bag rule: a removal that would go below zero is refused, a count that
                    // reaches 0 deletes the entry, and an id not yet in the bag is added with num
                    // as given. Example: holding 3, num -3 removes the entry while num -4 returns
                    // false.
                    if (itemDic.ContainsKey(id))
                    {
                        if (num < 0)
                        {
                            if (itemDic[id] + num >= 0)
                            {
                                itemDic[id] += num;
                                if (itemDic[id] <= 0)
                                {
                                    itemDic.Remove(id);
                                }
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            itemDic[id] += num;
                        }
                    }
                    else
                    {
                        itemDic.Add(id, num);
                    }

                    // 如果是book则 直接添加经验
                    ChangeExp(num);
                    SaveItem();
                }
                    break;
                case ItemType.normal:
                case ItemType.treasure:
                case ItemType.scroll:
                {
                    if (itemDic.ContainsKey(id))
                    {
                        if (num < 0)
                        {
                            if (itemDic[id] + num >= 0)
                            {
                                itemDic[id] += num;
                                if (itemDic[id] <= 0)
                                {
                                    itemDic.Remove(id);
                                }
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            itemDic[id] += num;
                        }
                    }
                    else
                    {
                        itemDic.Add(id, num);
                    }

                    // Scrolls are also tallied by equipment part, computed as the item id minus
                    // 1016, so item 1018 becomes the part whose enum value is 2.
                    if (ItemType.scroll == iteminfo._type)
                    {
                        UpdateUpItem((EquipPart) (id - 1016), num);
                        EventManager.Instance.CallAction(EventEnum.MainRedPoint, 1);
                    }

                    SaveItem();
                }
                    break;
                case ItemType.gold:
                {
                    // Gold skips the bag, is written through the property and also counts toward
                    // GETCOINS tasks.
                    Gold += num;
                    TaskTargetAdd(TaskEnum.GETCOINS, num);
                }

                    break;
                case ItemType.dimond:
                {
                    // Diamonds, health and talent stones are applied directly, without the
                    // below-zero check used for bag items.
                    Dimond += num;
                }
                    break;
                case ItemType.health:
                {
                    Health += num;
                    
                }
                    break;
                case ItemType.talentstone:
                {
                    TalentStone += num;
                }
                    break;
                case ItemType.key:
                {
                    if (itemDic.ContainsKey(id))
                    {
                        if (num < 0)
                        {
                            if (itemDic[id] + num >= 0)
                            {
                                itemDic[id] += num;
                                if (itemDic[id] <= 0)
                                {
                                    itemDic.Remove(id);
                                }
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            itemDic[id] += num;
                        }
                    }
                    else
                    {
                        itemDic.Add(id, num);
                    }
                    // Keys also update keysDic so GetCanOpenTheKey sees the new count.
                    UpdateKey(id,num);
                    SaveItem();
                }
                break;
            }
        }

        return true;
    }

    /// <summary>
    /// Applies to keysDic the same signed change that ChangeItemNum has just applied to the bag.
    /// </summary>
    void UpdateKey(int id, int num)
    {
        if (keysDic.ContainsKey(id))
        {
            if (num < 0)
            {
                if (keysDic[id] + num >= 0)
                {
                    keysDic[id] += num;
                    return;
                }
                    
                keysDic.Remove(id);
            }
            else
            {
                keysDic[id] += num;
            }
        }
        else
        {
            keysDic.Add(id,num);
        }
    }
    

    /// <summary>
    /// 返回不同的数量
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public int GetItemNum(int id)
    {
        if (itemDic.ContainsKey(id))
        {
            return itemDic[id];
        }

        return 0;
    }

    /// <summary>
    /// Writes the bag as a list of id and count pairs. Nothing is written while the bag is empty,
    /// so the previously stored list stays in place.
    /// </summary>
    public void SaveItem()
    {
        if (itemDic.Count > 0)
        {
            List<ItemSaveData> saveList = new List<ItemSaveData>();
            foreach (var item in itemDic)
            {
                ItemSaveData itemSave = new ItemSaveData();
                itemSave.id = item.Key;
                itemSave.num = item.Value;
                saveList.Add(itemSave);
            }
            var itemD = JsonMapper.ToJson(saveList);
            PlayerPrefs.SetString("bag_item"+uidData, itemD);
        }
    }

    /// <summary>
    /// 是否可以打开对应ID
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public int GetCanOpenTheKey(int id)
    {
        // Returns the first key item, in dictionary order, whose config useItemList contains id
        // and whose count is positive; 0 means no key fits.
        foreach (var key in keysDic)
        {
            var _keyList = ItemConfig.Instance.GetInfo(key.Key).useItemList;
            for (int i = 0; i < _keyList.Count; i++)
            {
                if (_keyList[i] == id && key.Value > 0)
                {
                    return key.Key;
                }
            }
        }

        return 0;
    }

    /// <summary>
    /// Rebuilds the bag from storage and, from the same entries, the per-part scroll counts and key
    /// counts; all three are cleared first so a second call does not double them.
    /// </summary>
    public void InitItemDic()
    {
        if (itemDic == null)
        {
            itemDic = new Dictionary<int, int>();
        }

        itemDic.Clear();
        EquipUpItemDic.Clear();
        keysDic.Clear();
        string itemSaveString = PlayerPrefs.GetString("bag_item"+uidData);
        if (!string.IsNullOrEmpty(itemSaveString))
        {
            List<ItemSaveData> itemSaveList = JsonMapper.ToObject<List<ItemSaveData>>(itemSaveString);
            for (int i = 0; i < itemSaveList.Count; i++)
            {
                itemDic.Add(itemSaveList[i].id, itemSaveList[i].num);
                var itDt = ItemConfig.Instance.GetInfo(itemSaveList[i].id);
                // Each saved id must exist in ItemConfig, because its type is read without a null
                // check.
                if (itDt._type == ItemType.scroll)
                {
                    UpdateUpItem((EquipPart)(itemSaveList[i].id - 1016),  itemSaveList[i].num);
                }else if (itDt._type == ItemType.key)
                {
                    UpdateKey(itemSaveList[i].id,itemSaveList[i].num);
                }
                
            }
        }
    }

    /// <summary>
    /// 获得奖励 通用
    /// </summary>
    /// <param name="awardItems"></param>
    public void AddItem(List<AwardItem> awardItems)
    {
        // Type 1 is a bag item, 2 equipment of the given quality, 3 an airship (unlocked), and 4
        // soldier copies at level 1. Other types are skipped. Cards are not saved here, so callers
        // must call SaveCardData.
        for (int i = 0; i < awardItems.Count; i++)
        {
            var item = awardItems[i];
            switch (item.type)
            {
                case 1:
                    ChangeItemNum(item.itemId, item.itemNum);
                    break;
                case 2:
                    AddEquip(item.itemId,item.itemQuility);
                    break;
                case 4:
                    AddCard(item.itemId, item.itemNum,1);
                    break;
                case 3:
                AddFlyShip(item.itemId,true);
                    break;
            }
        }
    }

    #endregion

    #region 英雄系统

    /// <summary>
    /// 添加英雄
    /// </summary>
    ///ID 英雄ID
    public void AddCard(int id, int num = 1) {
        // The first copy of a new id creates the card; each further copy, and every copy of an
        // owned card, adds 1 card exp through CardData.AddExp. Example: num 3 for a new id creates
        // it and adds exp twice. Nothing is saved; callers follow with SaveCardData.
        for (int i = 0; i < num; i++) {
            if (cardDic.ContainsKey(id)) {
                cardDic[id].AddExp(1);
            } else {
                CardData card = new CardData(id);
                cardDic.Add(id, card);
            }
        }

        EventManager.Instance.CallAction(EventEnum.MainRedPoint, 3);
    }
    
    /// <summary>
    /// 添加关卡奖励
    /// </summary>
    public void AddCard(int id,int num,int cardLevel) {

        // Same as the two-argument overload, but ids missing from SoldierConfig are logged and
        // skipped, and a new card starts at cardLevel with exp 0 and a count of 1.
        var _Soldier = SoldierConfig.Instance.GetItem(id);
        if (_Soldier == null)
        {
            Debug.Log($"不存在的士兵id:{id}");
            return;
        }
        for (int i = 0; i < num; i++) {
            if (cardDic.ContainsKey(id)) {
                cardDic[id].AddExp(1);
            } else {
                CardData card = new CardData(id, cardLevel, 0, 1);
                cardDic.Add(id, card);
            }
        }

        EventManager.Instance.CallAction(EventEnum.MainRedPoint, 3);
    }

    public CardData GetCardData(int id)
    {
        if (cardDic.ContainsKey(id))
        {
            return cardDic[id];
        }

        return null;
    }

    public List<CardData> GetCardDataList()
    {
        // A new list on each call, sorted by config quality with the highest first.
        List<CardData> temparray = new List<CardData>();
        foreach (var card in cardDic.Values)
        {
            temparray.Add(card);
        }

        temparray.Sort((a, b) => -a.CardInfo.quality.CompareTo(b.CardInfo.quality));
        return temparray;
    }

    public Dictionary<int, int> GetCardNumDic() {
        Dictionary<int, int> tempData = new Dictionary<int, int>();
        foreach (var card in cardDic.Values) {
            tempData.Add(card.CardID, card.CardCount);
        }

        return tempData;
    }

    public string GetAllCardData() {
        // Text form of id:count pairs joined by '|', e.g. "1001:2|1003:5"; empty when no cards are
        // owned.
        string sdata = "";
        var index = 0;
        foreach (var card in cardDic.Values) {
            if (index == 0) {
                sdata += card.CardID + ":" + card.CardCount;
            } else {
                sdata += "|" + card.CardID + ":" + card.CardCount;
            }

            index++;
        }

        return sdata;
    }

    public void GetUpdateCardDic(Dictionary<int, int> cList, List<CardData> aList, string gType) {
        if (string.IsNullOrEmpty(gType)) {
            return;
        }

        var recordDic = new Dictionary<int, int>();
        for (int i = 0; i < aList.Count; i++) {
            int bval = GetBeforeData(cList, aList[i].CardID);
            if (bval > 0) {
                int result = bval;
                int after = aList[i].CardCount;
                int chagevalue = Mathf.Abs(after - result);
                if (chagevalue > 0) {
                    recordDic.Add(aList[i].CardID, after);
                }
            } else {
                recordDic.Add(aList[i].CardID, aList[i].CardCount);
            }
        }
    }

    int GetBeforeData(Dictionary<int, int> cList, int cardid) {
        if (cList.ContainsKey(cardid)) {
            return cList[cardid];
        }

        return 0;
    }

    /// <summary>
    /// 是否有任何需要升级的卡牌
    /// </summary>
    /// <returns></returns>
    public bool isAnyCardUp() {
        foreach (var cards in cardDic.Values) {
            if (cards.isCanUpgrade()) {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// 英雄升级
    /// </summary>
    /// <param name="id"></param>
    /// <param name="action"></param>
    public void UpgradeCard(int id, Action<bool> action) {
        // The outcome comes from CardData.UpgradeCard and its callback; an unknown id reports
        // false. The red-point event is raised in both cases.
        if (cardDic.ContainsKey(id)) {
            cardDic[id].UpgradeCard(action);
        } else {
            if (action != null) {
                action(false);
            }
        }

        EventManager.Instance.CallAction(EventEnum.MainRedPoint, 3);
    }

    /// <summary>
    /// 增加英雄
    /// </summary>
    /// <param name="action"></param>
    /// <param name="cardid"></param>
    public void AddFightCard(Action<bool> action, int cardid) {
        // Puts the card into the lowest free slot and saves the line-up. The callback runs only on
        // success; with a full line-up it is not called.
        bool issuc = false;
        if (cardFightDic.Count < MAX_FIGHT_CARD) {
            //开始寻找一个空位
            int posindex = GetFreePos();
            if (posindex >= 0) {
                if (!cardFightDic.ContainsKey(posindex)) {
                    cardFightDic.Add(posindex, cardid);
                    issuc = true;
                    SaveFightCardData();
                    if (action != null) {
                        action(issuc);
                    }
                }
            }
        }
    }

    /// <summary>
    /// 替换出战
    /// </summary>
    /// <param name="action"></param>
    /// <param name="cardid"></param>
    /// <param name="fightid"></param>
    public void ExchangeFightPos(int cardid, int fightid, Action<bool> action) {
        // Swaps fightid out for cardid, only when the line-up is full and fightid is in it. With
        // every slot from 0 upward taken, the slot freed by RemoveCardInID is the lowest free one,
        // so the new card lands in the same slot. In the other cases the callback is not called.
        if (cardFightDic.Count >= MAX_FIGHT_CARD) {
            int posindex = isCardHavePos(fightid);
            if (posindex != -1) {
                RemoveCardInID((isSuc) => {
                    if (isSuc) {
                        AddFightCard((issuc) => {
                            if (action != null) {
                                action(issuc);
                            }
                        }, cardid);
                    }
                }, fightid);
            }
        }
    }
    /// <summary>
    /// 当前位置是否有英雄
    /// </summary>
    /// <param name="pos"></param>
    public bool isPosHaveCard(int pos) {
        return cardFightDic.ContainsKey(pos);
    }

    /// <summary>
    /// 最大的出战英雄数是否满了
    /// </summary>
    /// <returns></returns>
    public bool isMaxPosFight() {
        return cardFightDic.Count >= MAX_FIGHT_CARD;
    }

    /// <summary>
    /// 判断未知是否有英雄
    /// </summary>
    /// <param name="cardid"></param>
    /// <returns></returns>
    public int isCardHavePos(int cardid) {
        // First slot, in dictionary order, holding this card; -1 when it is not in the line-up.
        foreach (var item in cardFightDic) {
            if (item.Value == cardid) {
                return item.Key;
            }
        }

        return -1;
    }

    /// <summary>
    /// 0 stands for an empty slot.
    /// </summary>
    public int GetPosCard(int pos) {
        if (cardFightDic.ContainsKey(pos)) {
            return cardFightDic[pos];
        }

        return 0;
    }

    /// <summary>
    /// 移除卡牌
    /// </summary>
    /// <param name="action"></param>
    /// <param name="cardid"></param>
    public void RemoveCardInID(Action<bool> action, int cardid) {
        // The removal is saved at once. The callback fires only when the card was in the line-up.
        bool issuc = false;
        int _pos = isCardHavePos(cardid);
        if (_pos != -1) {
            if (cardFightDic.ContainsKey(_pos)) {
                cardFightDic.Remove(_pos);
                SaveFightCardData();
                issuc = true;
                if (action != null) {
                    action(issuc);
                }
            }
        }
    }

    /// <summary>
    /// Returns the live line-up dictionary; changes made through it are not stored until
    /// SaveFightCardData runs.
    /// </summary>
    public Dictionary<int, int> GetCardList() {
        return cardFightDic;
    }

    public string GetInFightCar() {
        // id:level pairs joined by '|', skipping line-up entries whose card is not owned.
        string _fightdata = "";
        var index = 0;
        foreach (var item in cardFightDic) {
            var carddata = GetCardData(item.Value);
            if (carddata != null) {
                if (index == 0) {
                    _fightdata += carddata.CardID + ":" + carddata.CardLv;
                } else {
                    _fightdata += "|" + carddata.CardID + ":" + carddata.CardLv;
                }

                index++;
            }
        }

        return _fightdata;
    }

    //战力
    public int GetInFightCarAtk() {
        // Sum of GetFullAtk over fielded cards that are owned.
        int index = 0;
        foreach (var item in cardFightDic) {
            var carddata = GetCardData(item.Value);
            if (carddata != null) {
                index += carddata.GetFullAtk();
            }
        }

        return index;
    }

    /// <summary>
    /// 获取当前出战英雄的等级
    /// </summary>
    /// <returns></returns>
    public int GetInFightCardLv() {
        int _lvCount = 0;
        foreach (var item in cardFightDic) {
            var carddata = GetCardData(item.Value);
            if (carddata != null) {
                _lvCount += carddata.CardLv;
            }
        }

        return _lvCount;
    }

    /// <summary>
    /// 获取空闲的位置
    /// </summary>
    /// <returns></returns>
    public int GetFreePos() {
        // Lowest empty slot counting up from 0, or -1 when all MAX_FIGHT_CARD slots are filled.
        for (int i = 0; i < MAX_FIGHT_CARD; i++) {
            if (!isPosHaveCard(i)) {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// 购买商品
    /// </summary>
    /// <param name="storeid"></param>
    public void BuyGoods(int storeid, Action<bool> action) {
        // Dispatches on the price currency. Gold and diamond prices are checked first, then
        // deducted as int inside the WebRequestManager callback; ad goods first play an ad and
        // charge goods first run a store purchase. Each path then grants the goods by gtype, shows
        // the award panel and reports true. Unknown store ids do nothing.
        StoreInfo sinfo = StoreConfig.Instance.GetInfo(storeid);
        if (sinfo != null) {
            switch (sinfo.currencyType) {
                case CurrencyType.gold:
                    // A short balance shows a tip and returns without calling action.
                    if (Gold < sinfo.money) {
                        CommonTips_C.ShowUI("text_1100");
                        return;
                    }

                    WebRequestManager.Instance.BuyGoods((suc) => {
                                                            List<AwardItem> award = new List<AwardItem>();
                                                            Gold -= (int)sinfo.money;
                                                            // Items and treasures go into the bag, while gold
                                                            // and diamond goods are added to the currency
                                                            // directly and listed on the award panel as items
                                                            // 1005 and 1004.
                                                            switch (sinfo.gtype) {
                                                                case GoodsType.item:
                                                                case GoodsType.treasure:
                                                                    ChangeItemNum(sinfo.itemid, sinfo.itemnum);
                                                                    AwardItem itema = new AwardItem();
                                                                    itema.itemId = sinfo.itemid;
                                                                    itema.itemNum = sinfo.itemnum;
                                                                    itema.type = 1;
                                                                    award.Add(itema);
                                                                    break;
                                                                case GoodsType.gold:
                                                                    Gold += sinfo.itemnum;
                                                                    AwardItem itemb = new AwardItem();
                                                                    itemb.itemId = 1005;
                                                                    itemb.itemNum = sinfo.itemnum;
                                                                    itemb.type = 1;
                                                                    award.Add(itemb);
                                                                    break;
                                                                case GoodsType.dimond:
                                                                    Dimond += sinfo.itemnum;
                                                                    AwardItem itemc = new AwardItem();
                                                                    itemc.itemId = 1004;
                                                                    itemc.itemNum = sinfo.itemnum;
                                                                    itemc.type = 1;
                                                                    award.Add(itemc);
                                                                    break;
                                                            }

                                                            CommonTips_C.ShowUI("text_1222");
                                                            if (action != null) {
                                                                action(true);
                                                            }

                                                            AwardShowUI_C.ShowUI(award);
                                                        }, storeid);
                    break;

                case CurrencyType.dimond:
                    if (Dimond < sinfo.money) {
                        CommonTips_C.ShowUI("text_1101");
                        return;
                    }

                    WebRequestManager.Instance.BuyGoods((suc) => {
                                                            List<AwardItem> award = new List<AwardItem>();
                                                            Dimond -= (int)sinfo.money;
                                                            switch (sinfo.gtype) {
                                                                case GoodsType.item:
                                                                case GoodsType.treasure:
                                                                    ChangeItemNum(sinfo.itemid, sinfo.itemnum);
                                                                    AwardItem itema = new AwardItem();
                                                                    itema.itemId = sinfo.itemid;
                                                                    itema.itemNum = sinfo.itemnum;
                                                                    itema.type = 1;
                                                                    award.Add(itema);
                                                                    break;
                                                                case GoodsType.gold:
                                                                    Gold += sinfo.itemnum;
                                                                    AwardItem itemb = new AwardItem();
                                                                    itemb.itemId = 1005;
                                                                    itemb.itemNum = sinfo.itemnum;
                                                                    itemb.type = 1;
                                                                    award.Add(itemb);
                                                                    break;
                                                                case GoodsType.dimond:
                                                                    Dimond += sinfo.itemnum;
                                                                    AwardItem itemc = new AwardItem();
                                                                    itemc.itemId = 1004;
                                                                    itemc.itemNum = sinfo.itemnum;
                                                                    itemc.type = 1;
                                                                    award.Add(itemc);
                                                                    break;
                                                            }

                                                            CommonTips_C.ShowUI("text_1222");
                                                            if (action != null) {
                                                                action(true);
                                                            }

                                                            AwardShowUI_C.ShowUI(award);
                                                        }, storeid);

                    break;
                case CurrencyType.ad:
                    // Ad placement name: daily-store goods use AdDailyShop, and treasure goods use
                    // AdBox, which wins when both apply because it is checked second; anything
                    // else sends an empty string.
                    string type = "";
                    if (sinfo.stype == StoreType.daily) {
                        type = "AdDailyShop";
                    }

                    if (sinfo.gtype == GoodsType.treasure) {
                        type = "AdBox";
                    }

                    SDKManager.Instance.PlayAdIron(type, (issuc) => {
                                                       if (issuc) {
                                                           WebRequestManager.Instance.BuyGoods((suc) => {
                                                                                                   List<AwardItem> award =
                                                                                                       new List<
                                                                                                           AwardItem>();

                                                                                                   switch (sinfo.gtype) {
                                                                                                       case GoodsType.item:
                                                                                                       case GoodsType.treasure:
                                                                                                           ChangeItemNum(
                                                                                                               sinfo.itemid,
                                                                                                               sinfo.itemnum);

                                                                                                           AwardItem itema =
                                                                                                               new
                                                                                                                   AwardItem();

                                                                                                           itema.itemId = sinfo.itemid;
                                                                                                           itema.itemNum = sinfo.itemnum;
                                                                                                           itema.type = 1;
                                                                                                           award.Add(
                                                                                                               itema);
                                                                                                           break;
                                                                                                       case GoodsType.gold:
                                                                                                           Gold +=
                                                                                                               sinfo.itemnum;

                                                                                                           AwardItem itemb =
                                                                                                               new
                                                                                                                   AwardItem();

                                                                                                           itemb.itemId =
                                                                                                               1005;

                                                                                                           itemb.itemNum = sinfo.itemnum;
                                                                                                           itemb.type = 1;
                                                                                                           award.Add(
                                                                                                               itemb);
                                                                                                           break;
                                                                                                       case GoodsType.dimond:
                                                                                                           Dimond +=
                                                                                                               sinfo.itemnum;

                                                                                                           AwardItem itemc =
                                                                                                               new
                                                                                                                   AwardItem();

                                                                                                           itemc.itemId =
                                                                                                               1004;

                                                                                                           itemc.itemNum = sinfo.itemnum;
                                                                                                           itemc.type = 1;
                                                                                                           award.Add(
                                                                                                               itemc);
                                                                                                           break;
                                                                                                   }

                                                                                                   if (action != null) {
                                                                                                       action(true);
                                                                                                   }

                                                                                                   AwardShowUI_C.ShowUI
                                                                                                       (award);
                                                                                               }, storeid);
                                                       } else {
                                                           // A failed or skipped ad reports false and grants
                                                           // nothing.
                                                           if (action != null) {
                                                               action(false);
                                                           }
                                                       }
                                                   });

                    break;

                case CurrencyType.charge:
                    // The store order id is passed along with the purchase request. When the
                    // purchase fails, action is not called.
                    SDKManager.Instance.Purchase(sinfo, (issuc, orderid) => {
                                                     if (issuc) {
                                                         WebRequestManager.Instance.BuyGoods((suc) => {
                                                                                                 List<AwardItem> award =
                                                                                                     new List<AwardItem>
                                                                                                         ();

                                                                                                 switch (sinfo.gtype) {
                                                                                                     case GoodsType.item:
                                                                                                     case GoodsType.treasure:
                                                                                                         ChangeItemNum(
                                                                                                             sinfo.itemid,
                                                                                                             sinfo.itemnum);

                                                                                                         AwardItem itema =
                                                                                                             new
                                                                                                                 AwardItem();

                                                                                                         itema.itemId = sinfo.itemid;
                                                                                                         itema.itemNum = sinfo.itemnum;
                                                                                                         itema.type = 1;
                                                                                                         award.Add(itema);
                                                                                                         break;
                                                                                                     case GoodsType.gold:
                                                                                                         Gold +=
                                                                                                             sinfo.itemnum;

                                                                                                         AwardItem itemb =
                                                                                                             new
                                                                                                                 AwardItem();

                                                                                                         itemb.itemId =
                                                                                                             1005;

                                                                                                         itemb.itemNum = sinfo.itemnum;
                                                                                                         itemb.type = 1;
                                                                                                         award.Add(itemb);
                                                                                                         break;
                                                                                                     case GoodsType.dimond:
                                                                                                         Dimond +=
                                                                                                             sinfo.itemnum;

                                                                                                         AwardItem itemc =
                                                                                                             new
                                                                                                                 AwardItem();

                                                                                                         itemc.itemId =
                                                                                                             1004;

                                                                                                         itemc.itemNum = sinfo.itemnum;
                                                                                                         itemc.type = 1;
                                                                                                         award.Add(itemc);
                                                                                                         break;
                                                                                                 }

                                                                                                 if (action != null) {
                                                                                                     action(true);
                                                                                                 }

                                                                                                 AwardShowUI_C.ShowUI(
                                                                                                     award);
                                                                                             }, storeid, orderid);
                                                     }
                                                 });
                    break;
            }
        }
    }

    #endregion

    #region 关卡系统

    /// <summary>
    ///   当前挑战章节ID
    /// </summary>
    public int curChapterID {
        // A missing key reads as 0 and is reported as 1001.
        get {
            int _curChapter = PlayerPrefs.GetInt("curChapterID" + uidData);
            if (_curChapter == 0) {
                return 1001;
            }

            return _curChapter;
        }
        set {
            
            // Setting a chapter also creates an entry for its next chapter, so progress has a slot
            // ready; nextid 0 means there is no next chapter.
            PlayerPrefs.SetInt("curChapterID" + uidData, value);
            ChapterInfo info = ChapterConfig.Instance.GetValue(value);
            if (info != null) {
                if (info.nextid != 0) {
                    AddChapter(info.nextid);
                }
            }
        }
    }

    /// <summary>
    ///   当前选择章节
    /// </summary>
    public int curSelectChapterID {
        // A missing key reads as 0 and is reported as 1001, the same default as curChapterID.
        get {
            int _selectID = PlayerPrefs.GetInt("curSelectChapterID" + uidData);
            if (_selectID == 0) {
                return 1001;
            }

            return _selectID;
        }
        set {
            PlayerPrefs.SetInt("curSelectChapterID" + uidData, value);
        }
    }

    /// <summary>
    /// 判断当前战力和当前关卡进度是否满足条件
    /// </summary>
    /// <returns></returns>
    public void FightValue(int chapterid, int maxindex, Action<int> call) {
        // Passes maxindex straight through to call; chapterid is not read.
        if (call != null) {
            call(maxindex);
        }
    }

    /// <summary>
    /// 玩家结束战斗
    /// </summary>
    /// <param name="waves">当前波</param>
    /// <param name="isPass">是否全部清除</param>
    /// <param name="killEnemyCount">击杀数</param>
    public void EndGame(Action<ReceiveUserSpecailTempData> CallAction, int chapterid, int waves, bool isPass, int killEnemyCount) {
        //详细章节数据
        ChapterData chapterData = GetChapterData(chapterid);
        //修改客户端数据
        if (chapterData != null) {
            // A pass marks the chapter Pass and moves the selection to the next chapter. The
            // current chapter advances only when the one just cleared was the current one, so
            // replaying an older chapter does not skip ahead.
            if (isPass) {
                ChangeChapterState(chapterid, ChapterState.Pass);
                ChapterInfo cinfo = chapterData.curChapterInfo;
                if (chapterid == curChapterID) {
                    if (cinfo != null) {
                        if (cinfo.nextid != 0) {
                            curChapterID = cinfo.nextid;
                        }
                    }
                }

                if (cinfo != null) {
                    if (cinfo.nextid != 0) {
                        curSelectChapterID = cinfo.nextid;
                    }
                }
            }

            // Wave progress is recorded whether or not the chapter was cleared.
            ChangeChapterWaves(chapterid, waves);
            if (!isPass) {
                waves = waves - 1;
            }
            int awardid = chapterData.curChapterInfo.chapterid;
            int _fixexp = 0;
            // For config chapter number 1, when its FightCount reads 1, exp is fixed at the
            // threshold for reaching level 2 instead of the formula.
            if (chapterData.curChapterInfo.chapterid == 1)
            {
                if (chapterData.FightCount == 1)
                {
                    _fixexp = UpgradeConfig.Instance.GetLevelValue(40002, 2);
                }
            }

            // Chapter progress is saved before rewards are computed; the rewards go through Gold,
            // AddExp and AddEquip, which store their own data.
            SaveChapterData();
            //计算奖励
            if (CallAction != null) {
                CallAction(GetFightReward(killEnemyCount,awardid,_fixexp));
            }
        } else {
            // An unknown chapter reports null and changes nothing.
            if (CallAction != null) {
                CallAction(null);
            }
        }
    }
    
    /// <summary>
    /// 计算战斗结算的奖励
    /// </summary>
    /// <param name="killEnemyCount"></param>
    /// <param name="chapterindex"></param>
    /// <returns></returns>
    public ReceiveUserSpecailTempData GetFightReward(int killEnemyCount,int chapterindex,int fixexp)
    {
        // Computes and immediately grants battle rewards, returning them for display. Gold uses
        // gold_formula with kill count and chapter number and is listed as 1005; exp uses
        // exp_formula unless fixexp is non-zero, is granted through AddExp and is listed as 1023.
        // Amounts of 0 or less are neither granted nor listed.
        ReceiveUserSpecailTempData _rewardData = new ReceiveUserSpecailTempData();
        _rewardData.itemList = new List<ReceiveUserRewardTempData>();
        //拆分奖励
        int goldAdd = (int) MYFunc.Instance.CalculateFormula(gameInitInfo?.gold_formula,
            killEnemyCount,
            chapterindex);
        if (goldAdd > 0) {
            ReceiveUserRewardTempData reward = new ReceiveUserRewardTempData();
            reward.id = 1005;
            reward.number = goldAdd;
            _rewardData.itemList.Add(reward);
            Gold += goldAdd;
        }

        int expAdd = 0;
        //首次击杀奖励
        if (fixexp == 0) {
            expAdd = (int) MYFunc.Instance.CalculateFormula(gameInitInfo?.exp_formula,
                killEnemyCount,
                chapterindex);
        } else {
            expAdd = fixexp;
        }

        if (expAdd > 0) {
            ReceiveUserRewardTempData reward = new ReceiveUserRewardTempData();
            reward.id = 1023;
            reward.number = expAdd;
            _rewardData.itemList.Add(reward);
            AddExp(expAdd);
        }

        int scrollAdd = (int) MYFunc.Instance.CalculateFormula(gameInitInfo?.scroll_formula,
            killEnemyCount);
        int equipAdd = (int) MYFunc.Instance.CalculateFormula(gameInitInfo?.equip_formula,
            killEnemyCount);
        // Each equipment drop picks a random config equipment id and rolls one quality against
        // cumulative thresholds.
        if (equipAdd > 0)
        {
            _rewardData.equipList = new List<ReceiveUserRewardTempData>();
            // Cumulative bounds: white 0.5, green 0.3 and blue 0.15 become 0.5, 0.8 and 0.95.
            float white = MYFunc.Instance.CalculateFormula(gameInitInfo?.white_formula, chapterindex);
            float green = MYFunc.Instance.CalculateFormula(gameInitInfo?.green_formula, chapterindex) + white;
            float blue = MYFunc.Instance.CalculateFormula(gameInitInfo?.blue_formula, chapterindex) + green;
            float[] colorValueList = new float[] { white, green, blue };
            var equipArray = EquipConfig.Instance.GetEquipArray();
            for (int i = 0; i < equipAdd; i++)
            {
                var rad = UnityEngine.Random.Range(0f, 1f);
                int colorIndex = 0;

                // Scans from the highest bound down: a roll above bound m gives index m+1, a roll
                // exactly on it gives m, and a roll at or below every bound keeps 0. With the
                // bounds above, 0.85 gives 2, 0.97 gives 3 and 0.2 gives 0.
                for (int m = colorValueList.Length - 1; m >= 0; m--)
                {
                    if (rad > colorValueList[m])
                    {
                        colorIndex = m + 1;
                        break; 
                    }

                    if (rad.Equals(colorValueList[m]))
                    {
                        colorIndex = m ;
                        break;
                    }
                }
                // The index is capped at the number of bounds, 3.
                if (colorIndex > colorValueList.Length)
                {
                    colorIndex = colorValueList.Length;
                }
                var _equipId = equipArray[UnityEngine.Random.Range(0,equipArray.Count)];
                // Stored quality is the index plus 1, so it runs from 1 to 4; the 0.85 roll yields
                // quality 3.
                this.AddEquip(_equipId, colorIndex+1);
                
                
                ReceiveUserRewardTempData reward = new ReceiveUserRewardTempData();
                reward.id = _equipId;
                reward.number = 1;
                reward.quality = colorIndex+1;
                _rewardData.equipList.Add(reward);
            }
        }

        return _rewardData;
    }

    /// <summary>
    /// 获取巡逻奖励
    /// </summary>
    /// <param name="it"></param>
    /// <param name="minutes"></param>
    /// <returns></returns>
    public int GetPartrolAward(ItemType it, int minutes)
    {
        // Integer division: 95 minutes with patrol_to_kill 10 gives 9 units, and the formula also
        // takes the highest unlocked chapter. Types other than gold and exp return 0.
        int _tentimes = minutes / gameInitInfo.patrol_to_kill;
        int _maxchapter = GetMaxFightChapter();
        switch (it)
        {
            case ItemType.gold:
                return (int) MYFunc.Instance.CalculateFormula(gameInitInfo?.patrol_gold, _tentimes, _maxchapter);
            case ItemType.exp:
                return (int) MYFunc.Instance.CalculateFormula(gameInitInfo?.patrol_exp, _tentimes, _maxchapter);
        }

        return 0;
    }

    /// <summary>
    /// 获取巡逻奖励 字典
    /// </summary>
    /// <param name="minutes"></param>
    /// <param name="mult"></param>
    /// <returns></returns>
    public List<AwardItem> GetPatrolAwardItems(int minutes, int mult = 1)
    {
        // Builds, but does not grant, patrol awards for a number of minutes, each formula result
        // multiplied by mult; amounts of 0 or less are left out.
        List<AwardItem> awards = new List<AwardItem>();
        int _tentimes = minutes / gameInitInfo.patrol_to_kill;
        int _maxchapter = GetMaxFightChapter();
        int goldnum =
            (int) MYFunc.Instance.CalculateFormula(gameInitInfo?.patrol_gold, _tentimes, _maxchapter) * mult;
        if (goldnum > 0)
        {
            AwardItem item = new AwardItem();
            item.itemId = 1005;
            item.itemNum = goldnum;
            item.type = 1;
            awards.Add(item);
        }

        int expnum =
            (int) MYFunc.Instance.CalculateFormula(gameInitInfo?.patrol_exp, _tentimes, _maxchapter) * mult;
        if (expnum > 0)
        {
            AwardItem item = new AwardItem();
            item.itemId = 1023;
            item.itemNum = expnum;
            item.type = 1;
            awards.Add(item);
        }

        // Scrolls: scrollAdd random picks among all scroll-type item ids, grouped so each id
        // appears once with its count. Example: 5 picks landing on A, B, A, C, A give A ×3, B ×1
        // and C ×1.
        int scrollAdd = (int) MYFunc.Instance.CalculateFormula(gameInitInfo?.scroll_formula, _tentimes) * mult;
        if (scrollAdd > 0)
        {
            var its = ItemConfig.Instance.GetTypeIds(ItemType.scroll);
            Dictionary<int, int> temp = new Dictionary<int, int>();
            for (int i = 0; i < scrollAdd; i++)
            {
                var itNum = its[UnityEngine.Random.Range(0, its.Count)];
                
                if (temp.ContainsKey(itNum))
                {
                    temp[itNum] += 1;
                }
                else
                {
                    temp.Add(itNum,1);
                }
            }

            foreach (var item in temp)
            {
                AwardItem it = new AwardItem();
                it.itemId = item.Key;
                it.itemNum =item.Value;
                it.type = 1;
                 awards.Add(it);   
            }
        }

        return awards;
    }

    /// <summary>
    /// Sorts chapter ids ascending and returns the config chapterid of the last one not in Lock
    /// state. Returns 0 when there are no chapters and 1 when every chapter is locked.
    /// </summary>
    public int GetMaxFightChapter()
    {
        var _list = GetListChapter();
        if (_list.Count == 0)
        {
            return 0;
        }

        _list.Sort();
        int _chapter = 1;
        for (int i = 0; i < _list.Count; i++)
        {
            var _chapters = GetChapterData(_list[i]);
            if (_chapters.GetChapterState() != ChapterState.Lock)
            {
                _chapter = _chapters.curChapterInfo.chapterid;
            }
        }

        return _chapter;
    }
    /// <summary>
    /// 获取微分倍率
    /// </summary>
    /// <param name="action"></param>
    public void GetDoubleReward(Action<bool> action) {
        // The ad result is passed through unchanged; nothing is granted here.
        SDKManager.Instance.PlayAdIron("AdDoubleReward", (suc) => {
                                                             if (action != null) {
                                                                 action(suc);
                                                             }
                                                         });
    }

    /// <summary>
    /// 获取章节数据
    /// </summary>
    /// <param name="chapterid"></param>
    /// <returns></returns>
    public ChapterData GetChapterData(int chapterid) {
        if (chapterDic.ContainsKey(chapterid)) {
            return chapterDic[chapterid];
        }

        return null;
    }

    /// <summary>
    /// 保存章节数据
    /// </summary>
    /// <param name="chapterid"></param>
    /// <returns></returns>
    public bool ChangeChapterState(int chapterid, ChapterState chapterstate) {
        if (chapterDic.ContainsKey(chapterid)) {
            chapterDic[chapterid].ChangeChapterState(chapterstate);
            return true;
        }

        return false;
    }

    /// <summary>
    /// 保存章节数据
    /// </summary>
    /// <param name="chapterid"></param>
    /// <returns></returns>
    public bool ChangeChapterWaves(int chapterid, int waves) {
        if (chapterDic.ContainsKey(chapterid)) {
            chapterDic[chapterid].ChangeChapterIndex(waves);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Adds a default entry only for an unknown id; existing progress is not replaced.
    /// </summary>
    public void AddChapter(int chapterid) {
        if (!chapterDic.ContainsKey(chapterid)) {
            ChapterData user = new ChapterData(chapterid);
            chapterDic.Add(chapterid, user);
        }
    }

    /// <summary>
    /// 一个章节数据
    /// </summary>
    /// <param name="CallBack">bool 是否领取成功 object 领取奖励信息</param>
    public void GetReward(Action<bool, ChapterRewardInfo> CallBack, int chapterid, int index) {

        int suc = 1;
        bool ret = suc != 0;
        ChapterRewardInfo awarditem = null;
        //成功
        if (suc != 0) {
            // GetChapterReward decides whether chest index may be claimed, and only then is the
            // chapter saved and the configured rewards granted. Each reward is read as x = id, y =
            // kind and z = count: kind 1 goes to the bag, 2 adds one piece of equipment at default
            // quality, and 10 adds cards and saves them. Other kinds are ignored.
            if (chapterDic.ContainsKey(chapterid)) {
                ret = chapterDic[chapterid].GetChapterReward(index);
                if (ret) {
                    SaveChapterData();

                    awarditem = ChapterRewardConfig.Instance.GetRewardInfo(chapterid, index);
                    if (awarditem != null) {
                        for (int i = 0; i < awarditem.rewarddic.Count; i++) {
                            var item = awarditem.rewarddic[i];
                            switch (item.y) {
                                case 1:
                                    ChangeItemNum(item.x, item.z);
                                    break;
                                case 2:
                                    AddEquip(item.x);
                                    break;
                                case 10:
                                    AddCard(item.x, item.z);

                                    SaveCardData();
                                    break;
                            }
                        }
                    } else {
                        Debug.LogWarning("当前宝箱奖励不存在  章节:" + chapterid + "  波次:" + index);
                    }
                }
            } else {
                // An unknown chapter reports false with null rewards.
                ret = false;
            }
        }

        if (CallBack != null) {
            CallBack(ret, awarditem);
        }
    }

    public void SetChaterData(int chapterid, int gametime, int suctime) {
        if (chapterDic.ContainsKey(chapterid)) {
            chapterDic[chapterid].EnterTimesData = gametime;
            chapterDic[chapterid].SucTimesData = suctime;
        }
    }

    /// <summary>
    /// 当前章节奖励是否请求
    /// </summary>
    /// <param name="chapterid"></param>
    /// <param name="index"></param>
    /// <returns></returns>
    public bool isGetReward(int chapterid, int index) {
        if (chapterDic.ContainsKey(chapterid)) {
            return chapterDic[chapterid].isGetChapterReward(index);
        }

        return false;
    }

    /// <summary>
    /// 奖励是否可以领取
    /// </summary>
    /// <param name="chapterid"></param>
    /// <param name="index"></param>
    /// <returns></returns>
    public bool isCanGetReward(int chapterid, int index) {
        if (chapterDic.ContainsKey(chapterid)) {
            return chapterDic[chapterid].isCanGetReward(index);
        }

        return false;
    }

    /// <summary>
    /// 获取没有领取的章节奖励信息
    /// </summary>
    /// <returns></returns>
    public List<ChapterRewardInfo> GetNotHaveRewardList() {
        // Collects unclaimed rewards from every chapter. When none remain, it returns the reward
        // list of the chapter numbered curChapter instead, or an empty list when that chapter is
        // unknown.
        List<ChapterRewardInfo> rewardlist = new List<ChapterRewardInfo>();
        foreach (var chapterd in chapterDic) {
            List<ChapterRewardInfo> rd = chapterd.Value.GetNotHaveReward();
            for (int i = 0; i < rd.Count; i++) {
                rewardlist.Add(rd[i]);
            }
        }

        if (rewardlist.Count <= 0) {
            var cdata = GetChapterData(curChapter);
            if (cdata != null) {
                rewardlist = cdata.curChapterRewardInfo;
            }
        }

        return rewardlist;
    }

    public int GetHaveRewardNum() {
        int num = 0;
        foreach (var chapterd in chapterDic) {
            num += chapterd.Value.GetRewardNum();
        }

        return num;
    }

    public List<int> GetListChapter() {
        List<int> chapterIDList = new List<int>();
        foreach (var chapter in chapterDic) {
            chapterIDList.Add(chapter.Key);
        }

        return chapterIDList;
    }

    #endregion

    #region 引导系统

    /// <summary>
    /// 显示引导界面 需要 显示的内容 内容标题 内容子标题 显示的UI当前的坐标 UI名称 文字的位置(世界坐标) 点击时间
    /// </summary>

    //显示对应类型
    public void ShowGuild(int guildType, RectTransform showRect, Vector3 contentpos, Vector3 offsetpos,
        System.Action action = null)
    {
        //获取id 
        var gguild = GuildConfig.Instance.GetGuildInType(guildType);
    }

    /// <summary>
    /// 显示对应 ID 引导
    /// </summary>
    /// <param name="guildid"></param>
    /// <param name="action"></param>
    public void ShowGuidInID(int guildid, RectTransform showRect, Vector3 contentpos, Vector3 offsetpos,
        System.Action action = null, bool record = true, Vector3 handpos = default(Vector3))
    {
        // GM accounts skip guides entirely, and action is not invoked on that path.
        if (Init.Instance.isGM) {
            return;
        }

        if (GuildConfig.Instance.GetInfo(guildid) != null)
        {
            needtofight = guildid == 118;
            // Only one guide UI runs at a time; while it is open or a guide is in progress, later
            // guides are queued through AddGuid.
            if (UIManager.Instance.GetShowObjUI(GuildUI_C.prefabPath) == null && !GuildUI_C.DoingGuild)
            {
                GuildUI_C.ShowUI(guildid, showRect, contentpos, offsetpos, action, record, handpos);
            }
            else
            {
                GuildUI_C.AddGuid(guildid, showRect, contentpos, offsetpos, action, record, handpos);
            }
        }
        else
        {
            // An id missing from GuildConfig runs action at once so the caller's flow continues.
            if (action != null)
            {
                action.Invoke();
            }
        }
    }

    /// <summary>
    /// 判断是否有对应的类型
    /// </summary>
    /// <param name="guildType"></param>
    /// <returns></returns>
    public bool isHaveGuildInType(int guildType) {
        // A return of 0 from GetGuildInType is treated as no guide of that type.
        return GuildConfig.Instance.GetGuildInType(guildType) != 0;
    }

    /// <summary>
    /// 判断是否有引导
    /// </summary>
    /// <param name="guildid"></param>
    /// <returns></returns>
    public bool isHaveGuild(int guildid) {
        // GM accounts count every guide as already finished.
        if (Init.Instance.isGM) {
            return true;
        }

        return guildList.Contains(guildid);
    }

    /// <summary>
    /// Adds the id once and saves the whole list under GuildList, which SetData reads back.
    /// </summary>
    public void GuildEnd(int guildid) {
        if (!guildList.Contains(guildid)) {
            guildList.Add(guildid);
        }
        
        string guildview = JsonMapper.ToJson(guildList);
        if (!string.IsNullOrEmpty(guildview))
            PlayerPrefs.SetString("GuildList"+uid, guildview);
    }
    #endregion

    #region 广告系统

    public int GetAdBuyNum(int ctype) {
        if (AdBuyNum.ContainsKey(ctype)) {
            return AdBuyNum[ctype];
        }

        return 0;
    }

    public int GetAdBuyMaxNum(int ctype) {
        if (AdBuyMaxNum.ContainsKey(ctype)) {
            return AdBuyMaxNum[ctype];
        }

        return 0;
    }

    /// <summary>
    /// Overwrites rather than adds: num becomes the new count for that type.
    /// </summary>
    public void UpdateAdBuyNum(int ctype, int num) {
        if (AdBuyNum.ContainsKey(ctype)) {
            AdBuyNum[ctype] = num;
        } else {
            AdBuyNum.Add(ctype, num);
        }
    }
    #endregion

    #region 天赋系统
    /// <summary>
    /// 存储天赋日志 该JSON 数据必须保存入数据库
    /// </summary>
    public void SaveTalent() {
        // Writes the learned talent ids in learning order.
        var talent = JsonMapper.ToJson(TalentArray);
        if (!string.IsNullOrEmpty(talent))  PlayerPrefs.SetString("TalentList"+uidData, talent);

    }

    /// <summary>
    /// Loads learned ids and groups their config entries by needlv, then recomputes GainValue. The
    /// list is walked from the end, so within a level group talents sit in reverse learning order.
    /// Ids missing from TalentConfig stay in TalentArray but add no bonus.
    /// </summary>
    public void InitTalentList() {
        string talent = PlayerPrefs.GetString("TalentList"+uidData);
        if (!string.IsNullOrEmpty(talent)) {
            TalentArray = JsonMapper.ToObject<List<int>>(talent);
            for (int i = TalentArray.Count - 1; i >= 0; i--) {
                int talentid = TalentArray[i];
                TalentInfo tinfo = TalentConfig.Instance.GetTalentInfo(talentid);
                if (tinfo != null) {
                    if (ObtainedTalentDic.ContainsKey(tinfo.needlv)) {
                        ObtainedTalentDic[tinfo.needlv].Add(tinfo);
                    } else {
                        ObtainedTalentDic.Add(tinfo.needlv, new List<TalentInfo> { tinfo });
                    }
                }
            }

            CalculateTalentGain();
        } else {
            TalentArray = new List<int>();
        }
    }


    /// <summary>
    /// 解锁天赋
    /// </summary>
    /// <param name="id"></param>
    public void AddTalent(int id) {
        // Does not check level, prerequisite or cost; isCanUnlock and isCanUnlockUnTip do that.
        // For a known id it regroups, recomputes bonuses, deducts needmoney from Gold when
        // moneytype is 1 and from TalentStone otherwise, reports the spend, advances STUDYTALENT
        // tasks and saves.
        if (!TalentArray.Contains(id)) {
            TalentArray.Add(id);
           TalentInfo ti= TalentConfig.Instance.GetTalentInfo(id);
           if (ti!=null) {
               if (ObtainedTalentDic.ContainsKey(ti.needlv))
               {
                   ObtainedTalentDic[ti.needlv].Add(ti);
               }
               else
               {
                   ObtainedTalentDic.Add(ti.needlv, new List<TalentInfo>() { ti });
               }
                
               //  重新计算天赋的加成
                 
               CalculateTalentGain();
               if (ti.moneytype == 1) {
                   Gold -= ti.needmoney;
                   DoReportTalent(ti.needmoney, 0, 0);
               } else {
                   TalentStone -= ti.needmoney;
                   DoReportTalent(0, 0, ti.needmoney);
               }
               TaskTargetAdd(TaskEnum.STUDYTALENT, 1);
               SaveTalent();
               EventManager.Instance.CallAction(EventEnum.TalentStone);
            }
        } else {
            Debug.Log("天赋已经存在了");
        }
    }

    /// <summary>
    /// Sends one report event per non-zero amount, each with fixed type and use labels.
    /// </summary>
    void DoReportTalent(int spendmoney, int spenddimod, int stonenum) {
        if (spendmoney>0) {
            DoReportTalent("coin", "coin_relic");
        }

        if (spenddimod>0) {
            DoReportTalent("dia", "dia_relic");
        } 
        
        if (stonenum>0) {
            DoReportTalent("stone", "stone_relic");
        }
    }
    void DoReportTalent(string type,string use)
    {
        KVItems normaltra = new KVItems();
        normaltra.Add("res_type", type);
        normaltra.Add("res_use", use);   
        SDKManager.Instance.ReportMultipleEvent("res", normaltra);
    }
    
    /// <summary>
    /// 计算当前玩家所有的天赋加成
    /// </summary>
    protected void CalculateTalentGain() {
        // With no talents learned, GainValue is left as it was, which is null for a fresh player.
        if (ObtainedTalentDic.Count == 0) {
            return;
        }

        if (GainValue == null) {
            GainValue = new TalentGainValue();
        } else {
            GainValue.Clear();
        }

        // One AddGain call per level group. Within a group each gain type keeps one value: the
        // loop runs from the last entry to the first and overwrites, so the first entry of that
        // type in list order wins; types absent from the group stay 0 and the fatigue factor stays
        // 1.
        foreach (var talent in ObtainedTalentDic) {
            float plushp = 0;
            float plusatk = 0;
            float plusdef = 0;
            float plusfatigue = 1;
            for (int i = talent.Value.Count - 1; i >= 0; i--) {
                switch (talent.Value[i].gain_type) {
                    //攻击力
                    case TalentGainType.plus_attack:
                        plusatk = talent.Value[i].value;
                        break;
                    //生命值
                    case TalentGainType.plus_defense:
                        plushp = talent.Value[i].value;
                        break;
                    //防御值
                    case TalentGainType.plus_health:
                        plusdef = talent.Value[i].value;
                        break;
                    //降低技能cd
                    case TalentGainType.defease_fatigue:
                        plusfatigue = talent.Value[i].value;
                        break;
                }
            }

            GainValue.AddGain(plusatk, plushp, plusdef, plusfatigue);
        }
    }

    /// <summary>
    /// 判断  是否拥有该天赋
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public bool isHaveTalent(int id) {
        return TalentArray.Contains(id);
    }

    /// <summary>
    /// 判断能否解锁
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public bool isCanUnlock(int id) {
        // Checks in order: prerequisite learned (beforeid 0 means none), needlv at or below Level,
        // then needmoney against TalentStone when moneytype is 2 or against Gold otherwise. Each
        // failed check shows its own tip before returning false; an unknown id returns false with
        // no tip.
        TalentInfo info = TalentConfig.Instance.GetTalentInfo(id);
        if (info != null) {
            if (info.beforeid == 0 || isHaveTalent(info.beforeid)) {
                //比当前等级低
                if (info.needlv <= Level) {
                    //是天赋石解锁的
                    if (info.moneytype == 2) {
                        if (info.needmoney <= TalentStone) {
                            return true;
                        }

                        CommonTips_C.ShowUI("text_1275");
                    } else {
                        if (info.needmoney <= Gold) {
                            return true;
                        }

                        CommonTips_C.ShowUI("text_1100");
                    }
                } else {
                    CommonTips_C.ShowUI("text_1233");
                }
            } else {
                //获取需要的天赋
                TalentInfo beforeTalent = TalentConfig.Instance.GetTalentInfo(info.beforeid);
                if (beforeTalent != null) {
                    CommonTips_C.ShowUI("text_1234", beforeTalent.name);
                }
            }
        }

        return false;
    }

    /// <summary>
    /// 判断能否解锁
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public bool isCanUnlockUnTip(int id) {
        // The same checks as isCanUnlock, without any tips.
        TalentInfo info = TalentConfig.Instance.GetTalentInfo(id);
        if (info != null) {
            if (info.beforeid == 0 || isHaveTalent(info.beforeid)) {
                //比当前等级低
                if (info.needlv <= Level) {
                    //是天赋石解锁的
                    if (info.moneytype == 2) {
                        if (info.needmoney <= TalentStone) {
                            return true;
                        }
                    } else {
                        if (info.needmoney <= Gold) {
                            return true;
                        }
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// 尝试解锁
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public bool UnlockTalent(int id) { 
        // AddTalent ignores an id that is already learned apart from a log line.
        AddTalent(id);
        return true;
    }
    #endregion

    #region 装备系统

    /// <summary>
    /// 添加装备
    /// </summary>
    /// <param name="equipid"></param>
    public void AddEquip(int equipid,int quality = 1) {
        // Ids missing from EquipConfig are logged and skipped. The new piece gets its UID from the
        // EquipData constructor; a clash with an existing UID is only logged and the piece is
        // dropped.
        var equipinfo = EquipConfig.Instance.GetInfo(equipid);
        if (equipinfo== null)
        {   
            Debug.Log($"不存在的装备ID:{equipid}");
            return;
        }
        EquipData equip = new EquipData(equipid, quality);
        if (!EquipDic.ContainsKey(equip.UID)) {
            EquipDic.Add(equip.UID, equip);
            SaveEquip();
            EventManager.Instance.CallAction(EventEnum.MainRedPoint, 1);
        } else {
            Debug.Log("装备UID重复:" + equip.UID);
        }
    }

    /// <summary>
    /// 移除装备
    /// </summary>
    /// <param name="uid"></param>
    /// <returns></returns>
    public bool RemoveEquip(string uid) {
        // Does not save; SynthEquip saves after removing its materials.
        if (EquipDic.ContainsKey(uid)) {
            EquipDic.Remove(uid);
            return true;
        }

        return false;
    }

    /// <summary>
    /// 通过uid查出装备
    /// </summary>
    /// <param name="uid"></param>
    /// <returns></returns>
    public EquipData GetEquipData(string uid) {
        if (EquipDic.ContainsKey(uid)) {
            return EquipDic[uid];
        }

        return null;
    }

    /// <summary>
    /// 获取装备列表
    /// </summary>
    /// <returns></returns>
    public List<string> GetEquipList() {
        // A snapshot of UIDs, so callers may remove pieces while walking it.
        List<string> ea = new List<string>();
        foreach (var item in EquipDic) {
            ea.Add(item.Key);
        }

        return ea;
    }

    /// <summary>
    /// 合成装备
    /// </summary>
    /// <param name="equiplist">装备的UID</param>
    /// <param name="consume">返回被当作材料的装备的值 （返回的是原装备数据）</param>
    /// <param name="result">返回合成后装备的UID</param>
    /// <returns></returns>
    public bool SynthEquip(List<string> equiplist, string targequip, List<EquipData> consume = null,
        List<string> result = null) {
        // Any material fitted on an airship stops the merge with a tip, unless it is the target
        // itself.
        for (int i = 0; i < equiplist.Count; i++) {
            string equipuid = equiplist[i];
            if (isEquip(equipuid) != -1 && targequip != equipuid) {
                CommonTips_C.ShowUI("text_1248");
                return false;
            }
        }

        var equipdata = GetEquipData(targequip);
        if (equipdata != null) {
            // The target's UpgradeQuality decides success, and only then are materials removed and
            // the result saved. consume gets each material's data before removal, including the
            // target when it is listed among the materials.
            bool issuc = equipdata.UpgradeQuality();
            if (issuc) {
                for (int i = 0; i < equiplist.Count; i++) {
                    string equipuid = equiplist[i];
                    if (consume != null) {
                        var tempdata = GetEquipData(equipuid);
                        consume.Add(tempdata);
                    }

                    // The target stays in EquipDic even when it appears among the materials.
                    if (targequip != equipuid) {
                        RemoveEquip(equipuid);
                    }
                }

                SaveEquip();
                if (result != null) {
                    result.Add(targequip);
                }
            }

            return issuc;
        }

        return false;
    }

    /// <summary>
    /// 合成装备
    /// </summary>
    /// <param name="consume"></param>
    /// <param name="result"></param>
    /// <returns></returns>
    public bool isAutoSynthEquip(List<EquipData> consume = null, List<string> result = null) {
        // Plans merges in two passes over a working copy of all UIDs: pass one takes fitted pieces
        // as targets, pass two the rest. A piece counts as material only while it is still in
        // temparray, so no UID is used twice. Synth types 1 to 4 qualify, and materials must match
        // part and quality colour. Every planned merge then runs through SynthEquip.
        var synthdic = new Dictionary<string, List<string>>();
        var equiplist = GetEquipList();
        var temparray = new List<string>();
        for (int i = 0; i < equiplist.Count; i++) {
            temparray.Add(equiplist[i]);
        }

        int synthType = 0;
        //优先合成已装备的
        for (int i = 0; i < equiplist.Count; i++) {
            string synthuid = equiplist[i];
            if (isEquip(synthuid) == -1) {
                continue;
            }

            EquipData synthdata = GetEquipData(synthuid);
            if (synthdata != null) {
                synthType = synthdata.GetSynthType();
                if (synthType == 1 || synthType == 2 || synthType == 3 || synthType == 4) {
                    var list = GetEquipNum(synthuid, synthdata.Part, synthdata.GetQualityColor(), temparray,
                        synthdata.GetSynthNum());
                    if (list.Count >= synthdata.GetSynthNum()) {
                        for (int j = 0; j < list.Count; j++) {
                            temparray.Remove(list[j]);
                        }

                        synthdic.Add(synthuid, list);
                    }
                }
            }
        }

        for (int i = 0; i < equiplist.Count; i++) {
            string synthuid = equiplist[i];
            // Pieces already planned as a target or material are skipped.
            if (IsHaveSynthDic(equiplist[i], synthdic)) {
                continue;
            }

            EquipData synthdata = GetEquipData(equiplist[i]);
            if (synthdata != null) {
                synthType = synthdata.GetSynthType();

                if (synthType == 1 || synthType == 2 || synthType == 3 || synthType == 4) {
                    var list = GetEquipNum(synthuid, synthdata.Part, synthdata.GetQualityColor(), temparray,
                        synthdata.GetSynthNum());
                    if (list.Count >= synthdata.GetSynthNum()) {
                        for (int j = 0; j < list.Count; j++) {
                            temparray.Remove(list[j]);
                        }

                        // A second-pass target also leaves the pool so it cannot become material
                        // for a later target in this pass.
                        temparray.Remove(synthuid);
                        synthdic.Add(synthuid, list);
                    }
                }
            }
        }

        bool issuc = false;
        foreach (var x in synthdic) {
            for (int y = 0; y < x.Value.Count; y++) {
                var tempdata = GetEquipData(x.Value[y]);
                // Material data is collected before SynthEquip removes the pieces; consume and
                // result are used without a null check, so callers must pass lists.
                consume.Add(tempdata);
            }

            if (SynthEquip(x.Value, x.Key)) {
                issuc = true;
                result.Add(x.Key);
                consume.Add(GetEquipData(x.Key));
            }
        }

        return issuc;
    }


    /// <summary>
    /// 检查是否有合成未合成过的装备
    /// </summary>
    /// <returns></returns>
    public bool IsCanHecheng() {
        // The same two-pass plan as isAutoSynthEquip without carrying it out. Returns true when
        // any planned target passes IsSynthEquip, which can still show the fitted-material tip.
        var synthdic = new Dictionary<string, List<string>>();
        var equiplist = GetEquipList();
        var temparray = new List<string>();
        for (int i = 0; i < equiplist.Count; i++) {
            temparray.Add(equiplist[i]);
        }

        int synthType = 0;
        //优先合成已装备的
        for (int i = 0; i < equiplist.Count; i++) {
            string synthuid = equiplist[i];
            if (isEquip(synthuid) == -1) {
                continue;
            }

            EquipData synthdata = GetEquipData(synthuid);
            if (synthdata != null) {
                synthType = synthdata.GetSynthType();

                if (synthType == 1 || synthType == 2 || synthType == 3 || synthType == 4) {
                    var list = GetEquipNum(synthuid, synthdata.Part, synthdata.GetQualityColor(), temparray,
                        synthdata.GetSynthNum());
                    if (list.Count >= synthdata.GetSynthNum()) {
                        for (int j = 0; j < list.Count; j++) {
                            temparray.Remove(list[j]);
                        }

                        synthdic.Add(synthuid, list);
                    }
                }
            }
        }

        for (int i = 0; i < equiplist.Count; i++) {
            string synthuid = equiplist[i];
            if (IsHaveSynthDic(equiplist[i], synthdic)) {
                continue;
            }

            EquipData synthdata = GetEquipData(equiplist[i]);
            if (synthdata != null) {
                synthType = synthdata.GetSynthType();

                if (synthType == 1 || synthType == 2 || synthType == 3 || synthType == 4) {
                    var list = GetEquipNum(synthuid, synthdata.Part, synthdata.GetQualityColor(), temparray,
                        synthdata.GetSynthNum());
                    if (list.Count >= synthdata.GetSynthNum()) {
                        for (int j = 0; j < list.Count; j++) {
                            temparray.Remove(list[j]);
                        }

                        temparray.Remove(synthuid);
                        synthdic.Add(synthuid, list);
                    }
                }
            }
        }

        bool issuc = false;
        foreach (var x in synthdic) {
            if (GetEquipData(x.Key).GetSynthNum() <= x.Value.Count) {
                if (IsSynthEquip(x.Value, x.Key) == true) {
                    issuc = true;
                }
            }
        }

        return issuc;
    }

    /// <summary>
    /// 根据id合成
    /// </summary>
    public bool IsCanHecheng(string uid) {
        // Counts unfitted pieces of the same part and quality colour as uid, leaving uid out, up
        // to GetSynthNum; true once that many are found. uid must exist in EquipDic.
        var ed = GetEquipData(uid);
        List<string> uids = new List<string>();
        var equiplist = GetEquipList();
        var synthNum = ed.GetSynthNum();
        var synqulity = ed.GetQualityColor();
        var part = ed.Part;
        for (int i = 0; i < equiplist.Count; i++) {
            var tempdata = GetEquipData(equiplist[i]);
            if (uid == equiplist[i]) {
                continue;
            }

            if (uids.Count >= synthNum) {
                break;
            }

            if (isEquip(equiplist[i]) != -1) {
                continue;
            }

            if (tempdata.Part == part) {
                if (tempdata.GetQualityColor() == synqulity) {
                    uids.Add(equiplist[i]);
                }
            }
        }

        if (uids.Count >= ed.GetSynthNum()) {
            return true;
        }

        return false;
    }

    /// <summary>
    /// The checks of SynthEquip without changing anything.
    /// </summary>
    public bool IsSynthEquip(List<string> equiplist, string targequip) {
        for (int i = 0; i < equiplist.Count; i++) {
            string equipuid = equiplist[i];
            if (isEquip(equipuid) != -1 && targequip != equipuid) {
                CommonTips_C.ShowUI("text_1248");
                return false;
            }
        }

        var equipdata = GetEquipData(targequip);
        if (equipdata != null) {
            return true;
        }

        return false;
    }

    bool IsHaveInList(string uid, List<string> synList) {
        for (int i = 0; i < synList.Count; i++) {
            if (synList[i] == uid) {
                return true;
            }
        }

        return false;
    }


    /// <summary>
    /// True when uid is already a planned target or one of the planned materials.
    /// </summary>
    bool IsHaveSynthDic(string uid, Dictionary<string, List<string>> synthdic) {
        foreach (var dic in synthdic) {
            if (uid == dic.Key) {
                return true;
            }

            if (dic.Value.Contains(uid)) {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// 装备升级
    /// </summary>
    /// <param name="uid"></param>
    /// <returns></returns>
    public bool UpgradeEquip(string uid) {
        // Saves only when the upgrade succeeds.
        var data = GetEquipData(uid);
        if (data != null) {
            bool issuc = data.Upgrade();
            if (issuc) {
                SaveEquip();
            }

            return issuc;
        }

        return false;
    }

    /// <summary>
    /// Saves only when OneKeyUpgrade returns 0. Other codes come from EquipData, and 3 is also
    /// returned here for an unknown uid.
    /// </summary>
    public int OneKeyUpgradeEquip(string uid) {
        var data = GetEquipData(uid);
        if (data != null) {
            int issuc = data.OneKeyUpgrade();

            if (issuc == 0) {
                SaveEquip();
            }

            return issuc;
        }

        return 3; // 获取装备信息出错，异常
    }
    #endregion

    #region 装备合成使用方法

    /// <summary>
    /// 获取对应id的装备(根据id返回装备)
    /// </summary>
    public List<string> GetEquipNum(int id) {
        // Every UID whose config id equals id, fitted or not.
        List<string> equipList = new List<string>();
        foreach (var item in EquipDic) {
            if (item.Value.EquipID == id) {
                equipList.Add(item.Key);
            }
        }

        return equipList;
    }

    /// <summary>
    /// 返回指定数量的 id 对应的装备 (根据Id返回装备)
    /// </summary>
    public List<string> GetEquipNum(string uid, int id, EquipQuality quality, List<string> EquipArray, int num = 3) {
        // Collects up to num unfitted pieces from EquipArray with the same config id and quality
        // colour, skipping uid. The count test comes first in each step, so the loop stops as soon
        // as num pieces are held.
        List<string> uids = new List<string>();
        for (int i = 0; i < EquipArray.Count; i++) {
            var tempdata = GetEquipData(EquipArray[i]);
            if (uid == EquipArray[i]) {
                continue;
            }

            if (uids.Count >= num) {
                break;
            }

            if (isEquip(EquipArray[i]) != -1) {
                continue;
            }

            if (tempdata.EquipID == id) {
                if (tempdata.GetQualityColor() == quality) {
                    uids.Add(EquipArray[i]);
                }
            }
        }

        return uids;
    }

    /// <summary>
    /// 返回指定数量的 id 对应的装备 (根据部位返回装备)
    /// </summary>
    public List<string> GetEquipNum(string uid, EquipPart part, EquipQuality quality, List<string> EquipArray,
        int num = 3) {
        // The same selection as the overload above, matched by part instead of config id.
        List<string> uids = new List<string>();
        for (int i = 0; i < EquipArray.Count; i++) {
            var tempdata = GetEquipData(EquipArray[i]);
            if (uid == EquipArray[i]) {
                continue;
            }

            if (uids.Count >= num) {
                break;
            }

            if (isEquip(EquipArray[i]) != -1) {
                continue;
            }

            if (tempdata.Part == part) {
                if (tempdata.GetQualityColor() == quality) {
                    uids.Add(EquipArray[i]);
                }
            }
        }

        return uids;
    }

    /// <summary>
    /// 返回指定数量的 id 对应的装备 (根据Id返回装备)
    /// </summary>
    public List<string> GetEquipNum(string uid, int id, EquipQuality quality, int num = 3) {
        // The same selection as the list-based overload, but over all of EquipDic in dictionary
        // order.
        List<string> uids = new List<string>();
        foreach (var res in EquipDic) {
            if (uid == res.Key) {
                continue;
            }

            if (uids.Count >= num) {
                break;
            }

            if (isEquip(res.Key) != -1) {
                continue;
            }

            if (res.Value.EquipID == id) {
                if (res.Value.GetQualityColor() == quality) {
                    uids.Add(res.Key);
                }
            }
        }

        return uids;
    }

    /// <summary>
    /// 返回指定数量的 部位 对应的装备 (根据部位返回装备)
    /// </summary>
    public List<string> GetEquipNum(string uid, EquipPart part, EquipQuality quality, int num = 3) {
        // The part-based selection over all of EquipDic in dictionary order.
        List<string> uids = new List<string>();
        foreach (var res in EquipDic) {
            if (uid == res.Key) {
                continue;
            }

            if (uids.Count >= num) {
                break;
            }

            if (isEquip(res.Key) != -1) {
                continue;
            }

            if (res.Value.Part == part) {
                if (res.Value.GetQualityColor() == quality) {
                    uids.Add(res.Key);
                }
            }
        }

        return uids;
    }

    #endregion

    #region 飞行器系统使用方法
    /// <summary>
    /// 添加一个飞行器
    /// </summary>
    /// <param name="id"></param>
    public void AddFlyShip(int id,bool unlock) {
        // An existing id keeps its level and equipment; a won airship (unlock true) is unlocked.
        if (FlyShipDic.ContainsKey(id)) {
            if (unlock && !FlyShipDic[id].UnLock) {
                FlyShipDic[id].UnLock = true;
                SaveShip();
            }
        } else {
            // A new airship starts from FlyShipData's defaults for level and fitted equipment.
            FlyShipData ship = new FlyShipData(id);

            ship.UnLock = unlock;
            
            FlyShipDic.Add(id, ship);
            SaveShip();
        }
    }

    /// <summary>
    /// 根据飞行器Id 获取飞行器数据
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public FlyShipData GetFlyShipData(int id) {
        if (FlyShipDic.ContainsKey(id)) {
            return FlyShipDic[id];
        }

        return null;
    }

    public EquipData GetNowShipAtkAndHp(EquipPart equipPart)
    {
        // Equipment fitted in the given part of the selected airship, or null when the slot is
        // empty; the selected ShipID must exist in FlyShipDic.
        int shipid = ShipID;
        string equipUid = GetFlyShipData(shipid).GetPartEquip(equipPart);
        var data = PlayerManager.Instance.GetEquipData(equipUid);
        if (data != null)
        {
            return data;
        }
        
        return null;
    }

    /// <summary>
    /// 判断是否装备了这个装备
    /// </summary>
    /// <param name="equipid"></param>
    /// <returns></returns>
    public int isEquip(string equipid) {
        // Id of the first airship, in dictionary order, whose slots hold this UID; -1 when it is
        // fitted nowhere. The synthesis code uses -1 to treat a piece as free material.
        foreach (var item in FlyShipDic) {
            FlyShipData fsd = item.Value;
            if (fsd != null) {
                if (fsd.isEquip(equipid)) {
                    return item.Key;
                }
            }
        }

        return -1;
    }

    /// <summary>
    /// 给出的装备id装备到装备栏里
    /// </summary>
    /// <param name="equipid"></param>
    /// <returns></returns>
    public int EquipItem(string equipid) {
        // A piece already fitted stays with its current airship; otherwise it goes to the selected
        // one. Non-zero results from NewEquipItem are saved and returned, and 0 is also returned
        // when the airship is missing.
        int needRefresh = isEquip(equipid);
        //装备新装备
        if (needRefresh == -1) {
            needRefresh = ShipID;
        }

        FlyShipData fsd = GetFlyShipData(needRefresh);
        if (fsd != null) {
            int issuc = fsd.NewEquipItem(equipid);
            if (issuc != 0) {
                SaveShip();
            }

            return issuc;
        }

        return 0;
    }

    /// <summary>
    /// 飞行器升级
    /// </summary>
    /// <param name="shipid"></param>
    /// <returns></returns>
    public bool UpgradeShip(int shipid) {
        FlyShipData shipdata = GetFlyShipData(shipid);
        if (shipdata != null) {
            // Saves only when the upgrade succeeds.
            bool issuc = shipdata.Upgrade();
            if (issuc) {
                SaveShip();
            }

            return issuc;
        }

        return false;
    }

    /// <summary>
    /// A new list on each call, in dictionary order; SaveShip writes the ships in this order.
    /// </summary>
    public List<FlyShipData> GetShipArray() {
        var _dic = new List<FlyShipData>();
        foreach (var item in FlyShipDic)
        {
            _dic.Add(item.Value);
        }
        return _dic;
    }

    /// <summary>
    /// Signed running count per part. Entries are kept even at 0, and GetAllScrollList skips them.
    /// </summary>
    public void UpdateUpItem(EquipPart par, int num) {
        if (EquipUpItemDic.ContainsKey(par)) {
            EquipUpItemDic[par] += num;
        } else {
            EquipUpItemDic.Add(par, num);
        }
    }

    /// <summary>
    /// Scroll items for every part with a non-zero count, turned back into item ids by
    /// GetScrollIdByPart.
    /// </summary>
    public List<AwardItem> GetAllScrollList() {
        List<AwardItem> item = new List<AwardItem>();
        foreach (var data in EquipUpItemDic) {
            if (data.Value != 0) {
                AwardItem it = new AwardItem();
                it.itemId = GetScrollIdByPart(data.Key);
                it.itemNum = data.Value;
                it.type = 1;
                item.Add(it);
            }
        }

        return item;
    }

    /// <summary>
    /// The six parts map to item ids 1017 to 1022; any other part falls back to 1017.
    /// </summary>
    public int GetScrollIdByPart(EquipPart part) {
        if (part == EquipPart.Cabin) {
            return 1017;
        } else if (part == EquipPart.Armor) {
            return 1018;
        } else if (part == EquipPart.Pedestal) {
            return 1019;
        } else if (part == EquipPart.MainArtillery) {
            return 1020;
        } else if (part == EquipPart.SecondaryGun) {
            return 1021;
        } else if (part == EquipPart.Core) {
            return 1022;
        }

        return 1017;
    }

    public int GetEquipUpItemNum(EquipPart par) {
        if (EquipUpItemDic.ContainsKey(par)) {
            return EquipUpItemDic[par];
        }

        return 0;
    }
    #endregion

    #region DB数据
    /// <summary>
    /// 生成随机ID
    /// </summary>
    public string GetID() {
        // Current millisecond (0 to 999) followed by a random number from -10000000 up to but not
        // including 10000000; for example 42 and -1234 give "42-1234".
        return System.DateTime.Now.Millisecond.ToString() + UnityEngine.Random.Range(-10000000, 10000000);
    }
    
    
    
    /// <summary>
    /// 存储飞行器
    /// </summary>
    public void SaveShip() {
        // Stores id, level, fitted equipment and unlock flag for each airship; SetData reads the
        // same fields back.
        var saveList = GetShipArray();
        List<FlyShipSaveData> _lists = new List<FlyShipSaveData>();
        for (int i = 0; i < saveList.Count; i++)
        {
            var data = new FlyShipSaveData();
            data.id = saveList[i].ID;
            data.level = saveList[i].Level;
            data.equiplist = saveList[i].GetEquipArray();
            data.unlock = saveList[i].UnLock;
            _lists.Add(data);
        }

        var _save = JsonMapper.ToJson(_lists);
        PlayerPrefs.SetString("SaveShip"+uidData, _save);
    }

    /// <summary>
    /// 存储章节进度
    /// </summary>
    public void SaveChapterData() {
        // Reward states are flattened into one int list of key, value pairs: {3:1, 5:0} is saved
        // as [3, 1, 5, 0].
        List<ChapterSaveData> chapterSaveList = new List<ChapterSaveData>();
        foreach (var chapter in chapterDic) {
            ChapterSaveData userChapterTempData = new ChapterSaveData();
            userChapterTempData.chapterid = chapter.Key;
            userChapterTempData.maxindex = chapter.Value.MaxIndex;
            userChapterTempData.chapterstate = chapter.Value.GetChapterState();
            userChapterTempData.rewardDic = new List<int>();
            userChapterTempData.fightcount = chapter.Value.FightCount;
            foreach (var rewardIndex in chapter.Value.RewardDic) {
                userChapterTempData.rewardDic.Add(rewardIndex.Key);
                userChapterTempData.rewardDic.Add(rewardIndex.Value);
            }

            chapterSaveList.Add(userChapterTempData);
        }

        string chapterDicList = JsonMapper.ToJson(chapterSaveList);
        PlayerPrefs.SetString("chapter" + uid, chapterDicList);
    }

    /// <summary>
    /// 保存装备进度
    /// </summary>
    public void SaveEquip() {
        // Saves uid, level, config id and quality for each piece; SetData rebuilds EquipData from
        // these four values.
        var uids = GetEquipList();
        List<EquipSaveData> _lists = new List<EquipSaveData>();
        for (int i = 0; i < uids.Count; i++)
        {
            var equip = GetEquipData(uids[i]);
            if (equip != null)
            {
                EquipSaveData _savedata = new EquipSaveData();
                _savedata.uid = equip.UID;
                _savedata.level = equip.Level;
                _savedata.id = equip.EquipID;
                _savedata.quality = equip.Quality;
                _lists.Add(_savedata);
            }
        }
        
        var _save = JsonMapper.ToJson(_lists);
        PlayerPrefs.SetString("SaveEquip"+uidData, _save);
    }
    /// <summary>
    /// 存储英雄进度
    /// </summary>
    public void SaveCardData() {
        // Cards whose id is no longer in SoldierConfig are left out of the save.
        List<CardSaveData> cardSaveList = new List<CardSaveData>();
        foreach (var card in cardDic) {
            if (SoldierConfig.Instance.GetItem(card.Value.CardID) != null) {
                CardSaveData userCardTempData = new CardSaveData();
                userCardTempData.cardid = card.Value.CardID;
                userCardTempData.cardexp = card.Value.CardEXP;
                userCardTempData.cardnum = card.Value.CardCount;
                userCardTempData.cardlv = card.Value.CardLv;
                cardSaveList.Add(userCardTempData);
            }
        }
        
        string cardDicList = JsonMapper.ToJson(cardSaveList);
        PlayerPrefs.SetString("card" + uid, cardDicList);
    }

    /// <summary>
    /// 保存出战英雄进度
    /// </summary>
    public void SaveFightCardData() {
        // Stored as Vector2Int(slot, card id), the shape UpdateCardData reads back.
        List<Vector2Int> fightCard = new List<Vector2Int>();
        foreach (var card in cardFightDic) {
            fightCard.Add(new Vector2Int(card.Key, card.Value));
        }

        string fightDicList = JsonMapper.ToJson(fightCard);
        PlayerPrefs.SetString("fightcard" + uid, fightDicList);
    }

    #endregion

    #region 广告数据
    /// <summary>
    /// 初始化广告保存数据
    /// </summary>
    public void UpdateAdSaveInfo() {
        // Loads today's counters; a save without an ad_buy_diamond field gets the config value.
        // Records 24 hours or older, by TimeSpan.Days, are rebuilt from config and saved. Example:
        // saved at 23:00 and loaded at 08:00 the next day is only 9 hours, so it is kept here, but
        // ADIsNextDay then sees a new date and the next getter rebuilds it.
        AdSaveData = null;
        string time = PlayerPrefs.GetString("AdSaveData" + uid);
        if (!string.IsNullOrEmpty(time))
        {
            AdSaveData = JsonMapper.ToObject<AdSaveData>(time);
            if (!time.Contains("ad_buy_diamond"))
            {
                AdSaveData.ad_buy_diamond = gameInitInfo.ad_buy_diamond;
            }
                TimeSpan _span = (DateTime.Now - new DateTime(AdSaveData.time_ticks));
            if (_span.Days > 0) {
                AdSaveData = null;
            }
        }

        if (AdSaveData == null) {
            InitAdSaveData();
            SaveAdData();
        }
    }

    /// <summary>
    /// 初始化广告数据
    /// </summary>
    void InitAdSaveData() {
        // Fresh counters from config, stamped with the current time; the two health counters take
        // the x component of their config vectors.
        AdSaveData = new AdSaveData();
        AdSaveData.time_ticks = System.DateTime.Now.Ticks;
        AdSaveData.dimond_buy_health = this.gameInitInfo.dimond_buy_health.x;
        AdSaveData.ad_buy_health = this.gameInitInfo.ad_buy_health.x;
        AdSaveData.doubleget_patrol = this.gameInitInfo.doubleget_patrol;
        AdSaveData.fast_patrol = this.gameInitInfo.fast_patrol;
        AdSaveData.ad_buy_gold = this.gameInitInfo.ad_buy_gold;
        AdSaveData.ad_buy_treasure = this.gameInitInfo.ad_buy_treasure;
        AdSaveData.ad_buy_ship = this.gameInitInfo.ad_buy_ship;
        AdSaveData.ad_buy_diamond = this.gameInitInfo.ad_buy_diamond;

        AdSaveData.reborn_count = gameInitInfo.reborn_count;
    }

    /// <summary>
    /// 可购买体力次数
    /// </summary>
    /// <returns></returns>
    public int DimondBuyHealth() {
        // Each getter rebuilds the counters when they are missing or date from an earlier day, but
        // only in memory; the rebuilt set reaches storage on the next SaveAdData.
        if (AdSaveData == null || ADIsNextDay()) {
            AdSaveData = null;
            InitAdSaveData();
        }

        return AdSaveData.dimond_buy_health;
    }

    /// <summary>
    /// 免费购买体力
    /// </summary>
    /// <returns></returns>
    public int ADBuyHealth() {
        if (AdSaveData == null || ADIsNextDay()) {
            AdSaveData = null;
            InitAdSaveData();
        }

        return AdSaveData.ad_buy_health;
    }

    /// <summary>
    /// 翻倍巡逻
    /// </summary>
    /// <returns></returns>
    public int DoubleGetPatrol() {
        if (AdSaveData == null || ADIsNextDay()) {
            AdSaveData = null;
            InitAdSaveData();
        }

        return AdSaveData.doubleget_patrol;
    }

    /// <summary>
    /// 快速巡逻
    /// </summary>
    /// <returns></returns>
    public int FastPatrol() {
        if (AdSaveData == null || ADIsNextDay()) {
            AdSaveData = null;
            InitAdSaveData();
        }

        return AdSaveData.fast_patrol;
    }

    /// <summary>
    /// 免费领取金币
    /// </summary>
    /// <returns></returns>
    public int ADBuyGold() {
        if (AdSaveData == null || ADIsNextDay()) {
            AdSaveData = null;
            InitAdSaveData();
        }

        return AdSaveData.ad_buy_gold;
    }

    /// <summary>
    /// 看视频开宝箱
    /// </summary>
    /// <returns></returns>
    public int ADBuyTreasure() {
        if (AdSaveData == null || ADIsNextDay()) {
            AdSaveData = null;
            InitAdSaveData();
        }

        return AdSaveData.ad_buy_treasure;
    }

    /// <summary>
    /// 飞行器积分
    /// </summary>
    /// <returns></returns>
    public int ADBuyShip() {
        if (AdSaveData == null || ADIsNextDay()) {
            AdSaveData = null;
            InitAdSaveData();
        }

        return AdSaveData.ad_buy_ship;
    }

    /// <summary>
    /// 广告获得钻石
    /// </summary>
    /// <returns></returns>
    public int ADBuyDiamond() {
        if (AdSaveData == null || ADIsNextDay()) {
            AdSaveData = null;
            InitAdSaveData();
        }

        return AdSaveData.ad_buy_diamond;
    }

    /// <summary>
    /// 剩余可复活次数
    /// </summary>
    /// <returns></returns>
    public int RebornCount() {
        if (AdSaveData == null || ADIsNextDay()) {
            AdSaveData = null;
            InitAdSaveData();
        }

        return AdSaveData.reborn_count;
    }

    /// <summary>
    /// 判断是否是下一天了  刷新广告  的次数
    /// </summary>
    /// <returns></returns>
    public bool ADIsNextDay() {
        if (AdSaveData == null) {
            return false;
        }

        // Compares calendar dates, so 23:59 and 00:01 count as different days.
        DateTime _before = new DateTime(AdSaveData.time_ticks);
        DateTime _now = DateTime.Now;
        return _now.Date > _before.Date;
    }

    /// <summary>
    /// 保存广告数据
    /// </summary>
    public void SaveAdData() {
        // Rolls the counters over before writing when the date has changed, so an earlier day's
        // counts are not stored as today's.
        if (AdSaveData == null) {
            return;
        }

        if (ADIsNextDay()) {
            AdSaveData = null;
            InitAdSaveData();
        }

        string stringd = JsonMapper.ToJson(AdSaveData);
        if (!string.IsNullOrEmpty(stringd)) {
            PlayerPrefs.SetString("AdSaveData"+uid, stringd);
        }
    }

    /// <summary>
    /// 判断当前广告是否可以使用
    /// </summary>
    /// <param name="adType"></param>
    /// <param name="scendtype"></param>
    /// <returns></returns>
    public bool CanPlayAd(string adType, string scendtype = "") {
        // Reads the counters as they are, without a date check, so AdSaveData must already be
        // loaded. Resurrection and skill-choice ads are always allowed; a treasure box ad needs
        // scendtype ship or soldier, and any other value, like an unknown adType, gives false.
        switch (adType) {
            case AdType.dimond_physical_strength:
                return AdSaveData.dimond_buy_health > 0;
            case AdType.purchase_physical_strength:
                return AdSaveData.ad_buy_health > 0;
            case AdType.quick_patrol:
                return AdSaveData.fast_patrol > 0;
            case AdType.daily_free_coins:
                return AdSaveData.ad_buy_gold > 0;
            case AdType.advertising_treasure_box:
                switch (scendtype) {
                    case AdScendType.ship:
                        return AdSaveData.ad_buy_ship > 0;
                    case AdScendType.soldier:
                        return AdSaveData.ad_buy_treasure > 0;
                }

                break;
            case AdType.resurrection:
            case AdType.choose_skill:

                return true;
            case AdType.double_offline_revenue:
                return AdSaveData.doubleget_patrol > 0;

            case AdType.advertising_diamond:
                return AdSaveData.ad_buy_diamond > 0;
        }

        return false;
    }

    /// <summary>
    /// 广告成功或者失败的情况个去除广告次数
    /// </summary>
    /// <param name="adType"></param>
    /// <param name="scendtype"></param>
    public void OnAdEnd(string adType, string scendtype = "") {
        // Spends one use of the matching counter and saves; the types that CanPlayAd always allows
        // spend nothing.
        switch (adType) {
            case AdType.dimond_physical_strength:
                AdSaveData.dimond_buy_health -= 1;
                break;
            case AdType.purchase_physical_strength:
                AdSaveData.ad_buy_health -= 1;
                break;
            case AdType.quick_patrol:
                AdSaveData.fast_patrol -= 1;
                break;
            case AdType.daily_free_coins:
                AdSaveData.ad_buy_gold -= 1;
                break;
            case AdType.advertising_treasure_box:
                switch (scendtype) {
                    case AdScendType.ship:
                        AdSaveData.ad_buy_ship -= 1;
                        break;
                    case AdScendType.soldier:
                        AdSaveData.ad_buy_treasure -= 1;
                        break;
                }

                break;
            case AdType.resurrection:
            case AdType.choose_skill:
                break;
            case AdType.double_offline_revenue:
                AdSaveData.doubleget_patrol -= 1;
                break;
            case AdType.advertising_diamond:
                AdSaveData.ad_buy_diamond -= 1;
                break;
        }

        SaveAdData();
    }
    #endregion
}
