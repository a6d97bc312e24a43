/*
 * Runs an equipment-combining panel in Unity UI. The player picks a target item from a scrolling
 * list, adds material items, and then combines them, or with no target runs an automatic combine.
 * ChooseEquip edits the shared selection state (curSelectID and _SynthArray). The Update* methods
 * redraw the list, the material slots, the button label and the stat preview from that state. The
 * combine button calls PlayerManager and then InitInfo, which clears the selection. It then plays
 * a DOTween animation of the consumed items. After a fixed 1.5 s delay a coroutine shows a
 * single-result or multi-result panel.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;
using System.Linq;
public class SynthesisUI_C : BaseUI_C
{
    /// <summary>
    /// Key passed to UIManager by ShowUI and CloseUI to load and close this panel.
    /// </summary>
    public static string prefabPath = "SynthesisUI";
    //合成提示
    private GameObject synthtip;

    //我的船的item
    private GameObject myEquipItem;
    //合成界面的物体
    private GameObject hechengPanel;

    private GameObject hechengVfx;

    private GameObject hechengEquipItem;

    private GameObject hechengAnimRoot;

    private GameObject hechengSingle;

    private GameObject hechengAuto;

    private GameObject hechengCloseText;

    private GameObject hechengCenterItem;

    private GameObject hechengAutoRoot;

    //属性加成的UI
    private GameObject attrRoot;
    private GameObject atkNode;
    private GameObject hpNode;
    private GameObject attrNode;

    private GameObject maxLevelNode;

    private GameObject resultAtkNode;
    private GameObject resuleHpNode;
    private GameObject resuleAttrNode;

    private GameObject resultMaxLevelNode;


    //目标船的item
    ShipSynthesisItem TargItem;
    //我的船的item
    List<ShipSynthesisItem> myEquipArray = new List<ShipSynthesisItem>();
    //合成栏的item
    List<ShipSynthesisItem> synthArray = new List<ShipSynthesisItem>();
    /// <summary>
    /// Ids of the items chosen as material, in the order they were picked. Entry i is drawn in
    /// material slot i, and this list is passed as-is to PlayerManager.SynthEquip.
    /// </summary>
    List<string> _SynthArray = new List<string>();

    /// <summary>
    /// Id of the chosen target item. An empty string means no target, which switches the combine
    /// button to automatic mode and changes how the list is sorted.
    /// </summary>
    string curSelectID = "";

    /// <summary>
    /// Pool of clones used for the consumed-item animation. Clones are reused across combines and
    /// only added when a combine consumes more items than the pool holds.
    /// </summary>
    List<GameObject> itemList = new List<GameObject>();

    /// <summary>
    /// Pool of clones for the multi-result panel, reused the same way as itemList.
    /// </summary>
    List<GameObject> resultItemList = new List<GameObject>();


    Text synthtext;

    Text nowHp;
    Text nextHp;
    Text nowAtk;
    Text nextAtk;
    Text newAttr;
    Text nowMaxLevel;
    Text nextMaxLevel;

    Text resultNowHp;
    Text resultNextHp;
    Text resultNowAtk;
    Text resultNextAtk;
    Text resultNewAttr;
    Text resultNowMaxLevel;
    Text resultNextMaxLevel;

    Camera camera;

    /// <summary>
    /// Set by the combine button and read 1.5 s later by ShowHCSuccedPanel: 1 opens the
    /// single-result view, any other value opens the grid of results.
    /// </summary>
    int hcType = 1;//是合成还是自动合成

    /// <summary>
    /// Template that is shown only while an item flies from the list into a material slot, then
    /// hidden again.
    /// </summary>
    private Transform FlyItem;

    public static void CloseUI()
    {
        UIManager.Instance.CloseUI(prefabPath);
    }

    /// <summary>
    /// OnInit runs on every show, so the panel always opens with no selection. When the object is
    /// active, Unity runs Awake inside AddComponent, so the child lookups are in place before
    /// OnInit uses them.
    /// </summary>
    public static void ShowUI()
    {
        UIManager.Instance.ShowUI(prefabPath, (ui) =>
        {
            var script = ui.GetComponent<SynthesisUI_C>();
            if (script == null)
            {
                script = ui.AddComponent<SynthesisUI_C>();
            }

            script.OnInit();
        }, uiLayer.ui, "uiprefob");
    }

    public void OnInit()
    {
        InitInfo();
    }


    private void Awake()
    {
        // Each Find below depends on the exact child paths in the prefab; a renamed child gives a
        // null-reference error here.
        base.Awake();

        //UI寻找gameObject
        hechengPanel = transform.Find("HeChengIng").gameObject;
        hechengVfx = transform.Find("HeChengIng/VFX").gameObject;
        hechengEquipItem = transform.Find("HeChengIng/item").gameObject;
        hechengAnimRoot = transform.Find("HeChengIng/Items").gameObject;

        hechengSingle = transform.Find("HeChengIng/SingleHecheng").gameObject;
        hechengAuto = transform.Find("HeChengIng/AutoHecheng").gameObject;

        hechengCloseText = transform.Find("HeChengIng/Close_Text").gameObject;

        hechengCenterItem = transform.Find("HeChengIng/SingleHecheng/Result").gameObject;

        hechengAutoRoot = transform.Find("HeChengIng/AutoHecheng/Grid").gameObject;

        attrRoot = transform.Find("AttributeAddition").gameObject;
        atkNode = transform.Find("AttributeAddition/atk_add").gameObject;
        hpNode = transform.Find("AttributeAddition/life_add").gameObject;
        attrNode = transform.Find("AttributeAddition/skill_add").gameObject;
        maxLevelNode = transform.Find("AttributeAddition/maxLevel_add").gameObject;

        resultAtkNode = transform.Find("HeChengIng/SingleHecheng/AttributeAddition/atk_add").gameObject;
        resuleHpNode = transform.Find("HeChengIng/SingleHecheng/AttributeAddition/life_add").gameObject;
        resuleAttrNode = transform.Find("HeChengIng/SingleHecheng/AttributeAddition/skill_add").gameObject;
        resultMaxLevelNode = transform.Find("HeChengIng/SingleHecheng/AttributeAddition/maxLevel_add").gameObject;

        nowHp = transform.Find("AttributeAddition/life_add/old").GetComponent<Text>();
        nextHp = transform.Find("AttributeAddition/life_add/new").GetComponent<Text>();

        nowAtk = transform.Find("AttributeAddition/atk_add/old").GetComponent<Text>();
        nextAtk = transform.Find("AttributeAddition/atk_add/new").GetComponent<Text>();

        newAttr = transform.Find("AttributeAddition/skill_add/new").GetComponent<Text>();

        nowMaxLevel = transform.Find("AttributeAddition/maxLevel_add/old").GetComponent<Text>();
        nextMaxLevel = transform.Find("AttributeAddition/maxLevel_add/new").GetComponent<Text>();

        resultNowHp = resuleHpNode.transform.Find("old").GetComponent<Text>();
        resultNextHp = resuleHpNode.transform.Find("new").GetComponent<Text>();

        resultNowAtk = resultAtkNode.transform.Find("old").GetComponent<Text>();
        resultNextAtk = resultAtkNode.transform.Find("new").GetComponent<Text>();

        resultNewAttr = resuleAttrNode.transform.Find("new").GetComponent<Text>();

        resultNowMaxLevel = resultMaxLevelNode.transform.Find("old").GetComponent<Text>();
        resultNextMaxLevel = resultMaxLevelNode.transform.Find("new").GetComponent<Text>();

        //按键事件
        Button closebtn = transform.Find("closebtn").GetComponent<Button>();
        closebtn.onClick.AddListener(() =>
        {
            SDKManager.Instance.ReportEvent("synthesis_pannel_airship", "p_action", "return_btn");
            SoundManager.Instance.PlaySound(1);
            CloseUI();
        });

        Button synthbtn = transform.Find("SynthBtn").GetComponent<Button>();
        // A target is set: combine that target with the chosen materials. No target: let
        // PlayerManager pick combinations automatically. Both paths fill consumeData and
        // resultDataEquip for the animation.
        synthbtn.onClick.AddListener(() =>
        {
            SoundManager.Instance.PlaySound(1);
            List<EquipData> consumeData = new List<EquipData>();
            List<string> resultDataEquip = new List<string>();
            bool ishecheng = false;
            if (!string.IsNullOrEmpty(curSelectID))
            {
                int needCount = GetNeedCount(curSelectID);
                // Needs one more id than the configured count. For example, needCount 2 requires
                // _SynthArray to hold 3 ids.
                if (_SynthArray.Count - 1 >= needCount)
                {
                    ishecheng = PlayerManager.Instance.SynthEquip(_SynthArray, curSelectID, consumeData, resultDataEquip);
                    hcType = 1;
                }
                else
                {
                    CommonTips_C.ShowUI("合成材料不足");
                }
            }
            else
            {
                ishecheng = PlayerManager.Instance.isAutoSynthEquip(consumeData, resultDataEquip);
                hcType = 2;
                SDKManager.Instance.ReportEvent("synthesis_pannel_airship", "p_action", "automatic_synthesis_btn");
            }
            // InitInfo runs before the animation, so the list and slots already show the state
            // after the combine while the effect plays over them.
            if (ishecheng)
            {
                InitInfo();
                ShipUI_C.ShowUI();
                List<EquipData> animationConsumeEquip = new List<EquipData>();
                // Large combines show only a random prefix of what was consumed. Random.Range(5,
                // 10) with int arguments gives 5 to 9; with 14 consumed and showCount 7, items 0
                // to 6 are animated.
                if (consumeData.Count > 10)
                {
                    int showCount = UnityEngine.Random.Range(5, 10);
                    for (int i = 0; i < consumeData.Count; i++)
                    {
                        if (i < showCount)
                        {
                            animationConsumeEquip.Add(consumeData[i]);
                        }
                    }
                }
                else
                {
                    animationConsumeEquip = consumeData;
                }
                ShowHeChengAnimation(animationConsumeEquip, resultDataEquip);
                EventManager.Instance.CallAction(EventEnum.Updatehcrd);
                EventManager.Instance.CallAction(EventEnum.MainRedPoint, 1);
            }
        });
        // Tapping the backdrop hides the result panels. hechengCloseText and hechengVfx keep their
        // last state until the next combine sets them again.
        Button closehcbtn = transform.Find("HeChengIng/Bg").GetComponent<Button>();
        closehcbtn.onClick.AddListener(() =>
        {
            if (hechengPanel != null)
            {
                hechengPanel.SetActive(false);
                hechengSingle.SetActive(false);
                hechengAuto.SetActive(false);
            }
        });
        //合成按钮文字
        synthtext = synthbtn.transform.Find("value").GetComponent<Text>();

        Button tipbtn = transform.Find("TipBtn").GetComponent<Button>();
        tipbtn.onClick.AddListener(() =>
        {
        });

        //合成提示
        synthtip = synthbtn.transform.Find("tip").gameObject;

        //预制体
        FlyItem = transform.Find("FlyItem");
        // The Canvas two levels up supplies the camera that SelectFlyItem uses to turn world
        // positions into screen points.
        camera = transform.parent.parent.GetComponent<Canvas>().worldCamera;
        //关闭
        FlyItem.gameObject.SetActive(false);
        hechengEquipItem.SetActive(false);
        hechengPanel.SetActive(false);
        hechengSingle.SetActive(false);
        hechengAuto.SetActive(false);
        hechengCloseText.SetActive(false);

        // Needs a Canvas on the Result child. It places the single result on the "UI" sorting
        // layer.
        hechengCenterItem.GetComponent<Canvas>().sortingLayerName = "UI";

        //隐藏的tip
        synthtip.SetActive(false);

        // The first list row is only a template: it is hidden here and UpdateEquip clones it into
        // the same parent.
        myEquipItem = transform.Find("Scroll View/Viewport/Content/item").gameObject;
        myEquipItem.SetActive(false);
        //赋值ShipSynthesisItem的脚本
        GameObject targitem = transform.Find("EquipItemtarg").gameObject;
        // These are the target slot and the three material slots. _SynthArray entries beyond the
        // third have no slot to show them in.
        TargItem = targitem.AddComponent<ShipSynthesisItem>();
        GameObject itemA = transform.Find("EquipItemA").gameObject;
        GameObject itemB = transform.Find("EquipItemB").gameObject;
        GameObject itemC = transform.Find("EquipItemC").gameObject;

        synthArray.Add(itemA.AddComponent<ShipSynthesisItem>());
        synthArray.Add(itemB.AddComponent<ShipSynthesisItem>());
        synthArray.Add(itemC.AddComponent<ShipSynthesisItem>());
    }
    /// <summary>
    /// Reads the required count from the config list synthnum by quality, with index = Quality - 1;
    /// for example, Quality 3 reads synthnum[2].
    /// </summary>
    private int GetNeedCount(string equipUid)
    {
        var data = PlayerManager.Instance.GetEquipData(equipUid);
        List<int> synthnum = EquipConfig.Instance.GetInfo(data.EquipID).synthnum;
        int Quality = data.Quality;
        int count = synthnum[Quality - 1];
        return count;
    }
    /// <summary>
    /// Every consumed item starts at the centre, springs to a random point, bobs, then returns to
    /// the centre while shrinking to nothing. The three 0.5 s steps add up to the 1.5 s wait in
    /// ShowHCSuccedPanel.
    /// </summary>
    private void ShowHeChengAnimation(List<EquipData> consumeData, List<string> resultDataEquip)
    {
        hechengPanel.SetActive(true);

        hechengVfx.SetActive(true);
        ///消耗的船移动到中央，然后出现结果
        for (int i = 0; i < itemList.Count; i++)
        {
            itemList[i].SetActive(false);
        }
        for (int i = 0; i < consumeData.Count; i++)
        {
            // Reuses a pooled clone when one exists for this index; otherwise a new clone is
            // added, so itemList[i] is always valid on the next line.
            var item = i < itemList.Count ? itemList[i] : null;
            if (item == null)
            {
                GameObject gameObject = GameObject.Instantiate(hechengEquipItem);
                itemList.Add(gameObject);
            }
            item = itemList[i];
            if (item != null)
            {
                item.SetActive(true);
                item.transform.SetParent(hechengAnimRoot.transform);
                // Scale is reset because the previous animation left pooled clones at scale zero.
                item.transform.localScale = Vector3.one;
                Vector3 vector3 = GetRandPos();
                item.transform.localPosition = Vector3.zero;
                Sequence sequence = DOTween.Sequence();
                sequence.Append(item.transform.DOLocalMove(vector3, 0.5f).SetEase(Ease.InOutElastic));
                sequence.Append(item.transform.DOPunchPosition(new Vector3(0, 1, 0), 0.5f, 2, 0f));
                sequence.Append(item.transform.DOLocalMove(Vector3.zero, 0.5f).SetEase(Ease.InOutElastic));
                sequence.Join(item.transform.DOScale(Vector3.zero, 0.5f));

                ShipSynthesisItem shipSynthesisItem = item.GetComponent<ShipSynthesisItem>();
                if (shipSynthesisItem == null)
                {
                    shipSynthesisItem = item.AddComponent<ShipSynthesisItem>();
                }
                shipSynthesisItem.SetInfo(consumeData[i], 0, this);
            }
        }
        // The coroutine is started by its name as a string, so renaming ShowHCSuccedPanel stops
        // the result panel from ever showing, with no compile error.
        if (resultDataEquip.Count > 0)
        {
            StartCoroutine("ShowHCSuccedPanel", resultDataEquip);
        }
    }
    private IEnumerator ShowHCSuccedPanel(List<string> resultDataEquip)
    {
        // Waits for the consume tween to finish before showing results.
        yield return new WaitForSeconds(1.5f);
        if (hcType == 1)
        {
            hechengSingle.SetActive(true);
            // Single mode shows only the first result id. Its item view is a new clone under the
            // centre slot each time.
            string equipUid = resultDataEquip[0];
            SoundManager.Instance.PlaySound(195);
            GameObject resultItem = GameObject.Instantiate(hechengEquipItem);
            if (resultItem != null)
            {
                resultItem.SetActive(true);
                resultItem.transform.SetParent(hechengCenterItem.transform);
                resultItem.transform.localPosition = Vector3.zero;
                resultItem.transform.localScale = Vector3.one;
                ShipSynthesisItem shipSynthesisItem = resultItem.AddComponent<ShipSynthesisItem>();
                if (shipSynthesisItem != null)
                {
                    shipSynthesisItem.SetInfo(equipUid, 0, this);
                }
            }

            EquipData eqd = PlayerManager.Instance.GetEquipData(equipUid);
            int quility = eqd.Quality;

            // By now the item already has its new Quality, so the "before" values are read at
            // Quality - 1 and the "after" values at Quality. For example, Quality 4 compares
            // GetHp(3) with GetHp(4).
            int nowHp = eqd.GetHp(quility - 1);
            int nowAtk = eqd.GetAtk(quility - 1);


            int nextHp = eqd.GetHp(quility);
            int nextAtk = eqd.GetAtk(quility);

            //最大等级
            int maxLevelBefore = eqd.GetMaxLevelByQuility(quility - 1);
            int maxLevelLater = eqd.GetMaxLevel();

            string newAddAttr = GetNextQualityUnLockNewAttr(equipUid, true);

            // Each stat row is shown only when the value rises and is hidden otherwise, so rows
            // from an earlier result never linger.
            if (maxLevelLater > maxLevelBefore)
            {
                resultNowMaxLevel.text = maxLevelBefore.ToString();
                resultNextMaxLevel.text = maxLevelLater.ToString();
                resultMaxLevelNode.SetActive(true);
            }
            else
            {
                resultMaxLevelNode.SetActive(false);
            }

            if (nextHp > nowHp)
            {
                resultNowHp.text = nowHp.ToString();
                resultNextHp.text = nextHp.ToString();
                resuleHpNode.SetActive(true);
            }
            else
            {
                resuleHpNode.SetActive(false);
            }

            if (nextAtk > nowAtk)
            {
                resultNowAtk.text = nowAtk.ToString();
                resultNextAtk.text = nextAtk.ToString();
                resultAtkNode.SetActive(true);
            }
            else
            {
                resultAtkNode.SetActive(false);
            }

            if (!string.IsNullOrEmpty(newAddAttr))
            {
                resultNewAttr.text = newAddAttr;
                resuleAttrNode.SetActive(true);
            }
            else
            {
                resuleAttrNode.SetActive(false);
            }
        }
        else
        {
            // Auto mode shows every result in a grid and stops the effect.
            hechengAuto.SetActive(true);
            hechengVfx.SetActive(false);
            SoundManager.Instance.PlaySound(195);
            //resultItemList
            for (int i = 0; i < resultItemList.Count; i++)
            {
                resultItemList[i].SetActive(false);
            }
            int index = 0;
            for (int i = 0; i < resultDataEquip.Count; i++)
            {
                var equip =PlayerManager.Instance.GetEquipData(resultDataEquip[i]);
                if (equip != null)
                {
                    // index counts only results that PlayerManager can still resolve, so pooled
                    // slots stay packed. For results [a, unknown, b], a goes to slot 0 and b to
                    // slot 1.
                    var item = index < resultItemList.Count ? resultItemList[index] : null;
                    if (item == null)
                    {
                        GameObject gameObject = GameObject.Instantiate(hechengEquipItem);
                        gameObject.transform.SetParent(hechengAutoRoot.transform);
                        gameObject.transform.localPosition = Vector3.zero;
                        gameObject.transform.localScale = Vector3.one;
                        resultItemList.Add(gameObject);
                    }
                    item = resultItemList[index];
                    item.SetActive(true);

                    ShipSynthesisItem shipSynthesisItem = item.GetComponent<ShipSynthesisItem>();
                    if (shipSynthesisItem == null)
                    {
                        shipSynthesisItem = item.AddComponent<ShipSynthesisItem>();
                    }
                    shipSynthesisItem.SetInfo(resultDataEquip[i], 0, this);
                    index += 1;
                }
            }
        }
        hechengCloseText.SetActive(true);
        yield return null;
    }
    /// <summary>
    /// Random.Range with int arguments excludes the upper bound, so each component is between -250
    /// and 249 local units from the centre.
    /// </summary>
    private Vector3 GetRandPos()
    {
        int y = UnityEngine.Random.Range(-250, 250);
        int x = UnityEngine.Random.Range(-250, 250);
        return new Vector3(y, x, 0);
    }
    private void OnEnable()
    {
        // Asks SDKManager to PlayInsert with this panel's key every time the panel becomes active.
        base.OnEnable();
        SDKManager.Instance.PlayInsert("synthesis_panel_airship", null);
    }

    //初始化界面
    void InitInfo()
    {
        // Clears the target and all materials, then redraws the list, the selection marks, the
        // button label and the stat preview in that order. This is also how the stat rows get
        // hidden, because curSelectID is now empty.
        curSelectID = "";
        _SynthArray.Clear();
        TargItem.ResetInfo();
        for (int i = 0; i < synthArray.Count; i++)
        {
            synthArray[i].ResetInfo();
        }
        UpdateEquip();
        UpdateEquipSelect();
        UpdateSynth();
        UpdateAttr();
        SDKManager.Instance.ReportEvent("synthesis_pannel_airship", "p_action", "show");
    }
    /// <summary>
    /// Picking the current target again resets everything. With no target, the picked item becomes
    /// the target and then runs through the same material check as any other pick. Otherwise a pick
    /// adds a valid material while there is room, or removes it if it is already chosen.
    /// </summary>
    public void ChooseEquip(string equipid)
    {
        var info = PlayerManager.Instance.GetEquipData(equipid);
        if (info != null)
        {
            //再次点击已选的目标则重置
            if (curSelectID == equipid)
            {
                InitInfo();
                return;
            }
            if (string.IsNullOrEmpty(curSelectID))
            {
                curSelectID = equipid;
                TargItem.SetInfo(curSelectID, 2, this);
                UpdateEquip();
                UpdateSynth();
                UpdateAttr();
            }
            //还没选满
            int needNum = info.GetSynthNum();
            // Room is GetSynthNum() + 1 entries. An item is added only if the target's
            // isSynthEquip accepts it; an unaccepted pick that is not already chosen changes
            // nothing.
            if (_SynthArray.Count < needNum + 1 && !_SynthArray.Contains(equipid))
            {
                EquipData data = PlayerManager.Instance.GetEquipData(curSelectID);
                if (data != null && data.isSynthEquip(equipid))
                {
                    _SynthArray.Add(equipid);
                    UpdateEquipSelect();
                    // The material slot is not filled here; SelectFlyItem fills it when the flight
                    // ends.
                    SelectFlyItem(equipid);
                }
            }
            //取消选择
            else if (_SynthArray.Contains(equipid))
            {
                // Removing shifts later ids down one slot, so UpdateChooseEquip redraws all slots
                // by index.
                _SynthArray.Remove(equipid);
                UpdateChooseEquip();
                UpdateEquipSelect();
            }
        }
    }

    //飞进度条
    private void SelectFlyItem(string equipId)
    {
        //选飞起点
        int equipIndex = 0;
        List<string> showList = PlayerManager.Instance.GetEquipList();
        // Finds the list row for this id. If no row matches, the flight starts from row 0.
        for (int i = 0; i < myEquipArray.Count; i++)
        {
            if (myEquipArray[i].curid == equipId)
            {
                equipIndex = i;
            }
        }
        //选出起点
        var mytransform = myEquipArray[equipIndex].transform;
        var seat = camera.WorldToScreenPoint(mytransform.position);
        // Moves the screen point so that (0,0) is the screen centre, which matches the local
        // origin FlyItem moves in.
        seat = new Vector3(seat.x - Screen.width / 2, seat.y - Screen.height / 2, 0);
        //选出终点
        var tt = synthArray[_SynthArray.Count - 1].transform;
        var seatTarget = camera.WorldToScreenPoint(tt.position);
        seatTarget = new Vector3(seatTarget.x - Screen.width / 2, seatTarget.y - Screen.height / 2, 0);


        FlyItem.gameObject.SetActive(true);
        ShipSynthesisItem shipSynthesisItem = FlyItem.GetComponent<ShipSynthesisItem>();
        if (shipSynthesisItem == null)
        {
            shipSynthesisItem = FlyItem.gameObject.AddComponent<ShipSynthesisItem>();
        }
        shipSynthesisItem.SetInfo(equipId, 0, this);

        // Rescales from pixels to a 720×1600 layout. On a 1080-wide screen, x 810 becomes 810 −
        // 540 = 270, then 270 × 720 / 1080 = 180.
        seat = new Vector3(seat.x * 720 / Screen.width, seat.y * 1600 / Screen.height, 0);
        FlyItem.localPosition = seat;
        seatTarget = new Vector3(seatTarget.x * 720 / Screen.width, seatTarget.y * 1600 / Screen.height, 0);
        // The slots are redrawn only when the flight lands, so the item appears in its slot on
        // arrival.
        FlyItem.DOLocalMove(seatTarget, 0.5f).OnComplete(() =>
        {
            FlyItem.gameObject.SetActive(false);
            UpdateChooseEquip();
        });

    }

    /// <summary>
    /// Previews what the target gains at the next quality. The rows are only switched on here; they
    /// start hidden because InitInfo ran with an empty target before any target could be set.
    /// </summary>
    private void UpdateAttr()
    {
        if (string.IsNullOrEmpty(curSelectID))
        {
            attrRoot.SetActive(false);
            hpNode.SetActive(false);
            atkNode.SetActive(false);
            attrNode.SetActive(false);
            maxLevelNode.SetActive(false);
            return;
        }
        EquipData eqd = PlayerManager.Instance.GetEquipData(curSelectID);
        int quility = eqd.Quality;

        // The "now" figures are read at index 0 and the "next" figures at Quality + 1, so a row
        // appears only when the value at Quality + 1 exceeds the value at 0.
        int nowHp = eqd.GetHp(0);
        int nowAtk = eqd.GetAtk(0);


        int nextHp = eqd.GetHp(quility + 1);
        int nextAtk = eqd.GetAtk(quility + 1);

        //最大等级
        int maxLevelNow = eqd.GetMaxLevel();
        int maxLevelLater = eqd.GetMaxLevelByQuility(quility + 1);

        string newAddAttr = GetNextQualityUnLockNewAttr(curSelectID);

        if (maxLevelLater > maxLevelNow)
        {
            nowMaxLevel.text = maxLevelNow.ToString();
            nextMaxLevel.text = maxLevelLater.ToString();
            maxLevelNode.SetActive(true);
        }
        if (nextHp > nowHp)
        {
            this.nowHp.text = nowHp.ToString();
            this.nextHp.text = nextHp.ToString();
            hpNode.SetActive(true);
        }
        if (nextAtk > nowAtk)
        {
            this.nowAtk.text = nowAtk.ToString();
            this.nextAtk.text = nextAtk.ToString();
            atkNode.SetActive(true);
        }
        if (!string.IsNullOrEmpty(newAddAttr))
        {
            newAttr.text = newAddAttr;
            attrNode.SetActive(true);
        }
        attrRoot.SetActive(true);
    }
    /// <summary>
    /// Finds the position of the quality in the unlockquality config list and returns value1 to
    /// value4 for positions 0 to 3. It returns null when there is no match or the position is 4 or
    /// more. With isNow false it looks one quality ahead.
    /// </summary>
    private string GetNextQualityUnLockNewAttr(string equipId, bool isNow = false)
    {
        EquipData eqd = PlayerManager.Instance.GetEquipData(equipId);
        int quility = isNow ? eqd.Quality : eqd.Quality + 1;
        EquipInfo eqinfo = eqd.equipInfo;
        List<int> unLockQuility = eqinfo.unlockquality;
        List<int> termList = eqinfo.termlist;
        string attrString = null;
        int index = -1;
        // If the quality appears more than once, the last match wins. For example, unlockquality
        // [2, 4, 6] with quality 4 gives index 1, so value2.
        for (int i = 0; i < unLockQuility.Count; i++)
        {
            if (quility == unLockQuility[i])
            {
                int term = termList[i];
                index = i;
            }
        }
        switch (index)
        {
            case 0: attrString = eqinfo.value1;
                break;
            case 1: attrString = eqinfo.value2;
                break;
            case 2: attrString = eqinfo.value3;
                break;
            case 3: attrString = eqinfo.value4;
                break;
        }
        return attrString;
    }
    //更新装备栏列表的信息
    void UpdateEquip()
    {
        // Rebuilds the list order, reusing existing rows and cloning the template only for rows
        // beyond the pool.
        synthtip.SetActive(false);
        for (int i = 0; i < myEquipArray.Count; i++)
        {
            myEquipArray[i].gameObject.SetActive(false);
        }
        List<string> showList = PlayerManager.Instance.GetEquipList();
        List<string> sortList = new List<string>();

        // With a target, the order is the target, then items the target accepts as material, then
        // everything else. With [a, b, c, d], target c and material b, this gives [c, b, a, d].
        if (!string.IsNullOrEmpty(curSelectID))
        {
            var info = PlayerManager.Instance.GetEquipData(curSelectID);
            if (info != null)
            {
                // If the target's data can't be found, sortList stays empty and every row is left
                // hidden.
                sortList.Add(curSelectID);
                for (int i = 0; i < showList.Count; i++)
                {
                    if (!sortList.Contains(showList[i]) && info.isSynthEquip(showList[i]))
                    {
                        sortList.Add(showList[i]);
                    }
                }

                for (int i = 0; i < showList.Count; i++)
                {
                    if (!sortList.Contains(showList[i]))
                    {
                        sortList.Add(showList[i]);
                    }
                }
            }
        }
        else
        {
            //为空的时候
            for (int i = 0; i < showList.Count; i++)
            {
                // With no target, items that PlayerManager reports as combinable come first, then
                // the rest. The Contains checks keep each id in the list once.
                if (!sortList.Contains(showList[i]) && PlayerManager.Instance.IsCanHecheng(showList[i]))
                {
                    sortList.Add(showList[i]);
                }
            }
            for (int i = 0; i < showList.Count; i++)
            {
                if (!sortList.Contains(showList[i]))
                {
                    sortList.Add(showList[i]);
                }
            }

        }
        for (int i = 0; i < sortList.Count; i++)
        {
            if (i < myEquipArray.Count)
            {
                myEquipArray[i].gameObject.SetActive(true);
                myEquipArray[i].SetInfo(sortList[i], 0, this);
                myEquipArray[i].SetLock(curSelectID);
            }
            else
            {
                GameObject go = GameObject.Instantiate(myEquipItem);
                if (go != null)
                {
                    go.SetActive(true);
                    // The parent is set to the template's parent, the scroll content, so clones
                    // line up in the same layout.
                    go.transform.SetParent(myEquipItem.transform.parent);
                    go.transform.localScale = Vector3.zero;
                    go.transform.localScale = Vector3.one;
                    ShipSynthesisItem ssi = go.AddComponent<ShipSynthesisItem>();
                    if (ssi != null)
                    {
                        ssi.SetInfo(sortList[i], 0, this);
                        ssi.SetLock(curSelectID);
                    }
                    myEquipArray.Add(ssi);
                }
            }

        }
    }
    //更新下面的船
    void UpdateChooseEquip()
    {
        // Each slot first gets the target's EquipID in mode 1. The chosen materials then overwrite
        // slots from index 0, so unfilled slots show the target's EquipID.
        EquipData eqd = PlayerManager.Instance.GetEquipData(curSelectID);
        if (eqd != null)
        {
            for (int i = 0; i < synthArray.Count; i++)
            {
                synthArray[i].SetInfo(eqd.EquipID, 1, this);
            }
        }
        for (int i = 0; i < _SynthArray.Count; i++)
        {
            if (i < synthArray.Count)
            {
                synthArray[i].SetInfo(_SynthArray[i], 1, this);
            }
        }
    }

    //设置船被选择的状态
    void UpdateEquipSelect()
    {
        // Each row receives the whole selection list to decide its own selected state.
        for (int i = 0; i < myEquipArray.Count; i++)
        {
            myEquipArray[i].SetSelect(_SynthArray);
        }
    }

    /// <summary>
    /// The button label is looked up from TextConfig, using one key when no target is set (the
    /// automatic-combine mode) and another key when one is.
    /// </summary>
    void UpdateSynth()
    {
        string key = string.IsNullOrEmpty(curSelectID) ? "text_1274" : "text_1238";
        synthtext.text = TextConfig.Instance.GetText(key);
    }
}
