/*
 * Pit enemy that never moves: it sizes its collider and graphic from bodySize, swallows entering
 * enemies that fit inside it, and counts its life down once per round until a hide animation ends
 * in its removal.
 */
using System;
using System.Collections.Generic;
using OpenResty.Data;
using UnityEngine;

public class Pit : Enemy {
    protected Transform pt;
    protected AniCall aCall;

    protected override void Init() {
        base.Init();
        aCall = transform.Find("t").GetComponent<AniCall>();
        pt = transform.Find("t/pit");
    }

    public void SetPitSize(List<int> size) {
        bodySize = size;
        // Width comes from size[1] and height from size[0]: size {2, 3} gives a collider of 240 by
        // 60 and a scale of 3 by 2.
        colliders[0].size = new Vector3(size[1] * 80, size[0] * 30, 0);
        pt.localScale = new Vector3(size[1], size[0], 1);
    }

    public override void setType(EnemyType type) {
        base.setType(type);
        life = maxLife = enemyData.life_id;
        aCall.DelAllEvent();
        aCall.Play("sandpitshow");
    }

    private void OnTriggerEnter(Collider other) {
        if (other.tag != "Enemy") {
            return;
        }

        Enemy enemy = other.gameObject.GetComponent<Enemy>();
        if (enemy == null) {
            return;
        }

        if (!enemy.enemyData.can_hit_by_pit) {
            return;
        }

        // An enemy falls in only if none of its BodySize entries exceeds the pit's matching entry;
        // its whole life is then dealt as damage.
        for (int i = bodySize.Count - 1; i >= 0; i--) {
            if (bodySize[i] < enemy.BodySize[i]) {
                return;
            }
        }

        DamageManager.Instance.PlayDamageAni(null, enemy, enemy.life);
        EnemyManager.Instance.removeEnemyByIndex(enemy);
    }

    public override void afterARound() {
        onActionEndCall();
        // Life works as a round counter here, started from enemyData.life_id in setType.
        if ((life = life - 1) <= 0) {
            WarManager.Instance.DingEnemyCount++;

            aCall.DelAllEvent();
            aCall.AddEvent("sandpithide", aCall.GetAniTime("sandpithide"), () => {
                OnDie(null);
            });
            aCall.Play("sandpithide");
        }
    }

    protected override void setMoveIndex() {
    }

    protected override void setWaitRound() {
    }

    public override void moveTo(Vector3 endPos, float time, Action callBack = null, float delay = 0) {
    }

    protected override void OnDie(Creature creature, bool useBaseDieEffect = true) {
        // Undoes the increment made in afterARound, so DingEnemyCount stays raised only while the
        // hide animation plays.
        WarManager.Instance.DingEnemyCount--;
        EnemyManager.Instance.removeItemByIndex(index.x, index.y);
    }
}
