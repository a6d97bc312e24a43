/*
 * Melee enemy that burrows instead of walking: haveObstacleBefore gathers candidate cells,
 * setMoveIndex leaves a pit behind and jumps to a random candidate, and moveTo hides it and its
 * life display, moves it, then plays its reappearing animation.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Sandcrab : MeleeEnemy {
    List<Vector2Int> canMoveIndex;

    public override void clear() {
        base.clear();
        canMoveIndex?.Clear();
    }

    public override void moveTo(Vector3 endPos, float time, Action callBack = null, float delay = 0) {
        txtLife.gameObject.SetActive(false);
        slider.gameObject.SetActive(false);
        playFaceAnimation(0, "xiaoshi");
        // The move starts after the vanish animation; when that lasts at least the move time, the
        // move is stretched, so time 0.25 with delay 0.5 becomes 0.5.
        delay = findAnimationsTime("xiaoshi");
        if (delay >= time)
            time += delay / 2;
        BaseMoveTo(endPos, time, () => {
            callBack?.Invoke();
            enableCollider(true);
            var time2 = findAnimationsTime("daiji");
            playAni(() => {
                txtLife.gameObject.SetActive(true);
                slider.gameObject.SetActive(true);
            }, time2, "chuxian", "daiji");
        }, delay);
    }

    protected override void PlayAttackFaceAni() {
        playAni(null, 0, "yao", GetIdleAniName());
    }

    protected override void setMoveIndex() {
        enableCollider(false);
        var curPos = transform.position;
        if (curPos.y < 5) {
            EnemyManager.Instance.MakePit(new Vector2Int(index.x, index.y), bodySize, curPos);
        }

        // Uses canMoveIndex from the last haveObstacleBefore call, so that call must come first;
        // with no candidates the index stays as it was.
        if (canMoveIndex != null && canMoveIndex.Count > 0) {
            index = canMoveIndex[UnityEngine.Random.Range(0, canMoveIndex.Count)];
        }
    }

    protected override bool haveObstacleBefore(bool compulsion) {
        if (index.x == 0) {
            return false;
        }

        canMoveIndex = EnemyManager.Instance.GetCanMoveIndexList(this, 2, 5);
        return canMoveIndex == null || canMoveIndex.Count == 0;
    }
}
