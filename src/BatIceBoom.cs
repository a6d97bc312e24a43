/*
 * Self-starting effect: each time the object is enabled it joins WarManager's list and ends itself
 * 1.5 seconds later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BatIceBoom : BaseEffect {

	private void OnEnable()
	{
		WarManager.Instance.addToEffectList(this);
		StartCoroutine(PlayAni());
	}

	IEnumerator PlayAni()
	{
		yield return new WaitForSeconds(1.5f);
		onAniEnd();
	}

}
