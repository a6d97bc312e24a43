/// <summary>
/// Fire variant whose release sound plays only above level 1 and whose hit sound depends on whether
/// level is 1.
/// </summary>
public class Frozen : Fire {
    protected override void releaseSkillSound() {
        if (level > 1) {
            SoundManager.Instance.PlaySound(107, false);
        }
    }

    public override void hitCreature(Creature creature) {
        SoundManager.Instance.PlaySound(level == 1 ? 112 : 108, false);
    }
}
