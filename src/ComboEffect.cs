using System;
using System.Collections;
using UnityEngine;

public class ComboEffect : BaseEffect {

	private SpriteRenderer sp;//combo图片

	private void Awake()
	{
		sp = transform.Find("good").GetComponent<SpriteRenderer>();
	}

	public void Play(int type, Action act)
	{
		myAction = act;
		// The effect always shows at this fixed world point. The sprite loads asynchronously and
		// can appear after the effect is already visible.
		transform.position = new Vector3(0, 0.8f, 0);

		BundleManager.Instance.LoadSpriteInBundle("uiimage", string.Format("combo{0}", type), (Sprite s)=>{
			sp.sprite = s;
		});
		WarManager.Instance.addToEffectList(this);
		StartCoroutine(PlayAni());
	}

	IEnumerator PlayAni()
	{
		yield return new WaitForSeconds(1.0f);
		onAniEnd();
	}
}
