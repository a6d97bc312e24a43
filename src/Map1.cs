/*
 * Shows the wall's health on the map. BaseMap turns the life ratio into a stage and offers empty
 * hooks for entering, leaving, hits, life changes and breaking. Map1 fills a normal and a red
 * sprite bar to the ratio, either at once or over 0.36 seconds, recolours the bar, toggles wall
 * parts by health band, and plays hit and healing effects. CurSize and CurPercent are shared by
 * the instant and animated paths, and both paths stop the running animation before writing them.
 * Init must run before any bar update, since it sets the full bar size.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BaseMap : MonoBehaviour//地图脚本
{
    protected string path;
    public int showingStage;
    public string Path => path;

    public virtual void Init()
    {

    }
    public virtual void enterMap(bool isRestore)
    {

    }

    public virtual void leaveMap()
    {

    }

    public virtual void onWallHited(Vector3 pos)//城墙被击中
    {

    }

    public virtual void onWallLifeUpdate(bool needAni)//城墙血量改变
    {

    }

    public virtual void onWallBorken(Action call)//城墙被击毁
    {

    }

    /// <summary>
    /// Below 0.3 of max life gives stage 2, below 0.6 stage 1, otherwise 0: 0.25 gives 2, 0.45
    /// gives 1, 0.8 gives 0.
    /// </summary>
    public int getNowStage()//获得现在的阶段
    {
        //当前百分比
        float percent = WarManager.Instance.wall.life / WarManager.Instance.wall.maxLife;
        int stage = 0;
        if (percent < 0.3f)
        {
            stage = 2;
        }
        else if (percent < 0.6f)
        {
            stage = 1;
        }
        //显示进度条
        SetLifeBar(percent, stage);
        return stage;
    }

    /// <summary>
    /// Hook called by getNowStage; Map1 leaves it empty and draws the bar through its one-argument
    /// SetLifeBar instead.
    /// </summary>
    protected virtual void SetLifeBar(float percent, int showIndex)
    {

    }
}


/// <summary>
/// 第一地图脚本
/// </summary>
public class Map1 : BaseMap
{
    //正常的血槽
    [SerializeField]
    protected SpriteRenderer NormalLifeBar;
    //红色的血槽
    [SerializeField]
    protected SpriteRenderer RedLifeBar;
    //粒子动画
    [SerializeField]
    protected GameObject LifeBarParticle;
    //受击动画
    [SerializeField]
    protected AniCall OnHitedAni;
    //地窟城墙特效部分
    [SerializeField]
    protected List<GameObject> dunParts;
    //治疗特效
    protected ParticleSystem CureParticle;

    //血槽动画的协程
    protected IEnumerator LifeAniCoroutine;
    //血槽的完整长度
    protected Vector2 BarSize;
    //血槽的当前状态大小
    protected Vector2 CurSize;
    //血槽的当前百分比
    protected float CurPercent;

    public override void Init()
    {
        //初始化血槽长度
        BarSize = new Vector2(4.37f, 0.21f);
        //血槽动画开始为0
        CurSize = new Vector2(0f, 0.21f);

        //创建治疗特效
        BundleManager.Instance.GetGameObjectInBundle("effect", "zhiliao", (CureObj) => {
            if (CureObj == null)
            {
                return;
            }
            // The healing effect is placed under the hit animation's parent and kept hidden until
            // a heal is animated.
            var effect = GameObject.Instantiate(CureObj, OnHitedAni.transform.parent);
            CureParticle = effect.GetComponent<ParticleSystem>();
            CureParticle?.gameObject.SetActive(false);
        });
    }

    public override void enterMap(bool isRestore)
    {
        // Draws the bar at once, without animation, on entering.
        onWallLifeUpdate(false);
    }

    /// <summary>
    /// 城墙血量变化
    /// </summary>
    /// <param name="needAni"></param>
    public override void onWallLifeUpdate(bool needAni)
    {
        int stage = getNowStage();
        // The sound plays only when the stage changes; the showingStage of -1 set by onWallBorken
        // forces it on the next update.
        if (stage != showingStage)
        {
            Debug.Log($"城墙阶段：{stage}");
            showingStage = stage;
            SoundManager.Instance.PlaySound(33);
        }

        TermManager.Instance.TermTrigger(4);
        setWallSpriteByStage();

        if (needAni)
        {
            //播放血量动画
            PlayLifeUpdateAni();
        }
        else
        {
            SetLifeBar(WarManager.Instance.wall.life / WarManager.Instance.wall.maxLife);
        }
    }

    /// <summary>
    /// 设置血槽的显示
    /// </summary>
    /// <param name="percent">当前百分比</param>
    protected void SetLifeBar(float percent)
    {
        // Stops any running bar animation first so it cannot overwrite the size set here.
        if (LifeAniCoroutine != null)
        {
            StopCoroutine(LifeAniCoroutine);
        }

        CurPercent = percent;
        CurSize.x = BarSize.x * CurPercent;
        NormalLifeBar.size = CurSize;
        RedLifeBar.size = CurSize;
        // The particle marks the end of the fill, measured from the left edge at -BarSize.x / 2:
        // full life puts it at 2.185, half life at 0.
        LifeBarParticle.transform.localPosition = new Vector3(-(BarSize.x / 2) + CurSize.x, 0, 0);
        SetWallColorShow(percent);
    }

    private void SetWallColorShow(float percent)
    {
        var wallSp = transform.Find("xuetiao/xt/xtk/normal").GetComponent<SpriteRenderer>();
        var wallParticle = transform.Find("xuetiao/xt/xtk/bar_left_par").GetComponent<ParticleSystem>();

        Color wallColor = Color.white;
        List<SpriteRenderer> spList = new List<SpriteRenderer>() { wallSp };
        List<string> urlArr = new List<string>();
        int index = 0;
        // Bands: 0.5 to 1 is green with sprite xt, 0.2 up to 0.5 yellow, below 0.2 red; index
        // selects the one dunParts entry left active.
        if (percent >= 0.5f && percent <= 1f)
        {
            urlArr.Add("xt");
            index = 0;
            ColorUtility.TryParseHtmlString("#74d844", out wallColor);
        }
        else if (percent >= 0.2f && percent < 0.5f)
        {
            urlArr.Add("tiao_yellow");
            index = 1;
            ColorUtility.TryParseHtmlString("#fda741", out wallColor);
        }
        else if (percent < 0.2f)
        {
            urlArr.Add("tiao_red");
            index = 2;
            ColorUtility.TryParseHtmlString("#a80d28", out wallColor);
        }

        for (int i = 0; i < spList.Count; i++)
        {
            int spIndex = i;
            // spIndex copies i so each sprite callback, whenever it runs, writes to its own
            // renderer.
            BundleManager.Instance.LoadSpriteInBundle("uiimage", urlArr[spIndex], s =>
            {
               if (s != null)
                {
                    spList[spIndex].sprite = s;
                }
            });
        }

        for (int i = 0; i < dunParts.Count; i++)
        {
            dunParts[i].SetActive(i == index);
        }

        var main = wallParticle.main;
        main.startColor = wallColor; ;
    }

    protected IEnumerator PlayWallBrokenEffect(Action call = null)
    {
        // The callback runs 0.5 seconds after the break starts.
        yield return new WaitForSeconds(0.5f);
        call?.Invoke();

        setWallSpriteByStage();
    }

    /// <summary>
    /// 城墙碎裂
    /// </summary>
    /// <param name="call"></param>
    public override void onWallBorken(Action call)
    {
        SetLifeBar(0);
        // Resetting to -1 makes the next onWallLifeUpdate treat any stage as new.
        showingStage = -1;
        StartCoroutine(PlayWallBrokenEffect(call));
    }

    protected void setWallSpriteByStage()
    {
    }

    public override void leaveMap()
    {
        base.leaveMap();
        // The healing effect created in Init is destroyed here, so after leaving none exists until
        // Init creates another.
        GameObject.DestroyImmediate(CureParticle?.gameObject);
        CureParticle = null;
        SetLifeBar(1);
    }

    protected void PlayLifeUpdateAni()
    {
        if (LifeAniCoroutine != null)
        {
            StopCoroutine(LifeAniCoroutine);
        }
        LifeAniCoroutine = OnPlayLifeUpdateAni();
        StartCoroutine(LifeAniCoroutine);
    }

    protected IEnumerator OnPlayLifeUpdateAni()
    {
        float t = 0;

        float targetPercent = WarManager.Instance.wall.life / WarManager.Instance.wall.maxLife;
        if (targetPercent < 0) {
            targetPercent = 0;
        }

        // The healing effect is shown only when life rises.
        CureParticle?.gameObject.SetActive(targetPercent > CurPercent);

        if (targetPercent == CurPercent)
        {
            yield break;
        }

        SpriteRenderer aniSp;
        SpriteRenderer otherSp;
        // On damage the normal bar snaps to the target and the red bar shrinks behind it, showing
        // the lost part; on healing the red bar snaps and the normal bar grows. Example: going
        // from 0.8 to 0.5 sets the normal bar to 2.185 wide and slides the red bar from 3.496 to
        // 2.185.
        if (targetPercent < CurPercent)
        {
            otherSp = NormalLifeBar;
            aniSp = RedLifeBar;
        }
        else
        {
            otherSp = RedLifeBar;
            aniSp = NormalLifeBar;
            CureParticle?.Play();
        }

        Vector2 targetSize = new Vector2(BarSize.x * targetPercent, BarSize.y);
        otherSp.size = targetSize;
        while (t < 0.36f)
        {
            t += Time.deltaTime;
            Vector2 temp = Vector2.Lerp(CurSize, targetSize, t / 0.36f);
            aniSp.size = temp;
            // Yielding 0 waits one frame, and the Time.deltaTime sum keeps the 0.36 second slide
            // independent of frame rate.
            yield return 0;
        }

        // State is committed only after the slide finishes; a stop midway leaves CurSize at the
        // old value for the next run.
        CurPercent = targetPercent;
        CurSize = targetSize;
        aniSp.size = targetSize;

        LifeBarParticle.transform.localPosition = new Vector3(-(BarSize.x / 2) + CurSize.x, 0, 0);

        SetWallColorShow(targetPercent);
    }

    public override void onWallHited(Vector3 pos)
    {
        base.onWallHited(pos);
        // Events are cleared before playing, so the hit animation carries no callbacks.
        OnHitedAni.DelAllEvent();
        OnHitedAni.Play("xtshouji");
        WarManager.Instance.GetEffect<WallUnderAttack>((WallUnderAttack effect) => {
            if (effect != null)
            {
                // The effect appears one unit above the hit point.
                pos.y += 1f;
                effect.transform.position = pos;
                effect.Play();
            }
        });
    }
}
