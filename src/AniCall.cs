/*
 * Runs C# callbacks at fixed delays after an Animator clip is started by name. Awake indexes the
 * controller's clips by name. AddEvent records a delay and an action per clip, and replaces the
 * action when the same delay is added again. Play starts one WaitForSeconds coroutine per record
 * and then restarts the state, and DelAllEvent stops and forgets every record. Delays count in
 * seconds from Play and are not tied to the clip's own animation events.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using System;

public class AniCall : MonoBehaviour
{
    public Animator mAnim;
    private Dictionary<string, AnimationClip> mClipDic;
    private Dictionary<string, List<AniCoroutine>> mAniDic;
    /// <summary>
    /// One registered callback: the delay in seconds after Play, the action, and the coroutine
    /// currently waiting for it, if any.
    /// </summary>
    public class AniCoroutine
    {
        public IEnumerator coroutine;
        public float time;
        public Action action;
    }

    void Awake()
    {
        // Without an Animator the GameObject is destroyed and Awake stops before building the
        // dictionaries.
        mAnim = transform.GetComponent<Animator>();
        if (mAnim == null)
        {
            Destroy(gameObject);
            return;
        }

        mClipDic = new Dictionary<string, AnimationClip>();
        mAniDic = new Dictionary<string, List<AniCoroutine>>();
        foreach (var clip in mAnim.runtimeAnimatorController.animationClips)
        {
            // Dictionary.Add throws if the controller holds two clips with the same name.
            mClipDic.Add(clip.name, clip);
            mAniDic.Add(clip.name, new List<AniCoroutine>());
        }
    }

    public void AddEvent(string animName, float time, Action action)
    {
        if (mAniDic.ContainsKey(animName))
        {
            var aniCalss = mAniDic[animName];
            var has = false;
            foreach (var item in aniCalss)
            {
                // Records are matched by exact float delay, so AddEvent with the same delay swaps
                // the action instead of adding a second record.
                if (item.time == time)
                {
                    has = true;
                    if (item.coroutine != null)
                    {
                        StopCoroutine(item.coroutine);
                    }
                    item.coroutine = AniEvent(animName, time, action);
                    item.action = action;
                }
            }

            if (!has)
            {
                var aniCall = new AniCoroutine();
                aniCall.time = time;
                aniCall.coroutine = AniEvent(animName, time, action);
                aniCall.action = action;
                aniCalss.Add(aniCall);
            }
        }
    }

    IEnumerator AniEvent(string aniName, float time, Action call)
    {
        yield return new WaitForSeconds(time);
        call?.Invoke();
    }

    public float GetAniTime(string animName)
    {
        return mClipDic[animName].length;
    }

    public void Play(string animName)
    {
        // Unity cannot start coroutines on an inactive object, so nothing plays or is scheduled
        // then.
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        if (mAniDic.ContainsKey(animName))
        {
            foreach (var item in mAniDic[animName])
            {
                // A fresh coroutine is made on each play, since a finished one cannot run again;
                // events must be re-added after DelAllEvent before Play.
                if (item.coroutine != null)
                {
                    StopCoroutine(item.coroutine);
                }
                item.coroutine = AniEvent(animName, item.time, item.action);
                StartCoroutine(item.coroutine);
            }
            // Layer 0 at normalized time 0 restarts the state even if it is already playing; the
            // state is played by the same name as the clip.
            mAnim.Play(animName, 0, 0);
        }
    }

    public void DelAllEvent()
    {
        foreach (var aniClip in mAnim.runtimeAnimatorController.animationClips)
        {
            // This clears the Unity animation events on the clip objects themselves, not only the
            // timed callbacks kept here.
            aniClip.events = null;
        }

        foreach (var item in mAniDic)
        {
            foreach (var item2 in item.Value)
            {
                if (item2.coroutine != null)
                {
                    StopCoroutine(item2.coroutine);
                    item2.coroutine = null;
                }
            }
            // Keys stay in place, so AddEvent for these clips still works after clearing.
            item.Value.Clear();
        }
    }
}
