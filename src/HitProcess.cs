/*
 * Drives a progress ring toward combo milestones of 5, 10, 15, 20 and 25. UpdateProcess sets the
 * target fill ratio from WarManager's combo count, and Update grows fillAmount toward it at one
 * unit per second.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
public class HitProcess : MonoBehaviour
{
    //连击成就的进度
    List<int> taskList = new List<int>();
    static HitProcess _instance;

    public static HitProcess Instance
    {
        get
        {
            return _instance;
        }
    }

    Image icon;
    //是否可以显示
    bool isShow = false;
    float startNum;
    //当前进度
    int nowNum;
    //当前进度的值0-1
    float nowNumber;
    float startNumber;
    //目标number
    int nowMaxNum;
    void Awake()
    {
        _instance = this;
        icon = transform.Find("Icon").GetComponent<Image>();
        for (int i = 0; i < 5; i++)
        {
            taskList.Add((i + 1) * 5);
        }
        startNum = WarManager.Instance.comboNum;
        UpdateProcess();
    }
    public void UpdateProcess()
    {
        nowNum = WarManager.Instance.comboNum;
        for (int i = 0; i < taskList.Count; i++)
        {
            // The first milestone not below the combo is chosen, so a combo of 7 picks 10 with
            // ratio 0.7. Above 25 nothing matches, and the target stays as it was.
            if (!IsGotAward() && nowNum <= taskList[i])
            {
                nowNumber = (float)nowNum / (float)taskList[i];
                nowMaxNum = taskList[i];
                // A ratio below the animated value, after a combo drop or a move to a new
                // milestone, restarts the ring from empty.
                if (nowNumber < startNumber)
                {
                    startNumber = 0;
                    startNum = 0;
                    icon.fillAmount = 0;
                }
                isShow = true;
                return;
            }
        }
    }
    /// <summary>
    /// 是否获得了奖励
    /// </summary>
    /// <returns></returns>
    bool IsGotAward()
    {
        return false;
    }

    void Update()
    {
        if (isShow == true && startNumber < nowNumber)
        {
            if (startNumber == 0)
            {
                // From zero, the fill starts at startNum over the milestone, so 5 of 10 starts at
                // 0.5. It may pass the target by one frame's step.
                startNumber = startNum / nowMaxNum;
            }
            startNumber += Time.deltaTime;
            icon.fillAmount = startNumber;
        }
    }


}
