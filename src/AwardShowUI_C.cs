/*
 * Reward popup. The static ShowUI overloads open the prefab through UIManager, reuse or add this
 * component, store the close callback and title, and run OnInit. OnInit clones a hidden template
 * slot per reward. It moves one shared animated overlay item onto each new slot, plays its
 * animation and a sound, and waits between rewards. After the last reward, the close hint appears
 * and a background click may close the popup and fire the callback. Every background click also
 * raises at most one FlyIcon event per currency type found among the shown item ids. The
 * Vector3Int overload unpacks tuples into AwardItem before the same flow.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Threading.Tasks;
using DG.Tweening;

public class AwardShowUI_C : MonoBehaviour
{
    public static string prefabPath = "AwardShowUI";
    public static AwardShowUI_C instance;
    private List<AwardItem> showData = new List<AwardItem>();
    /// <summary>
    /// Item ids of all rewards shown. The background click handler looks them up to decide which
    /// currency icons to fly.
    /// </summary>
    private List<int> idList = new List<int>();


    private Action closeCall;

    private string title;

    private Transform content;
    private Transform item;
    private Transform anItem;
    /// <summary>
    /// Set only when OnInit has finished animating the last reward. Until then, background clicks
    /// do not close the popup.
    /// </summary>
    private bool IsCanClose = false;

    Text closeText;
    Text awardText;
    private Animator animator;

    public static void CloseUI()
    {
        UIManager.Instance.CloseUI(prefabPath, true);
    }

    public static void ShowUI(List<AwardItem> dataList, Action closeCall = null,string title = null)
    {
        UIManager.Instance.ShowUI(prefabPath, (ui) =>
        {
            AwardShowUI_C netWorkLoadUI = ui.GetComponent<AwardShowUI_C>();
            if (netWorkLoadUI == null)
            {
                netWorkLoadUI = ui.AddComponent<AwardShowUI_C>();
            }
            netWorkLoadUI.closeCall = null;
            netWorkLoadUI.closeCall = closeCall;
            netWorkLoadUI.title = title;
            netWorkLoadUI.OnInit(dataList);
        });

    }

    public static void ShowUI(List<Vector3Int> dataList, Action closeCall = null, string title = null)
    {
        UIManager.Instance.ShowUI(prefabPath, (ui) =>
        {
            AwardShowUI_C netWorkLoadUI = ui.GetComponent<AwardShowUI_C>();
            if (netWorkLoadUI == null)
            {
                netWorkLoadUI = ui.AddComponent<AwardShowUI_C>();
            }
            netWorkLoadUI.closeCall = null;
            netWorkLoadUI.closeCall = closeCall;
            netWorkLoadUI.title = title;
            netWorkLoadUI.OnInit(dataList);
        });

    }



    
   /// <summary>
   /// async void, so ShowUI does not wait for it. Each reward takes about 130 ms (30 + 100 ms
   /// delays), so three rewards take roughly 0.4 s before closing is allowed. Awake must already
   /// have cached awardText, item, content, anItem and animator.
   /// </summary>
   public async void OnInit(List<AwardItem> dataList)
   {
       if (title == null)
       {
           awardText.text = TextConfig.Instance.GetText("text_1203");
       }
       else
       {
           awardText.text = title;
       }

       for (int i = 0; i < dataList.Count;i++)
       {
           AwardItem aa = dataList[i];
           idList.Add(aa.itemId);

           // The template was deactivated in Awake, so each clone is activated explicitly below.
           var tempTemp = UnityEngine.Object.Instantiate(item);

           tempTemp.SetParent(content);
           tempTemp.localScale = Vector3.one;
           tempTemp.localPosition = Vector3.zero;
           tempTemp.gameObject.SetActive(true);
           tempTemp.gameObject.AddComponent<AwardItemUI>().SetInfo(dataList[i],null,100);
           // The clone's position is read only after this pause, so it reflects any placement the
           // parent layout made in the meantime.
           await Task.Delay(30);

           // The overlay is placed over the new slot and moved to the last sibling so it draws
           // above the slots.
           anItem.localPosition = tempTemp.localPosition;
           anItem.SetAsLastSibling();
           anItem.gameObject.SetActive(true);

           animator.Play("awardUI");
           
           // The overlay gets its AwardItemUI on first use and is refilled with each reward's
           // data.
           AwardItemUI aiu = anItem.GetComponent<AwardItemUI>();
           if(aiu == null)
           {
               aiu = anItem.gameObject.AddComponent<AwardItemUI>();
           }
           aiu.SetInfo(dataList[i],null,100);
           SoundManager.Instance.PlaySound(193);

           await Task.Delay(100);

           anItem?.gameObject.SetActive(false);
       }
       IsCanClose = true;
       closeText.gameObject.SetActive(true);
   }

   IEnumerator DelayCall(Action call, float delay = 0.03f)
    {
        yield return new WaitForSeconds(delay);
        call?.Invoke();
    }

   /// <summary>
   /// Tuple packing is x = item id, y = reward type, z = count. For example, (5, 1, 3) becomes a
   /// type-1 reward with id 5 and count 3.
   /// </summary>
   public void OnInit(List<Vector3Int> dataList)
   {
        List<AwardItem> sendItems = new List<AwardItem>();

        for (int i = 0; i < dataList.Count; i++)
        {
            Vector3Int dataItem = dataList[i];
            AwardItem sendItem = new AwardItem();
            sendItem.itemId = dataItem.x;
            sendItem.itemNum = dataItem.z;
            sendItem.type = dataItem.y;
            sendItems.Add(sendItem);
        }

        OnInit(sendItems);
   }

    private void Awake()
    {

        Canvas can = transform.GetComponent<Canvas>();
        can.sortingLayerName = "UI";

        closeText = transform.Find("Text").GetComponent<Text>();
        // The close hint stays hidden until OnInit has shown every reward.
        closeText.text = "点击关闭";
        closeText.gameObject.SetActive(false);

        awardText = transform.Find("Node/Text").GetComponent<Text>();

        content = transform.Find("Grid/Content");
        item = transform.Find("Grid/Content/Item");
        // Hidden template that OnInit clones once per reward.
        item.gameObject.SetActive(false);

        Button closebutton = transform.Find("Bg").GetComponent<Button>();
        closebutton.onClick.AddListener(() =>
        {
            
            if (IsCanClose)
            {
                CloseUI();
                closeCall?.Invoke();
                // Cleared so the callback runs at most once per ShowUI, even if the background is
                // clicked again.
                closeCall = null;

            }

            // One flag per currency (diamond, gold, health, exp, treasure). Each FlyIcon event
            // fires at most once per click even when several rewards share a type. The event
            // arguments are 2, 1, 3, 4 and 5 respectively.
            int[] listItem = new int[]
            {
                0,0,0,0,0
            };
            
            for (int i = 0;i < idList.Count;i++)
            {
                // Id 0 is skipped. Other ids are looked up in ItemConfig whatever their reward
                // type, and ids with no entry there are ignored.
                if (idList[i] != 0)
                {
                    ItemInfo itemInfo = ItemConfig.Instance.GetInfo(idList[i]);
                    
                    if (itemInfo != null)
                    {
                        ItemType type = (ItemType)itemInfo._type;
                        if(type == ItemType.dimond && listItem[0] == 0)
                        {
                            EventManager.Instance.CallAction(EventEnum.FlyIcon, 2);
                            listItem[0] = 1;
                        }
                        else if(type == ItemType.gold && listItem[1] == 0)
                        {
                            EventManager.Instance.CallAction(EventEnum.FlyIcon, 1);
                            listItem[1] = 1;
                        }
                        else if(type == ItemType.health && listItem[2] == 0)
                        {
                            EventManager.Instance.CallAction(EventEnum.FlyIcon, 3);
                            listItem[2] = 1;
                        }
                        else if(type == ItemType.exp && listItem[3] == 0)
                        {
                            EventManager.Instance.CallAction(EventEnum.FlyIcon, 4);
                            listItem[3] = 1;

                        }
                        else if(type == ItemType.treasure && listItem[4] == 0)
                        {
                            EventManager.Instance.CallAction(EventEnum.FlyIcon, 5);
                            listItem[4] = 1;
                        }
                    }
                }
            }
        });
        
        // Recomputes the title node's layout at once rather than waiting for the next layout pass.
        LayoutRebuilder.ForceRebuildLayoutImmediate(transform.Find("Node").gameObject.GetComponent<RectTransform>());

        anItem = transform.Find("Grid/Content/AnItem");
        anItem.gameObject.SetActive(false);
        // The animator's "awardUI" state is replayed for each reward in OnInit.
        animator = anItem.GetComponent<Animator>();

    }
}
