/*
 * Effect that joins WarManager's list on Play and ends itself through the base routine after one
 * second.
 */
using System.Collections;
using UnityEngine;

public class EleminateDing : BaseEffect {

	public void Play()
	{
		WarManager.Instance.addToEffectList(this);
		StartCoroutine(PlayAni());
	}

	IEnumerator PlayAni()
	{
		yield return new WaitForSeconds(1f);
		onAniEnd();
	}
}
