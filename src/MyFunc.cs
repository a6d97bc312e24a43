/*
 * Collects stateless helpers for game UI: easing formulas, Bézier and interpolation points, short
 * number text with K/M/B suffixes, direction-to-angle conversion, JSON deep copies, formula
 * evaluation and tag stripping. GetAwardEffect joins other singletons: it takes objects from
 * MYPool, fills their sprites through BundleManager and moves them with DOTween, then returns them
 * to the pool. The only instance state is the suffix table that GetLifeText reads.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Pairs a threshold with the suffix shown once a value reaches it.
/// </summary>
public class FromatValue
{
    public float value;
    public string symbol;
}
public class MYFunc
{
    private static MYFunc _instance;
    //获得所有库存换算
    private List<FromatValue> si = new List<FromatValue>()
        {
            new FromatValue() { value = 1f, symbol = "" },
            new FromatValue() { value = 1000f, symbol = "K" },
            new FromatValue() { value = 1000000f, symbol = "M" },
            new FromatValue() { value = 1000000000f, symbol = "B" },
            new FromatValue() { value = 1000000000000f, symbol = "T" },
            new FromatValue() { value = 1000000000000000f, symbol = "P" },
            new FromatValue() { value = 1000000000000000000f, symbol = "E" }
        };
    public static MYFunc Instance
    {
        get
        {
            //判断实例是否存在
            if (_instance == null)
            {
                _instance = new MYFunc();
            }
            return _instance;
        }
    }

    private MYFunc()
    {

    }

    //计算过度值--回升
    public float backIn(float t, float b, float c, float d, float s = 1.70158f)
    {
        // Back-in easing: t is elapsed time, b the start, c the total change, d the duration, s
        // the overshoot. Halfway, 0.25 × (2.70158 × 0.5 − 1.70158) ≈ −0.088, so the value first
        // dips below b and then reaches b + c at t = d.
        float a = c;
        return a * (t /= d) * t * ((s + 1f) * t - s) + b;
    }

    //计算过度值--三次方
    public float cubicIn(float t, float b, float c, float d)
    {
        // Normalised time is cubed; halfway gives b + c/8.
        t /= d;
        return c * t * t * t + b;
    }

    /// <summary>
    /// 获取三操作数的贝塞尔曲线--曲线运动
    /// </summary>
    /// <param name="t"></param>
    /// <param name="start"></param>
    /// <param name="center"></param>
    /// <param name="end"></param>
    /// <returns></returns>
    public Vector3 GetBezierPoint(float t, Vector3 start, Vector3 center, Vector3 end)
    {
        // Quadratic Bézier; at t = 0.5 the point is 0.25·start + 0.5·center + 0.25·end, so center
        // bends the curve without being reached.
        return (1 - t) * (1 - t) * start + 2 * t * (1 - t) * center + t * t * end;
    }

    /// <summary>
    /// 获取两操作数的贝塞尔曲线--直线运动
    /// </summary>
    /// <param name="t"></param>
    /// <param name="start"></param>
    /// <param name="end"></param>
    /// <returns></returns>
    public Vector3 GetBezierPoint(float t, Vector3 start, Vector3 end)
    {
        // Unclamped linear blend; t outside 0..1 goes past the ends.
        return (1 - t) * start + t * end;
    }

    /// <summary>
    /// 获取中间点
    /// </summary>
    /// <param name="a"></param>
    /// <param name="b"></param>
    /// <param name="curveRatio">控制随机范围</param>
    /// <returns></returns>
    public Vector3 GetMiddlePoint(Vector3 a, Vector3 b, float curveRatio = 0.3f)
    {
        // The base point sits 10% of the way from a to b, not at the middle.
        Vector3 c = Vector3.Lerp(a, b, 0.1f); // ab之间的点
        // Projects the position a onto the plane with normal b, so the direction depends on both
        // points relative to the world origin. If a is parallel to b this is zero and the base
        // point is returned.
        Vector3 direction = Vector3.ProjectOnPlane(a, b).normalized; //基本朝向
        float d = UnityEngine.Random.Range(-2f, 2f);
        // The offset is |a − b| × curveRatio × d with d in [−2, 2]; with the default 0.3 and
        // points 10 apart it reaches up to 6 units either side.
        return c + (a - b).magnitude * curveRatio * d * direction; //控制点
    }

    public Vector3 GetBetweenPoint(Vector3 start, Vector3 end, float percent)
    {
        Vector3 dir = (end - start).normalized;
        float dis = Vector3.Distance(start, end);
        // Equals start + (end − start) × percent; when start equals end, start is returned.
        return dir * (dis * percent) + start;
    }

    // 获得格式化数据
    public string GetLifeText(float life)
    {
        // Zero and negatives show "0", and positives below 1 show "1".
        if (life <= 0)
        {
            return "0";
        }
        if (life < 1)
        {
            return "1";
        }



        int index = -1;
        // Scans from the largest threshold down for the first one not above life; since life is at
        // least 1 here, index 0 with no suffix is the fallback.
        for (int i = si.Count - 1; i >= 0; i--)
        {
            if (si[i].value <= life)
            {
                index = i;
                break;
            }
        }
        string result = "";
        string symbol = "";
        if (index == -1)
        {
            result = string.Format("{0}", life);
        }
        else
        {
            float intValue = life / si[index].value;
            int intr1 = (int)intValue;
            // Scaled values of 100 or more keep only the integer part, e.g. 150000 gives "150K".
            if (intr1 > 99)
            {
                result = string.Format("{0}", intr1);
            }
            else
            {
                result = string.Format("{0}", life / si[index].value);
            }
            symbol = si[index].symbol;
        }
        // Keeps three characters, or four with a decimal point, by cutting, not rounding: 1234
        // gives "1.234", cut to "1.23K", while 12.5 stays "12.5".
        int charCount = 3;
        if (result.Contains('.'))
            charCount++;
        if (charCount < result.Length)
        {
            result = result.Substring(0, charCount);
        }

        //最大显示3位最大
        return result + symbol;
    }

    //根据旋转坐标系
    public Vector3 RotatePointAroundPivot(Vector3 point, Vector3 pivot, Vector3 euler)
    {
        Vector3 dir = point - pivot;
        dir = Quaternion.Euler(euler) * dir;
        return dir + pivot;
    }

    /// <summary>
    /// 计算简单的方向转角度
    /// </summary>
    /// <param name="temp">方向</param>
    /// <returns></returns>
    public float GetAngle(Vector2 temp)
    {
        // Atan2 measures from +x; adding 90 and wrapping negatives gives 0 for (0, −1), 90 for (1,
        // 0), 180 for (0, 1) and 270 for (−1, 0).
        float angle = Mathf.Atan2(temp.y, temp.x) * Mathf.Rad2Deg + 90;
        angle = angle < 0 ? angle + 360 : angle;
        return angle;
    }


    // 深拷贝
    public T DeepClone<T>(T obj)
    {
        // Only what JsonUtility serializes is copied; other fields come back at their defaults.
        string json = JsonUtility.ToJson(obj);
        return JsonUtility.FromJson<T>(json);
    }

    /// <summary>
    /// 读取表达式
    /// </summary>
    /// <param name="formula">表达式</param>
    /// <param name="args">参数， 如果表达式中包含冒号就传参数</param>
    /// <returns>计算后的结果</returns>
    public float CalculateFormula(string formula, params object[] args)
    {
        if (string.IsNullOrEmpty(formula))
            return 0;
        string pattern = @"\{.*?\}";
        Match match = Regex.Match(formula, pattern);//格式化字符串
        // Any {...} marks the formula as a format string, and with no args it returns 0 instead.
        if (match.Success)
        {
            if (args.Length != 0)
                formula = string.Format(formula, args);
            else
                return 0;
        }
        // Only the first random(min, max) match is replaced, together with identical copies of
        // that text, which all get the same value.
        pattern = @"random\(\d+(\.\d+)?,\s*\d+(\.\d+)?\)";
        match = Regex.Match(formula, pattern);//随机函数
        if (match.Success)
        {
            int tempCharIndex = match.Value.IndexOf(",");
            // "random(" is 7 characters long. For "random(1, 5)*2" the comma is at 8, so min is
            // "1" and max is " 5", and the formula becomes e.g. "3.7*2".
            float minValue = float.Parse(match.Value.Substring(7, tempCharIndex - 7));
            float maxValue = float.Parse(match.Value.Substring(tempCharIndex + 1, match.Value.Length - 1 - tempCharIndex - 1));
            float randomValue = UnityEngine.Random.Range(minValue, maxValue);
            formula = formula.Replace(match.Value, randomValue.ToString());
        }
        DataTable table = new DataTable();
        // DataTable.Compute evaluates the remaining arithmetic text, and its result is parsed back
        // into a float.
        return float.Parse(table.Compute(formula, "").ToString());
    }

    /// <summary>
    /// 获得奖励特效（图片）
    /// </summary>
    /// <param name="startPos">起始点</param>
    /// <param name="endPos">结束点</param>
    /// <param name="awardimgsrc">图片路径</param>
    /// <param name="num">发散数量</param>
    /// <param name="bundlename">包名</param>
    /// <param name="oneCall">单个回调</param>
    /// <param name="endCall">最终结束回调</param>
    public void GetAwardEffect(Vector3 startPos, Vector3 endPos, string awardimgsrc, int num = 10, string bundlename = "icon", Action oneCall = null, Action endCall = null)
    {

        // With num at 0 or below, the loop never runs and neither callback fires.
        for (int i = 1; i <= num; i++)
        {
            //生成图标
            GameObject dropicon = MYPool.Instance.getItem("FlyAward", null, UIManager.Instance.GetUILayer(uiLayer.tip), true);
            // If the pool returns nothing, endCall fires at once and the loop stops.
            if (dropicon != null)
            {
                dropicon.layer = LayerMask.NameToLayer("UI");
                dropicon.name = "FlyAward";
                SpriteRenderer icon = dropicon.transform.GetComponent<SpriteRenderer>();
                if (icon == null)
                {
                    icon = dropicon.AddComponent<SpriteRenderer>();
                }
                //加载图标
                BundleManager.Instance.LoadSpriteInBundle(bundlename, awardimgsrc, (s) =>
                {
                    icon.sprite = s;
                });
                icon.sortingLayerName = "UI";
                icon.sortingOrder = 99;
                dropicon.transform.position = startPos;
                //抛出点与起始点差值1以内
                Vector3 midPoint = startPos;
                midPoint.x += UnityEngine.Random.Range(-1f, 1f);
                midPoint.y += UnityEngine.Random.Range(-1f, 1f);
                //播放动画
                int tempindex = i;
                Sequence seq = DOTween.Sequence();
                seq.Append(dropicon.transform.DOMove(midPoint, 0.4f).SetEase(Ease.InOutQuart));
                seq.Append(dropicon.transform.DOMove(endPos, 0.5f).SetDelay(0.1f).SetEase(Ease.InQuad));
                // On landing, the icon goes back to the pool and oneCall runs; endCall runs only
                // for index num, the last icon created, and all icons share the same timing.
                seq.AppendCallback(() =>
                {
                    //回收map特效对象
                    MYPool.Instance.recover("FlyAward", dropicon);
                    //单个回调
                    oneCall?.Invoke();
                    //最后一个金币回收时再回调总的
                    if (tempindex == num)
                    {
                        //回调
                        endCall?.Invoke();
                    }
                });
            }
            else
            {
                //回调
                endCall?.Invoke();
                return;
            }
        }
    }

    /// <summary>
    /// 移除富文本
    /// </summary>
    /// <param name="richtext"></param>
    /// <returns></returns>
    public string GetNoRichText(string richtext)
    {
        // 定义匹配富文本标签的正则表达式
        string pattern = @"<[^>]+>";
        // 使用正则表达式匹配并移除富文本标签
        MatchCollection matches = Regex.Matches(richtext, pattern);
        // Replace also removes other identical tags in one pass; "<color=red>Hi</color>" becomes
        // "Hi".
        foreach (Match match in matches)
        {
            string tagToRemove = match.Value;
            richtext = richtext.Replace(tagToRemove, "");
        }
        return richtext;
    }

}
