/// <summary>
/// Constant keys that name object pools for enemies, soldiers, bullets, hit and death effects,
/// items, buffs and UI list entries. Keys are plain strings, so any lookup must match the exact
/// spelling and case: item is "Item", while most keys are lowercase.
/// </summary>
public static class PoolSign
{
    //怪物
    public const string enemy = "enemy";
    //士兵
    public const string soldier = "soldier";
    //子弹
    public const string bullet = "bullet";

    /// <summary>
    /// Bolt bullets use a key separate from ordinary bullets, so the two never share a pooled
    /// entry.
    /// </summary>
    public const string boltbullet = "bolt_bullet";

    //怪物死亡
    public const string die = "die2";

    //士兵击中怪物的特效
    public const string jizhong = "jizhong";

    //怪物击中士兵的特效
    public const string shanghai = "shanghai";

    //射击时枪口的特效
    public const string shooteffect = "shoot_effect";

    //子弹命中的特效
    public const string boomeffect = "boom_effect";

    //道具
    public const string item = "Item";

    //buff池
    public const string fireBuff = "FireBuff";
    /// <summary>
    /// These buff keys use PascalCase values that match their names, unlike the lowercase
    /// snake_case effect keys.
    /// </summary>
    public const string spiderWeb = "SpiderWeb";
    public const string iceBuff = "IceBuff";
    public const string boltBuff = "BoltBuff";

    //冰面破碎
    public const string iceBrokenEffect = "bing_buff_die";
    //结算界面战略条目
    public const string gameOverUIListItem= "gameOverUI_list_item";
    //暂停界面战略条目
    public const string pauseUIListItem = "pauseUI_list_item";
    //战略超级火
    public const string warRogueFire = "war_rogue_fire";
    //使用技能效果
    public const string useSkillItem = "use_skill_item"; 
    //风特效
    public const string windEffect = "wind_effect"; 

    //墙体破碎溅射
    public const string wallSputteringEffect = "posui";
    //士兵攻击加成的粒子效果
    public const string attackUpParticle = "gongji_buff";
    //士兵攻击加成的图标
    public const string attackUpIcon = "attack_up_icon";

    //木箱破碎
    public const string woodenBrokenEffect = "smoke";

    //光特效
    public const string glowEffect = "glow";

    //套球球的表现效果
    public const string comboBall = "qiu";

    //闪电链的线条
    public const string boltLineEffect = "bolt_line_effect";
}
