/*
 * Panel for decomposing an equipment item: it previews what downgrading the equipment returns and,
 * on confirmation, performs the downgrade and hands the materials to the player. ShowUI attaches
 * the component if needed, and OnInit stores the equipment id before ShowInfo fills the panel.
 * ShowInfo shows an empty notice with the confirm button disabled for level-1 equipment, otherwise
 * a level-1 preview and one pooled material slot per returned award. Decomposing repeats the
 * material lookup, downgrades, saves, grants the items, reopens the ship screen and closes itself.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DecomposingUI_C : BaseUI_C
{
    public static string prefabPath = "DecomposingUI"; //预置体路径
    Transform targetItem;
    Button sure;
    Transform fullTs;
    Transform nullTs;
    List<Transform> itemList = new List<Transform>();
    Transform tempItem;
    Transform equiItem;
    Image equiItemIcon;
    Image equiItemQuaility;
    Text equiItemLevel;
    Button close;
    Transform itemRoot;
    string targetEquipId;
public static void CloseUI()
    {
        UIManager.Instance.CloseUI(prefabPath);
    }
    public static void ShowUI(string equipid)
    {
        UIManager.Instance.ShowUI(prefabPath, (ui) =>
        {
            DecomposingUI_C comp = ui.GetComponent<DecomposingUI_C>();
            if (comp == null)
            {
                comp = ui.AddComponent<DecomposingUI_C>();
            }
            comp.OnInit(equipid);
        }, uiLayer.topui);
    }

    void OnInit(string equipid)
    {
        targetEquipId = equipid;
        ShowInfo();
    }
    void Awake()
    {
        targetItem = transform.Find("Item");
        sure = transform.Find("sure").GetComponent<Button>();
        sure.onClick.AddListener(Decomposing);
        close = transform.Find("Close").GetComponent<Button>();
        close.onClick.AddListener(() => CloseUI());
        // A Button added to the root makes a click on the panel's own background close it.
        gameObject.AddComponent<Button>().onClick.AddListener(delegate
        {
            CloseUI();
        });
        fullTs = transform.Find("Full");
        nullTs = transform.Find("Null");
        itemRoot = transform.Find("Full/Grid");
        tempItem = transform.Find("Full/Grid/Item");
        // The template slot is hidden so only its clones, activated in ShowInfo, are displayed.
        tempItem.gameObject.SetActive(false);
        equiItem = transform.Find("Full/Grid/EuipItem");
        equiItemIcon = equiItem.Find("icon").GetComponent<Image>();
        equiItemQuaility = equiItem.GetComponent<Image>();
        equiItemLevel = equiItem.Find("lv").GetComponent<Text>();
        SetLocalText();
    }

    private void SetLocalText()
    {
        transform.Find("Title").GetComponent<Text>().text = TextConfig.Instance.GetText("text_1306");
        transform.Find("Null/content").GetComponent<Text>().text = TextConfig.Instance.GetText("text_1307");
        transform.Find("sure/Text").GetComponent<Text>().text = TextConfig.Instance.GetText("text_1306");
        transform.Find("detail").GetComponent<Text>().text = TextConfig.Instance.GetText("text_1308");
    }

    void ShowInfo()
    {
        ShipSynthesisItem item = targetItem.GetComponent<ShipSynthesisItem>();
        if (item == null)
            item = targetItem.gameObject.AddComponent<ShipSynthesisItem>();
        item.SetInfo(targetEquipId,0, null);

        EquipData data = PlayerManager.Instance.GetEquipData(targetEquipId);
        // Level 1 is treated as having nothing to decompose, so the confirm button is disabled and
        // Decomposing cannot be triggered from it.
        if (data.Level == 1)
        {
            fullTs.gameObject.SetActive(false);
            nullTs.gameObject.SetActive(true);
            sure.interactable = false;
        }
        else
        {
            fullTs.gameObject.SetActive(true);
            nullTs.gameObject.SetActive(false);
            sure.interactable = true;
            // The preview always reads Lv.1, whatever the current level.
            equiItemLevel.text = "Lv." + 1;
            UIManager.Instance.LoadSpriteInIcon(equiItemIcon, data.equipInfo.icon);
            equiItemIcon.SetNativeSize();
            UIManager.Instance.LoadSpriteInIcon(equiItemQuaility, $"quality_{data.Quality}");

            List<AwardItem> upgradematerial = data.GetUpGradeMaterial();
            // Slots are pooled: all are hidden, then the first N are reused and new clones are
            // made only when N exceeds the pool; for example, 3 materials after an earlier 5
            // leaves slots 4 and 5 hidden.
            for (int i = 0; i < itemList.Count; i++)
            {
                itemList[i].gameObject.SetActive(false);
            }
            for (int i = 0; i < upgradematerial.Count; i++)
            {
                if (i + 1 > itemList.Count)
                {
                    Transform go = Instantiate(tempItem);
                    // Setting parent keeps the world transform, so scale and local position are
                    // reset right after to sit correctly in the grid.
                    go.parent = itemRoot;
                    go.localScale = Vector3.one;
                    go.localPosition = Vector3.zero;
                    itemList.Add(go);
                }
                itemList[i].gameObject.SetActive(true);
                var component1 = itemList[i].GetComponent<AwardItemUI>();
                if (component1 == null)
                    component1 = itemList[i].gameObject.AddComponent<AwardItemUI>();
                component1.SetInfo(upgradematerial[i], null, 128);
            }
        }
    }

    void Decomposing()
    {
        EquipData data = PlayerManager.Instance.GetEquipData(targetEquipId);
        // The materials are read from the equipment as it stands before DownGrade runs.
        List<AwardItem> list = data.GetUpGradeMaterial();
        data.DownGrade();
        // The downgraded equipment is saved before the items are granted, and the ship screen is
        // then rebuilt with ShipUI_C.ShowUI(null, 0).
        PlayerManager.Instance.SaveEquip();
        AwardShowUI_C.ShowUI(list,  null, TextConfig.Instance.GetText("text_1339"));
        PlayerManager.Instance.AddItem(list);

        ShipUI_C.ShowUI(null, 0);
        CloseUI();
    }
}
