/*
 * Shows one skill row: SetInfo looks the skill up in SkillConfig and fills its name, icon and
 * unlock line, and it leaves the row unchanged when the id has no config entry.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class CardLvSkill : MonoBehaviour
{
    Image icon; //卡片背景
    Text nametext;
    Text value;
    GameObject lockobj;
    private void Awake()
    {
        icon = transform.Find("icon").GetComponent<Image>();   //卡片背景
        nametext = transform.Find("name").GetComponent<Text>();
        value = transform.Find("value").GetComponent<Text>();
        lockobj = transform.Find("lock").gameObject;
        lockobj.SetActive(false);
    }

    //设置卡片信息
    public void SetInfo(int skillid, int maxatk, int cutatk, bool isunLock)
    {
        SkillDataStruct skill = SkillConfig.Instance.GetItem(skillid);
        if (skill != null)
        {
            nametext.text = skill.skill_name;
            UIManager.Instance.LoadSpriteInIcon(icon, "skill_" + skill.id.ToString());
            icon.SetNativeSize();
            if (isunLock)
            {
                // An unlocked skill gets a pale warm color and a single-space text; a locked one
                // shows red text built from the skill's unlock_level.
                value.color = new Color(1, 0xee / 255f, 0xbe / 255f);
                value.text = " ";
            }
            else
            {
                value.color = Color.red;
                value.text = TextConfig.Instance.GetText("text_1208", skill.unlock_level);
            }
        }
    }
}
