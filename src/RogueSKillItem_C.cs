/*
 * Skill slot button. setData stores a skill and shows its icon and its level as a Roman numeral. A
 * click plays a sound and passes the stored skill to clickCall. Extra-attack skills show an arrow
 * and a soldier-type icon; other skills use their own icon. Icons load asynchronously, and the
 * icon is hidden when no sprite comes back.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class RogueSKillItem_C : BaseUI_C
{
	protected Button clickRegion;
	protected Image icon;
	protected GameObject arrow;
	protected Text iconLevel;
	public RogueSkillDataStruct dataSource;
	/// <summary>
	/// Assigned by the owner. While it is null, clicks only play the sound.
	/// </summary>
	public Action<RogueSkillDataStruct> clickCall;
	void Awake()
	{
        base.Awake();

		
		icon = transform.Find("icon").GetComponent<Image>();
		clickRegion = transform.Find("bg").GetComponent<Button>();
		arrow = icon.transform.Find("arrow").gameObject;
		iconLevel = icon.transform.Find("level").GetComponent<Text>();
		clickRegion.onClick.AddListener(delegate()
		{
			SoundManager.Instance.PlaySound(1, false, 1);
			OnClickSelf();
		});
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
		icon.sprite = null;
		icon.gameObject.SetActive(false);
		arrow.SetActive(false);
		iconLevel.text = "";
	}

	protected void upRender()
	{
		// Extra-attack skills take their icon name from the in-battle soldier type rather than
		// from the skill record.
		if(RogueMaker.Instance.isExtraAttackSkill(dataSource.type))
		{
			arrow.SetActive(true);
			BundleManager.Instance.LoadSpriteInBundle("icon",RogueMaker.Instance.getInBattleSoldierType(dataSource.type),delegate(Sprite s)
			{
				if(s == null)
				{
					icon.gameObject.SetActive(false);
					return;
				}
				icon.gameObject.SetActive(true);
				icon.sprite = s;
				
			});
		}
		else
		{
			arrow.SetActive(false);
			var skillBase = dataSource;
			// upRender is reached only from setData with non-null data, so this check passes.
			if (skillBase!=null)
			{
				BundleManager.Instance.LoadSpriteInBundle("icon",skillBase.icon,delegate(Sprite s)
				{
					if(s == null)
					{
						icon.gameObject.SetActive(false);
						return;
					}
					icon.gameObject.SetActive(true);
					icon.sprite = s;
				
				});
			}
		}
		string[] roman = new string[]{
			"Ⅰ",
			"Ⅱ",
			"Ⅲ",
			"Ⅳ"
		};
		// The level indexes a four-entry table, so it must lie in 1..4; level 3 shows "Ⅲ".
		iconLevel.text = roman[dataSource.level - 1];
	}
	
	
	
	protected void OnClickSelf()
	{
		if(clickCall != null)
		{
			clickCall(dataSource);
		}
	}
}
