/*
 * Pooled ball under the key "damage_ball" that flies to a target on a straight or randomly arched
 * Bezier path. bezierMoveTo stops any earlier move before starting a new one, and the move waits,
 * interpolates the local position, snaps to the end and then runs the callback. onPlayEnd takes it
 * off WarManager's list, and recover stops its coroutines and pools it.
 */
using DG.Tweening;
using System;
using System.Collections;
using UnityEngine;

public class DamageBall : BaseEffect {

    protected Animator animator;

    /// <summary>
    /// The current move coroutine, kept so that a later bezierMoveTo can stop it first.
    /// </summary>
    protected IEnumerator moveCoroutine;

    private void Awake() {
        animator = transform.GetComponent<Animator>();
        sign = "damage_ball";
    }

    public void playAni() {
        animator.Play("nengliang");
    }

    public void onPlayEnd() {
        WarManager.Instance.removeEffectFromList(this);
    }

    /// <summary>
    /// sign is not cleared here, so the key assigned in Awake still applies the next time the
    /// pooled ball is recovered.
    /// </summary>
    public override void recover() {
        StopAllCoroutines();
        MYPool.Instance.recover(sign, gameObject);
    }

    /// <summary>
    /// 贝塞尔曲线移动
    /// </summary>
    /// <param name="endPos"> 结束位置 </param>
    /// <param name="time"> 移动总时间 </param>
    /// <param name="callBack"> 移动完成后的回调 </param>
    public void bezierMoveTo(Vector3 endPos, float time, int moveType, float delay , Action callBack) {
        if (moveCoroutine != null) {
            StopCoroutine(moveCoroutine);
        }
        moveCoroutine = BezierMove(endPos, time, moveType, delay, callBack);
        StartCoroutine(moveCoroutine);
    }

    protected IEnumerator BezierMove(Vector3 endPos, float time, int moveType, float delay, Action callBack) {
        yield return new WaitForSeconds(delay);
        float t = 0;
        // The path starts wherever the ball sits once the delay is over, not where it was when the
        // move was requested.
        Vector3 startPos = transform.localPosition;
        // moveType 2 gives the arc and every other value gives a straight line.
        if (moveType == 2) {
            //弧线
            Vector3 centerPos = MYFunc.Instance.GetBetweenPoint(startPos, endPos, UnityEngine.Random.Range(0.2f, 0.8f));
            centerPos.y += UnityEngine.Random.Range(1f, 3f);
            while (t < time) {
                t += Time.deltaTime;
                transform.localPosition = MYFunc.Instance.GetBezierPoint(t / time, startPos, centerPos, endPos);
                yield return 0;
            }
        } else {

            while (t < time) {
                // If time is zero or negative this loop is skipped entirely.
                t += Time.deltaTime;
                transform.localPosition = MYFunc.Instance.GetBezierPoint(t / time, startPos, endPos);
                yield return 0;
            }
        }
        // Snapping removes the small overshoot or undershoot left by frame-time steps.
        transform.localPosition = endPos;
        callBack?.Invoke();

    }
}
