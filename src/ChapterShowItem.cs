/*
 * Drives one chapter card in the ChapterUI carousel. SetInfo picks the locked or unlocked icon
 * from whether the prerequisite chapter is passed. SetMove either tweens the card to a slot or
 * teleports it across the carousel with new content. Update shrinks the card the further it sits
 * from x = 0.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ChapterShowItem : MonoBehaviour
{
    private Image icon;
    private GameObject lockgameobject;

    private void Awake()
    {
        icon = transform.GetComponent<Image>();
        lockgameobject = transform.Find("lock").gameObject;
    }

    public void SetInfo(int chapterid)
    {
        var value = ChapterConfig.Instance.GetValue(chapterid);
        if (value != null)
        {
            lockgameobject.SetActive(false);
            ChapterData befordata = PlayerManager.Instance.GetChapterData(value.beforeid);
            if (befordata != null)
            {
                ChapterInfo cut = befordata.curChapterInfo;
                bool ispass = befordata.isPassChapter();
                if (ispass == false)
                {
                    lockgameobject.SetActive(true);
                    // Icons are chosen by adding a suffix to the config icon name; a prerequisite
                    // with no saved data also counts as unlocked.
                    UIManager.Instance.LoadSpriteInIcon(icon, value.icon + "_lock");
                }
                else
                {
                    UIManager.Instance.LoadSpriteInIcon(icon, value.icon + "_unlock");
                }
            }
            else
            {
                UIManager.Instance.LoadSpriteInIcon(icon, value.icon + "_unlock");
            }
        }
        // Runs even when the chapter id is missing from config, in which case it resizes whatever
        // sprite is already set.
        icon.SetNativeSize();
    }

    public void SetMove(float targx, int targid, System.Action moveend)
    {
        float curx = Mathf.Abs(transform.localPosition.x - targx);
        if (curx != 0)
        {
            // Gaps under 720 units are tweened over one second and then call back. A larger gap is
            // the wrap-around slot: that card snaps into place, loads targid and never calls
            // moveend.
            if (curx < 720)
            {
                transform.DOLocalMoveX(targx, 1).OnComplete(() =>
                {
                    moveend?.Invoke();
                });
            }
            else
            {
                Vector3 targvec = new Vector3(targx, transform.localPosition.y, transform.localPosition.z);
                transform.localPosition = targvec;
                SetInfo(targid);
            }
        }
        else
        {
            // A card already at its target reports done at once.
            moveend?.Invoke();
        }
    }
    private void Update()
    {
        float off = Mathf.Abs(transform.localPosition.x);

        Vector3 bscale = Vector3.one;
        Vector3 eval = new Vector3(0.5f, 0.5f, 0.5f);
        // Scale falls linearly from 1 at x = 0 to 0.5 at |x| = 1000, giving 0.75 at x = 500.
        // Vector3.Lerp clamps, so cards further out stay at 0.5.
        transform.localScale = Vector3.Lerp(bscale, eval, off / 1000f);
    }
}
