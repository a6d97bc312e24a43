/*
 * Ice marker with two face children, chosen by how many rounds of effect type 8 remain on the
 * target. setBuffTo attaches it, marks the creature frozen and registers the ice state. Each round
 * re-picks the face. On end, the creature is unfrozen with "daiji", and recover spawns an
 * IceBrokenEffect before the base cleanup.
 */
using UnityEngine;

public class IceBuff : BaseBuff
{
    //三阶段为冰雕
    private GameObject face1;
    private GameObject face2;
    void Awake()
    {
        face1 = transform.Find("face1").gameObject;
        face2 = transform.Find("face2").gameObject;
        // Both faces start hidden, so none shows until SetIceStep picks one.
        face1.SetActive(false);
        face2.SetActive(false);
    }

    public override void setBuffTo(Creature creature)
    {
        base.setBuffTo(creature);
        if (creature == null || creature.life <= 0)
        {
            recover();
            return;
        }
        round_num = 0;
        target = creature;
        transform.SetParent(target.transform);
        if (creature.tag == "Enemy")
        {
            int a = (creature as Enemy).BodySize[1];
            transform.localScale = new Vector3(100 * a, 100 * a, 100 * a);
            transform.localPosition = new Vector3(0, 50 * a, 0);
        }
        else
        {
            transform.localScale = new Vector3(100, 100, 100);
            transform.localPosition = new Vector3(0, 50, 0);
        }
        // Effect type 8 is the key that SkillBuff maps to SetForzen, which is what adds this buff.
        SetIceStep(target.GetBuffLeftRound(8));
        target.setInForzen(true, "");
        target.setIceBuff(this, true);
    }


    public override void onEffectEnd()
    {
        base.onEffectEnd();
        if (target != null)
        {
            target.setIceBuff(this, false);
            target.setInForzen(false, "daiji");
            recover();
        }
    }


    public override void recover()
    {
        face1.SetActive(false);
        face2.SetActive(false);
        //冰碎特效
        WarManager.Instance.GetEffect<IceBrokenEffect>((IceBrokenEffect iceBrokenEffect) =>
        {
            // base.recover, which clears target, runs inside the callback only after the broken
            // effect has been given target, so target is still set when it is passed on.
            if (iceBrokenEffect != null)
            {
                iceBrokenEffect.setBuffTo(target);
            }
            base.recover();
        });
        
    }

    public override void afterARound()
    {
        base.afterARound();
        SetIceStep(target.GetBuffLeftRound(8));
    }

    private void SetIceStep(int step)
    {
        // With 2 rounds left, face1 shows. At 0 or below, face2 shows instead, so exactly one face
        // is active.
        face1.SetActive(step > 0);
        face2.SetActive(step <= 0);
    }
}
