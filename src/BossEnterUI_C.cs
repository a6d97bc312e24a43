/*
 * Plays a boss entrance screen. ShowUI opens the prefab on the top layer, adds the component if it
 * is missing, and passes the enemy data and a completion callback to SetShowingBoss. That loads
 * the boss's Spine skeleton from a bundle, plays the summon loop and starts a countdown coroutine.
 * The player can dismiss the screen after one second, and it dismisses itself after four. Both
 * paths go through onCloseUI, which plays the exit animations, waits 0.3 s, runs the callback and
 * closes the UI. canClick gates dismissal and is cleared once closing begins.
 */
using UnityEngine;
using System.Collections;
using Spine.Unity;
using System;
using Spine;
using UnityEngine.UI;

public class BossEnterUI_C : BaseUI_C {
    public static string prefabPath = "dengchang";


    public static void CloseUI() {
        UIManager.Instance.CloseUI(prefabPath, false);
    }

    public static void ShowUI(EnemyDataStruct data, Action call) {
        UIManager.Instance.ShowUI(prefabPath, (ui) => {
            var _ui = ui.GetComponent<BossEnterUI_C>();
            if (_ui == null) {
                _ui = ui.AddComponent<BossEnterUI_C>();
            }

             _ui.SetShowingBoss(data, call);
        }, uiLayer.topui);
    }

    SkeletonGraphic skeleton;
    Text bossName;
    Button clickRegion;
    /// <summary>
    /// Gates both dismissal paths. It stays false while the skeleton loads and during the first
    /// countdown second, and it is cleared again as soon as closing starts.
    /// </summary>
    bool canClick = false;
    Action call;
    Animator ani;
    RectTransform skTransform;
    Text clickContinue;

    void Awake() {
        base.Awake();

        bossName = transform.Find("Text (name)").GetComponent<Text>();
        skeleton = transform.Find("boos/SkeletonGraphic (sfqishi)").GetComponent<SkeletonGraphic>();
        // The skeleton stays hidden until its data has loaded, so the previous boss never flashes
        // on screen.
        skeleton.gameObject.SetActive(false);
        skTransform = skeleton.gameObject.GetComponent<RectTransform>();
        clickRegion = transform.Find("heidi/click_region").GetComponent<Button>();
        clickRegion.onClick.AddListener(delegate () {
            onClickRegion();
        });
        ani = transform.GetComponent<Animator>();
        clickContinue = transform.Find("jx").GetComponent<Text>();
    }

    void OnDisable() {
        base.OnDisable();
        skeleton.gameObject.SetActive(false);
        bossName.text = "";
        // Dropping the callback here means a reused instance cannot fire the callback from an
        // earlier showing.
        call = null;
        canClick = false;
    }

    void SetShowingBoss(EnemyDataStruct data, Action call) {
        skeleton.Clear();
        // With no enemy data, nothing is loaded and no countdown starts, so the stored callback
        // runs only when the player clicks.
        if (data == null) {
            this.call = call;
            canClick = true;
            return;
        }
        canClick = false;
        bossName.text = data.name;
        // The asset name is the resource name plus a suffix: resName "x" loads "x_SkeletonData"
        // from the "spine" bundle.
        BundleManager.Instance.LoadObjectInBundle("spine", data.resName + "_SkeletonData",delegate(UnityEngine.Object skData){
			skeleton.skeletonDataAsset = skData as SkeletonDataAsset;
			skeleton.Initialize (true);
			skeleton.gameObject.SetActive (true);
			playSkeletonAni ("zhaohuan");
			skTransform.localScale = new Vector3 (1, 1, 1);
			skTransform.anchoredPosition = new Vector3 (0, 0, 0);
			// The countdown starts only after the skeleton has loaded, so the timer never runs
			// before the boss is visible.
			StartCoroutine (PlayEnterAnimation (call));
			// In the Windows editor only, the material is swapped for one from the war map bundle,
			// with its shader looked up by name.
			if (Application.platform == RuntimePlatform.WindowsEditor) 
			{
				BundleManager.Instance.GetMaterialInBundle ("war/warmap", "spinedefault", delegate (Material m) {
					if (m != null) {
						m.shader = Shader.Find ("Spine/SkeletonGraphic");
						skeleton.material = m;
					}
				});
			}
		});
    }

    /// <summary>
    /// Sets a looping animation on track 0 only if the loaded skeleton data contains one with that
    /// name; otherwise it does nothing.
    /// </summary>
    void playSkeletonAni(string name) {
        bool hasAni = false;
        if (skeleton.SkeletonData == null) {
            return;
        }
        foreach (var animation in skeleton.SkeletonData.Animations.Items) {
            if (animation.Name == name) {
                hasAni = true;
                break;
            }
        }
        if (hasAni) {
            skeleton.AnimationState.SetAnimation(0, name, true);
        }
    }

    /// <summary>
    /// Shows "text(4)" for one second, then allows clicks, then counts 3, 2 and 1 at one-second
    /// steps before dismissing, so the screen closes after about four seconds.
    /// </summary>
    IEnumerator PlayEnterAnimation(Action call) {
        var baseStr = TextConfig.Instance.GetText("text_108");
        SoundManager.Instance.PlaySound(80, false, 1);
        WarManager.Instance.shakePhone();
        this.call = call;
        clickContinue.text = string.Format("{0}({1})", baseStr, 4);
        yield return new WaitForSeconds(1);
        canClick = true;
        for (int i = 3; i > 0; i--) {
            clickContinue.text = string.Format("{0}({1})", baseStr, i);
            yield return new WaitForSeconds(1);
        }
        onClickRegion();
    }

    protected void onClickRegion() {
        if (!canClick) {
            return;
        }
        // Stopping the countdown first keeps it from calling onClickRegion a second time during
        // the close delay.
        StopAllCoroutines();
        StartCoroutine(onCloseUI());
    }
    protected IEnumerator onCloseUI() {
        if (!canClick) {
			yield break;
		}
        canClick = false;

        ani.Play("dengchang 1");
        playSkeletonAni("daiji");
        yield return new WaitForSeconds(0.3f);
        call?.Invoke();
        CloseUI();
    }
}
