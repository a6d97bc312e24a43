/*
 * Drives one equipment cell in the synthesis screen. The cell can be filled three ways: from an
 * owned equipment UID, from an equipment config id, or from an EquipData object. The `itemtype`
 * passed in selects the cell's role: 0 is a material, 1 is the equipment being synthesized, and
 * other values are display only. Clicks go back to the SynthesisUI_C given at fill time.
 * SetSelect, SetLock and ResetInfo later update the selection highlight, the lock overlay and the
 * cleared state of a cell that was already filled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ShipSynthesisItem : MonoBehaviour
{
    private int synthid; //合成的装备
    public string curid; //当前装备
    private int itemtype;

    Image icon;
    SynthesisUI_C synthui;

    GameObject SelectObj;
    GameObject LockObj;
    GameObject InFightObj;//装备之战中
    Text lvtext;
    Text qualitytext;
    Image qualityImg;

    /// <summary>
    /// The select, lock and inequip children are optional and their fields stay null when absent.
    /// The lv and quality texts and the root Image are required.
    /// </summary>
    private void Awake()
    {
        icon = transform.Find("icon").GetComponent<Image>();
        var btn = transform.GetComponent<Button>();
        if (btn != null)
        {
            btn.onClick.AddListener(() =>
            {
                // Clicks are ignored until a SetInfo overload has stored a SynthesisUI_C and a
                // non-empty UID. SetInfo(int) leaves curid as it was, so a cell filled only by
                // config id does not react unless an earlier call set an id.
                if (synthui != null && !string.IsNullOrEmpty(curid))
                {
                    SDKManager.Instance.ReportEvent("synthesis_pannel_airship", "p_action", "equip_btn");
                    // Types 0 and 1 both forward the UID to ChooseEquip. Any other type reports
                    // the event but does nothing else.
                    switch (itemtype)
                    {
                        case 0:
                            //作为选择的材料装备
                            synthui.ChooseEquip(curid);

                            break;
                        case 1:
                            //作为选择的被合成装备
                            synthui.ChooseEquip(curid);

                            break;
                        default:
                            break;
                    }
                }
            });
        }
        var selectT = transform.Find("select");
        if (selectT != null)
        {
            SelectObj = selectT.gameObject;
            SelectObj.SetActive(false);
        }

        var lockT = transform.Find("lock");
        if (lockT != null)
        {
            LockObj = lockT.gameObject;
            LockObj.SetActive(false);
        }
        var inlockT = transform.Find("inequip");
        if (inlockT != null)
        {
            InFightObj = inlockT.gameObject;
            InFightObj.SetActive(false);
        }
        lvtext = transform.Find("lv").GetComponent<Text>();
        qualitytext = transform.Find("quality").GetComponent<Text>();
        qualityImg = transform.GetComponent<Image>();
    }

    /// <summary>
    /// 传入装备ID
    /// </summary>
    /// <param name="id"></param>
    /// <param name="itemtype"></param>
    /// <param name="synthui"></param>
    public void SetInfo(string id, int itemtype, SynthesisUI_C synthui = null)
    {
        // Looks up the owned equipment by UID. If the lookup fails, only the icon visibility and
        // the red point are refreshed, and the texts keep their previous values.
        curid = id;
        this.itemtype = itemtype;
        this.synthui = synthui;
        icon.gameObject.SetActive(true);
        var info = PlayerManager.Instance.GetEquipData(curid);
        if (info != null)
        {
            ///获取装备图片
            UIManager.Instance.LoadSpriteInIcon(icon, info.equipInfo.icon);
            icon.SetNativeSize();
            lvtext.text = "Lv." + info.Level.ToString();
            qualitytext.text = info.GetQualityAdd();
            if (InFightObj != null)
            {
                // isEquip returns -1 for equipment not fitted to the ship, so any other value
                // shows the in-battle marker.
                InFightObj.SetActive(PlayerManager.Instance.isEquip(id) != -1);
            }
            if (LockObj != null)
            {
                if (itemtype == 1)
                {
                    ///被合成装备隐藏锁
                    LockObj.SetActive(false);
                }
            }
            // Only material cells get a quality frame. For example, Quality 3 loads sprite
            // "quality_3" into the root Image.
            if (itemtype == 0)
            {
                UIManager.Instance.LoadSpriteInIcon(qualityImg, string.Format("quality_{0}", info.Quality));
            }
        }

        var redT = transform.Find("redPoint");
        // The red point follows whether synthesis is possible with this UID. A cell without a
        // redPoint child skips this step.
        redT?.gameObject.SetActive(PlayerManager.Instance.IsCanHecheng(id));
    }
    /// <summary>
    /// 传入Id
    /// </summary>
    /// <param name="id">装备配置Id</param> 
    /// <param name="itemtype">    0表示材料装备，会出现品质边框 
    ///                             1表示被合成装备
    ///                             2表示合成后的效果
    /// </param>
    public void SetInfo(int id, int itemtype,SynthesisUI_C synthui)
    {
        // Fills from the equipment config, so there is no level or quality to show and both texts
        // are blanked. A type-1 cell shows the lock here. The in-battle marker, quality frame and
        // red point are left untouched.
        synthid = id;
        this.itemtype = itemtype;
        this.synthui = synthui;
        icon.gameObject.SetActive(true);
        var info = EquipConfig.Instance.GetInfo(id);
        if (info != null)
        {
            ///获取装备图片
            UIManager.Instance.LoadSpriteInIcon(icon, info.icon);
            icon.SetNativeSize();
            lvtext.text = "";
            qualitytext.text = "";
            if (LockObj != null)
            {
                if (itemtype == 1)
                {
                    ///被合成装备隐藏锁
                    LockObj.SetActive(true);
                }
            }
        }
    }
    /// <summary>
    /// Fills from an EquipData instance that may not be in the player's inventory. The in-battle
    /// marker is therefore always hidden instead of being queried.
    /// </summary>
    public void SetInfo(EquipData equipData, int itemtype, SynthesisUI_C synthui)
    {
        curid = equipData.UID;
        this.itemtype = itemtype;
        this.synthui = synthui;
        icon.gameObject.SetActive(true);
        var info = equipData;
        if (info != null)
        {
            ///获取装备图片
            UIManager.Instance.LoadSpriteInIcon(icon, info.equipInfo.icon);
            icon.SetNativeSize();
            lvtext.text = "Lv." + info.Level.ToString();
            qualitytext.text = info.GetQualityAdd();
            if (InFightObj != null)
            {
                InFightObj.SetActive(false);
            }
            if (LockObj != null)
            {
                if (itemtype == 1)
                {
                    ///被合成装备隐藏锁
                    LockObj.SetActive(false);
                }
            }
            if (itemtype == 0)
            {
                // When the UID is found among owned equipment, the frame is drawn one quality
                // lower. For example, an owned item with Quality 4 loads "quality_3", and one not
                // owned loads "quality_4".
                int quality = info.Quality;
                if (PlayerManager.Instance.GetEquipData(equipData.UID) != null)
                {
                    quality--;
                }
                UIManager.Instance.LoadSpriteInIcon(qualityImg, string.Format("quality_{0}", quality));
            }
        }
    }
    /// <summary>
    /// 外部调用选择时调用
    /// </summary>
    /// <param name="_SynthArray"></param>
    public void SetSelect(List<string> _SynthArray)
    {
        // Highlights the cell when its current UID appears in the given selection list, and hides
        // the highlight otherwise.
        if (SelectObj != null)
        {
            SelectObj.SetActive(_SynthArray.Contains(curid));
        }
    }

    /// <summary>
    /// 刷新 合成时需要被装备的锁定状态
    /// </summary>
    /// <param name="curSelect"></param>
    public void SetLock(string curSelect)
    {
        // With a selection that resolves to owned equipment, the lock shows when isSynthEquip
        // rejects this cell's UID. An empty selection or an unknown UID hides the lock.
        if (!string.IsNullOrEmpty(curSelect))
        {
            var equipdata = PlayerManager.Instance.GetEquipData(curSelect);
            if (LockObj != null && equipdata != null)
            {
                LockObj.SetActive(!equipdata.isSynthEquip(curid));
            }
            else
            {
                LockObj?.SetActive(false);
            }
        }
        else
        {
            LockObj?.SetActive(false);
        }

    }

    /// <summary>
    /// Clears the id, icon, texts and in-battle marker. Selection, lock, quality frame and red
    /// point keep their last state.
    /// </summary>
    public void ResetInfo()
    {
        curid = "";
        synthid = 0;
        icon.gameObject.SetActive(false);
        lvtext.text = "";
        qualitytext.text = "";
        if(InFightObj != null)
        {
            InFightObj.SetActive(false);
        }
    }
}
