/*
 * Drives the battle HUD: gold, round counter, wall-life bars, combo counter and pause button.
 * ShowUI opens it on the normal layer, runs OnInit and then writes the round text. OnInit resets
 * the widgets and subscribes GetCall to five events, and OnDisable removes the same five and
 * resets the widgets. The events drive the round text, the combo display and resuming after
 * CancelQuit. Pausing sets Time.timeScale to 0 and opens PauseUI_C, and the CancelQuit event sets
 * it back to 1.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class WarUI_C : BaseUI_C
{
    public static string prefabPath = "WarUI";

    public static void CloseUI()
    {
        UIManager.Instance.CloseUI(prefabPath);
    }

    public static void ShowUI()
    {
        UIManager.Instance.ShowUI(prefabPath, (ui) =>
        {
            WarUI_C panel = ui.GetComponent<WarUI_C>();
            if (panel == null)
            {
                panel = ui.AddComponent<WarUI_C>();
            }
            panel.OnInit();
            panel.UpdateRoundNum();
            panel.OnUpdateWallLife(false);
        }, uiLayer.ui);
    }

    protected Slider wallLifeSlider;
    protected Slider wallBgLifeSlider;
    protected IEnumerator lifeUpdateCoroutine;
    protected Text txtLife;
    protected Text roundNum;
    protected Text goldNum;
    protected Button pause;
    protected bool inPause;
    protected Text comboNumText;
    protected GameObject comboBg;
    protected RectTransform comboBox;
    protected Image comboHitSp;
    /// <summary>
    /// Current combo style tier, 1 to 3. It starts at 0 and HideCombo sets it to -1, so the next
    /// hit always differs from it and reloads the style.
    /// </summary>
    protected int comboStep;
    protected IEnumerator comboUpdateCoroutine;
    protected ParticleSystem replyLifeParticle;
    protected GameObject hitLayer;

    private void Awake()
    {
        base.Awake();

        var topTrans = transform.Find("contenttop");
        goldNum = topTrans.Find("Gold/num").GetComponent<Text>();
        roundNum = topTrans.Find("Round/num").GetComponent<Text>();
        pause = topTrans.Find("Pause/btn").GetComponent<Button>();
        pause.onClick.AddListener(() =>
        {
            SoundManager.Instance.PlaySound(1);
            WarManager.Instance.DoReport("pause_btn");
            OnClickPause();
        });

        hitLayer = transform.Find("hit").gameObject;

        var bottomTrans = transform.Find("contentbottom");
        replyLifeParticle = bottomTrans.Find("zhiliao").GetComponent<ParticleSystem>();
        replyLifeParticle.Stop();
        wallLifeSlider = bottomTrans.Find("wall/life_bar").GetComponent<Slider>();
        wallBgLifeSlider = bottomTrans.Find("wall/red_bar").GetComponent<Slider>();
        txtLife = bottomTrans.Find("wall/txt_life").GetComponent<Text>();
        txtLife.text = "0";

        comboBox = transform.Find("comboBox").GetComponent<RectTransform>();
        comboNumText = comboBox.Find("box/txt/num").GetComponent<Text>();
        comboHitSp = comboBox.Find("box/hit").GetComponent<Image>();
        comboBg = comboBox.Find("bg").gameObject;
        comboBg.SetActive(false);

        var go = transform.Find("process").gameObject;
        // Adds HitProcess to the "process" child at runtime.
        go.AddComponent<HitProcess>();
    }

    public void OnInit()
    {
        hitLayer.SetActive(false);
        replyLifeParticle.Stop();
        comboBox.gameObject.SetActive(false);
        inPause = false;
        goldNum.text = MYFunc.Instance.GetLifeText(PlayerManager.Instance.Gold);
        roundNum.text = "";

        wallLifeSlider.value = 1;
        wallBgLifeSlider.value = 1;
        txtLife.text = MYFunc.Instance.GetLifeText(WarManager.Instance.wall.life);

        EventManager.Instance.AddAction(EventEnum.UpdateWallLife, GetCall);
        EventManager.Instance.AddAction(EventEnum.UpdateRoundNum, GetCall);
        EventManager.Instance.AddAction(EventEnum.CancelQuit, GetCall);
        EventManager.Instance.AddAction(EventEnum.OnEnemyHit, GetCall);
        EventManager.Instance.AddAction(EventEnum.OnHideCombo, GetCall);
        // Adds 1 to the MAINLINEATTACK task target every time the HUD is initialised.
        PlayerManager.Instance.TaskTargetAdd(TaskEnum.MAINLINEATTACK, 1);
    }

    /// <summary>
    /// Single handler for every subscribed event. UpdateWallLife expects a bool in args[0].
    /// </summary>
    private void GetCall(EventEnum _type, params object[] args)
    {
        switch (_type)
        {
            case EventEnum.UpdateWallLife:
                {
                    OnUpdateWallLife((bool)args[0]);
                }
                break;
            case EventEnum.UpdateRoundNum:
                {
                    UpdateRoundNum();
                }
                break;
            case EventEnum.CancelQuit:
                {
                    OnCancelQuit();
                }
                break;
            case EventEnum.OnEnemyHit:
                {
                    AddComboNum();
                }
                break;
            case EventEnum.OnHideCombo:
                {
                    HideCombo();
                }
                break;
            default:
                break;
        }
    }

    protected void UpdateRoundNum()
    {
        // Builds text like "<color=#F95357>3</color>/10", which colours the current round and
        // leaves the maximum plain.
        roundNum.text = string.Format("<color=#F95357>{0}</color>/{1}", EnemyMaker.Instance.getNowFightRound(), EnemyMaker.Instance.MaxRound);
    }

    /// <summary>
    /// Picks the style tier from the combo count: below 50 gives tier 1, 50–124 gives tier 2, and
    /// 125 or more gives tier 3 and shows the background. For example, 60 gives tier 2. The font
    /// and sprite are reloaded only when the tier changes, while the count text and the bounce
    /// update on every hit.
    /// </summary>
    protected void AddComboNum()
    {
        int comboNum = WarManager.Instance.comboNum;
        comboBox.gameObject.SetActive(comboNum > 0);
        comboBg.SetActive(comboNum >= 125);
        int step;
        if (comboNum < 50)
        {
            step = 1;
        }
        else if (comboNum < 125)
        {
            step = 2;
        }
        else
        {
            step = 3;
        }
        if (step != comboStep)
        {
            comboStep = step;
            changeComboStyle();
        }
        comboNumText.text = string.Format("{0}", comboNum);
        PlayComboUpdateAni();
    }

    protected void changeComboStyle()
    {
        // Both loads are asynchronous. For tier 2, the font comes from asset "hit2" and the sprite
        // from "img_hit2".
        BundleManager.Instance.LoadObjectInBundle("war/ui", string.Format("hit{0}", comboStep), (o) =>
        {
            comboNumText.font = o as Font;
        });
        BundleManager.Instance.LoadSpriteInBundle("tietu", string.Format("img_hit{0}", comboStep), (s) =>
        {
            comboHitSp.sprite = s;
            comboHitSp.SetNativeSize();
        });
    }

    protected void HideCombo()
    {
        comboBox.gameObject.SetActive(false);
        comboBg.SetActive(false);
        comboNumText.text = "";
        comboStep = -1;
    }

    /// <summary>
    /// Stops only the previous outer animation and starts again from scale 0.8, so rapid hits
    /// restart the bounce rather than queueing it.
    /// </summary>
    protected void PlayComboUpdateAni()
    {
        if (comboUpdateCoroutine != null)
        {
            StopCoroutine(comboUpdateCoroutine);
        }
        comboUpdateCoroutine = ComboUpdateAni(0.1f);
        comboBox.localScale = new Vector3(0.8f, 0.8f, 1);
        StartCoroutine(comboUpdateCoroutine);
    }

    /// <summary>
    /// With time 0.1, the box grows toward 1.3 over 0.07 s and settles to 1 over 0.03 s, then snaps
    /// to exactly 1.
    /// </summary>
    protected IEnumerator ComboUpdateAni(float time)
    {
        List<Vector3> temp = new List<Vector3>();
        temp.Add(new Vector3(1.3f, 1.3f, 1));
        temp.Add(new Vector3(1, 1, 1));
        float t1 = time * 0.7f;
        float t2 = time * 0.3f;
        StartCoroutine(OneComboUpdateAni(temp[0], t1));
        yield return new WaitForSeconds(t1);
        StartCoroutine(OneComboUpdateAni(temp[1], t2));
        yield return new WaitForSeconds(t2);
        comboBox.localScale = temp[1];
    }

    protected IEnumerator OneComboUpdateAni(Vector3 end, float time)
    {
        float t = 0;
        while (t < time)
        {
            t += Time.deltaTime;
            comboBox.localScale = Vector3.Lerp(comboBox.localScale, end, t / time);
            yield return 0;
        }
        comboBox.localScale = end;
    }

    protected void OnUpdateWallLife(bool ani = true)
    {
    }

    private void OnEnable()
    {
        FightUI_C.CloseUI();
        MainUI_C.CloseUI();
    }

    private void OnDisable()
    {
        hitLayer.SetActive(false);
        replyLifeParticle.Stop();
        goldNum.text = "";
        roundNum.text = "";
        wallLifeSlider.value = 0;
        wallBgLifeSlider.value = 0;
        txtLife.text = "0";
        EventManager.Instance.RemoveAction(EventEnum.UpdateWallLife, GetCall);
        EventManager.Instance.RemoveAction(EventEnum.UpdateRoundNum, GetCall);
        EventManager.Instance.RemoveAction(EventEnum.CancelQuit, GetCall);
        EventManager.Instance.RemoveAction(EventEnum.OnEnemyHit, GetCall);
        EventManager.Instance.RemoveAction(EventEnum.OnHideCombo, GetCall);
        StopAllCoroutines();
    }

    /// <summary>
    /// Compares the wall's life ratio with the front slider and does nothing if they match.
    /// Otherwise it restarts the 0.4 s bar animation so only one runs at a time.
    /// </summary>
    protected void playLifeUpdateAni()
    {
        float value = WarManager.Instance.wall.life / WarManager.Instance.wall.maxLife;
        if (value == wallLifeSlider.value)
        {
            return;
        }
        if (lifeUpdateCoroutine != null)
        {
            StopCoroutine(lifeUpdateCoroutine);
        }
        lifeUpdateCoroutine = onLifeUpdate(value, 0.4f);
        StartCoroutine(lifeUpdateCoroutine);
    }

    /// <summary>
    /// One bar jumps straight to the target and the other catches up after a 0.3 s pause. On a
    /// heal, the red back bar jumps and the life bar rises behind it while the heal particles play.
    /// On damage, the life bar drops at once and the red bar trails down, and the hit overlay shows
    /// while the new value is below 0.5.
    /// </summary>
    protected IEnumerator onLifeUpdate(float targetValue, float time)
    {
        float t = 0;

        hitLayer.SetActive(false);
        Slider aniSlider;
        Slider _slider;
        if(wallLifeSlider.value < targetValue)
        {
            _slider = wallBgLifeSlider;
            aniSlider = wallLifeSlider;
            replyLifeParticle.Play();
        }else
        {
            _slider = wallLifeSlider;
            aniSlider = wallBgLifeSlider;
            if (targetValue < 0.5f)
            {
                hitLayer.SetActive(true);
            }
            replyLifeParticle.Stop();
        }
        _slider.value = targetValue;
        yield return new WaitForSeconds(0.3f);
        while (t < time)
        {
            t += Time.deltaTime;
            aniSlider.value = Mathf.Lerp(aniSlider.value, targetValue, t / time);
            yield return 0;
        }
        hitLayer.SetActive(false);
        aniSlider.value = targetValue;
    }

    /// <summary>
    /// Only the change into the paused state acts: it freezes game time with timeScale 0 and opens
    /// the pause panel.
    /// </summary>
    private void OnClickPause()
    {
        inPause = !inPause;
        Debug.Log("当前是否暂停状态;" + inPause);
        if (inPause)
        {
            SoundManager.Instance.PlaySound(191);
            Time.timeScale = 0;
            PauseUI_C.ShowUI();
        }
    }

    /// <summary>
    /// Called through CancelQuit from either the pause or the quit panel, so both ways out resume
    /// the game.
    /// </summary>
    protected void OnCancelQuit()
    {
        inPause = false;
        Time.timeScale = 1;
    }
}
