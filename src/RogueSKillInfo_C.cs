/*
 * Info panel for a rogue skill. It shows the level, description and name, and places both itself
 * and its arrow by the clicked item's column in a four-wide grid. Null data blanks the text.
 */
using UnityEngine;
using UnityEngine.UI;

public class RogueSKillInfo_C : BaseUI_C
{
	protected Text level;
	protected Text desc;
	protected Text nameText;
	public RogueSkillDataStruct dataSource;
	protected RectTransform arrowTransform;
	void Awake()
	{
        base.Awake();

		
		level = transform.Find("level").GetComponent<Text>();
		desc = transform.Find("desc").GetComponent<Text>();
		nameText = transform.Find("name").GetComponent<Text>();
		arrowTransform = transform.Find("arrow").GetComponent<RectTransform>();
	}


	
	void OnDisable()
	{
        base.OnDisable();
        clearRender();
	}

	public void setData(RogueSkillDataStruct data,Transform skillItem,int indexX)
	{
		dataSource = data;
		if(data!=null)
		{
			upRender(skillItem,indexX);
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
	}

	protected void upRender(Transform skillItem, int indexX)
	{
		// Reduces the item index to a column from 0 to 3. For example, index 6 becomes column 2.
		if(indexX%4 == 0)
		{
			indexX = 0;
		}
		else
		{
			indexX = indexX%4;
		}
		
		level.text = "Lv." + dataSource.level;
		desc.text =dataSource.tempDesc;
		nameText.text = dataSource.tempName;
		
		
		// The arrow moves 140 units right per column. Column 2 gives x = -210 + 280 = 70.
		arrowTransform.localPosition = new Vector3(-210 + indexX * 140 , -47.6f, 0);
		
		// The panel is briefly parented to the skill item so its local position is set in that
		// item's space. Restoring the old parent keeps the resulting world position. Column 2
		// gives x = 224 - 280 = -56.
		var preParent = transform.parent;
		transform.SetParent(skillItem);
		transform.localPosition = new Vector3(224 - indexX * 140, 76, 0);
		transform.SetParent(preParent);
	}	
}
