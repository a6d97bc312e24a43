/*
 * Wraps the XGame SDK for startup, a cached local user identity, analytics, video, interstitial
 * and banner ads, in-app purchases and remote config. Ad and purchase calls check
 * Init.Instance.isGM first and, when it is set, skip the SDK. Video results return through the
 * SDK's lambdas. Purchase results return through PurchaseBack, which the SDK side calls. Ads run
 * only on Android and iPhone; on other platforms a video counts as watched and an interstitial
 * just closes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using XGame;

public class SDKManager
{

    static SDKManager instance;

    public static SDKManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new SDKManager();
            }
            return instance;
        }
    }

    public void InitManager(Action<bool> endCall = null)
    {
        InitSDK(endCall);
    }

    /// <summary>
    /// Initialisation and login are chained, and endCall receives the login result as true or
    /// false. If initialisation itself fails, only a log line is written and endCall is not
    /// invoked.
    /// </summary>
    private void InitSDK(Action<bool> endCall)
    {
        XGameSdk.Instance.InitSdk(() =>
        {
            Debug.Log("SDK初始化成功");
            XGameSdk.Instance.Login(() =>
            {
                endCall?.Invoke(true);
            }, () =>
            {
                endCall?.Invoke(false);
            });
        }, () =>
        {
            Debug.Log("SDK初始化失败");
        });
    }

    void InitFaceBook()
    {
    }

    Action<FacebookUserInfo> LoginSucAction;

    /// <summary>
    /// Returns the user cached as JSON under player_uid, or generates and caches a new random one.
    /// The same user therefore comes back on every later call until ExitLogin deletes the key.
    /// </summary>
    public void LoginFaceBook(Action<FacebookUserInfo> _LoginSucAction)
    {
        var saveinfo = PlayerPrefs.GetString("player_uid");
        if (!string.IsNullOrEmpty(saveinfo))
        {
            var jsonObject = LitJson.JsonMapper.ToObject<FacebookUserInfo>(saveinfo);
            _LoginSucAction?.Invoke(jsonObject);
        }
        else
        {
            var info = GetRandUserInfo();
            _LoginSucAction?.Invoke(info);
        }
    }

    void LoginBack(FacebookResult result)
    {
        Debug.Log("The facebook login user_info:" + (result.loginStatus ? JsonUtility.ToJson(result.info) : result.errorMsg));
        // On success the user JSON is cached under the same player_uid key and the user is passed
        // on. On failure the stored callback receives null.
        if (result.loginStatus)//Login sucess
        {
            var json = LitJson.JsonMapper.ToJson(result.info);
            PlayerPrefs.SetString("player_uid", json);
            LoginSucAction?.Invoke(result.info);
        }
        else//Login failed
        {
            LoginSucAction?.Invoke(null);
        }
    }

    public void ExitLogin()
    {
        PlayerPrefs.DeleteKey("player_uid");
    }


    FacebookUserInfo GetRandUserInfo()
    {
        int r = UnityEngine.Random.Range(0, 100000000);
        string ticks = System.DateTime.Now.Ticks.ToString();
        string usertype = "win_uid_";
        if (Application.platform == RuntimePlatform.Android)
        {
            usertype = "android_uid_";
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            usertype = "iphone_uid_";
        }
        else
        {
            usertype = "win_uid_";
        }
        // The id is the platform prefix, the tick count and a random number below 100000000,
        // joined with no separator. For example, prefix android_uid_, ticks 5000 and r 42 give
        // android_uid_500042.
        var user_id = usertype + ticks + r.ToString();
        FacebookUserInfo user = new FacebookUserInfo { user_id = user_id, user_name = "ZALDAREX" };
        var json = LitJson.JsonMapper.ToJson(user);
        PlayerPrefs.SetString("player_uid", json);
        return user;
    }

    public void ReportEvent(string EventName, string PropName, string value)
    {
        XGameSdk.Instance.DotEvent(EventName, PropName, value, EventLevel.NORMAL);
    }

    public void ReportEvent(string EventName, string PropName, int value)
    {
        XGameSdk.Instance.DotEvent(EventName, PropName, value, EventLevel.NORMAL);
    }


    public void ReportMultipleEvent(string EventName, KVItems itemns)
    {
        XGameSdk.Instance.DoEventMultiple(EventName, itemns, EventLevel.NORMAL);
    }

    /// <summary>
    /// 扩展新增，存储用户属性：
    ///     * 累计消费额度
    ///     * 云控版本
    /// </summary>
    public void ReportUserPropertyEvent(KVItems itemns)
    {
        XGameSdk.Instance.SetUserProperty(itemns);
    }

    //-------------------------广告---------------
    public void InitIronAd()
    {
    }

    /// <summary>
    /// Gates run in order: GM mode succeeds at once, then PlayerManager's per-type check, then the
    /// mobile availability check. OnAdEnd is called only when a video completes or on non-mobile
    /// platforms, never in GM mode or on failure.
    /// </summary>
    public void PlayAdIron(string adType, Action<bool> AdAction, string scendtype = "")
    {
        if (Init.Instance.isGM)
        {
            AdAction?.Invoke(true);
            return;
        }
        Debug.Log("打开视频广告");
        if (!PlayerManager.Instance.CanPlayAd(adType, scendtype))
        {
            CommonTips_C.ShowUI("text_1215");
            AdAction?.Invoke(false);
            return;
        }
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            bool isHas = XGameSdk.Instance.HasVideo();
            Debug.Log(string.Format("是否存在视频广告{0}", isHas));
            if (!isHas)
            {
                CommonTips_C.ShowUI("text_1338");
                AdAction?.Invoke(false);
                return;
            }
            XGameSdk.Instance.ShowVideo(adType, () =>
            {
                PlayerManager.Instance.OnAdEnd(adType, scendtype);
                AdAction?.Invoke(true);
            }, () =>
            {
                AdAction?.Invoke(false);

            });


        }
        else
        {
            PlayerManager.Instance.OnAdEnd(adType, scendtype);
            AdAction?.Invoke(true);
        }
    }

    public void PlayInsert(string adType, Action onClose = null)
    {
        // In GM mode onClose is not invoked at all. The other skip paths below invoke it at once.
        if (Init.Instance.isGM) { return; }
        Debug.Log("打开插屏广告");

        if (RemoteManager.Instance.CanPlayInsert(adType))
        {
            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
            {
                // The interstitial is shown after the remote delay, and onClose is handed to the
                // SDK for when the ad closes.
                XGameSdk.Instance.WaitTo(RemoteManager.Instance.IntersDelay(), () =>
                {
                    XGameSdk.Instance.ShowInters(adType, onClose);
                });
            }
            else
            {
                onClose?.Invoke();
            }
        }
        else
        {
            onClose?.Invoke();
        }
    }

    public void PlayBanner(BannerType type = BannerType.BANNER_TOP)
    {
        if (Init.Instance.isGM) { return; }
        Debug.Log("显示Banner");
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            // Hides any current banner before showing the requested type.
            XGameSdk.Instance.HideBanner();
            XGameSdk.Instance.ShowBanner(type);
        }
    }

    public void HideBanner()
    {
        Debug.Log("隐藏Banner");
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            XGameSdk.Instance.HideBanner();
        }
    }


    //---------------------------支付-----------------------------
    public void InitPurchase()
    {
        Debug.Log("支付初始化");
    }

    /// <summary>
    /// Holds only the latest purchase callback. A second Purchase before PurchaseBack replaces it,
    /// so the first caller never receives a result.
    /// </summary>
    Action<bool, string> purchaseaction;
    public void Purchase(StoreInfo sinfo, Action<bool, string> action)
    {
        // An empty goods id returns without invoking the action, and so does the overload below.
        if (string.IsNullOrEmpty(sinfo.goodsid)) return;
        if (Init.Instance.isGM)
        {
            // GM mode reports success with an empty order id and never contacts the store.
            action?.Invoke(true, "");
            return;
        }
        purchaseaction = action;
        XGameSdk.Instance.Pay(1, sinfo.goodsid, sinfo.name, "支付");
    }

    public void Purchase(string goodsid, string name, Action<bool, string> action)
    {
        if (string.IsNullOrEmpty(goodsid)) return;
        if (Init.Instance.isGM)
        {
            action?.Invoke(true, "");
            return;
        }
        purchaseaction = action;
        XGameSdk.Instance.Pay(1, goodsid, name, "支付");
    }

    List<ProductInfo> productInfos;
    public void RequestProductInfo()
    {
        Debug.Log("开始请求XGame内购商品信息");
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            XGameSdk.Instance.RequestProductInfo((bool suc, ProductInfo[] infos) =>
            {
                if (suc)
                {
                    // The list is filled only on mobile and only on success, so GetProductInfo
                    // returns null until then.
                    productInfos = new List<ProductInfo>(infos);
                    Debug.Log($"内购商品信息:{infos}");
                }
                else
                {
                    Debug.Log("未能成功获取商品信息");
                }
            });

        }
    }

    public ProductInfo GetProductInfo(string goodsid)
    {
        if (productInfos == null) { return null; }
        // Searches from the end, so if ids repeat, the last matching entry wins. Returns null when
        // nothing matches.
        for (int i = productInfos.Count - 1; i >= 0; i--)
        {
            if (productInfos[i].id == goodsid)
            {
                return productInfos[i];
            }
        }
        return null;
    }

    public void PurchaseBack(bool isSuc, string productId, string orderId)
    {
        // productId is not used; the stored caller receives only the success flag and the order
        // id.
        purchaseaction?.Invoke(isSuc, orderId);
    }


    //-------------------------------------云控------------------
    public void RequestRemoteConfig(Action<string> eqAction)
    {
        XGameSdk.Instance.RequestRemoteConfig(eqAction, 8f);
    }
}
