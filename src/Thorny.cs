/*
 * Projectile whose sounds depend on level: the release plays 114 only above level 1, and a hit
 * plays 112 at level 1 and 115 otherwise.
 */
using UnityEngine;

public class Thorny : Projectile {
    protected override void releaseSkillSound() {
        if (level > 1) {
            SoundManager.Instance.PlaySound(114);
        }
    }

    public override void hitCreature(Creature creature) {
        SoundManager.Instance.PlaySound(level == 1 ? 112 : 115);
    }
}
