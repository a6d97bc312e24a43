using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// Relic page of the main menu: every talent by unlock level, with its state and cost. Learning
/// goes through PlayerManager (isCanUnlock shows the refusal tips); the list follows the talent
/// stone and gold events.
/// </summary>
public class TalentUI_C : BaseUI_C
{
    public static string prefabPath = "TalentUI";
    private GameObject talentitem;
    private List<Transform> items;

    public static void CloseUI()
    {
        UIManager.Instance.CloseUI(prefabPath);
    }

    public static void ShowUI()
    {
        UIManager.Instance.ShowUI(prefabPath, (ui) =>
        {
            TalentUI_C comp = ui.GetComponent<TalentUI_C>();
            if (comp == null)
            {
                comp = ui.AddComponent<TalentUI_C>();
            }
            comp.UpdateInfo();
        }, uiLayer.back, "uiprefob");
    }

    protected override void Awake()
    {
        base.Awake();
        items = new List<Transform>();
        // The template only serves for cloning, so it stays hidden.
        talentitem = transform.Find("Scroll View/Viewport/Content/Item").gameObject;
        talentitem.SetActive(false);
        EventManager.Instance.AddAction(EventEnum.TalentStone, OnUpdate);
        EventManager.Instance.AddAction(EventEnum.UpdateGold, OnUpdate);
    }

    private void OnUpdate(EventEnum eventtype, params object[] value)
    {
        // A hidden page is brought up to date by the next ShowUI.
        if (gameObject.activeInHierarchy)
        {
            UpdateInfo();
        }
    }

    /// <summary>
    /// Talents in the order of the relic red point (level 1 up to the highest needlv); rows are
    /// reused and cloned only when the list grows.
    /// </summary>
    private void UpdateInfo()
    {
        int count = 0;
        int maxLv = TalentConfig.Instance.GetMaxLv();
        for (int lv = 1; lv <= maxLv; lv++)
        {
            List<int> ids = TalentConfig.Instance.GetTalentListInLv(lv);
            for (int i = 0; i < ids.Count; i++)
            {
                if (count >= items.Count)
                {
                    GameObject go = Instantiate(talentitem, talentitem.transform.parent);
                    go.transform.localScale = Vector3.one;
                    items.Add(go.transform);
                }
                SetItem(items[count], TalentConfig.Instance.GetTalentInfo(ids[i]));
                count++;
            }
        }
        for (int i = count; i < items.Count; i++)
        {
            items[i].gameObject.SetActive(false);
        }
    }

    private void SetItem(Transform item, TalentInfo info)
    {
        item.gameObject.SetActive(true);
        UIManager.Instance.LoadSpriteInIcon(item.Find("icon").GetComponent<Image>(), info.icon);
        item.Find("name").GetComponent<Text>().text = info.name;
        item.Find("des").GetComponent<Text>().text = info.des;
        item.Find("lv").GetComponent<Text>().text = "Lv." + info.needlv;
        bool have = PlayerManager.Instance.isHaveTalent(info.id);
        item.Find("have").gameObject.SetActive(have);
        item.Find("lock").gameObject.SetActive(!have && !PlayerManager.Instance.isCanUnlockUnTip(info.id));
        Button study = item.Find("study").GetComponent<Button>();
        study.gameObject.SetActive(!have);
        study.transform.Find("money").GetComponent<Text>().text = MYFunc.Instance.GetLifeText(info.needmoney);
        // moneytype 1 is paid in gold, 2 in talent stones (PlayerManager.AddTalent).
        study.transform.Find("gold").gameObject.SetActive(info.moneytype == 1);
        study.transform.Find("stone").gameObject.SetActive(info.moneytype != 1);
        study.onClick.RemoveAllListeners();
        study.onClick.AddListener(delegate
        {
            SoundManager.Instance.PlaySound(1);
            if (PlayerManager.Instance.isCanUnlock(info.id))
            {
                PlayerManager.Instance.UnlockTalent(info.id);
            }
        });
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        EventManager.Instance.RemoveAction(EventEnum.TalentStone, OnUpdate);
        EventManager.Instance.RemoveAction(EventEnum.UpdateGold, OnUpdate);
    }
}
