/*
 * Play moves this object to sit beside a given image, under the same parent at the same local
 * position, and loads the star sprite into child "x". OnClick then plays "xxboom" and runs the
 * callback when the clip ends. Play clears old events, so it must come before OnClick.
 */
using UnityEngine;
using UnityEngine.UI;

public class StarAni : BaseEffect
{
    private AniCall aCall;

    private Image xImg;

    private void Awake()
    {
        aCall = transform.GetComponent<AniCall>();
        xImg = transform.Find("x").GetComponent<Image>();
    }

    public void Play(Image image, string starimgsrc)
    {
        aCall.DelAllEvent();
        aCall.transform.SetParent(image.transform.parent);
        aCall.transform.localScale = Vector3.one;
        aCall.transform.localPosition = image.transform.localPosition;
        xImg.gameObject.SetActive(true);
        UIManager.Instance.LoadSpriteInUIAltas(xImg, starimgsrc);
    }

    public void OnClick(System.Action call)
    {
        aCall.AddEvent("xxboom", aCall.GetAniTime("xxboom"), () =>
        {
            call?.Invoke();
        });
        aCall.Play("xxboom");

    }
}
