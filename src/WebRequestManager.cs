/*
 * Acts as the game's HTTP gateway. A lazily created MonoBehaviour that survives scene loads builds
 * GET URLs from the configured server root plus the current player uid. It starts a
 * WebRequestDownInfo coroutine for each call, parses the JSON reply with LitJson and reports the
 * outcome through a caller-supplied callback. Most gameplay replies go through GetValue, which
 * applies returned player, chapter and ad data to PlayerManager, shows reward tips and may start
 * follow-up refreshes. Token and mail calls treat code 200 as success, while replies read through
 * GetValue treat code 0 as success. It also chains config loaders one after another and downloads
 * asset bundles.
 */
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Callbacks passed to these methods run later, from coroutines started on this component. Unity
/// stops those coroutines if this GameObject is destroyed while a request is in flight, so their
/// callbacks would not run.
/// </summary>
public class WebRequestManager : MonoBehaviour
{
    private static WebRequestManager instance;
    /// <summary>
    /// On first access this creates a GameObject named webrequest, marks it DontDestroyOnLoad so it
    /// outlives scene changes, and adds this component. Later accesses return the cached component
    /// until Dispose clears the static field.
    /// </summary>
    public static WebRequestManager Instance {
        get
        {
            if (instance==null)
            {
                GameObject go = new GameObject("webrequest");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<WebRequestManager>();
            }
            return instance;
        }
    }
    /// <summary>
    /// Session token, taken from a token-refresh reply whose code is 200. It starts empty, and none
    /// of the URLs built in this class append it.
    /// </summary>
    public string token = "";

    /// <summary>
    /// Re-read from ServerConfig on every access, so each request uses whatever server root is
    /// current when its URL is built. Endpoint paths such as user/info are appended with no
    /// separator in between.
    /// </summary>
    private string url { get { return ServerConfig.Instance.GetServerUrl(); } }
    private string newUrl { get { return "https://service.example/api/"; } }
    public string fileurl { get { return ServerConfig.Instance.GetConfigUrl(); } }

    public void InitManager() {

    }

    #region Login
    /// <summary>
    /// The uid is read when this property is evaluated, not when the manager is created. The URL
    /// therefore always reflects the latest PlayerManager.uidData.
    /// </summary>
    private string UpdateTokenUrl
    {
        get
        {
            string uid = PlayerManager.Instance.uidData;
            return url + "user/info?uid=" + uid;
        }
    }
    /// <summary>
    /// Replaces token only when the reply's code is 200. Any other code, or a failed request,
    /// leaves the previous token in place and only logs a warning; the caller gets no callback
    /// either way.
    /// </summary>
    public void UpdateTokenAction()
    {
        WebRequestDownInfo info = new WebRequestDownInfo();
        // Down receives the URL, a success callback given the downloaded text, a third argument
        // left null here, and a final callback for a failed request. The same shape is used by
        // every request in this class.
        StartCoroutine(info.Down(UpdateTokenUrl, (downinfo) =>
        {
            string downtext = downinfo.text;
            Debug.Log("更新token信息");
            LoginTempData temp = JsonMapper.ToObject<LoginTempData>(downtext);
            if (temp.code == 200)
            {
                token = temp.data.token;
                Debug.LogWarning("更新token信息成功");

            }
            else
            {
                Debug.LogWarning("更新token信息失败");
            }
        }, null, () =>
        {
            Debug.LogWarning("更新token信息失败");
        }));
    }
    private string LoginUrl
    {
        get
        {
            string uid = PlayerManager.Instance.uidData;
            return url + "user/info?uid=" + uid;
        }
    }
    /// <summary>
    /// Resolves the player uid locally, with no network call. A uid stored under the player_uid key
    /// in PlayerPrefs is reused; otherwise PlayerManager generates one and it is saved so later
    /// launches reuse it. The callback then runs synchronously with true.
    /// </summary>
    public void Login(Action<bool> LoginAction)
    {
        string uidStr = PlayerPrefs.GetString("player_uid");
        if (string.IsNullOrEmpty(uidStr))
        {
            uidStr = PlayerManager.Instance.GetID();
            PlayerPrefs.SetString("player_uid", uidStr);
        }
        // Must run before any endpoint URL is built, because every per-endpoint URL property reads
        // uidData at the moment it is evaluated.
        PlayerManager.Instance.uidData = uidStr;
        LoginAction?.Invoke(true);
    }

    private void LoginWeb(Action<bool> LoginAction,string re_url=null)
    {
        WebRequestDownInfo info = new WebRequestDownInfo();
        if (re_url == null)
            re_url = LoginUrl;
        StartCoroutine(info.Down(re_url, (downinfo) =>
        {
            string downtext = downinfo.text;
            Debug.Log("登录获取信息");
            LoginTempData temp = JsonMapper.ToObject<LoginTempData>(downtext);
            if (temp.code == 200)
            {
                string userid = temp.data.user_id;
                token = temp.data.token;
                PlayerManager.Instance.uidData = userid;
                
                GetPlayerInfo(LoginAction);
            }
            else
            {
                Debug.LogWarning("获取角色信息失败");
                CommonTips_C.ShowUI(temp.msg);
                LoginAction?.Invoke(false);
            }
        }, null, () =>
        {
            Debug.LogWarning("获取失败");
            LoginAction?.Invoke(false);
        }));
    }


    private void GetPlayerInfo(Action<bool> LoginAction)
    {
        WebRequestDownInfo info = new WebRequestDownInfo();
        string re_url = LoginUrl;
        StartCoroutine(info.Down(re_url, (downinfo) =>
        {
            string downtext = downinfo.text;
            Debug.Log("获取角色信息:" + downtext);
            PlayerInfoTempData temp = JsonMapper.ToObject<PlayerInfoTempData>(downtext);
            if (temp.code==200)
            {
                PlayerManager.Instance.SetData(temp.data, () =>
                {
                    LoginAction?.Invoke(true);
                });
            }
            else
            {
                Debug.LogWarning("获取角色信息失败");
                CommonTips_C.ShowUI(temp.msg);
                LoginAction?.Invoke(false);
            }
        }, null, () =>
        {
            Debug.LogWarning("获取角色信息失败");
            LoginAction?.Invoke(false);
        }));
    }
    #endregion

    #region Chapter battle
    /// <summary>
    /// Holds {0} for chapter and {1} for waves, which EnterGame fills with string.Format. For
    /// example, uid abc, chapter 3 and waves 5 give
    /// Chapter/startGame?uid=abc&amp;chapter=3&amp;waves=5 after the server root.
    /// </summary>
    private string StartGameUrl
    {
        get
        {
            string uid = PlayerManager.Instance.uidData;
            return url + "Chapter/startGame?uid=" + uid + "&chapter={0}&waves={1}";
        }
    }
    /// <summary>
    /// Shows the processing overlay for the whole request. Success means the code returned by
    /// GetValue is 0; GetValue runs with getType LevelStart and reward tips enabled.
    /// </summary>
    public void EnterGame(Action<bool> action, int chapter,int waves)
    {
        ProcessLoadingUI_C.ShowUI();
        WebRequestDownInfo info = new WebRequestDownInfo();
        string re_url = string.Format(StartGameUrl,chapter,waves);
        StartCoroutine(info.Down(re_url, (downinfo) =>
        {
            // The overlay is closed first on both the success and the failure path, so it never
            // stays open after the request ends.
            ProcessLoadingUI_C.CloseUI();
            string downtext = downinfo.text;
            Debug.Log("进入战斗:" + downtext);
            // GetValue applies returned player and chapter data, and may show tips, before the
            // code check below decides success.
            ReceiveTempData temp = GetValue(downtext, "LevelStart", true);
            if (temp.code == 0)
            {
                action?.Invoke(true);
            }
            else
            {
                action?.Invoke(false);
            }
        }, null, () =>
        {
            ProcessLoadingUI_C.CloseUI();
            Debug.LogWarning("进入战斗 获取失败");
            action?.Invoke(false);
        }));
    }

    private string EndGameUrl
    {
        get
        {
            string uid = PlayerManager.Instance.uidData;
            return url + "Chapter/endGame?uid=" + uid + "&chapter={0}&waves={1}";
        }
    }

    /// <summary>
    /// Reports the waves value from the reply on code 0. Any other code, or a failed request, gives
    /// false with -1. GetValue runs with an empty getType and its default of showing reward tips.
    /// </summary>
    public void EndGame(Action<bool,int> action, int chapter, int waves)
    {
        WebRequestDownInfo info = new WebRequestDownInfo();
        string re_url = string.Format(EndGameUrl,chapter,waves);
        StartCoroutine(info.Down(re_url, (downinfo) =>
        {
            string downtext = downinfo.text;
            Debug.Log("波次:" + downtext);
            ReceiveTempData temp = GetValue(downtext, "");
            if (temp.code == 0)
            {
                // Reads waves from the same userData block that GetValue has just applied to
                // PlayerManager.
                action?.Invoke(true, temp.data.userData.waves);
            }
            else
            {
                action?.Invoke(false, -1);
            }
        }, null, () =>
        {
            Debug.LogWarning("波次 获取失败");
            action?.Invoke(false, -1);
        }));
    }


    private string OverGameUrl
    {
        get
        {
            string uid = PlayerManager.Instance.uidData;
            return url + "Chapter/overReward?uid=" + uid + "&chapter={0}&waves={1}&win={2}";
        }
    }
    /// <summary>
    /// Hands the reply's special block (rewards, chapter stats, ad counts) to the caller on code 0,
    /// and null on any other code or on a failed request.
    /// </summary>
    public void OverGame(Action<ReceiveUserSpecailTempData> action, int chapter, int waves, bool isWin)
    {
        WebRequestDownInfo info = new WebRequestDownInfo();
        // The win flag is encoded as 1 or 0 in the query. For example, chapter 2, waves 10 and a
        // loss give chapter=2&waves=10&win=0.
        string re_url = string.Format(OverGameUrl, chapter, waves, isWin ? 1 : 0);
        StartCoroutine(info.Down(re_url, (downinfo) =>
        {
            string downtext = downinfo.text;
            Debug.Log("结束战斗:" + downtext);
            // Reward tips are off for this reply. The fourth argument lands in GetValue's
            // isUpdateCurSelect parameter, so isWin is what reaches UpdatePlayerData and any
            // follow-up GetUserData refresh.
            ReceiveTempData temp = GetValue(downtext, "Level", false, isWin);
            if (temp.code == 0)
            {
                action?.Invoke(temp.data.special);
            }
            else
            {
                action?.Invoke(null);
            }
        }, null, () =>
        {
            Debug.LogWarning("结束战斗 获取失败");
            action?.Invoke(null);
        }));
    }


    private string OverGameDoubleUrl
    {
        get
        {
            string uid = PlayerManager.Instance.uidData;
            return url + "chapter/doubleReward?uid=" + uid;
        }
    }
    /// <summary>
    /// Sends only the uid, with no chapter or waves. GetValue runs with tips off and getType
    /// LevelDouble.
    /// </summary>
    public void OverGameDouble(Action<bool> action)
    {
        WebRequestDownInfo info = new WebRequestDownInfo();
        string re_url = OverGameDoubleUrl;
        StartCoroutine(info.Down(re_url, (downinfo) =>
        {
            string downtext = downinfo.text;
            Debug.Log("战斗结束 双倍领取:" + downtext);
            ReceiveTempData temp = GetValue(downtext, "LevelDouble", false);
            // True exactly when GetValue reports code 0.
            action?.Invoke(temp.code == 0);
        }, null, () =>
        {
            Debug.LogWarning("战斗结束 双倍领取 获取失败");
            action?.Invoke(false);
        }));
    }

    private string GetChapterRewardUrl
    {
        get
        {
            string uid = PlayerManager.Instance.uidData;
            return url + "Chapter/getReward?uid=" + uid + "&chapter={0}&waves={1}";
        }
    }
    /// <summary>
    /// Opens the reward chest for a chapter and waves, with GetValue's own tips off. On code 0 it
    /// shows the chest reward panel when the reply lists any card or item, then always reports
    /// true. Any other code shows tip text_1204 and reports false.
    /// </summary>
    public void GetReward(Action<bool> action, int chapter,int waves)
    {
        WebRequestDownInfo info = new WebRequestDownInfo();
        string re_url = string.Format(GetChapterRewardUrl, chapter, waves);
        StartCoroutine(info.Down(re_url, (downinfo) =>
        {
            string downtext = downinfo.text;
            Debug.Log("开启关卡宝箱:" + downtext);
            ReceiveTempData temp = GetValue(downtext, "LevelBox", false);

            if (temp.code == 0)
            {
                if (temp.data.special != null)
                {
                    // Builds id:number pairs joined by |, cards first and items after. For
                    // example, cards [(7,1)] and items [(2,50),(3,10)] give 7:1|2:50|3:10. Only
                    // the string's emptiness is tested, so it serves as the gate for the reward
                    // panel.
                    string str = "";
                    if (temp.data.special.cardList != null && temp.data.special.cardList.Count > 0)
                    {
                        for (int i = 0; i < temp.data.special.cardList.Count; i++)
                        {
                            if (i == 0)
                                str = str + temp.data.special.cardList[i].id.ToString() + ":" + temp.data.special.cardList[i].number.ToString();
                            else
                                str = str + "|" + temp.data.special.cardList[i].id.ToString() + ":" + temp.data.special.cardList[i].number.ToString();
                        }
                    }
                    if (temp.data.special.itemList != null && temp.data.special.itemList.Count > 0)
                    {
                        // Adds a separator only when card pairs were already written, so a reply
                        // with items only does not start with |.
                        if (!string.IsNullOrEmpty(str))
                        {
                            str = str + "|";
                        }
                        for (int i = 0; i < temp.data.special.itemList.Count; i++)
                        {
                            if (i == 0)
                                str = str + temp.data.special.itemList[i].id.ToString() + ":" + temp.data.special.itemList[i].number.ToString();
                            else
                                str = str + "|" + temp.data.special.itemList[i].id.ToString() + ":" + temp.data.special.itemList[i].number.ToString();
                        }
                    }
                    if (!string.IsNullOrEmpty(str))
                    {
                        // The panel receives the item list first and the card list second, the
                        // reverse of the string's order.
                        ChapterTruesRewardUI_C.ShowUI(temp.data.special.itemList, temp.data.special.cardList);

                        int rewardIndex = ChapterRewardConfig.Instance.GetRewardIndex(chapter,waves);
                        int eventItem = int.Parse(chapter.ToString()+"00"+rewardIndex.ToString());
                    }
                }
                action?.Invoke(true);
            }
            else
            {
                CommonTips_C.ShowUI("text_1204");
                action?.Invoke(false);
            }
        }, null, () =>
        {
            Debug.LogWarning("开启关卡宝箱 获取失败");
            action?.Invoke(false);
        }));
    }


    private string OpenUserChestUrl
    {
        get
        {
            string uid = PlayerManager.Instance.uidData;
            return url + "item/openUserChest?uid=" + uid + "&id={0}";
        }
    }
    /// <summary>
    /// Opens the player's chest with the given id. adType becomes GetValue's getType and reward
    /// tips stay on, so the first card and the first item won appear as tips.
    /// </summary>
    public void GetUserChest(Action<bool> action, int id,string adType)
    {
        WebRequestDownInfo info = new WebRequestDownInfo();
        string re_url = string.Format(OpenUserChestUrl, id);
        StartCoroutine(info.Down(re_url, (downinfo) =>
        {
            string downtext = downinfo.text;
            Debug.Log("开启角色宝箱:" + downtext);
            ReceiveTempData temp = GetValue(downtext, adType);
            if (temp.code == 0)
            {
                action?.Invoke(true);
            }
            else
            {
                action?.Invoke(false);
            }
        }, null, () =>
        {
            Debug.LogWarning("开启角色卡宝箱 获取失败");
            action?.Invoke(false);
        }));
    }
    #endregion


    #region Player data
    private string BuyEnergyUrl
    {
        get
        {
            string uid = PlayerManager.Instance.uidData;
            return url + "item/playEnergy?uid=" + uid;
        }
    }

    private string ChangeLangeUrl
    {
        get
        {
            string uid = PlayerManager.Instance.uidData;
            return url + "user/changeLang?uid=" + uid + "&lang={0}";
        }
    }

    private string ChangeEnergyUrl
    {
        get
        {
            string uid = PlayerManager.Instance.uidData;
            return url + "user/energy?uid=" + uid;
        }
    }

    private string HangingCoinUrl
    {
        get
        {
            string uid = PlayerManager.Instance.uidData;
            return url + "user/hangingCoin?uid=" + uid;
        }
    }

    private string UserDataUrl
    {
        get
        {
            string uid = PlayerManager.Instance.uidData;
            return url + "user/userData?uid=" + uid;
        }
    }

    private string UserChestUrl
    {
        get
        {
            string uid = PlayerManager.Instance.uidData;
            return url + "user/userChest?uid=" + uid;
        }
    }

    private string UserCardUrl
    {
        get
        {
            string uid = PlayerManager.Instance.uidData;
            return url + "user/userCard?uid=" + uid;
        }
    }

    private string UserChapterUrl
    {
        get
        {
            string uid = PlayerManager.Instance.uidData;
            return url + "user/userChapter?uid=" + uid;
        }
    }

    public void BuyEnergy(Action<bool> action,int lang)
    {
        action?.Invoke(false);
    }

    public void ChangLangue(Action<bool> action,int lang)
    {
        action?.Invoke(true);
    }

    /// <summary>
    /// Parses its own reply type instead of going through GetValue, so no follow-up refreshes or
    /// tips happen here.
    /// </summary>
    public void UpdateEnergy(Action<bool> action,string getType)
    {
        WebRequestDownInfo info = new WebRequestDownInfo();
        StartCoroutine(info.Down(ChangeEnergyUrl, (downinfo) =>
        {
            string downtext = downinfo.text;
            Debug.Log("更新体力:" + downtext);
            HealthReceiveTempData temp = JsonMapper.ToObject<HealthReceiveTempData>(downtext);
            if (temp.code == 0)
            {
                // The returned energy is added as a delta, not assigned. For example, Health 20
                // and energy 5 give 25.
                PlayerManager.Instance.Health += temp.data.energy;
                action?.Invoke(true);
            }
            else
            {
                action?.Invoke(false);
            }
        }, null, () =>
        {
            Debug.LogWarning("更新体力 获取失败");
            action?.Invoke(false);
        }));
    }

    /// <summary>
    /// Collects the idle reward through GetValue with getType HangUp and tips on. Any coin change
    /// in the reply is added to Gold inside GetValue.
    /// </summary>
    public void HangingReward(Action<bool> action)
    {
        WebRequestDownInfo info = new WebRequestDownInfo();
        StartCoroutine(info.Down(HangingCoinUrl, (downinfo) =>
        {
            string downtext = downinfo.text;
            Debug.Log("领取挂机奖励:" + downtext);
            ReceiveTempData temp = GetValue(downtext, "HangUp");
            if (temp.code == 0)
            {
                action?.Invoke(true);
            }
            else
            {
                action?.Invoke(false);
            }
        }, null, () =>
        {
            Debug.LogWarning("领取挂机奖励 获取失败");
            action?.Invoke(false);
        }));
    }

    /// <summary>
    /// Does not check the reply code. Whatever parses is passed to UpdatePlayerData and the
    /// callback gets true; only a failed request gives false. GetValue also calls this method as a
    /// background refresh, with an empty callback.
    /// </summary>
    public void GetUserData(string getType , Action<bool> action, bool isUpdateCurSelect = false)
    {
        WebRequestDownInfo info = new WebRequestDownInfo();
        StartCoroutine(info.Down(UserDataUrl, (downinfo) =>
        {
            string downtext = downinfo.text;
            Debug.Log("获取角色数据:" + downtext);
            PlayerTempData temp = JsonMapper.ToObject<PlayerTempData>(downtext);
            // isUpdateCurSelect is forwarded unchanged. When GetValue starts this refresh, it
            // carries the same flag GetValue was given.
            PlayerManager.Instance.UpdatePlayerData(temp, isUpdateCurSelect);
            action?.Invoke(true);
        }, null, () =>
        {
            Debug.LogWarning("获取角色数据 获取失败");
            action?.Invoke(false);
        }));
    }

    public void GetUserChest(Action<bool> action)
    {
        WebRequestDownInfo info = new WebRequestDownInfo();
        StartCoroutine(info.Down(UserChestUrl, (downinfo) =>
        {
            string downtext = downinfo.text;
            Debug.Log("获取宝箱列表:" + downtext);
            action?.Invoke(true);
        }, null, () =>
        {
            Debug.LogWarning("获取宝箱列表 获取失败");
            action?.Invoke(false);
        }));
    }

    /// <summary>
    /// Card list refresh. Like GetUserData, it passes temp.data to UpdateCardData without checking
    /// the code, and reports false only when the request fails.
    /// </summary>
    public void GetUserCard(Action<bool> action, string gType)
    {
        WebRequestDownInfo info = new WebRequestDownInfo();
        
        StartCoroutine(info.Down(UserCardUrl, (downinfo) =>
        {
            string downtext = downinfo.text;
            Debug.Log("获取卡牌列表:" + downtext);
            CardTempData temp = JsonMapper.ToObject<CardTempData>(downtext);
            PlayerManager.Instance.UpdateCardData(temp.data);
            action?.Invoke(true);
        }, null, () =>
        {
            Debug.LogWarning("获取卡牌列表 获取失败");
            action?.Invoke(false);
        }));
    }

    /// <summary>
    /// Chapter list refresh. It follows the same pattern: it stores temp.data via UpdateChapterData
    /// regardless of code, and reports false only on a failed request.
    /// </summary>
    public void GetUserChapter(Action<bool> action)
    {
        WebRequestDownInfo info = new WebRequestDownInfo();
        StartCoroutine(info.Down(UserChapterUrl, (downinfo) =>
        {
            string downtext = downinfo.text;
            Debug.Log("获取章节列表:" + downtext);
            ChapterTempData temp = JsonMapper.ToObject<ChapterTempData>(downtext);
            PlayerManager.Instance.UpdateChapterData(temp.data);
            action?.Invoke(true);
        }, null, () =>
        {
            Debug.LogWarning("获取章节列表 获取失败");
            action?.Invoke(false);
        }));
    }
    #endregion

    #region Cards
    private string EnterCardUrl
    {
        get
        {
            string uid = PlayerManager.Instance.uidData;
            return url + "card/userSetCard?uid=" + uid + "&card_id={0}&status={1}";
        }
    }
    /// <summary>
    /// The state argument is sent unchanged as status. For example, cardid 12 and state 1 give
    /// card_id=12&amp;status=1. The reply goes through GetValue with an empty getType and tips on.
    /// </summary>
    public void SetCardFight(Action<bool> action,int cardid, int state)
    {
        WebRequestDownInfo info = new WebRequestDownInfo();
        
        string re_url = string.Format(EnterCardUrl, cardid, state);
        StartCoroutine(info.Down(re_url, (downinfo) =>
        {
            string downtext = downinfo.text;
            Debug.Log("卡牌上阵:" + downtext);
            ReceiveTempData temp = GetValue(downtext, "");
            if (temp.code == 0)
            {
                action?.Invoke(true);
            }
            else
            {
                action?.Invoke(false);
            }
        }, null, () =>
        {
            Debug.LogWarning("卡牌上阵 获取失败");
            action?.Invoke(false);
        }));
    }

    private string CardLvUrl
    {
        get
        {
            string uid = PlayerManager.Instance.uidData;
            return url + "card/userCardLevel?uid=" + uid + "&card_id={0}";
        }
    }

    /// <summary>
    /// Levels up the card with the given id. Success is code 0 from GetValue.
    /// </summary>
    public void CardLevel(Action<bool> action,int cardid)
    {
        WebRequestDownInfo info = new WebRequestDownInfo();

        string re_url = string.Format(CardLvUrl, cardid);
        StartCoroutine(info.Down(re_url, (downinfo) =>
        {
            string downtext = downinfo.text;
            Debug.Log("卡牌升级:" + downtext);
            // Reward tips are off for this reply, but returned userData and update refreshes are
            // still applied.
            ReceiveTempData temp = GetValue(downtext, "CardLv", false);
            if (temp.code == 0)
            {
                action?.Invoke(true);
            }
            else
            {
                action?.Invoke(false);
            }
        }, null, () =>
        {
            Debug.LogWarning("卡牌升级 获取失败");
            action?.Invoke(false);
        }));
    }
    #endregion

    #region Store

    private string BuyStoreUrl
    {
        get
        {
            string uid = PlayerManager.Instance.uidData;
            return url + "item/playStore?uid=" + uid + "&id={0}";
        }
    }
    public void BuyGoods(Action<bool> action, int storeid , string orderid = "")
    {
        StoreInfo tempInfo = StoreConfig.Instance.GetInfo(storeid);
        if (tempInfo != null)
        {
            action?.Invoke(true);
            return;
        }

    }
    #endregion

    #region Guides
    private string GuildUrl
    {
        get
        {
            string uid = PlayerManager.Instance.uidData;
            return url + "/User/userGuide?uid=" + uid + "&guide_id={0}";
        }
    }
    /// <summary>
    /// Sends the guide id and reports true only when GetValue returns code 0.
    /// </summary>
    public void SetGuild(int guildid, Action<bool> action)
    {
        WebRequestDownInfo info = new WebRequestDownInfo();

        string re_url = string.Format(GuildUrl, guildid);
        StartCoroutine(info.Down(re_url, (downinfo) =>
        {
            string downtext = downinfo.text;
            Debug.Log("引导更新:" + downtext);
            ReceiveTempData temp = GetValue(downtext, "");
            if (temp.code == 0)
            {
                action?.Invoke(true);
            }
            else
            {
                action?.Invoke(false);
            }
        }, null, () =>
        {
            Debug.LogWarning("引导更新 获取失败");
            action?.Invoke(false);
        }));
    }
    #endregion


    #region Ad purchase
    private string UserAdEnegyUrl
    {
        get
        {
            string uid = PlayerManager.Instance.uidData;
            return url + "user/updateAdv?uid=" + uid + "&type={0}";
        }
    }
    /// <summary>
    /// type fills the query to select the ad reward kind. callAds is forwarded to GetValue as
    /// getType, and GetValue also stores any returned ad purchase count.
    /// </summary>
    public void GetAdBuy(Action<bool> action, int type, string callAds)
    {
        WebRequestDownInfo info = new WebRequestDownInfo();
        string re_url = string.Format(UserAdEnegyUrl, type);
        StartCoroutine(info.Down(re_url, (downinfo) =>
        {
            string downtext = downinfo.text;
            Debug.Log("广告购买:" + downtext);
            // Tips stay on, so any first card or item granted by the ad purchase is shown.
            ReceiveTempData temp = GetValue(downtext, callAds);
            if (temp.code == 0)
            {
                action?.Invoke(true);
            }
            else
            {
                action?.Invoke(false);
            }
        }, null, () =>
        {
            Debug.LogWarning("广告购买 获取失败");
            action?.Invoke(false);
        }));
    }
    #endregion


    #region Battle progress data
    [Serializable]
    private class WarGameTempData
    {
        public WarGameTempData1 data;
        public string msg;
        public int code;
    }
    [Serializable]
    private class WarGameTempData1
    {
        public int id;
        public string uid;
        public string content;
        private List<WarGameData> data;
    }
    #endregion


    #region Mail
    public string EmailListUrl
    {
        get
        {
            string uid = PlayerManager.Instance.uidData;
            return url + "letter/list?uid=" + uid + "&page={0}&limit={1}";
        }
    }
    /// <summary>
    /// page and limit fill the query; for example, page 1 and limit 20 give page=1&amp;limit=20.
    /// Mail replies do not go through GetValue, so nothing here updates PlayerManager.
    /// </summary>
    public void GetEmailList(int page, int limit, Action<EmailTempData> CallAction)
    {
        WebRequestDownInfo info = new WebRequestDownInfo();

        string re_url = string.Format(EmailListUrl, page, limit);
        StartCoroutine(info.Down(re_url, (downinfo) =>
        {
            string downtext = downinfo.text;
            Debug.Log("获取邮件列表:" + downtext);
            EmailListTempData temp = JsonMapper.ToObject<EmailListTempData>(downtext);
            // Code 200 passes temp.data to the caller. Any other code shows the server's msg as a
            // tip and passes null, and a failed request passes null without a tip.
            if (temp.code == 200)
            {
                CallAction?.Invoke(temp.data);
            }
            else
            {
                Debug.LogWarning("获取邮件列表失败");
                CommonTips_C.ShowUI(temp.msg);
                CallAction?.Invoke(null);
            }
        }, null, () =>
        {
            Debug.LogWarning("获取邮件列表失败");
            CallAction?.Invoke(null);
        }));
    }
    public string EmailInfoUrl
    {
        get
        {
            string uid = PlayerManager.Instance.uidData;
            return url + "letter/detail?uid=" + uid + "&letter_id={0}";
        }
    }
    public void GetEmailInfo(int emailid,Action<EmailInfoItemTempData> CallAction)
    {
        WebRequestDownInfo info = new WebRequestDownInfo();

        string re_url = string.Format(EmailInfoUrl, emailid);
        StartCoroutine(info.Down(re_url, (downinfo) =>
        {
            string downtext = downinfo.text;
            Debug.Log("获取邮件信息:" + downtext);
            EmailInfoTempData temp = JsonMapper.ToObject<EmailInfoTempData>(downtext);
            if (temp.code == 200)
            {
                CallAction?.Invoke(temp.data);
            }
            else
            {
                Debug.LogWarning("获取邮件信息失败");
                CommonTips_C.ShowUI(temp.msg);
                CallAction?.Invoke(null);
            }
        }, null, () =>
        {
            Debug.LogWarning("获取邮件信息失败");
            CallAction?.Invoke(null);
        }));
    }

    public string EmailRewardUrl
    {
        get
        {
            string uid = PlayerManager.Instance.uidData;
            return url + "letter/claim?uid=" + uid + "&letter_id={0}";
        }
    }
    /// <summary>
    /// Only the reply code is read; the claimed rewards are not applied to PlayerManager here. Any
    /// refresh of player data is left to the caller.
    /// </summary>
    public void GetEmailReward(int emailid,Action<bool> CallAction)
    {
        WebRequestDownInfo info = new WebRequestDownInfo();

        string re_url = string.Format(EmailRewardUrl, emailid);
        StartCoroutine(info.Down(re_url, (downinfo) =>
        {
            string downtext = downinfo.text;
            Debug.Log("获取邮件奖励:" + downtext);
            // The reply body is parsed but only its code and msg are used.
            EmailRewardTempData temp = JsonMapper.ToObject<EmailRewardTempData>(downtext);
            if (temp.code == 200)
            {
                CallAction?.Invoke(true);
            }
            else
            {
                Debug.LogWarning("获取邮件奖励失败");
                CommonTips_C.ShowUI(temp.msg);
                CallAction?.Invoke(false);
            }
        }, null, () =>
        {
            Debug.LogWarning("获取邮件奖励失败");
            CallAction?.Invoke(false);
        }));
    }


    public string EmailAllRewardUrl
    {
        get
        {
            string uid = PlayerManager.Instance.uidData;
            return url + "letter/claim_all?uid=" + uid;
        }
    }
    /// <summary>
    /// Claims every letter at once. It follows the same code-200 rule and the same tip-on-failure
    /// behaviour as GetEmailReward.
    /// </summary>
    public void GetEmailAllReward(Action<bool> CallAction)
    {
        WebRequestDownInfo info = new WebRequestDownInfo();
        string re_url = EmailAllRewardUrl;
        StartCoroutine(info.Down(re_url, (downinfo) =>
        {
            string downtext = downinfo.text;
            Debug.Log("获取所有邮件奖励:" + downtext);
            EmailRewardTempData temp = JsonMapper.ToObject<EmailRewardTempData>(downtext);
            if (temp.code == 200)
            {
                CallAction?.Invoke(true);
            }
            else
            {
                Debug.LogWarning("获取所有邮件奖励失败");
                CommonTips_C.ShowUI(temp.msg);
                CallAction?.Invoke(false);
            }
        }, null, () =>
        {
            Debug.LogWarning("获取所有邮件奖励失败");
            CallAction?.Invoke(false);
        }));
    }
    #endregion


    #region Response handling
    /// <summary>
    /// Central reply handler for the code-0 endpoints. It parses ReceiveTempData and applies every
    /// side effect the reply carries before returning it, in this order: background refreshes named
    /// in data.update, data.userData plus its coin change, chapter play stats, reward tips, then ad
    /// counts. All of this happens before the caller checks code.
    /// </summary>
    private ReceiveTempData GetValue(string value,string getType,bool isShowReward=true, bool isUpdateCurSelect = false)
    {
        // The result is returned even when code is non-zero; callers decide success from temp.code
        // alone.
        ReceiveTempData temp = JsonMapper.ToObject<ReceiveTempData>(value);
        if (temp != null)
        {
            if (temp.data != null)
            {
                if (temp.data.update != null)
                {
                    // Each named refresh starts its own request with an empty callback and is not
                    // awaited. The caller's callback can therefore run before the refreshed data
                    // arrives.
                    if (temp.data.update.Contains("userData"))
                    {
                        GetUserData( getType , (isSuc) =>
                        {

                        }, isUpdateCurSelect);
                    }

                    if (temp.data.update.Contains("userCard"))
                    {
                        GetUserCard((isSuc) =>
                        {

                        }, getType);
                    }
                    if (temp.data.update.Contains("userChapter"))
                    {
                        GetUserChapter((isSuc) =>
                        {

                        });
                    }
                   
                }

                if (temp.data.userData != null)
                {
                    // An empty getType only produces a debug log. EndGame, SetCardFight and
                    // SetGuild pass an empty value.
                    if ( string.IsNullOrEmpty(getType))
                    {
                        Debug.Log("getType == empty");
                    }
                    // The snapshot is applied first, then change.coins is added to Gold as a
                    // delta. For example, Gold 100 and coins 30 give 130.
                    PlayerManager.Instance.UpdatePlayerData(temp.data.userData, isUpdateCurSelect);
                    if (temp.data.userData.change != null)
                    {
                        int gold = temp.data.userData.change.coins;
                        PlayerManager.Instance.Gold += gold;
                    }
                }
                if (temp.data.special != null && temp.data.special.chapter != null)
                {
                    PlayerManager.Instance.SetChaterData(temp.data.special.chapter.chapter, temp.data.special.chapter.game_times, temp.data.special.chapter.win_times);
                }

                // Only the first card and the first item get a tip; further entries in either list
                // are not shown here.
                if (temp.data.special != null&& isShowReward)
                {
                    if (temp.data.special.cardList!=null&& temp.data.special.cardList.Count>0)
                    {
                        int id = temp.data.special.cardList[0].id;
                        BuyCardSucTipUI_C.ShowUI(0, id);
                    }
                    if (temp.data.special.itemList != null && temp.data.special.itemList.Count > 0)
                    {
                        int id = temp.data.special.itemList[0].id;
                        int number = temp.data.special.itemList[0].number;
                        BuySucTipUI_C.ShowUI(id, number);
                    }
                }

                // Stores the purchase count for the given ad type whenever the reply carries an
                // adv block, regardless of isShowReward.
                if (temp.data.special != null&& temp.data.special.adv!=null)
                {
                    PlayerManager.Instance.UpdateAdBuyNum(temp.data.special.adv.type,temp.data.special.adv.count);
                }
            }
        }

        return temp;
    }
    #endregion

    #region Battle progress save
    private string GetWarGameDataUrl
    {
        get
        {
            string uid = PlayerManager.Instance.uidData;
            return url + "User/getGameData?uid=" + uid + "&chapter={0}";
        }
    }
    private string SetWarGameDataUrl
    {
        get
        {
            string uid = PlayerManager.Instance.uidData;
            return url + "User/setGameData?uid=" + uid + "&content={0}&chapter={1}";
        }
    }
    public void GetWarGameData(int chapterId, Action<List<WarGameData>> action)
    {
        action?.Invoke(null);
    }

    public void SetWarGameData(List<WarGameData> data, int chapterId)
    {
    }
    private List<WarGameData> ParseWarGameData(string jsonData)
    {
        if (string.IsNullOrEmpty(jsonData)
            )
        {
            return null;
        }
        WarGameTempData temp = JsonMapper.ToObject<WarGameTempData>(jsonData);
        if (temp != null && temp.data != null)
        {
            return JsonMapper.ToObject<List<WarGameData>>(temp.data.content);
        }
        return null;
    }
    #endregion


    #region Diamond cost
    private string CostDiamonds
    {
        get
        {
            string uid = PlayerManager.Instance.uidData;
            return url + "item/delDiamonds?uid=" + uid;
        }
    }
    /// <summary>
    /// Spends diamonds through GetValue with getType SkillRefresh and tips on. A failed request
    /// reports false without logging anything.
    /// </summary>
    public void onCostDiamonds(Action<bool> action)
    {
        WebRequestDownInfo info = new WebRequestDownInfo();
        StartCoroutine(info.Down(CostDiamonds, (downInfo) =>
        {
            string downText = downInfo.text;
            Debug.Log("肉鸽技能刷新:" + downText);
            ReceiveTempData temp = GetValue(downText, "SkillRefresh", true);
            if (temp.code == 0)
            {
                action?.Invoke(true);
            }
            else
            {
                action?.Invoke(false);
            }
        }, null, () =>
        {
            action?.Invoke(false);
        }));
    }
    #endregion

    #region Config
    /// <summary>
    /// Fetches any absolute URL and passes the raw body through unparsed; this method never reads
    /// the server root.
    /// </summary>
    public void GetConfig(string cururl, Action<string> action)
    {
        WebRequestDownInfo info = new WebRequestDownInfo();
        StartCoroutine(info.Down(cururl, (downinfo) =>
        {
            string downtext = downinfo.text;
            Debug.Log("获取配置成功:" + downtext);
            string strconfig = downinfo.text;
            action?.Invoke(strconfig);
        }, null, () =>
        {
            Debug.LogWarning("配置 获取失败  " + cururl);
            // A failed request passes an empty string, not null, so callers test for emptiness.
            action?.Invoke("");
        }));
    }
    #endregion
    #region Asset bundles

    /// <summary>
    /// completeaction is passed straight to GetBundle for the success path. On failure it receives
    /// null before the error is logged with the path.
    /// </summary>
    public void GetBundleAssets(string path, Action<AssetBundle> completeaction)
    {
        Debug.Log("进入下载bundle资源 " + path);
        WebRequestDownInfo webrequest = new WebRequestDownInfo();
        // The progress callback is empty, so download progress is discarded.
        StartCoroutine(webrequest.GetBundle(path, completeaction,(process)=> { }, ()=>
        {
            completeaction?.Invoke(null);
            Debug.LogError("网络连接错误:" + path);
        }));
    }

    #endregion

    #region  Load configs

    /// <summary>
    /// Loads the configs strictly in list order, starting at index 0. Each loader starts only after
    /// the previous one has called back.
    /// </summary>
    public void SetLoadConfig(List<IConfigLoad> configArray,Action loadconfig)
    {
        StartCoroutine(LoadListConfig(configArray, loadconfig,0));
    }

    /// <summary>
    /// A recursive coroutine. Each step waits 0.01 s and reports progress, then either finishes or
    /// starts loader number process, whose callback starts a fresh coroutine for the next index.
    /// With 3 configs, progress goes 0/3, 1/3, 2/3, 3/3, and loadedCall runs at the 3/3 step. An
    /// empty list reports 0/0 and calls back after one wait.
    /// </summary>
    private IEnumerator LoadListConfig(List<IConfigLoad> configs,Action loadedCall,int process)
    {
        yield return new WaitForSeconds(0.01f);
        // Progress is reported only when a LoadingUI_C instance exists; loading proceeds either
        // way.
        if (LoadingUI_C.instance != null)
            LoadingUI_C.instance.SetConfigProcess(process,configs.Count);
        if (configs.Count <= process)
        {
            loadedCall?.Invoke();
            yield break;
        }
        configs[process].LoadConfig(() =>
        {
            // If a loader never invokes this callback, the chain stops there and loadedCall never
            // runs.
            process++;
            StartCoroutine(LoadListConfig(configs, loadedCall, process));
        });
        
    }
    #endregion

    #region Release
    /// <summary>
    /// Clears the static reference so the next Instance access builds a new manager instead of
    /// returning a destroyed one.
    /// </summary>
    private void OnDestroy()
    {
        Dispose();
    }
    /// <summary>
    /// Only drops the static reference. It neither destroys the GameObject nor stops coroutines
    /// that are already running.
    /// </summary>
    public void Dispose()
    {
        instance = null;
    }
    #endregion
}
