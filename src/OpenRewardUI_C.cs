/*
 * Shows a reward popup that opens a chest and flies each award out to a grid slot. ShowUI loads
 * the prefab, attaches this component if it is missing, stores the close callback and starts the
 * UpdateInfo coroutine. Awake caches child objects and precomputes fifteen slot positions. For
 * each award the coroutine tweens a pooled effect to its slot, and when the tween finishes it
 * spawns a card or goods copy there. When the store entry exists, the awards are then granted and
 * saved; after a last wait the mask button is allowed to close the popup.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class OpenRewardUI_C: BaseUI_C
{
	/// <summary>
	/// Invoked from the mask click only once closing is allowed, before the main UI is shown and
	/// this popup closes.
	/// </summary>
	private Action CloseCall = null;
	private GameObject bx = null;
	private GameObject cardItem = null;
	private GameObject goodsItem = null;
	private GameObject MoveEffect = null;
	private GameObject tipshow = null;
	/// <summary>
	/// Spawned copies from tween callbacks; ClearItem destroys them at the start of the next
	/// opening.
	/// </summary>
	private List<GameObject> Items = null;
	/// <summary>
	/// Effect pool indexed by award position, so the same objects are reused across openings.
	/// </summary>
	private List<GameObject> Effects = null;
	private Image icon = null;
	private Image openicon = null;
	private Text boxnum = null;
	private Transform ItemPar = null;
	private List<Vector3> targPosList = null;

	/// <summary>
	/// Both counters are incremented inside tween callbacks and reset to zero at the start of each
	/// opening.
	/// </summary>
	private int ShowIndex = 0;
	private int itemindex = 0;
	/// <summary>
	/// Gates the mask button; it is set true only at the end of UpdateInfo.
	/// </summary>
	private bool isClose = false;
	public static string prefabPath = "OpenRewardUI";
	public static void CloseUI()
	{
		UIManager.Instance.CloseUI(prefabPath,false);
	}
	public static void ShowUI(int storeid, List<AwardItem> awardList,int boxType,Action closeCall = null)
	{
		UIManager.Instance.ShowUI(prefabPath, (GameObject ui) =>
		{
			OpenRewardUI_C worldui = ui.GetComponent<OpenRewardUI_C>();
			if (worldui == null) worldui = ui.AddComponent<OpenRewardUI_C>();
			worldui.CloseCall = closeCall;
			// CloseCall is assigned before OnInit starts the coroutine, so it is already in place
			// by the time the mask can close the popup.
			worldui.OnInit(storeid, awardList,boxType);
		}, uiLayer.ui, "uiprefob");
	}
	public void OnInit(int storeid, List<AwardItem> awardList,int boxType = 0)
	{
		StartCoroutine(UpdateInfo(storeid, awardList,boxType));
	}
	private void Awake()
	{
		base.Awake ();
		isClose = false;
		 
		if (Items == null)
		{
			Items = new List<GameObject> ();
		}
		if (Effects == null)
		{
			Effects = new List<GameObject> ();
		}
		if(targPosList == null)
		{
			targPosList = new List<Vector3>();
		}
		 
		bx = transform.Find ("baoxiang").gameObject;
		cardItem = bx.transform.Find ("Item").gameObject;
		goodsItem = bx.transform.Find ("Item2").gameObject;
		MoveEffect = bx.transform.Find ("tw").gameObject;
		cardItem.SetActive (false);
		goodsItem.SetActive (false);
		MoveEffect.SetActive (false);
		icon = bx.transform.Find("bx/bx1").GetComponent<Image>();
		
		openicon = bx.transform.Find ("bx_open").GetComponent<Image> ();
		tipshow = transform.Find ("tip").gameObject;
		tipshow.SetActive(false);

		boxnum = bx.transform.Find ("k/num").GetComponent<Text> ();
		ItemPar = transform.Find ("ItemPar");
		// Clicks during the animation do nothing because isClose is still false.
		transform.Find ("mask").GetComponent<Button> ().onClick.AddListener (()=>
		{
			if(isClose)
			{
				if(CloseCall != null)
				{
					CloseCall();
				}
				MainUI_C.ShowUI(0,0,true);
				CloseUI();

			}
		});

		// Three columns, five rows, 220 apart horizontally and 250 vertically from y 600; i=4
		// gives page 1, x 1, so (0, 350, 0), and i=14 gives (220, -400, 0).
		for (int i  = 0;i < 15 ; i++) {
			int page = i / 3;
			int x = i % 3;
			Vector3 pos = new Vector3((x-1)*220 ,(-page)*250+600,0);
			targPosList.Add(pos);
		}
	}

	IEnumerator UpdateInfo(int storeid, List<AwardItem> itemList,int boxType = 0)
	{
		isClose = false;
		tipshow.SetActive(false);

		// With no store entry the chest sprites keep their box type 0 state, no awards fly out,
		// and the popup only waits one second before it can close.
		StoreInfo info = StoreConfig.Instance.GetInfo (storeid);
		if (boxType == 0 && info != null)
		{
			var iteminfo = ItemConfig.Instance.GetInfo(info.itemid);
			UIManager.Instance.LoadSpriteInIcon(icon, iteminfo.icon + "_close");
			UIManager.Instance.LoadSpriteInIcon(openicon, iteminfo.icon + "_open");
		}
		else if (boxType == 1)
		{
			UIManager.Instance.LoadSpriteInIcon(icon, "box2_1");
			UIManager.Instance.LoadSpriteInIcon(openicon, "box2");
		}
		else if (boxType == 2)
		{
			UIManager.Instance.LoadSpriteInIcon(icon, "box1_1");
			UIManager.Instance.LoadSpriteInIcon(openicon, "box1");
		}
		icon.SetNativeSize();
		openicon.SetNativeSize();

		if (info != null)
		{
			if (info.quality == 3)
			{
				SoundManager.Instance.PlaySound (15, false);
			}
			else
			{
				SoundManager.Instance.PlaySound (14, false);
			}
			ShowIndex = 0;
			itemindex = 0;
			ClearItem ();
			// Deactivating and then reactivating the chest runs its components' disable and enable
			// handlers again for the new opening.
			bx.SetActive (false);
			bx.SetActive (true);

			boxnum.text = itemList.Count.ToString ();
			// Milliseconds between awards; 500 becomes a 0.5 second wait in the loop.
			float delayTime = 500;

			// Lets the chest opening play out before any award flies.
			yield return new WaitForSeconds (2.2f);

			if (info.quality == 3)
			{
				SoundManager.Instance.PlaySound (16, false);
			}
			else
			{
				SoundManager.Instance.PlaySound (17, false);
			}

			int maxindex = itemList.Count;
			int posindex = 0;
			if (itemList != null)
			{
				for (int i  = 0;i < itemList.Count ; i++) {

					var item = itemList[i];
					// Type 4 awards become card copies; every other type uses the goods template.
					if (item.type == 4)
					{
						if (!Application.isPlaying)
						{
							yield break;
						}

						GameObject targ= GetFreeEffect(posindex);

						if (targ != null) {
							targ.SetActive(true);
							
							// The tween lasts one second while the loop advances every half
							// second, so flights overlap; item and targ are declared inside the
							// loop, so each callback keeps its own award.
							targ.transform.DOLocalMove (targPosList [posindex], 1).OnComplete (() => {
								targ.SetActive(false);
								GameObject g = GameObject.Instantiate(cardItem);
								if (g != null)
								{
									SoundManager.Instance.PlaySound (18, false);
									g.SetActive(true);
									g.transform.SetParent(ItemPar);
									// The copy appears where the effect stopped, which is the slot
									// position.
									g.transform.localPosition = targ.transform.localPosition;
									SetCardInfo(g,item.itemId,item.itemNum);

									ShowIndex ++;
									Items.Add(g);
								}
							});
						}
					}
					else
					{
						GameObject targ= GetFreeEffect(posindex);
						if (targ != null) {
							targ.SetActive(true);
							
							targ.transform.DOLocalMove (targPosList [posindex], 1).OnComplete (() => {
								targ.SetActive(false);
								GameObject p = GameObject.Instantiate(goodsItem);
								if (p != null)
								{
									SoundManager.Instance.PlaySound (18, false);
									p.SetActive(true);
									p.transform.SetParent(ItemPar);
									p.transform.localPosition = targ.transform.localPosition;

									SetItemInfo(p,item);

									itemindex ++;
									Items.Add(p);
								}
							});
						}
					}

					posindex ++;
					// Counts down the chest label; with 5 awards it reads 4 after the first one
					// launches.
					boxnum.text = (maxindex - posindex).ToString();
					yield return new WaitForSeconds (delayTime / 1000f);
				}
				// Rewards are granted once every tween has started, not after they finish.
				PlayerManager.Instance.AddItem(itemList);
				PlayerManager.Instance.SaveCardData();

			}
		}

		yield return new WaitForSeconds (1);
		isClose = true;
		tipshow.SetActive (true);
	}

	void SetCardInfo(GameObject g,int cardid,int count)
	{
		if (g != null)
		{
			Image icon = g.transform.Find("icon").GetComponent<Image>();
			Text lv =  g.transform.Find("lv").GetComponent<Text>();
			Image slider = g.transform.Find("expslider").GetComponent<Image>();
			Image slider1 = g.transform.Find("expslider1").GetComponent<Image>();
			Text exp = g.transform.Find("exp").GetComponent<Text>();
			Text num = g.transform.Find("num").GetComponent<Text>();
			GameObject upIcon = g.transform.Find("up").gameObject;
			Image bg = g.GetComponent<Image>();

			num.text = "+"+count.ToString();
			// An owned card shows its current level and experience; otherwise it falls back to
			// config values at level 1 with zero experience.
			var carddata = PlayerManager.Instance.GetCardData(cardid);
			if (carddata != null)
			{
				var enemyInfo = carddata.CardInfo;
				string iconname = enemyInfo.icon;
				UIManager.Instance.LoadSpriteInIcon(icon, iconname);
				icon.SetNativeSize();
				lv.text = ""+carddata.CardLv;
				int maxexp = carddata.GetCurLevelMaxExp();
				int exp1 = carddata.CardEXP;
				// The fill ratio is experience over the level maximum, for example 30/120 gives
				// 0.25, and the up arrow appears once experience reaches that maximum.
				slider.fillAmount = exp1/(float)maxexp;
				slider1.fillAmount = exp1/(float)maxexp;
				upIcon.SetActive(exp1 >= maxexp);
				exp.text = ""+exp1+"/"+maxexp;
				UIManager.Instance.LoadSpriteInQuality (bg, enemyInfo.quality, false, true);
			}
			else
			{
				SoldierDataStruct info = SoldierConfig.Instance.GetItem(cardid);
				if (info != null)
				{
					string iconname = info.icon;
					UIManager.Instance.LoadSpriteInIcon(icon, iconname);
					icon.SetNativeSize();
					lv.text = "1";
					// The maximum comes from UpgradeConfig, using the soldier's expid.
					int maxexp = UpgradeConfig.Instance.GetLevelValue (info.expid, 2);
					int exp1 = 0;
					slider.fillAmount = 0;
					slider1.fillAmount = 0;
					upIcon.SetActive(exp1 >= maxexp);
					exp.text = "" + exp1 + "/" + maxexp;
					UIManager.Instance.LoadSpriteInQuality (bg, info.quality, false, true);
				}
			}
		}
	}

	void SetItemInfo(GameObject g,AwardItem awardItem)
	{
		Image shipTop = g.transform.Find("shipTop").GetComponent<Image>();
		Image bg = g.GetComponent<Image>();
		// The ship quality banner stays hidden unless the award is a type 3 flying ship.
		shipTop.gameObject.SetActive (false);
		if (g != null)
		{
			Image icon = g.transform.Find("icon").GetComponent<Image>();
			Text name =  g.transform.Find("name").GetComponent<Text>();
			Text number = g.transform.Find("number").GetComponent<Text>();
			
			//战船装备
			if (awardItem.type == 2) {
				EquipInfo equip = EquipConfig.Instance.GetInfo (awardItem.itemId);
				if (equip != null) {
					number.text = "+" + awardItem.itemNum.ToString ();
					name.text = equip.name;
					UIManager.Instance.LoadSpriteInIcon (icon, equip.icon);
					// The background name is built from the award quality, for example quality 3
					// gives "quality_3".
					UIManager.Instance.LoadSpriteInIcon(bg, "quality_" + awardItem.itemQuility.ToString());
				}
			}
			//飞行器
			else if (awardItem.type == 3) {
				FlyShipInfo equip = FlyShipConfig.Instance.GetInfo (awardItem.itemId);
				if (equip != null) {
					number.text = "+" + awardItem.itemNum.ToString ();
					name.text = equip.name;
					UIManager.Instance.LoadSpriteInIcon (icon, equip.res);
					UIManager.Instance.LoadSpriteInIcon(shipTop, FlyShipConfig.Instance.GetQualityIcon(awardItem.itemQuility));
					UIManager.Instance.LoadSpriteInIcon(bg, FlyShipConfig.Instance.GetQualityKuang(awardItem.itemQuility));

					shipTop.gameObject.SetActive (true);
					// The banner text comes from the ship quality as well.
					shipTop.transform.Find ("quaility").GetComponent<Text> ().text = FlyShipConfig.Instance.GetQualityText (awardItem.itemQuility);
				}
			}
			else {
				
				//道具
				var iteminfo = ItemConfig.Instance.GetInfo(awardItem.itemId);
				if (iteminfo != null)
				{
					number.text = "+" + awardItem.itemNum.ToString ();
					name.text = iteminfo.name;

					// An item without an icon name hides the icon instead of loading a sprite.
					if (string.IsNullOrEmpty(iteminfo.icon))
					{
						icon.gameObject.SetActive(false);
						
					}
					else
					{
						icon.gameObject.SetActive(true);
						UIManager.Instance.LoadSpriteInIcon(icon, iteminfo.icon);
						UIManager.Instance.LoadSpriteInIcon(bg, "quality_3");
						icon.SetNativeSize();

					}
				}
				else
				{
					icon.gameObject.SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// Awards call this with consecutive indices, so an index equal to Count appends a new effect
	/// exactly at that index. A pooled effect is reset to the origin, and new ones are cloned under
	/// ItemPar at scale 20.
	/// </summary>
	private GameObject GetFreeEffect(int index)
	{
		if(index < Effects.Count)
		{
			Effects[index].transform.localPosition = Vector3.zero;
			return Effects[index];
		}
		else
		{
			if (MoveEffect != null)
			{
				GameObject g = GameObject.Instantiate(MoveEffect);
				if(g != null)
				{
					g.transform.SetParent(ItemPar);
					g.transform.localScale = new Vector3(20,20,20);
					g.transform.localPosition = Vector3.zero;
					Effects.Add(g);
					return g;
				}
			}
		}
		return null;
	}
	/// <summary>
	/// Destroys the spawned cards and goods from the previous opening before new ones are created.
	/// </summary>
	void ClearItem()
	{
		for (int i =0; i < Items.Count ;i++)
		{
			var obj = Items [i];
			GameObject.Destroy (obj);
		}
	}
}
