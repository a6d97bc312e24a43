/*
 * Drives a boss that hops to a random free cell in a fixed row on its waiting turn, and to a cell
 * one row further when hit. On its skill turn it plays a summon animation and hands off to the
 * enemy manager, showing a face child object during the summon. Movement runs in one coroutine
 * that is stopped before each restart and on clear, so only one hop sequence is active at a time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 席德姆
/// </summary>
public class Vileplume : BaseBoss
{
	/// <summary>
	/// True only while setMoveIndex runs from AfterUnderAttack, which switches it to the hit row.
	/// </summary>
	protected bool	UnderAttacked;

    protected GameObject yinbo;

    protected IEnumerator MoveSkillCoroutine;

    protected override void Init()
    {
        base.Init();
        // The optional child under the face is looked up once. Every later use is
        // null-conditional, so a missing child is tolerated.
        yinbo = face?.transform.Find("yinbo")?.gameObject;
        yinbo?.SetActive(false);
    }

    public override void moveTo(Vector3 endPos, float time, System.Action callBack = null, float delay = 0F)
    {
		playFaceAnimation(0, "run");
		base.moveTo(endPos, time, () =>
		{
			onMoveEnd();
			callBack?.Invoke();
			playFaceAnimation(0, "daiji");
		}, delay);
    }

    protected override void playMoveSound()
    {
        SoundManager.Instance.PlaySound(145);
    }

    protected override void PlayDeadSound()
    {
        SoundManager.Instance.PlaySound(146);
    }

    protected override void OnDie(Creature creature, bool useBaseDieEffect = true)
    {
        enableCollider(false);
        transform.SetParent(EnemyManager.Instance.tempEnemyLayer);
        // The death is handled only after the die animation finishes, and the base die effect is
        // skipped.
        playAni(() =>
        {
            base.OnDie(creature, false);
        }, findAnimationsTime("die"), "die");
    }

	public override void setType(EnemyType type)
	{
		base.setType(type);
		fristIn			= true;
		UnderAttacked	= false;
	}

    public override void clear()
    {
        base.clear();

        if (MoveSkillCoroutine != null)
        {
            StopCoroutine(MoveSkillCoroutine);
        }
        MoveSkillCoroutine = null;

        yinbo?.SetActive(false);
    }

    protected override void onWaitAct()
	{
		state = CreatureState.WAITING_ACT;
		DoMoveSkill();
	}

	[ContextMenu("测试受击")]
	public void testUnderAttack()
    {
        AfterUnderAttack();
	}
	protected override void AfterUnderAttack()
	{
		base.AfterUnderAttack();
        SoundManager.Instance.StopSound(145);
        UnderAttacked = true;
		setMoveIndex();
		UnderAttacked			= false;
		setIndex(index);
		moveTo(EnemyManager.Instance.getPosition(this), 0.5F);
	}

	protected void DoMoveSkill()
	{
		if (MoveSkillCoroutine != null)
		{
			StopCoroutine(MoveSkillCoroutine);
		}
		MoveSkillCoroutine	= onMoveSkill();
		StartCoroutine(MoveSkillCoroutine);
	}

	protected override IEnumerator onMoveSkill()
	{
		setMoveIndex();
		UnderAttacked = false;
		setIndex(index);
		moveTo(EnemyManager.Instance.getPosition(this), 0.5F);
		yield return new WaitForSeconds(1.1F);
		onActionEndCall();
		state = CreatureState.IDLE;
	}

	protected override void setMoveIndex()
	{
		// The row index is zero-based: 3 normally, 4 after a hit.
		int row							= UnderAttacked ? 5 - 1 : 4 - 1;
		List<Vector2Int> moveIndexList	= EnemyManager.Instance.GetCanMoveIndexList(this, row, row, true);
		if (moveIndexList.Count > 0)
		{
			Vector2Int tempV2	= moveIndexList[Random.Range(0, moveIndexList.Count)];
			moveIndexList.Remove(tempV2);
			// Candidates are drawn at random without repeats until one has an x greater than
			// bodySize[1]. If the list runs out first, index changes only when the last draw has
			// an x of at least bodySize[1]; otherwise it stays as it was.
			while (tempV2.x - bodySize[1] <= 0 && moveIndexList.Count > 0)
			{
				tempV2 = moveIndexList[Random.Range(0, moveIndexList.Count)];
				moveIndexList.Remove(tempV2);
			}
			if (tempV2.x - bodySize[1] >= 0)
			{
				index = tempV2;
			}
		}
	}

	public override void releaseSkills()
    {
        StartCoroutine(SummonEffect());
    }

    protected override IEnumerator SummonEffect()
    {
        stopAllAni();
        playAni(null, 0, "zhaohuan", "daiji");
        playParticalAni("summon");
        yinbo?.SetActive(true);
        EnemyManager.Instance.OnVieplumeSummon(() =>
        {
            setWaitRound();
            onActionEndCall();
            yinbo?.SetActive(false);
        });
        yield return new WaitForSeconds(2F);
        yinbo?.SetActive(false);
    }
}
