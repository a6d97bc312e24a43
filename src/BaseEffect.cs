/*
 * Base for pooled effects: onAniEnd runs the optional callback and then leaves WarManager's list,
 * while recover stops coroutines, pools the object under sign and clears sign and callback.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

public class BaseEffect : MonoBehaviour {

    public string sign;
    public Action myAction;

    public virtual void onAniEnd() {
        myAction?.Invoke();
        WarManager.Instance.removeEffectFromList(this);
    }

    public virtual void recover() {
        StopAllCoroutines();
        MYPool.Instance.recover(sign, gameObject);
        sign = "";
        myAction = null;
    }
}
