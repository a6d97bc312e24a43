/*
 * Runs a grid enemy that counts down wait rounds and then either casts its configured skills or
 * moves along x. setType loads the config into stats, a skill list and a multi-cell footprint,
 * then calls setWaitRound, which picks the skills for the next cast and sets the countdown. Each
 * afterARound lowers the countdown, and at zero releaseSkills adds a skill component or moves the
 * enemy. OnSkillEnd chains any queued skills until AllSkillEnd reports the turn over and sets a
 * new countdown. Damage passes through underAttack to the shield, the life text and slider, and
 * OnDie; clear resets everything so a pooled instance can be reused.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Enemy : Creature
{
    //血量滑条
    protected Slider slider;
    public EnemyType enemyType;
    protected IEnumerator lifeUpdateCoroutine;
    public bool invincible = false;// 无敌不死状态----为带有眩晕效果或嘲讽技能的某种状态
    /// <summary>
    /// Index 0 is the number of cells along y and index 1 the number along x, as setIndex and the
    /// movement clamps read them.
    /// </summary>
    protected List<int> bodySize;//尺寸X为1代表只有一格，为3则是格子加两个
    /// <summary>
    /// Footprint cells other than the anchor index; it is rebuilt whenever the index or the size
    /// changes.
    /// </summary>
    protected List<Vector2Int> extraIndexArr;//额外占用的格子
    protected int waitRound;//回合计数
    /// <summary>
    /// The countdown that afterARound decrements; waitRound keeps the value it started from.
    /// </summary>
    protected int tempWaitRound;// 当前执行回合
    protected Text txtWaitRound;//等待回合
    protected Text txtLife;//当前血量
    public BaseBoss isSummonBy;//是否被BOSS召唤
    [HideInInspector]
    public bool onSummoned;//是否刚被仙子召唤出来，下回合停一次
    public bool isBoss;//个人认为这个状态用作敌人获得攻击转向处理
    [HideInInspector]
    public bool isShield;//个人认为这个状态用作敌人获得攻击转向处理
    protected BaseShield shield;//格挡
    protected RectTransform uiTrans;//UI签名UI根组件
    protected SkillDataStruct curSkillData;//当前战斗释放技能数据
    /// <summary>
    /// Component added to this GameObject for the skill being cast; afterReleaseSkill destroys it
    /// and sets it to null.
    /// </summary>
    protected BaseSkill curSkillCom;//当前技能组件
    protected List<SkillDataStruct> SkillDataArr;//技能表
    /// <summary>
    /// Queue of skills for the current cast, consumed from the front by OnSkillEnd.
    /// </summary>
    protected List<SkillDataStruct> ExeCuteSkillDataArr;//当前将要执行的技能列表
    protected ParticleSystem NormalAttackPart;//远程特效接引物体
    protected SkillDataStruct OnDeathSkillData;//触发亡语技能数据
    protected SkillDataStruct UnderAttackSkillData;//触发受击技能数据
    protected IEnumerator absorCoroutine;
    protected IEnumerator hitCourtine;
    protected Vector2 DefaultPos;

    public EnemyDataStruct enemyData { get; protected set; }//当前敌人数据
    public List<int> BodySize { get { return bodySize; } }

    protected override void Init()
    {
        base.Init();
        ExeCuteSkillDataArr = new List<SkillDataStruct>();
        extraIndexArr = new List<Vector2Int>();
        // Transform.Find returns null for a missing child, so each of these ui paths must exist on
        // the prefab or GetComponent throws.
        uiTrans = transform.Find("ui").GetComponent<RectTransform>();
        slider = transform.Find("ui/Process").GetComponent<Slider>();
        txtWaitRound = transform.Find("ui/b_round/txt_round").GetComponent<Text>();
        txtWaitRound.text = "0";
        txtWaitRound.gameObject.SetActive(false);
        txtLife = transform.Find("ui/txt_life").GetComponent<Text>();
        txtLife.text = "0";
        SkillDataArr = new List<SkillDataStruct>();
        // Unlike the ui children, the normal_attack child is optional, hence the null-conditional
        // calls.
        NormalAttackPart = transform.Find("normal_attack")?.GetComponent<ParticleSystem>();
        NormalAttackPart?.gameObject.SetActive(false);
        if (face!=null)
        {
           // Stored so that PlayHitFlush can shake the face and put it back at exactly this
           // position.
           DefaultPos = face.rectTransform.anchoredPosition;
        }
    }
    public virtual void PlayAbsorbedAni()
    {
        // Restarting cancels any absorb still pending, so only one delayed hit lands.
        if (absorCoroutine != null) StopCoroutine(absorCoroutine);
        absorCoroutine = OnAbsorbed();
        StartCoroutine(absorCoroutine);
    }
    protected IEnumerator OnAbsorbed()
    {
        yield return new WaitForSeconds(0.5f);
        // Deals damage equal to the whole remaining life with no attacker, which kills the enemy
        // unless a shield or invincible intercepts it.
        underAttack(null, life);
    }
    public override void clear()
    {
        base.clear();
        ExeCuteSkillDataArr.Clear();
        extraIndexArr.Clear();
       
        enemyData = null;
        slider.value = 0;
        txtWaitRound.text = "0";
        txtLife.text = "0";
        uiTrans.gameObject.SetActive(false);
        // The summoning boss is told about the loss before the reference is dropped, so a pooled
        // enemy never keeps a link to its old summoner.
        onSummoned = false; if (isSummonBy != null)
        {
            isSummonBy.onSummonSoldierDie(this);
            isSummonBy = null;
        }
        removeSheild();
        SkillDataArr.Clear();
        OnDeathSkillData = null;
        NormalAttackPart?.gameObject.SetActive(false);
        if (hitCourtine != null) StopCoroutine(hitCourtine);
        //恢复原始马赛克
        if (face!=null)
        {
            // The material loads through a callback, so the default look may come back after clear
            // returns; Shader.Find looks the shader up again by name before it is assigned.
            BundleManager.Instance.GetMaterialInBundle("war/warmap", "spinedefault", (Material m) =>
            {
                if (m != null)
                {
                    m.shader = Shader.Find(m.shader.name);
                    face.material = m;
                }
            });
        }
  
    }
    protected override void OnEnable()
    {
        base.OnEnable();
        slider.value = 1;
        uiTrans.gameObject.SetActive(true);
    }

    protected void BaseOnEnable()
    {
        base.OnEnable();
    }


              
    protected override void OnDisable()
    {
        base.OnDisable();
        setIndex(-1, -1);
        enemyType = EnemyType.EMPTY;
        if (face != null)
            face.transform.rotation = new Quaternion(0, 0, 0, 0);
        state = CreatureState.IDLE;
        waitRound = tempWaitRound = 0;
    }
    /// <summary>
    /// 自身设置坐标
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    public override void setIndex(int x, int y)
    {
        // A (-1,-1) request, as OnDisable sends, returns before the base index or the footprint
        // changes.
        if (x == -1 && y == -1) return;
        base.setIndex(x, y); 
        //扩展占位计算  右下角为敌人实际坐标  只考虑右下和左下扩展判断 如果要加坐标就判断其他象限扩展敌人尺寸索引
        if (bodySize != null && bodySize.Count == 2)
        {
            extraIndexArr.Clear();
            for (int a = 0; a < bodySize[1]; a++)
            {
                for (int b = 0; b < bodySize[0]; b++)
                {
                    // The footprint grows toward lower x and higher y from the anchor. For
                    // example, size [2,2] at (3,1) adds (3,2), (2,1) and (2,2).
                    if (0 != a || 0 != b) extraIndexArr.Add(new Vector2Int(index.x - a, b + index.y));
                }
            }
        }
    }

    public bool IsSelfIndex(int x, int y)
    {
        // True for the anchor cell or for any extra cell in the footprint.
        if (index.x == x && index.y == y) return true;
        foreach (var i in extraIndexArr)
        {
            if (i.x == x && i.y == y) return true;
        }
        return false;
    }
    public virtual void setType(EnemyType type)
    {
        // Each call to setType gives this enemy a new attack key in 32-digit hex form.
        attackKey = System.Guid.NewGuid().ToString("N");//随机生成guid
        enemyType = type;
        enemyData = EnemyConfig.Instance.GetItem((int)type);
        // With no config row, the method stops here, so the stats, skills, footprint and countdown
        // keep their earlier values.
        if (enemyData == null)
        {
            Debug.Log("敌人数据无法找到----类型：" + type);
            return;
        }
        FreezeResistance = enemyData.freeze_resistance;
        bodySize = enemyData.size;
        // Attack and life are looked up by level in the upgrade table, and the current values
        // start equal to the base and maximum.
        baseAttack = attack = UpgradeConfig.Instance.GetLevelValue(enemyData.attack_id, level);
        maxLife = life = UpgradeConfig.Instance.GetLevelValue(enemyData.life_id, level);
        txtLife.text = MYFunc.Instance.GetLifeText(life);
        foreach (var i in enemyData.skill_arr)
        {
            SkillDataStruct ss = SkillConfig.Instance.GetItem(i);
            if (ss != null) SkillDataArr.Add(ss);
        }
        //获取死亡技能
        OnDeathSkillData = null;
        if (enemyData.death_skill > 0)
            OnDeathSkillData = SkillConfig.Instance.GetItem(enemyData.death_skill);
        //获取伤身技能
        UnderAttackSkillData = null;
        if (enemyData.underattack_skill > 0)
            UnderAttackSkillData = SkillConfig.Instance.GetItem(enemyData.underattack_skill);

        // Built the same way as in setIndex, but from the current index, because the size may have
        // changed.
        extraIndexArr.Clear();
        if (bodySize != null && bodySize.Count == 2)
        {
           
            for (int a = 0; a < bodySize[1]; a++)
            {
                for (int b = 0; b < bodySize[0]; b++)
                {
                    if (0 != a || 0 != b) extraIndexArr.Add(new Vector2Int(index.x - a, b + index.y));
                }
            }
        }

        setWaitRound();
    }
    //边界检测
    protected bool CanMoveTo(Vector2Int newIndex)
    {
        // Every cell of the footprint placed at newIndex must be legal. Without two size values
        // the move is refused.
        if (bodySize != null && bodySize.Count == 2)
        {
            Vector2Int v2 = Vector2Int.zero;
            for (int a = 0; a < bodySize[1]; a++)
            {
                for (int b = 0; b < bodySize[0]; b++)
                {
                    v2.Set(newIndex.x - a, b + newIndex.y);
                    if (!(EnemyMaker.Instance.isLegalIndex(v2.x, v2.y)))
                        return false;
                }
            }
            return true;
        }
        return false;
       

    }
    /// <summary>
    /// 战斗中受到攻击
    /// </summary>
    /// <param name="creature">攻击者</param>
    /// <param name="damage">攻击特效</param>
    public override void underAttack(Creature creature, float damage)
    {
        // A dead enemy ignores further hits, which stops OnDie from running twice.
        if (life <= 0) return;
        underAttackAni(creature, damage);
        // A shield with life left takes the whole hit. The hit event, the life change and the
        // death check are all skipped.
        if (shield != null && shield.life > 0) { shield.underAttack(creature, damage); return; }
        EventManager.Instance.CallAction(EventEnum.OnEnemyHit);
        // While invincible, the hit event still fires but life does not change.
        if (invincible) return;
        //免疫伤害处理
        life -= damage;
        int curlife = 0;
        // Keeps a surviving enemy from showing 0. For example, life 0.4 shows 1 and life 7.9 shows
        // 7.
        if (life > 0 && life < 1) curlife = 1;
        else curlife = (int)life;
        txtLife.text = MYFunc.Instance.GetLifeText(curlife);
        AfterUnderAttack();
        AfterHitEffect(delegate { });//受击效果
        if (life <= 0)
        {
            // The kill is counted before OnDie runs, so subclasses that replace the death handling
            // still add to the count.
            WarManager.Instance.DingEnemyCount++;//红色或紫色被消灭敌人数量+1
            OnDie(creature);
        }
    }
    /// <summary>
    /// 受击处理
    /// </summary>
    protected virtual void AfterUnderAttack()
    {
        playLifeUpdateAni();//受伤伤害动效
    }
    /// <summary>
    /// 死亡处理
    /// </summary>
    protected virtual void OnDie(Creature creature, bool useBaseDieEffect = true)
    {
        // Stops the hit shake, the slider tween and any pending absorb, so none of them touches
        // the enemy after death.
        StopAllCoroutines();
        hideFace();
        if (useBaseDieEffect)
        {
            WarManager.Instance.GetEffect<Die>((Die die) =>
           {
               if (die == null) return;
               Vector3 pos = transform.position;
               pos.y += 0.3f;
               die.transform.position = pos;
           });
        }
        PlayDeadSound();
        // The order is: the kill reward, then removal from the enemy manager by index, then
        // progress on the kill task.
        WarManager.Instance.onKillEnemy(index, transform.position);//杀死敌人奖励1002  采集系统  自动采集csv
        EnemyManager.Instance.removeEnemyByIndex(this);
        PlayerManager.Instance.TaskTargetAdd(TaskEnum.KILLENEMY, 1);
    }

    /// <summary>
    /// 受伤动效
    /// </summary>
    /// <param name="attacker">掉伤害的创造物</param>
    /// <param name="damageValue"></param>
    protected virtual void underAttackAni(Creature attacker, float damageValue)
    {
        // Zero or healing values skip both the damage number and the hit animation.
        if (damageValue <= 0) return;
        DamageManager.Instance.PlayDamageAni(attacker, this, damageValue);
        playAni(null, 0, "shouji", "daiji");
    }

    protected void baseAfterARound()
    {
        base.afterARound();
    }
    public void DoReduceWaitRound(float reduceRound)
    {
        // Lowers the countdown by exactly one and stops at 0. The display shows at least 1.
        --tempWaitRound;
        if (tempWaitRound < 0) tempWaitRound = 0;
        int r = tempWaitRound > 0 ? tempWaitRound : 1;
        txtWaitRound.text = string.Format("{0}", r);
    }
    [ContextMenu("回合渡过")]
    public override void afterARound()
    {
        // A freshly summoned enemy spends its first round doing nothing except reporting that its
        // turn has ended.
        if (onSummoned)
        {
            onSummoned = false;
            onActionEndCall();                     
            return;
        }
        // The base step runs before the life check, so even a dead enemy completes it.
        baseAfterARound();//移动回目标位置
        if (life <= 0) return;
        clearUnderAttackKey();
        // An enemy that cannot move ends its turn without spending its countdown.
        if (!canMove)
        {
            onActionEndCall();//发送回合结束消息
            return;
        }
        // Example: a countdown of 1 becomes 0 here and triggers a cast. A countdown of 3 becomes 2
        // and the enemy waits.
        tempWaitRound--;
        if (tempWaitRound <= 0)//释放技能判断
        {
            releaseSkills();
        }
        else
            onWaitAct();//等待行动
        int round = tempWaitRound > 0 ? tempWaitRound : 1;
        txtWaitRound.text = string.Format("{0}", round);
    }
    /// <summary> 
    /// 等待行动
    /// </summary>
    protected virtual void onWaitAct()
    {
        state = CreatureState.WAITING_ACT;
        onActionEndCall();//发送回合结束消息
    }
    //判断自身攻击范围
    protected bool inAttackRange()
    {
        // With a chosen skill its ranges decide. Otherwise the config range plus the x depth must
        // reach past column 0. For example, x=1 with range 1 and depth 1 gives 1-2=-1, so the
        // enemy is in range.
        if (curSkillData != null) return InSkillRange(curSkillData);
        if (enemyData != null) return (index.x - (enemyData.attack_range + bodySize[1]) < 0);
        else return (index.x - (1) < 0);
    }
    public bool InSkillRange(SkillDataStruct skill)
    {
        if (skill == null || skill.attack_range == null) return false;
        bool flag = false;
        foreach (var attackIndex in skill.attack_range)
        {
            // Example: with x=2 and depth 1, a range entry with y=2 gives 2-2=0, which is not in
            // range; y=3 gives -1, which is in range.
            flag = (index.x - (attackIndex.y - 1 + bodySize[1]) < 0);
            if (flag) return true;
        }
        return flag;
    }

    /// <summary>
    /// 敌人收到治疗效果
    /// </summary>
    /// <param name="replyLife"></param>
    public virtual void OnGetCure(float replyLife)
    {
        DoReplyLife(replyLife);
        playLifeUpdateAni();
    }

    /// <summary>
    /// 血量进度条改变--动态效果
    /// </summary>
    protected void playLifeUpdateAni()
    {
        if (lifeUpdateCoroutine != null)
            StopCoroutine(lifeUpdateCoroutine);
        // The slider target is the ratio of life to maximum life; onLifeUpdate clamps negative
        // values to 0.
        lifeUpdateCoroutine = onLifeUpdate(life / maxLife, 0.4f);
        StartCoroutine(lifeUpdateCoroutine);
    }



    protected IEnumerator onLifeUpdate(float targetValue, float time)
    {
        float t = 0;
        if (targetValue < 0) targetValue = 0;
        while (t < time)
        {
            t += Time.deltaTime;
            // Each frame lerps from the slider's current value with a growing factor, so the bar
            // eases toward the target. The assignment after the loop makes the end value exact.
            slider.value = Mathf.Lerp(slider.value, targetValue, t / time);
            yield return 0;
        }
        slider.value = targetValue;

    }

    public virtual void onEnterCombatReadiness()
    {

    }

    protected override void playMoveSound()
    {
        //脚步声效
        SoundManager.Instance.PlaySound(35, false, 1f);
    }
    //被回收
    public override void onRecoverSelf(Action action)
    {
        this.clear();
        if (action != null)
            action();
    }

    public virtual void addSheild(BaseShield sheild)
    {
        // Any old shield is recovered first, and the new one is attached in the callback. The
        // shield copies invincible at the moment it is attached.
        removeSheild(delegate
        {
            this.shield = sheild;
            shield.owner = this;
            shield.invincible = invincible;
            shield.transform.SetParent(transform);
            shield.hideUI();
        });
    }
    public virtual void removeSheild(Action call = null)
    {
        if (shield != null)
        {
            shield.onRecoverSelf(delegate
            {
                // The pool key is "enemy" followed by the shield's enemy type name.
                MYPool.Instance.recover("enemy" + shield.enemyType.ToString(), shield.gameObject);
                this.shield = null;
                if (call != null)
                    call();
            });
        }
        else
        {
            if (call != null)
                call();
        }
    }
    public bool haveSheild()
    {
        return shield != null;
    }
    /// <summary>
    /// 发通知让战斗系统知道我结束战斗了
    /// </summary>
    protected void onActionEndCall()
    {
        // The battle flow learns that this enemy's turn has ended. The enemy's grid index travels
        // with the event.
        EventManager.Instance.CallAction(EventEnum.EnemyCompleteBattleOnce, index);
    }
    protected SkillDataStruct GetSelfSkill(int id)
    {
        // Searches from the back, so with duplicate ids the last entry is returned.
        for (int i = SkillDataArr.Count - 1; i >= 0; --i)
        {
            if (SkillDataArr[i].id == id)
            {
                return SkillDataArr[i];
            }
        }
        return null;
    }
    public override SkillDataStruct GetActiveSkillData()
    {
        return curSkillData;
    }
    protected virtual void onAttackSkill()
    {
        // With no skill component, because none was chosen or the release type has no component,
        // the turn simply ends.
        if (curSkillCom != null)
            curSkillCom.releaseSkills();
        else
            onActionEndCall();
    }
    public override void OnSkillEnd(BaseSkill bs)
    {
        if (bs != null)
        {
            //释放一次技能，切换一个技能
            if (curSkillCom != null && curSkillCom.Equals(bs))
            {
                // Only the current component's end clears curSkillCom. This lets the block below
                // go on to the next skill; an end from any other component chains nothing.
                afterReleaseSkill();
            }

            // This rotation only runs when model_behavior is above 0. A one-shot skill is removed
            // by id; any other skill is taken out by id and added again at the back. For
            // example, [A,B,C] casting A becomes [B,C,A].
            if (curSkillData != null && SkillDataArr.Count > 0 && enemyData.model_behavior > 0)
            {
                if (curSkillData.remove_after_release)
                {
                    for (int i = SkillDataArr.Count - 1; i >= 0; --i)
                    {
                        if (SkillDataArr[i].id == curSkillData.id)
                        {
                            SkillDataArr.RemoveAt(i);
                            break;
                        }
                    }
                }
                else
                {
                    int k = SkillDataArr.FindIndex(s => s.id == curSkillData.id);
                    if (k >= 0)
                    {
                        SkillDataArr.RemoveAt(k);
                        SkillDataArr.Add(curSkillData);
                    }
                }
                for (int i = ExeCuteSkillDataArr.Count - 1; i >= 0; --i)
                {
                    if (ExeCuteSkillDataArr[i].id == curSkillData.id)
                    {
                        ExeCuteSkillDataArr.RemoveAt(i);
                        break;
                    }
                }
            }
        }
        //技能结束的时候
        if (curSkillCom == null)
        {
            // When the death skill finishes, the turn ends and the enemy dies.
            if (curSkillData != null && OnDeathSkillData != null && curSkillData.id == OnDeathSkillData.id) //亡语技能结束直接结束回合
            {
                onActionEndCall();
                // OnDeathSkillData is cleared before OnDie, so subclass overrides that check it
                // take the ordinary death path this time.
                OnDeathSkillData = null; OnDie(null);
                return;
            }

            if (ExeCuteSkillDataArr.Count > 0)
            {
                // The next skill is taken from the front of the queue, which OnSkillEnd has
                // already shortened by the skill just cast.
                curSkillData = ExeCuteSkillDataArr[0];
                releaseSkills();
            }
            else
            {
                StartCoroutine(AllSkillEnd());
            }
        }
    }
    public override IEnumerator AllSkillEnd()
    {
        // The turn ends 0.5 seconds after the last skill, and only then is a new countdown and
        // skill choice made.
        yield return new WaitForSeconds(0.5f);
        onActionEndCall();
        //技能都释放完了，切换目标
        setWaitRound();
    }
    protected void afterReleaseSkill()
    {
        if (curSkillCom != null && gameObject.activeSelf)
        {
            // Destroy removes the component at the end of the frame. The reference is cleared at
            // once so that later checks see no current skill.
            Destroy(curSkillCom);
            curSkillCom = null;
        }
    }
    /// <summary>
    ///  释放技能---实际动画释放调用OnSkillEnd判断执行下一个技能释放
    /// </summary>
    /// 
    public override void releaseSkills()
    {
        // An obstacle ahead ends the turn with no cast or move, and the countdown stays where it
        // is.
        if (haveObstacleBefore(false))
        {
            onActionEndCall();
            return;
        }
        if (inAttackRange())
        {
            afterReleaseSkill();
            state = CreatureState.RELEASE_SKILL;
            if (curSkillData != null)
            {
                // SkillManager maps the skill's release type to a component type. The component is
                // added here and aimed at objects tagged Wall.
                var c = SkillManager.Instance.GetSkillComp(curSkillData.release_type);
                if (c != null)
                {
                    skill = curSkillCom = gameObject.AddComponent(c) as BaseSkill;
                    curSkillCom.owner = this;
                    curSkillCom.targetTag = "Wall";//墙
                    curSkillCom.setSkillData(curSkillData);
                }
            }
            onAttackSkill();
        }
        else
        {
            // When out of range, the enemy moves instead of attacking; onMoveSkill sets the next
            // countdown.
            StartCoroutine(onMoveSkill());
        }
    }
    /// <summary>
    /// 技能释放移动
    /// </summary>
    protected virtual void setMoveIndex()
    {
        if (enemyData == null)
        {
            // With no config, the enemy moves one cell.
            index.x = GetMoveToX(1, index.x);
            return;
        }
        index.x = GetMoveToX(enemyData.move_cell_num, index.x);
    }

    protected int GetMoveToX(int cellNum, int curX)
    {
        // Negative counts move toward higher x, capped at column 5. For example, x=4 with -2 gives
        // 6, which is clamped to 5. Positive counts keep the footprint's depth on the board: x=3,
        // count 2, depth 2 gives -1, so x becomes 1.
        if (cellNum < 0)
        {
            if ((curX - cellNum) >= 6)
            {
                curX = 5;
            }
            else
            {
                curX = curX - cellNum;
            }
        }
        else
        {
            if (curX - cellNum - bodySize[1] < 0)
            {
                curX = bodySize[1] - 1;
            }
            else
            {
                curX = curX - cellNum;
            }
        }
        return curX;
    }

    protected int GetMoveToY(int cellNum, int curY)
    {
        // Example: y=4 with -1 and width 2 gives 4+1+2=7, which is 6 or more, so y becomes 6-2=4.
        // Positive counts stop at 0.
        if (cellNum < 0)
        {
            if ((curY - cellNum + bodySize[0]) >= 6)
            {
                curY = 6 - bodySize[0];
            }
            else
            {
                curY = curY - cellNum;
            }
        }
        else
        {
            if ((curY - cellNum) < 0)
            {
                curY = 0;
            }
            else
            {
                curY = curY - cellNum;
            }
        }
        return curY;
    }

    public virtual void DoMoveSkill(List<Vector2Int> moveoffset, Action call)
    {
        if (moveoffset == null || moveoffset.Count == 0)
        {
            if (call != null) call();
        }
        else if (moveoffset.Count == 1)
        {
            // A single offset is halved with integer division before the manager lists the
            // reachable cells; for example, (3,2) becomes (1,1).
            List<Vector2Int> ilist = EnemyManager.Instance.GetCanMoveIndexList(this, moveoffset[0].x / 2, moveoffset[0].y / 2, true);
            if (ilist.Count > 0)
            {
                // A random reachable cell is chosen. When there is none, the index stays as it was
                // and the enemy glides back to its current cell.
                index = ilist[UnityEngine.Random.Range(0, ilist.Count)];
            }
        }
        else
        {
            List<Vector2Int> ilist = EnemyManager.Instance.GetCanMoveIndexList(this, moveoffset);
            if (ilist.Count > 0)
            {
                index = ilist[UnityEngine.Random.Range(0, ilist.Count)];
            }
        }
        base.setIndex(index);
        moveTo(EnemyManager.Instance.getPosition(this), 0.5f, delegate { if (call != null) call(); });
    }

    protected virtual IEnumerator onMoveSkill()
    {
        setMoveIndex();
        base.setIndex(index);
        moveTo(EnemyManager.Instance.getPosition(this), 0.5f);
        // The wait is longer than the 0.5 second glide, so the move looks finished before the turn
        // is reported.
        yield return new WaitForSeconds(1.1f);
        setWaitRound();
        onActionEndCall();
        state = CreatureState.IDLE;
    }

    /// <summary>
    /// 创建新的回合释放技能
    /// </summary>
    protected virtual void setWaitRound()
    {
        // Every call discards the previous choice and queue, so a skill is picked only while the
        // enemy is in range.
        curSkillData = null;
        ExeCuteSkillDataArr.Clear();
        bool inAttack = inAttackRange(); //是否在攻击范围内判断 墙和士兵
        criticalRate = 0;
        if (inAttack && SkillDataArr.Count > 0)
        {
            // Mode 1 always takes the first skill, which the rotation in OnSkillEnd moves to the
            // back. Mode 2 picks a skill at random. Mode 3 queues every skill and casts them in
            // order. Any other mode picks nothing.
            switch (enemyData.model_behavior)
            {
                case 1:  //正常
                    curSkillData = SkillDataArr[0];
                    ExeCuteSkillDataArr.Add(curSkillData);
                    break;
                case 2: //技能模式
                    int ct = UnityEngine.Random.Range(0, SkillDataArr.Count);  //随机一个技能执行
                    curSkillData = SkillDataArr[ct];
                    ExeCuteSkillDataArr.Add(curSkillData);
                    break;
                case 3://一口气释放
                    foreach (var s in SkillDataArr)
                    {
                        ExeCuteSkillDataArr.Add(s);
                    }
                    curSkillData = SkillDataArr[0];
                    break;
            }
        }

        if (curSkillData != null)
        {
            // A skill with readinesstime 0 uses the level's move speed value as its countdown; any
            // other value is used as it is.
            waitRound = tempWaitRound = curSkillData.readinesstime == 0 ? UpgradeConfig.Instance.GetLevelValue(enemyData.move_speed_id, level) : curSkillData.readinesstime;
            criticalRate = curSkillData.critical_rate;
        }
        else
            waitRound = tempWaitRound = UpgradeConfig.Instance.GetLevelValue(enemyData.move_speed_id, level);
        //回合数调整
        int r = tempWaitRound > 0 ? tempWaitRound : 1;
        txtWaitRound.text = string.Format("{0}", r);
    }

    protected virtual string GetIdleAniName()
    {
        return "daiji";
    }

    public override void inBattleHideSelf()
    {
        hideFace();
        uiTrans?.gameObject.SetActive(false);
    }

    protected virtual void AfterHitEffect(Action endCall)
    {
        // Skipped on an inactive object, where a coroutine cannot start, or while the enemy is
        // frozen.
        if (!gameObject.activeSelf || inForzen) return;
        if (hitCourtine != null)
            StopCoroutine(hitCourtine);
        hitCourtine = PlayHitFlush(endCall);
        StartCoroutine(hitCourtine);
    }

    protected IEnumerator PlayHitFlush(Action endCall)
    {
        if (face == null) yield break;
        float t = 0;
        float total = 0.3f;
        var start = DefaultPos;
        //修改马赛克
        BundleManager.Instance.GetMaterialInBundle("war/warmap", "spine_light", (Material m) =>
        {
            if (m != null)
            {
                m.shader = Shader.Find(m.shader.name);
                face.material = m;
            }
        });
        while (t < total)
        {
            t += Time.deltaTime;
            // The phase t/total*2π covers one full sine cycle in 0.3 seconds: the face rises up to
            // 15 units, drops up to 15 below, then returns to its stored position.
            float offset = Mathf.Sin(t / total * 360 * Mathf.PI / 180);
            face.rectTransform.anchoredPosition = new Vector2(start.x, start.y + offset * 15);
            yield return 0;
        }
        face.rectTransform.anchoredPosition = start;
        //恢复原始马赛克
        BundleManager.Instance.GetMaterialInBundle("war/warmap", "spinedefault", (Material m) =>
        {
            if (m != null)
            {
                m.shader = Shader.Find(m.shader.name);
                face.material = m;
            }
        });
        if (endCall != null) endCall();
    }

    public override float setDamageToTarget(Creature target)
    {
        // Example: attack 10, multiplier 1.2, critical 1.5, target life 100 at 0.1, max life
        // damage 0 and reduction 0.2 give (18+10)*0.8 = 22.4. Targets tagged Wall take their
        // reduction from TermManager instead.
        float reduceDamageRate = target.injuryReductionRate;
        if (target.tag == "Wall")
            reduceDamageRate = TermManager.Instance.GetInjuryReduction(this);
        if (skill != null)
        {
            float r2 = 1;
            if (UnityEngine.Random.Range(0f, 1f) <= criticalRate)
            { r2 = 1.5f; }
            return (this.attack * skill.skillData.damage_multiplier * r2 + target.life * skill.skillData.cur_life_damage + target.maxLife * skill.skillData.max_life_damage) * (1 - reduceDamageRate);
        }
        else
            return attack * (1 - reduceDamageRate);
    }

    protected virtual void ReleaseDeathSkill(string target)
    {
        // Coroutines are stopped and the enemy hidden first, so nothing else animates while the
        // death skill plays.
        StopAllCoroutines();
        inBattleHideSelf();
        if (curSkillCom != null && gameObject.activeSelf)
        {
            // DestroyImmediate removes the old component at once, before the death skill component
            // is added in the same frame.
            DestroyImmediate(curSkillCom);
            curSkillCom = null;
        }
        curSkillData = OnDeathSkillData;
        var c = SkillManager.Instance.GetSkillComp(curSkillData.release_type);
        if (c != null)
        {
            skill = curSkillCom = gameObject.AddComponent(c) as BaseSkill;
            curSkillCom.owner = this;
            curSkillCom.targetTag = target;
            curSkillCom.setSkillData(curSkillData);
            // All three skill phases run right away, with no countdown or wind-up delay.
            curSkillCom.onSkillShakeBefore();
            curSkillCom.onSkillShake();
            curSkillCom.releaseSkills();
        }
    }
}
