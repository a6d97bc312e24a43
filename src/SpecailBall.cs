/*
 * A pooled ball effect that carries skill data. Awake sets its pool sign to "sp_ball", and SetData
 * attaches the skill. bezierMoveTo moves the ball in local space after a delay and then runs a
 * callback, and onPlayEnd removes it from WarManager's list. recover drops the skill data, stops
 * coroutines and returns the ball to MYPool under that sign.
 */
using System.Collections;
using UnityEngine;

public class SpecailBall : BaseEffect
{
    protected Animator animator;

    /// <summary>
    /// Only one move runs at a time; starting a new one stops the previous one.
    /// </summary>
    protected IEnumerator moveCoroutine;

    protected SkillDataStruct sk_data;

    public SkillDataStruct SkillData { get => sk_data;  }

    private void Awake()
    {
        animator = transform.GetComponent<Animator>();
        sign = "sp_ball";
    }

    public void SetData(SkillDataStruct sData)
    {
        sk_data = sData;
    }

    /// <summary>
    /// 播放动作
    /// </summary>
    public void playAni()
    {
        animator.Play("nengliang");
    }

    /// <summary>
    /// 播放动作结束
    /// </summary>
    public void onPlayEnd()
    {
        WarManager.Instance.removeEffectFromList(this);
    }

    public override void recover()
    {
        sk_data = null;
        StopAllCoroutines();
        MYPool.Instance.recover(sign, this.gameObject);
    }

    public void bezierMoveTo(Vector3 endPos, float time, int moveType, float delay, System.Action callBack)
    {
        if (moveCoroutine != null)
        {
            StopCoroutine(moveCoroutine);
        }

        moveCoroutine = BezierMove(endPos, time, moveType, delay, callBack);
        StartCoroutine(moveCoroutine);
    }

    protected IEnumerator BezierMove(Vector3 endPos, float time, int moveType, float delay, System.Action callBack)
    {
        yield return new WaitForSeconds(delay);
        float t = 0f;
        Vector3 startPos = transform.localPosition;
        // moveType 2 curves through a random raised control point; any other value uses the
        // two-point form.
        switch (moveType)
        {
            case 2:
                // The control point is a MYFunc point between start and end at a random fraction
                // from 0.2 to 0.8, then lifted 1 to 3 units on y.
                Vector3 centerPos = MYFunc.Instance.GetBetweenPoint(startPos, endPos, Random.Range(0.2f, 0.8f));
                centerPos.y += Random.Range(1f, 3f);
                while (t < time)
                {
                    // t / time can exceed 1 on the last frame; the snap after the loop settles the
                    // final position.
                    t += Time.deltaTime;
                    transform.localPosition = MYFunc.Instance.GetBezierPoint(t / time, startPos, centerPos, endPos);
                    yield return 0;
                }
                break;
            default:
                while (t < time)
                {
                    t += Time.deltaTime;
                    transform.localPosition = MYFunc.Instance.GetBezierPoint(t / time, startPos, endPos);
                    yield return 0;
                }
                break;
        }
        // The snap fixes any overshoot, and with a time of zero or less the ball jumps straight to
        // endPos.
        transform.localPosition = endPos;
        callBack?.Invoke();
    }
}
