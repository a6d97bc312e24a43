/// <summary>
/// Play only registers the effect with WarManager; this class starts no timer and does not call
/// onAniEnd itself.
/// </summary>
public class RushEffect : BaseEffect
{
    public void Play()
    {
        WarManager.Instance.addToEffectList(this);
    }
}
