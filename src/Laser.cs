/// <summary>
/// Fire variant, silent on release, that plays a hit sound only at level 1.
/// </summary>
public class Laser : Fire {
    protected override void releaseSkillSound() {
    }

    public override void hitCreature(Creature creature) {
        if (level == 1) {
            SoundManager.Instance.PlaySound(112, false);
        }
    }
}
