/*
 * Wall that takes hits: each positive hit plays a damage animation and a sound and shakes the
 * device. Life drops unless invincibility holds, and then either the life display is refreshed or
 * the game-over sequence starts once life reaches zero. invincibleRound counts down in
 * afterARound, and healing refreshes the display and shows a reply effect.
 */
using UnityEngine;

public class Wall : Creature {

    /// <summary>
    /// Rounds during which the wall takes no damage. This is decremented once per round.
    /// </summary>
    public int invincibleRound = 0;

    public override void clear() {
        base.clear();
        // Clearing also drops any remaining invincible rounds.
        invincibleRound = 0;
    }

    public override float GetAttack() {
        return TermManager.Instance.GetCurAttack();
    }

    public void OnEnter() {
        enableCollider(true);
    }

    public override void afterARound() {
        base.afterARound();
        if (invincibleRound > 0) {
            // Worked example: a value of 2 protects the wall for two more afterARound calls and
            // then stops at 0.
            invincibleRound--;
        }

    }

    public override void underAttack(Creature creature, float hitDamage) {
        // Zero or negative damage is ignored completely, with no animation, sound or shake.
        if (hitDamage <= 0.0f)
            return;
        Vector3 pos = transform.position;
        // The damage animation uses the attacker's x on the wall and its index.y; without an
        // attacker, 3 is passed and the wall's own position is used.
        if (creature != null) {
            pos.x = creature.transform.position.x;
            WallDamageManager.Instance.playDamageAni(creature.index.y, pos, hitDamage);
        } else {
            WallDamageManager.Instance.playDamageAni(3, pos, hitDamage);
        }

        WarManager wManager = WarManager.Instance;
        wManager.mapComponent.onWallHited(pos);
        SoundManager.Instance.PlaySound(32);
        // Life drops unless global invincibility is on or invincible rounds remain.
        if (!wManager.invincible && invincibleRound <= 0) {
            // totalHurtNum grows only with damage that actually lowers life.
            wManager.totalHurtNum += hitDamage;
            life -= hitDamage;
            RogueManager.Instance.onWallUnderAttackReleaseRogueSkill();
            TermManager.Instance.TermTrigger(2);
        }

        // The shake happens even when invincibility blocked the damage.
        wManager.shakePhone();
        if (life <= 0.0f) {	//城墙血量为0时，城墙掉下去，游戏结束
            // The GAMEOVER check keeps a second lethal hit from running the end sequence twice.
            if (wManager.GameState == GameState.GAMEOVER)
                return;
            wManager.endType = "Fail";
            wManager.GameState = GameState.GAMEOVER;
            EventManager.Instance.CallAction(EventEnum.UpdateWallLife, true);
            // onGameOver is passed to onWallBorken as a callback instead of being called directly.
            wManager.mapComponent.onWallBorken(() => { wManager.onGameOver(true); });
        } else {
            wManager.onUpdateWallLife(true);
        }
    }

    //主动回复生命
    public override void DoReplyLife(float value) {
        base.DoReplyLife(value);
        WarManager.Instance.onUpdateWallLife(true);
        // The reply effect is placed at the wall and given the healed amount; a null effect is
        // skipped.
        WarManager.Instance.GetEffect<WallReplyEffect>((WallReplyEffect obj) => {
            if(obj == null) {
                return;
            }
            obj.transform.position = transform.position;
            obj.setInfo(value);
        });
    }
}
