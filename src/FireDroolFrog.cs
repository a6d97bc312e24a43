/*
 * Gives this frog its own sounds for casting, hitting, moving and dying. Skills of type 7 cast
 * silently.
 */
using UnityEngine;



public class FireDroolFrog : DroolFrog
{

   
    protected override void releaseSkillSound()
    {
        if (curSkillData.type != 7)
            SoundManager.Instance.PlaySound(179, false, 1f);
    }


    public override void hitCreature(Creature creature)
    {
        SoundManager.Instance.PlaySound(180, false, 1f);
    }

    protected override void playMoveSound()
    {
        SoundManager.Instance.PlaySound(181, false, 1f);
    }

    protected override void PlayDeadSound() {

        SoundManager.Instance.PlaySound(182, false, 1f);

    }
}
