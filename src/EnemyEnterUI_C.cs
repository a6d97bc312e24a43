/*
 * Shows an enemy intro panel with the enemy's name and a Spine skeleton loaded from a bundle,
 * switches to boss music, and counts down to continue. SetShowingEnemy starts the async skeleton
 * load. When it completes, PlayEnterAnimation stores the callback, allows clicks after one second,
 * counts 3 to 1, and then closes through onClickRegion and onCloseUI. onCloseUI plays the idle
 * animation and calls back after 0.3 seconds. canClick and call gate the click button and both
 * coroutines, and OnDisable resets them.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Spine.Unity;

public class EnemyEnterUI_C : BaseUI_C
{
    public static string prefabPath = "newdiren";
    public static void CloseUI()
    {
        UIManager.Instance.CloseUI(prefabPath);
    }

    public static void ShowUI(EnemyDataStruct data, System.Action call)
    {
        UIManager.Instance.ShowUI(prefabPath, delegate (GameObject ui)
        {
            EnemyEnterUI_C script = ui.GetComponent<EnemyEnterUI_C>();
            if (script == null)
            {
                script = ui.AddComponent<EnemyEnterUI_C>();
            }
            script.SetShowingEnemy(data, call);
            SoundManager.Instance.StopBGM();
            SoundManager.Instance.PlayBGMList("BOSS");
        }, uiLayer.topui);
    }

    #region 组件

    private SkeletonGraphic skeleton;
    private Text enemyName;
    private Button clickRegion;
    private bool canClick;
    private System.Action call;
    private Text clickContinue;
    #endregion

    #region 声明周期函数

    private void Awake()
    {
        base.Awake();
        enemyName = transform.Find("Text (name)").GetComponent<Text>();
        skeleton = transform.Find("diren/SkeletonGraphic (bigmudun)").GetComponent<SkeletonGraphic>();
        skeleton.gameObject.SetActive(false);
        clickRegion = transform.Find("heidi/click_region").GetComponent<Button>();
        // Clearing the listeners first leaves this handler as the only one on the button.
        clickRegion.onClick.RemoveAllListeners();
        // A button click closes at once, without the 0.3-second idle animation that the countdown
        // path plays.
        clickRegion.onClick.AddListener(delegate
        {
            if (!canClick)
                return;
            call?.Invoke();
            CloseUI();
        });

        clickContinue = transform.Find("jx").GetComponent<Text>();
    }

    private void OnDisable()
    {
        base.OnDisable();
        skeleton.gameObject.SetActive(false);
        enemyName.text = "";
        // Reset so a callback from an earlier showing cannot fire.
        call = null;
        canClick = false;
        StopAllCoroutines();
    }

    #endregion

    #region 方法
    private void SetShowingEnemy(EnemyDataStruct data, System.Action call)
    {
        skeleton.Clear();
        // With no enemy data there is no skeleton or countdown. The button then calls back and
        // closes on the first click.
        if (data==null)
        {
            this.call = call;
            canClick = true;
            return;
        }
        // Clicks stay blocked until PlayEnterAnimation has waited one second after the skeleton
        // loads.
        canClick = false;
        enemyName.text = data.name;
        SDKManager.Instance.PlayInsert("boss_panel");
        BundleManager.Instance.LoadObjectInBundle("spine", string.Format("{0}_SkeletonData", data.resName), delegate (Object skData)
        {
            skeleton.skeletonDataAsset = (SkeletonDataAsset)skData;
            skeleton.Initialize(true);
            skeleton.gameObject.SetActive(true);
            playSkeletonAni("zhaohuan");
            skeleton.transform.GetComponent<RectTransform>().localScale = data.showui_scale;
            StartCoroutine(PlayEnterAnimation(call));
            // In the Windows editor only, the bundled material is rebound to the locally found
            // Spine/SkeletonGraphic shader.
            if (Application.platform == RuntimePlatform.WindowsEditor)
            {
                BundleManager.Instance.GetMaterialInBundle("war/warmap", "spinedefault", delegate (Material m)
                {
                    if (m != null)
                    {
                        m.shader = Shader.Find("Spine/SkeletonGraphic");
                        this.skeleton.material = m;
                    }
                });
            }
        });
    }

    private void playSkeletonAni(string name)
    {
        bool suc = false;
        // The animation is set, looping on track 0, only if the skeleton data has one by that
        // name. Otherwise the current state is kept.
        foreach (Spine.Animation i in skeleton.SkeletonData.Animations.Items)
        {
            if (i.Name == name)
            {
                suc = true;
                break;
            }
        }
        if (suc)
        {
            skeleton.AnimationState.SetAnimation(0, name, true);
        }
    }

    private IEnumerator PlayEnterAnimation(System.Action call)
    {
        string baseStr=TextConfig.Instance.GetText("text_108");
        SoundManager.Instance.PlaySound(80);
        WarManager.Instance.shakePhone();
        this.call = call;
        // Timeline: shows 4, waits 1 second and enables clicks, then shows 3, 2 and 1 a second
        // apart. The panel closes automatically about 4 seconds after the load.
        clickContinue.text = string.Format("{0}({1})", baseStr, 4);
        yield return new WaitForSeconds(1f);
        canClick = true;
        for (int i = 3; i>0;i--)
        {
            clickContinue.text = string.Format("{0}({1})", baseStr, i);
            yield return new WaitForSeconds(1f);
        }
        onClickRegion();
    }

    protected void onClickRegion()
    {
        if (!canClick)
            return;
        // Stops the countdown so it cannot trigger a second close.
        StopAllCoroutines();
        StartCoroutine(onCloseUI());
    }

    protected IEnumerator onCloseUI()
    {
        if (!canClick)
            yield break;
        // canClick is cleared before the wait, so a second trigger during the 0.3 seconds exits at
        // the check above.
        canClick = false;
        playSkeletonAni("daiji");
        yield return new WaitForSeconds(0.3f);
        call?.Invoke();
        CloseUI();
    }
    #endregion
}
