// Stand-in for the XGame SDK, its Facebook result types and the Android bridge: a device without outside services.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace XGame
{
    public enum EventLevel { NORMAL }
    public enum BannerType { BANNER_TOP, BANNER_BOTTOM }

    public interface IOnPayResult { void OnPayResult(bool success, string productId, string orderId); }
    public interface IOnGiftResult { void OnGiftResult(bool success, int count, string productName); }

    public class ProductInfo
    {
        public string id;
        public string price;
    }

    public class KVItems
    {
        readonly List<KeyValuePair<string, object>> items = new List<KeyValuePair<string, object>>();

        public void Add(string key, string value) => items.Add(new KeyValuePair<string, object>(key, value));
        public void Add(string key, int value) => items.Add(new KeyValuePair<string, object>(key, value));
        public void Add(string key, float value) => items.Add(new KeyValuePair<string, object>(key, value));

        public override string ToString() => string.Join(", ", items.Select(kv => kv.Key + "=" + kv.Value));
    }

    /// <summary>The SDK on a device without its services: init and login succeed, no remote config, no ads, no
    /// products, and every payment ends unpaid unless <see cref="AllowNextPayment"/> was called.</summary>
    public class XGameSdk
    {
        public static XGameSdk Instance { get; } = new XGameSdk();

        static bool s_AllowNextPayment;
        static int s_Orders;
        readonly List<(float left, Action action)> waits = new List<(float, Action)>();
        bool hooked;

        /// <summary>Lets the next Pay succeed (one payment only).</summary>
        public static void AllowNextPayment() => s_AllowNextPayment = true;

        public void InitSdk(Action onSuccess, Action onFail) => onSuccess?.Invoke();
        public void Login(Action onSuccess, Action onFail) => onSuccess?.Invoke();

        public void DotEvent(string eventName, string propName, string value, EventLevel level) => Debug.Log($"[XGameSdk] event {eventName} {propName}={value}");
        public void DotEvent(string eventName, string propName, int value, EventLevel level) => Debug.Log($"[XGameSdk] event {eventName} {propName}={value}");
        public void DoEventMultiple(string eventName, KVItems items, EventLevel level) => Debug.Log($"[XGameSdk] event {eventName} {items}");
        public void SetUserProperty(KVItems items) => Debug.Log($"[XGameSdk] user property {items}");

        public bool HasVideo() => false;
        public void ShowVideo(string adType, Action onReward, Action onFail) => onFail?.Invoke();
        public void ShowInters(string adType, Action onClose) => onClose?.Invoke();
        public void ShowBanner(BannerType type) => Debug.Log($"[XGameSdk] banner {type}");
        public void HideBanner() { }

        /// <summary>Runs the action after that many seconds of unscaled game time.</summary>
        public void WaitTo(float seconds, Action action)
        {
            if (!hooked) { hooked = true; PlayerLoop.OnUpdate += Tick; }
            waits.Add((seconds, action));
        }

        void Tick()
        {
            float dt = Time.unscaledDeltaTime;
            for (int i = 0; i < waits.Count; i++) waits[i] = (waits[i].left - dt, waits[i].action);
            var due = waits.Where(w => w.left <= 0f).ToList();
            waits.RemoveAll(w => w.left <= 0f);
            foreach (var w in due) w.action?.Invoke();
        }

        /// <summary>Pays through the store: the game's IOnPayResult (found by reflection) gets the result, which is
        /// unpaid unless one payment was allowed.</summary>
        public void Pay(int count, string goodsId, string name, string desc)
        {
            bool paid = s_AllowNextPayment;
            s_AllowNextPayment = false;
            Debug.Log($"[XGameSdk] pay {count} x {goodsId} ({name}): {(paid ? "paid" : "not paid")}");
            var type = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch { return new Type[0]; } })
                .FirstOrDefault(t => typeof(IOnPayResult).IsAssignableFrom(t) && t.IsClass && !t.IsAbstract);
            if (type == null) return;
            ((IOnPayResult)Activator.CreateInstance(type)).OnPayResult(paid, goodsId, paid ? "order" + ++s_Orders : "");
        }

        public void RequestProductInfo(Action<bool, ProductInfo[]> callback) => callback?.Invoke(false, new ProductInfo[0]);
        public void RequestRemoteConfig(Action<string> callback, float timeout) => callback?.Invoke("");
    }
}

[Serializable]
public class FacebookUserInfo
{
    public string user_id;
    public string user_name;
}

[Serializable]
public class FacebookResult
{
    public bool loginStatus;
    public FacebookUserInfo info;
    public string errorMsg;
}

namespace UnitySendAndroid
{
    public static class AndroidCall
    {
        /// <summary>The text last put on the clipboard.</summary>
        public static string LastCopied { get; private set; }

        public static void OnCopyStr(string text, Action done)
        {
            LastCopied = text;
            Debug.Log("[AndroidCall] copy " + text);
            done?.Invoke();
        }

        public static void OnVibrator(long[] pattern, int repeat) => Debug.Log("[AndroidCall] vibrate " + string.Join(",", pattern ?? new long[0]));
    }
}
