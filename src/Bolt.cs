/// <summary>
/// Fire variant that is silent on release and picks its hit sound by whether level is 1.
/// </summary>
public class Bolt : Fire {
    protected override void releaseSkillSound() {
    }

    public override void hitCreature(Creature creature) {
        SoundManager.Instance.PlaySound(level == 1 ? 112 : 113, false);
    }
}
