/*
 * Fills one cell of the chapter reward popup with a card or an item and its amount as "+n". Cards
 * take their icon and a quality frame from SoldierConfig. Items take an icon from ItemConfig, and
 * the icon is hidden when the entry or its icon name is missing.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChapterTruesRewardItem_C : MonoBehaviour
{
    private Image iconback;
    private Image iconimage;
    private Text numtext;

    private void Awake()
    {
        iconimage = transform.Find("icon").GetComponent<Image>();
        numtext = transform.Find("value").GetComponent<Text>();
        iconback = transform.GetComponent<Image>();
    }

    public void SetInfo(int itemid, int num,bool isCard)
    {
        if (isCard)
        {
            SoldierDataStruct card = SoldierConfig.Instance.GetItem(itemid);
            // An unknown card id leaves the cell's previous text and sprites untouched.
            if (card != null)
            {
                numtext.text = "+" + num.ToString();
                string name = card.icon;
                UIManager.Instance.LoadSpriteInIcon(iconimage, name);
                iconimage.SetNativeSize();

                UIManager.Instance.LoadSpriteInQuality(iconback, card.quality, false);
            }
        }
        else
        {
            ItemInfo temp = ItemConfig.Instance.GetInfo(itemid);
            if (temp != null)
            {
                // Set before the icon check, so an item without an icon still shows its amount.
                numtext.text = "+" + num.ToString();
                if (!string.IsNullOrEmpty(temp.icon))
                {
                    iconimage.gameObject.SetActive(true);
                    UIManager.Instance.LoadSpriteInIcon(iconimage, temp.icon);
                    iconimage.SetNativeSize();
                }
                else
                {
                    iconimage.gameObject.SetActive(false);
                }
            }
            else
            {
                iconimage.gameObject.SetActive(false);
            }
        }
    }
}
