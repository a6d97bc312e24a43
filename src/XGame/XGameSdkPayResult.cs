/*
 * Receives purchase results from the SDK and forwards every result, success or failure, to
 * SDKManager.PurchaseBack, and logs only the successful ones.
 */
using UnityEngine;
using System.Runtime.CompilerServices;
using UnityEngine.Scripting;

namespace XGame
{
    [Preserve]
    public class XGameSdkPayResult : IOnPayResult
    {
        public void OnPayResult(bool success, string productId, string orderId)
        {
            // Forwarded before the success check, so failed purchases reach SDKManager too.
            global::SDKManager.Instance.PurchaseBack(success, productId, orderId);
            if (!success) return;
            Debug.Log("支付成功：" + productId);
        }
    }
}
