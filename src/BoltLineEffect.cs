/*
 * Line-renderer bolt whose points come from setLine; Play joins WarManager's list, runs the
 * callback after 0.2 s and ends the effect 0.3 s after that.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BoltLineEffect : BaseEffect {

	LineRenderer lineRenderer;

	private void Awake()
	{
		lineRenderer = transform.GetComponent<LineRenderer>();
	}

	/// <summary>
	/// The array goes straight to the LineRenderer, so the caller supplies the points in drawing
	/// order.
	/// </summary>
	public void setLine(params Vector3[] points) {
		lineRenderer.SetPositions(points);
	}

	public void Play(Action action)
	{
		WarManager.Instance.addToEffectList(this);
		myAction = action;
		StartCoroutine(PlayAni());
	}

	IEnumerator PlayAni()
	{
		yield return new WaitForSeconds(0.2f);
		if (myAction != null) {
			myAction();
		}

		yield return new WaitForSeconds(0.3f);
		onAniEnd();
	}

}
