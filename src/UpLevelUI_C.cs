/*
 * Level-up popup. ShowUI opens the prefab on the top layer, stores the callback and calls OnInit,
 * which runs show. show scales the content node from 0.2 to full size over 0.2 s, fills in the
 * level and description text, and clones a hidden template row for each award. The background
 * becomes a working close button only after the tween finishes. It then raises two FlyIcon events
 * and closes the popup. When the object is destroyed, the stored callback is handed to
 * PlayerManager.BeginShow.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using DG.Tweening;
public class UpLevelUI_C : BaseUI_C
{
    public static string prefabPath = "UpLevelUI";
    public static void CloseUI()
    {
        UIManager.Instance.CloseUI(prefabPath,true);
    }

    public static void ShowUI(int level,Action call)
    {
        UIManager.Instance.ShowUI(prefabPath, delegate (GameObject ui) {
            var _ui = ui.GetComponent<UpLevelUI_C>();
            if (_ui == null)
            {
                _ui = ui.AddComponent<UpLevelUI_C>();
            }
            _ui.call = call;
            _ui.OnInit(level);
        },uiLayer.topui);
    }
    Action call;
    Text levelText;
    Text upLevelDetail;
    Transform awardRoot;
    Transform awardItem;
    Transform closeBg;
	Button close;
   Transform node;
    public void OnInit(int level)
    {
        show(level);
    }

    public void Awake()
    {
        base.Awake();
        levelText = transform.Find("node/Node1/LevelText").GetComponent<Text>();
        upLevelDetail = transform.Find("node/LevelContent").GetComponent<Text>();
        awardRoot = transform.Find("node/Content");
        awardItem = transform.Find("node/Content/Item");
        // The template row stays hidden and serves only as the source for clones, which are
        // activated one by one.
        awardItem.gameObject.SetActive(false);
        closeBg = transform.Find("Bg");
        // The close button is added once per instance in Awake, and its listeners are replaced on
        // each show.
        close = closeBg.gameObject.AddComponent<Button>();
        node = transform.Find("node");
    }
    void show(int level)
    {
        node.localScale = new Vector3(0.2f,0.2f,0.2f);
        node.DOScale(new Vector3(1, 1, 1), 0.2f).OnComplete(delegate()
        {
            closeBg.gameObject.SetActive(true);
             // Clearing the listeners first keeps repeated shows from stacking close handlers.
             close.onClick.RemoveAllListeners();
            close.onClick.AddListener(delegate
            {
                EventManager.Instance.CallAction(EventEnum.FlyIcon, 2);
                EventManager.Instance.CallAction(EventEnum.FlyIcon, 3);
                CloseUI();
            });
        });
       
        
     
        levelText.text = level.ToString();
        upLevelDetail.text = TextConfig.Instance.GetText("text_1340", level);
      
        List<AwardItem> awardList = GetAwardList(level);
        for (int i = 0; i < awardList.Count; i++)
        {
            // Each award gets a fresh copy of the template under the content root. The copy's
            // scale and position are reset after reparenting.
            var trans = UnityEngine.Object.Instantiate(awardItem);
            trans.gameObject.SetActive(true);
            trans.SetParent(awardRoot);
            trans.localScale = Vector3.one;
            trans.localPosition = Vector3.zero;
          var comp=  trans.gameObject.AddComponent<AwardItemUI>();
            comp.SetInfo(awardList[i],null);
        }
       
    }

    List<AwardItem> GetAwardList(int level)
    {
        List<AwardItem> list = new List<AwardItem>();
        AwardItem item = new AwardItem();
        item.itemId = 1004;
        // The first award grows with the level; for example, level 5 gives 100 + 50 = 150.
        item.itemNum = 100 + 10 * level;
        item.type = 1;
        list.Add(item);
        AwardItem item2 = new AwardItem();
        item2.itemId = 1006;
        item2.itemNum = 10;
        item2.type = 1;
        list.Add(item2);
        return list;
    }

    void OnDestroy()
    {
        // The callback is not called directly. It is passed to PlayerManager when the popup is
        // destroyed, which happens after closing.
        PlayerManager.Instance.BeginShow(call);
    }

}
