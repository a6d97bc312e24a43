/*
 * Selectable skill card that shows the level, name, description, icon and a row of stars. upRender
 * turns on the star row named after max_star and fills it up to the current star count, which is
 * show_star plus the times the skill has been learned. The star at that count is animated by a
 * StarAni effect, and a count of 4 switches the card board. A click restores that star's settled
 * sprite and then raises OnClickRogueSkillUI with the skill. If an effect exists, the event is
 * raised through the effect's click sequence. clearRender stops coroutines and destroys the
 * effect.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkillTips_C : BaseUI_C
{
	protected Text level;
	protected Text desc;
	protected Text nameText;
	public RogueSkillDataStruct dataSource;
	protected Button clickRegion;
	protected Image icon;
	protected GameObject arrow;
	protected Text iconLevel;
    /// <summary>
    /// Effect object obtained from WarManager. It is destroyed before each render and on clear, so
    /// at most one is kept per card.
    /// </summary>
    protected StarAni starAni;
	/// <summary>
	/// The star image being animated. onClickSelf sets it to CurSrc, the sprite name it should
	/// settle on.
	/// </summary>
	protected Image CurImg;
    protected string CurSrc;

	void Awake()
	{
        base.Awake();

		
		level = transform.Find("level").GetComponent<Text>();
		desc = transform.Find("desc").GetComponent<Text>();
		nameText = transform.Find("nameText").GetComponent<Text>();
		clickRegion = transform.Find("clickRegion").GetComponent<Button>();
		clickRegion.onClick.AddListener(delegate(){
			SoundManager.Instance.PlaySound(1, false, 1);
			onClickSelf();
		});
		 icon = transform.Find("icon").GetComponent<Image>();
		 arrow = icon.transform.Find("arrow").gameObject;
		 iconLevel = icon.transform.Find("level").GetComponent<Text>();
	}


	
	void OnDisable()
	{
        base.OnDisable();
        clearRender();
	}

	public void setData(RogueSkillDataStruct data)
	{
		dataSource = data;
		if(data!=null)
		{
			upRender();
		}
		else
		{
			clearRender();
		}





		 
	}

	protected void clearRender()
	{
		level.text = "";
		desc.text = "";
		nameText.text = "";
		icon.sprite = null;
		icon.gameObject.SetActive(false);
		arrow.SetActive(false);
		iconLevel.text = "";
        StopAllCoroutines();
       
        
        if (starAni != null)
        {
            DestroyImmediate(starAni.gameObject);
        }

		
		CurImg = null;
		CurSrc = "";
	}

	protected void upRender()
	{
        if(starAni!=null)
        {
            DestroyImmediate(starAni.gameObject);
        }
	
		level.text = "Lv." + dataSource.level;
		desc.text =dataSource.tempDesc;
		nameText.text = dataSource.tempName;
        icon.gameObject.SetActive(true);

		
		string[] roman = new string[]{
			"Ⅰ",
			"Ⅱ",
			"Ⅲ",
			"Ⅳ"
		};



		iconLevel.text = roman[dataSource.level - 1];

		var starParent = transform.Find("star");
		var bg = transform.Find("bg").GetComponent<Image>();
		// For example, show_star 1 and 2 learned give 3 stars; a total of 4 selects the "caiboard"
		// background.
		var starnum = dataSource.show_star+RogueMaker.Instance.GetLearnedCount(dataSource.id);
		if (starnum==4)
		{
			UIManager.Instance.LoadSpriteInUIAltas(bg,"caiboard");
		}
		else
		{
			UIManager.Instance.LoadSpriteInUIAltas(bg,"com_jinengk_big");
		}

		// Walks the rows star{childCount} down to star2, activating only the row whose number
		// equals max_star and hiding the rest. star1 is never visited.
		for (int i = starParent.childCount; i > 1; i--)
		{
			var k = starParent.Find(string.Format("star{0}", i));
			if (i == dataSource.max_star)
			{
				k.gameObject.SetActive(true);
				var len = k.childCount;
				for (int j = 1; j <= len; j++)
				{
					var img = k.Find(string.Format("st{0}", j))?.GetComponent<Image>();
					if(img!=null)
					{
						// Stars below the count are filled. Slot 4 uses the special sprite and is
						// re-enabled, because it is hidden when the count is below 4.
						if (j < starnum)
						{
							if (j==4)
							{
								img.gameObject.SetActive(true);
								UIManager.Instance.LoadSpriteInUIAltas(img, "star_especail");
							}
							else
							{
								UIManager.Instance.LoadSpriteInUIAltas(img, "star_normal");
							}

						}
						else if (j == starnum) {
                            var starimgsrc = "star_normal2";
							CurSrc = "star_normal";
							if (j==4)
							{
								CurSrc="star_especail";
                                starimgsrc = "star_especail1";
                                img.gameObject.SetActive(true);
                                UIManager.Instance.LoadSpriteInUIAltas(img, "star_especail2");
							}
							else
							{
                                UIManager.Instance.LoadSpriteInUIAltas(img, "star_normal1");
							}


							// The effect arrives through a callback. img is declared inside the
							// loop, so each callback keeps its own star image.
							WarManager.Instance.GetEffect<StarAni>(delegate (StarAni s) {
								if (!(s==null)) {
                                    starAni = s;
                                    s.Play(img, starimgsrc);
								}
								

							});

							CurImg = img;
						}
						else if (j==4)
						{
							img.gameObject.SetActive(false);
						}
						else {
                            UIManager.Instance.LoadSpriteInUIAltas(img, "star_normal1");
                            
						}

					}
					

				}
				
			}
			else
			{
				k.gameObject.SetActive(false);
			}
		}


		
		// Extra-attack skills show the arrow and take their icon from the soldier type. Both
		// branches resize the icon to the sprite's native size.
		bool isExtraSkill = RogueMaker.Instance.isExtraAttackSkill(dataSource.type);
		if(isExtraSkill)
		{
			arrow.SetActive(true);
			BundleManager.Instance.LoadSpriteInBundle("icon",RogueMaker.Instance.getInBattleSoldierType(dataSource.type),delegate(Sprite s)
			{
				icon.sprite = s;
				icon.SetNativeSize();
				
			});
		}
		else
		{
			arrow.SetActive(false);
			var skillBase = dataSource;
			if(skillBase==null){
				icon.sprite = null;
				icon.gameObject.SetActive(false);
				return;

			}
		
								
			BundleManager.Instance.LoadSpriteInBundle("icon",skillBase.icon,delegate(Sprite s)
			{
				icon.sprite = s;
				icon.SetNativeSize();
                
			});
			



		}
		
	}
	
	


	protected void onClickSelf(){
        UIManager.Instance.LoadSpriteInUIAltas(CurImg,CurSrc);
        if (starAni!=null)
        {
            starAni.OnClick(delegate (){
            EventManager.Instance.CallAction(EventEnum.OnClickRogueSkillUI, dataSource);
            // The skill is passed to listeners before dataSource is cleared.
            dataSource = null;
        });
        }
        else
        {
			EventManager.Instance.CallAction(EventEnum.OnClickRogueSkillUI, dataSource);
			dataSource = null;
		}
	}
}
