/*
 * Runs a popup on the tip layer that lists chapter rewards, items first and then cards. Awake
 * hides the template cell. Each UpdateInfo hides every pooled cell, reuses the cells in order and
 * clones the template for any shortfall, so the pool only grows and is kept across shows. Clicking
 * the mask closes the popup.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ChapterTruesRewardUI_C : BaseUI_C
{
    public static string prefabPath = "ChapterTruesRewardUI";

    public static void CloseUI()
    {
        UIManager.Instance.CloseUI(prefabPath);
    }

    public static void ShowUI(List<ReceiveUserRewardTempData> itemlist, List<ReceiveUserRewardTempData> cardlist)
    {
        UIManager.Instance.ShowUI(prefabPath, (GameObject ui) =>
        {
            ChapterTruesRewardUI_C chapterui_c = ui.GetComponent<ChapterTruesRewardUI_C>();
            if (chapterui_c == null)
            {
                chapterui_c = ui.AddComponent<ChapterTruesRewardUI_C>();
            }

            chapterui_c.OnInit(itemlist, cardlist);

        }, uiLayer.tip);
    }

    private void OnInit(List<ReceiveUserRewardTempData> itemlist, List<ReceiveUserRewardTempData> cardlist)
    {
        UpdateInfo(itemlist, cardlist);
    }

    private void Awake()
    {
        base.Awake();
        if (Items == null)
        {
            Items = new List<ChapterTruesRewardItem_C>();
        }

        // 关闭按钮
        transform.Find("mask").GetComponent<Button>().onClick.AddListener(() =>
        {
            CloseUI();
        });

        // The template stays hidden and serves only as the source for Instantiate; its parent is
        // where the clones go.
        Item = transform.Find("content/Item").gameObject;
        Item.SetActive(false);
    }

    private GameObject Item;
    /// <summary>
    /// Pooled cells in display order, so index i is the i-th reward shown.
    /// </summary>
    private List<ChapterTruesRewardItem_C> Items;


    private void UpdateInfo(List<ReceiveUserRewardTempData> itemlist, List<ReceiveUserRewardTempData> cardlist)
    {
        // Hiding every cell first means that a shorter list than last time leaves the extra cells
        // hidden instead of showing old rewards.
        for (int i = 0; i < Items.Count; i++)
        {
            Items[i].gameObject.SetActive(false);
        }
        for (int i = 0; i < itemlist.Count; i++)
        {
            if (Items.Count > i)
            {
                Items[i].gameObject.SetActive(true);
                Items[i].SetInfo(itemlist[i].id, itemlist[i].number, false);
            }
            else
            {
                GameObject uiinstans = UnityEngine.GameObject.Instantiate(Item);
                if (uiinstans != null)
                {
                    // Clones are parented next to the template and then reset to unit scale,
                    // because SetParent with one argument keeps the world scale.
                    uiinstans.transform.SetParent(Item.transform.parent);
                    uiinstans.transform.localScale = Vector3.one;
                    uiinstans.SetActive(true);
                    ChapterTruesRewardItem_C oneitem = uiinstans.AddComponent<ChapterTruesRewardItem_C>();
                    oneitem.SetInfo(itemlist[i].id, itemlist[i].number, false);
                    Items.Add(oneitem);
                }
            }
        }
        for (int i = 0; i < cardlist.Count; i++)
        {
            // Cards continue after the items: with 2 items and 3 cards, the cards fill slots 2, 3
            // and 4. This lines up with the pool only as long as every earlier clone was added.
            int slot = itemlist.Count + i;
            if (Items.Count > slot)
            {
                Items[slot].gameObject.SetActive(true);
                Items[slot].SetInfo(cardlist[i].id, cardlist[i].number, true);
            }
            else
            {
                GameObject uiinstans = UnityEngine.GameObject.Instantiate(Item);
                if (uiinstans != null)
                {
                    uiinstans.transform.SetParent(Item.transform.parent);
                    uiinstans.transform.localScale = Vector3.one;
                    uiinstans.SetActive(true);
                    ChapterTruesRewardItem_C oneitem = uiinstans.AddComponent<ChapterTruesRewardItem_C>();
                    oneitem.SetInfo(cardlist[i].id, cardlist[i].number, true);
                    Items.Add(oneitem);
                }
            }
        }
    }
}
