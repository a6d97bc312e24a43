/*
 * Runs the in-battle pause panel: ShowUI opens it on the top layer, and Awake finds the child
 * widgets and wires the home, sound, continue and mask buttons. Each time the panel is enabled it
 * refills a scroll list with one pooled item per skill in RogueMaker.Instance.ObtainedSkill, and
 * empties it back into the pool on disable. Clicking an item opens the shared skillInfo popup for
 * that skill, and every other button hides that popup first. Continue raises CancelQuit so
 * listeners can resume play before the panel closes, while Home stacks the quit-confirmation panel
 * on top.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PauseUI_C : BaseUI_C
{
    public static string prefabPath = "PauseUI";

    public static void CloseUI()
    {
        UIManager.Instance.CloseUI(prefabPath);
    }

    public static void ShowUI()
    {
        // Reuses the component if the prefab already has one, otherwise adds it, so OnInit always
        // runs on exactly one PauseUI_C.
        UIManager.Instance.ShowUI(prefabPath, (ui) =>
        {
            PauseUI_C panel = ui.GetComponent<PauseUI_C>();
            if (panel == null)
            {
                panel = ui.AddComponent<PauseUI_C>();
            }
            panel.OnInit();
        }, uiLayer.topui);
    }

    protected Button home;
    protected Button voice;
    protected Image image_voice;
    protected Button btn_continue;
    protected ScrollRect listView;
    /// <summary>
    /// Template for list items; it stays null until the bundle callback in getBaseItem fires.
    /// </summary>
    protected GameObject baseItem;
    protected RogueSKillInfo_C skillInfo;
    protected Button btnMask;

    private void Awake()
    {
        base.Awake();

        var group = transform.Find("btn_group");

        home = group.Find("home").GetComponent<Button>();
        home.onClick.AddListener(() =>
        {
            SoundManager.Instance.PlaySound(1);
            WarManager.Instance.DoReport("home_btn_pause");
            OnClickHome();
        });

        var voice_transform = group.Find("voice");
        voice = voice_transform.GetComponent<Button>();
        image_voice = voice_transform.GetComponent<Image>();
        voice.onClick.AddListener(() =>
        {
            SoundManager.Instance.PlaySound(1);
            OnClickVoice();
        });

        btn_continue = group.Find("continue").GetComponent<Button>();
        btn_continue.onClick.AddListener(() =>
        {
            SoundManager.Instance.PlaySound(1);
            WarManager.Instance.DoReport("continue_btn_pause");
            OnClickContinue();
        });

        listView = transform.Find("list/view").GetComponent<ScrollRect>();
        // The item template arrives through a bundle callback; the list is refilled once it lands.
        getBaseItem();

        var skill_info_trans = transform.Find("skillInfo").gameObject;
        // The popup gets its behaviour added at runtime and starts hidden through OnClickMask in
        // OnEnable.
        skillInfo = skill_info_trans.AddComponent<RogueSKillInfo_C>();

        btnMask = transform.Find("mask").GetComponent<Button>();
        btnMask.onClick.AddListener(() =>
        {
            SoundManager.Instance.PlaySound(1);
            OnClickMask();
        });
    }

    /// <summary>
    /// The load is asynchronous. If the template lands while the panel is already showing, the list
    /// is cleared and rebuilt so the items use it; otherwise the next OnEnable builds them.
    /// </summary>
    private void getBaseItem()
    {
        BundleManager.Instance.GetGameObjectInBundle("uiprefob", "PauseSkill", (g) => {
            baseItem = g;
            if (isActiveAndEnabled)
            {
                clearRender();
                upRender();
            }
        });
    }

    /// <summary>
    /// The order matters: clearRender runs before upRender so re-enabling never stacks a second
    /// copy of every skill item.
    /// </summary>
    private void OnEnable()
    {
        base.OnEnable();
        // Hides any skill popup left open from the previous time the panel was shown.
        OnClickMask();
        setSoundImage(SoundManager.Instance.isSound);
        clearRender();
        upRender();
    }

    private void OnDisable()
    {
        base.OnDisable();
        clearRender();
    }

    protected void OnClickMask()
    {
        skillInfo.gameObject.SetActive(false);
    }

    protected void OnClickHome()
    {
        QuitTipsUI_C.ShowUI();
        OnClickMask();
    }

    protected void OnClickVoice()
    {
        // Flips the global sound flag and then updates the icon from the new value, so the icon
        // always matches the stored setting.
        bool isSound = SoundManager.Instance.isSound;
        SoundManager.Instance.isSound = !isSound;
        setSoundImage(SoundManager.Instance.isSound);
        OnClickMask();
    }

    protected void setSoundImage(bool issound)
    {
        // The sprite is fetched asynchronously from the "uiimage" bundle, so the icon changes only
        // once the callback runs.
        if (!issound)
        {
            BundleManager.Instance.LoadSpriteInBundle("uiimage", "botton-Turnoffthesound", (s) =>
            {
                image_voice.sprite = s;
            });
            return;
        }
        BundleManager.Instance.LoadSpriteInBundle("uiimage", "botton-voice", (s) =>
        {
            image_voice.sprite = s;
        });
    }

    protected void OnClickContinue()
    {
        OnClickMask();
        // Raised before closing so WarUI_C clears its pause flag and sets Time.timeScale back to
        // 1.
        EventManager.Instance.CallAction(EventEnum.CancelQuit);
        CloseUI();
    }

    /// <summary>
    /// Walks the list from its last entry to its first, so the last obtained skill is placed first
    /// in the scroll content.
    /// </summary>
    private void upRender()
    {
        List<RogueSkillDataStruct> list = RogueMaker.Instance.ObtainedSkill;
        for (int i = list.Count - 1; i >= 0; i--)
        {
            GameObject it = MYPool.Instance.getItem("pauseUI_list_item", baseItem, listView.content.transform);
            if (it != null)
            {
                // Pooled objects can come back with a leftover scale or z offset after
                // reparenting, so both are reset to keep items flat and full size.
                it.transform.localScale = new Vector3(1, 1, 1);
                it.transform.localPosition = new Vector3(it.transform.localPosition.x, it.transform.localPosition.y, 0);
                RogueSKillItem_C item = it.GetComponent<RogueSKillItem_C>();
                if (item == null)
                {
                    item = it.AddComponent<RogueSKillItem_C>();
                }
                item.setData(list[i]);
                // Each item reports clicks back here, so the popup logic stays in this panel.
                item.clickCall = this.OnClickSkillItem;
            }
        }
    }

    private void clearRender(){
        int count = listView.content.childCount;
        // Runs backwards because recovering an item can change the children under content while
        // the loop is walking them.
        for (int i = count - 1; i >= 0; i--)
        {
            RogueSKillItem_C item = listView.content.GetChild(i).GetComponent<RogueSKillItem_C>();
            if (item != null && item.gameObject != null)
            {
                MYPool.Instance.recover("pauseUI_list_item", item.gameObject);
            }
        }
    }

    /// <summary>
    /// Finds the item whose dataSource equals the clicked skill and passes its transform and child
    /// index to the popup, which uses them for placement. If no child matches, nothing is shown.
    /// </summary>
    private void OnClickSkillItem(RogueSkillDataStruct skill)
    {
        int count = listView.content.childCount;
        for (int i = 0; i < count; i++)
        {
            Transform item_trans = listView.content.GetChild(i);
            RogueSKillItem_C item = item_trans.GetComponent<RogueSKillItem_C>();
            if (item != null && item.dataSource == skill)
            {
                skillInfo.gameObject.SetActive(true);
                skillInfo.setData(skill, item_trans, i);
                return;
            }
        }
    }
}
