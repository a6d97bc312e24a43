/*
 * Implements the SDK gift-result callback, kept by Preserve, with an empty handler.
 */
using System.Runtime.CompilerServices;
using UnityEngine.Scripting;

namespace XGame
{
    [Preserve]
    public class XGameSdkGiftResult : IOnGiftResult
    {
        public void OnGiftResult(bool success, int count, string productName)
        {
        }
    }
}
