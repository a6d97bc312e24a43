/*
 * Holds a battle unit's stats, grid index, buffs and Spine face, and drives its animation and
 * movement through coroutines. Awake gathers the BoxColliders, then calls the overridable Init,
 * which finds the face and records its animation names; most face methods skip their work when no
 * face was found. Timed buffs are SkillBuff components kept in buffList. Status effects such as
 * burning or freezing arrive as BaseBuff objects through the set...Buff methods and sit in
 * debuffList, which SetCanMove checks before letting the unit move again. Subclasses supply
 * attacks, sounds and death, and clear resets the shared state so the object can be reused.
 */
using Spine.Unity;
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using static Spine.AnimationState;

public class Creature : MonoBehaviour{
    public int level;
    /// <summary>
    /// Current hit points; DoReplyLife caps it at maxLife, and the set...Buff handlers ignore calls
    /// once it is below zero.
    /// </summary>
    public float life;
    public float maxLife;
    public float attack;
    public float baseAttack;
    /// <summary>
    /// clear resets this to 0.
    /// </summary>
    public float criticalRate;
    /// <summary>
    /// Fraction of attack removed in setDamageToTarget; 0.2 lets 80 percent through.
    /// </summary>
    public float injuryReductionRate;
    /// <summary>
    /// Spine face found under ui/face in Init; stays null when that child is missing.
    /// </summary>
    protected SkeletonGraphic face; 
    /// <summary>
    /// Grid cell; setIndex also renames the GameObject to match.
    /// </summary>
    public Vector2Int index;
    /// <summary>
    /// Handle of the running single move; moveTo and bezierMoveTo stop it before starting another,
    /// so only one runs at a time.
    /// </summary>
    protected System.Collections.IEnumerator moveCoroutine;
    protected System.Collections.IEnumerator movePathCoroutine;
    /// <summary>
    /// canMoveNext refuses non-forced moves while this is WAITING_ACT or RELEASE_SKILL.
    /// </summary>
    public CreatureState state;
    public BaseSkill skill;
    protected TrackEntryDelegate spineCallBack;
    /// <summary>
    /// Callback fired by onAniCall; it is read when the wait ends, so clearing or replacing it
    /// changes what runs.
    /// </summary>
    protected Action aniCall;
    /// <summary>
    /// SetCanMove only raises this again when no movement-blocking debuff remains.
    /// </summary>
    public bool canMove;

    /// <summary>
    /// Status flags set by the fire, ice and bolt handlers; inForzen also blocks face animations
    /// and movement.
    /// </summary>
    [UnityEngine.HideInInspector]
    public bool inForzen;                                                   //冰冻状态
    [UnityEngine.HideInInspector]
    public bool inBurning;                                                  //燃烧状态                                    
    [UnityEngine.HideInInspector]
    public bool inInductive;                                                //感电状态   

    /// <summary>
    /// Active status effects; SetCanMove scans it for blocking types and InDebuffEffect reports
    /// whether it is non-empty.
    /// </summary>
    protected List<BaseBuff> debuffList;
    /// <summary>
    /// SkillBuff components added to this GameObject by AddBuff; removal destroys the component.
    /// </summary>
    [SerializeField] protected List<SkillBuff> buffList;

    /// <summary>
    /// Filled together in Awake with boxCenter, so each collider and its center share an index.
    /// </summary>
    protected List<BoxCollider> colliders;                                                //敌体Collider  
    protected List<Vector2> boxCenter;                                    //敌体box中心点
    [HideInInspector] public string attackKey;                                //攻击标志、用来区分当前攻击的唯一性
    /// <summary>
    /// Attack keys already taken this round; addUnderAttackKey lets each key through once and
    /// afterARound empties the list.
    /// </summary>
    protected List<string> underAttackKeyList;
    /// <summary>
    /// Names of every animation in the face skeleton; animation calls test against it so unknown
    /// names are skipped.
    /// </summary>
    protected List<string> aniNames;
    /// <summary>
    /// Fraction taken off the apply chance of effect-type 8 buffs in AddBuff; 0 leaves the chance
    /// unchanged.
    /// </summary>
    protected float FreezeResistance = 0f;
    /// <summary>
    /// Copy of the tag as it stood in Awake.
    /// </summary>
    protected string defaultLayer;
    /// <summary>
    /// Handle of the hit-pause coroutine, kept so a new pause or stopAllAni can stop it.
    /// </summary>
    private System.Collections.IEnumerator tonFrameCoroutine;
    private System.Collections.IEnumerator aniCallCoroutine;

    /// <summary>
    /// Builds every list before Init runs, since Init fills aniNames.
    /// </summary>
    void Awake(){
        defaultLayer = tag;
        index = new Vector2Int();
        debuffList = new List<BaseBuff>();
        buffList = new List<SkillBuff>();
        colliders = new List<BoxCollider>();
        boxCenter = new List<Vector2>();
        underAttackKeyList = new List<string>();
        aniNames = new List<string>();
        // Each collider's center is stored beside it so the two lists can be indexed together.
        var arr = GetComponents<BoxCollider>();
        if (arr != null) {
            foreach (var coll in arr) {
                boxCenter.Add(coll.center);
                colliders.Add(coll);
            }
        }
        Init();
    }
    /// <summary>
    /// Without a ui/face child this returns early and face stays null, which the face methods below
    /// test for.
    /// </summary>
    protected virtual void Init() {
        Transform trf = transform.Find("ui/face");
        if (trf == null) {
            return;
        }
        face = trf.GetComponent<SkeletonGraphic>();
        foreach (Spine.Animation anim in face.SkeletonData.Animations.Items) {
            aniNames.Add(anim.Name);
        }
        // Loads a shared material asynchronously; the callback re-resolves its shader by name with
        // Shader.Find before applying it, and a null material leaves the face's current one.
        BundleManager.Instance.GetMaterialInBundle("war/warmap", "spinedefault", (Material m) =>
        {
            if (m != null) {
                m.shader = Shader.Find(m.shader.name);
                face.material = m;
            }
        });
    }
    /// <summary>
    /// Readies a reused unit: thawing restores face speed and, if no blocking debuff remains,
    /// movement; the face idles on daiji and colliders come back.
    /// </summary>
    virtual protected void OnEnable(){
        setInForzen(false);
        if (face != null) {
            face.gameObject.SetActive(true);
            playAni(null, 0f, "daiji");
        }
        inBurning = false;
        enableCollider(true);
    }
    virtual protected void OnDisable(){
        
    }
    /// <summary>
    /// Debuffs get recover() before the list is emptied; SkillBuff components are destroyed, which
    /// Unity carries out at the end of the frame.
    /// </summary>
    public void ClearBuff() {
        for (int i = debuffList.Count - 1; i >= 0; i--) {
            debuffList[i].recover();
        }
        debuffList.Clear();
        for (int j = buffList.Count - 1; j >= 0; j--) {
            Destroy(buffList[j]);
            buffList[j] = null;
        }
        buffList.Clear();
    }
    public virtual void clear()
    {
        // Stopping coroutines first keeps any pending move or animation callback from running
        // after the reset; the face is then hidden with time scale 0 and its tracks emptied.
        StopAllCoroutines();
        enableCollider(false);
        ClearBuff();
        criticalRate = 0f;
        inBurning = false;
        inForzen = false;
        inInductive = false;
        canMove = false;
        if (face != null) {
            face.gameObject.SetActive(false);
            face.timeScale = 0f;
            stopAllAni();
        }
        if(skill != null) {
            skill.clear();
        }
    }
    public void enableCollider(bool enabled)
    {
        if (colliders != null) {
            for (int i = colliders.Count - 1; i >= 0; i--) {
                colliders[i].enabled = enabled;
            }
        }
    }
    public virtual void setIndex(Vector2Int value) {
        setIndex(value.x, value.y);
    }
    /// <summary>
    /// For example (3, 5) sets index to 3,5 and names the GameObject "3,5".
    /// </summary>
    public virtual void setIndex(int x, int y)
    {
        index.Set(x, y);
        gameObject.name = string.Format("{0},{1}", x, y);
    }
    protected virtual void hideFace()
    {
        if (face != null) {
            stopAllAni();
            face.gameObject.SetActive(false);
        }
        // Colliders are disabled even when there is no face.
        enableCollider(false);
    }
    virtual public void inBattleHideSelf()
    {
        // Hides only when the skill data has release type 1; a missing skill or skill data makes
        // the comparison false, so nothing happens.
        if (skill?.skillData?.release_type == 1)
        {
            hideFace();
        }
    }
    virtual public void onRecoverSelf(Action action)
    {
        clear();
        action?.Invoke();
    }
    /// <summary>
    /// Empties the attack keys so each may hit again next round, then ticks every SkillBuff. Life
    /// is checked per buff, so once a tick takes life to 0 or below the rest are skipped; the
    /// backward walk stays valid if a buff drops itself from the list.
    /// </summary>
    public virtual void afterARound()
    {
        underAttackKeyList.Clear();
        for (int i = buffList.Count - 1; i >= 0; i--)
        {
            if (life > 0)
            {
                buffList[i].afterARound();
            }
        }
    }
    /// <summary>
    /// Ticks buffs of one effect type, or all of them with the default -1; does nothing at zero
    /// life or below.
    /// </summary>
    public virtual void BuffCostARound(int effect_type = -1)
    {
        if (life <= 0) return;
        for (int i = buffList.Count - 1; i >= 0; i--)
        {
            if (effect_type == -1 || buffList[i].buffInfo.effect_type == effect_type)
            {
                buffList[i].afterARound();
            }
        }
    }
    /// <summary>
    /// Returns the largest round_num among buffs of the type, or 0 when none match; rounds 2 and 4
    /// give 4.
    /// </summary>
    public int GetBuffLeftRound(int effect_type)
    {
        int round = 0;
        for (int i = buffList.Count - 1; i >= 0; i--)
        {
            if (buffList[i].buffInfo.effect_type == effect_type)
            {
                round = Mathf.Max(round, buffList[i].round_num);
            }
        }
        return round;
    }
    public bool ContainsBuff(int effect_type)
    {
        for (int i = buffList.Count - 1; i >= 0; i--)
        {
            if (buffList[i].buffInfo.effect_type == effect_type)
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Applies a skill buff after a chance roll, an optional precondition on existing buffs and a
    /// stacking check, either refreshing a matching non-stacking buff or adding a new SkillBuff
    /// component.
    /// </summary>
    public virtual void AddBuff(SkillBuffInfo sbInfo, float attack) {
        BuffInfo bInfo = BuffConfig.Instance.GetItem(sbInfo.buff_id);
        if (bInfo == null) return;
        // Rates of 1 or more always pass. For example rate 0.5 on an effect-type 8 buff with
        // FreezeResistance 0.4 becomes 0.3, so a roll above 0.3 rejects it.
        float rate = sbInfo.rate;
        if (bInfo.effect_type == 8)
        {
            rate *= 1f - FreezeResistance;
        }
        if (rate < 1f && UnityEngine.Random.Range(0f, 1f) > rate) return;
        bool canAdd = true;
        // The precondition names a field of the type given in pretable, read by reflection from
        // each current buff's BuffInfo; adding goes ahead if any value equals prefix_value. No
        // buffs, an unknown type or an unknown field all block it, and the value is unboxed as
        // int, so the field must be an int.
        if (!sbInfo.precondition.Equals(""))
        {
            var type = Type.GetType(sbInfo.pretable);
            var fInfo = type?.GetField(sbInfo.precondition);
            if (fInfo != null && buffList.Count > 0)
            {
                for (int i = buffList.Count - 1; i >= 0; i--)
                {
                    if ((int)fInfo.GetValue(buffList[i].buffInfo) == sbInfo.prefix_value)
                    {
                        canAdd = true;
                        break;
                    }
                    canAdd = false;
                }
            }
            else
            {
                canAdd = false;
            }
        }
        // A buff with the same id and overlay 0 does not stack: its rounds become the larger of
        // old and new, so 2 and 3 give 3, its effect is refreshed and no component is added.
        for (int i = buffList.Count - 1; i >= 0; i--)
        {
            if (buffList[i].buffInfo.id == bInfo.id && bInfo.overlay == 0)
            {
                canAdd = false;
                buffList[i].round_num = Mathf.Max(buffList[i].round_num, sbInfo.round);
                buffList[i].UpdateEffect();
                break;
            }
        }
        if (canAdd)
        {
            if (!sbInfo.effect_res.Equals(""))
            {
                // Position is captured now; when the effect loads it is placed 0.4 above that
                // point.
                Vector3 tempPos = transform.position;
                WarManager.Instance.GetParticleEffect(sbInfo.effect_res, (limitff) =>
                {
                    if (limitff == null) return;
                    tempPos.y += 0.4f;
                    limitff.transform.position = tempPos;
                    limitff.Play(sbInfo.effect_time);
                });
            }
            // The buff is a component on this GameObject and is listed before setBuffTo runs.
            SkillBuff sBuff = gameObject.AddComponent<SkillBuff>();
            buffList.Add(sBuff);
            sBuff.setBuffTo(bInfo, sbInfo.round, attack, this);
        }
    }
    /// <summary>
    /// Matches by Equals, removes only the first hit found from the end and destroys its component.
    /// </summary>
    public virtual void RemoveBuff(SkillBuff sBuff){
        if (sBuff == null) {
            return;
        }
        for (int i = buffList.Count - 1; i >= 0; i--)
        {
            if (buffList[i].Equals(sBuff))
            {
                Destroy(buffList[i]);
                buffList[i] = null;
                buffList.RemoveAt(i);
                break;
            }
        }
    }
    /// <summary>
    /// Removes every buff of the type; walking backwards keeps RemoveAt from skipping entries.
    /// </summary>
    public virtual void RemoveBuff(int effect_type) {
        for (int i = buffList.Count - 1; i >= 0; i--)
        {
            if (buffList[i].buffInfo.effect_type == effect_type)
            {
                Destroy(buffList[i]);
                buffList[i] = null;
                buffList.RemoveAt(i);
            }
        }
    }
    /// <summary>
    /// The fire, ice and bolt handlers set their flag and add or remove the debuff. The guard lets
    /// life of exactly 0 through but ignores negative life; Add does not check for duplicates and
    /// Remove drops one occurrence.
    /// </summary>
    public void setFireBuff(BaseBuff buff,bool isBuring){
        if(life < 0f){
            return;
        }
        inBurning = isBuring;
        if(isBuring){
            debuffList.Add(buff);
        }else{
            debuffList.Remove(buff);
        }
    }
    public void setIceBuff(BaseBuff buff,bool isForzen){
        if(life < 0f){
            return;
        }
        inForzen = isForzen;
        if(isForzen){
            debuffList.Add(buff);
        }else{
            debuffList.Remove(buff);
        }
    }
    /// <summary>
    /// Bind, stun and silence change the list first, so when canNotMove is false the removed buff
    /// no longer counts when SetCanMove looks for remaining blockers.
    /// </summary>
    public void setBindBuff(BaseBuff buff,bool canNotMove){
        if (life < 0f) {
            return;
        }
        if(canNotMove){
            debuffList.Add(buff);
        }else{
            debuffList.Remove(buff);
        }
        SetCanMove(canNotMove);
    }
    public void setStunBuff(BaseBuff buff, bool canNotMove){
        if(life < 0f){
            return;
        }
        if (canNotMove){
            debuffList.Add(buff);
        }else{
            debuffList.Remove(buff);
        }
        SetCanMove(canNotMove);
    }
    public void setSilenceBuff(BaseBuff buff, bool canNotMove){
        if (life < 0f) {
            return;
        }
        if (canNotMove){
            debuffList.Add(buff);
        }else{
            debuffList.Remove(buff);
        }
        SetCanMove(canNotMove);
    }
    public void setBoltBuff(BaseBuff buff, bool isInductive){
        if(life < 0f){
            return;
        }
        inInductive = isInductive;
        if (isInductive){
            debuffList.Add(buff);
        }else{
            debuffList.Remove(buff);
        }
    }
    /// <summary>
    /// Only tracks the debuff; no flag or movement change follows.
    /// </summary>
    public void setInfectionBuff(BaseBuff buff,bool infection){
        if(life < 0f){
            return;
        }
        if(infection){
            debuffList.Add(buff);
        }else{
            debuffList.Remove(buff);
        }
    }
    /// <summary>
    /// Matches the exact runtime type, so a subclass of T does not count. An existing match gets
    /// afterARound and nothing new is fetched; otherwise WarManager supplies one asynchronously and
    /// it is attached to this unit, or skipped when null.
    /// </summary>
    public void AddBuffEffect<T>() where T : BaseBuff {
        foreach(var debuff in debuffList){
            if(debuff.GetType() == typeof(T)){
                debuff.afterARound();
                return;
            }
        }
        WarManager.Instance.GetBuffEffect<T>((buff) => {
            buff?.setBuffTo(this);
        });
    }
    /// <summary>
    /// Ends debuffs of exact type T only when no SkillBuff of effect_type still has rounds left, so
    /// an effect kept alive by another buff carries on; onEffectEnd runs on each match.
    /// </summary>
    public void RemoveBuffEffect<T>(int effect_type) where T : BaseBuff{
        bool have = false;
        for (int i = buffList.Count - 1; i >= 0; i--)
        {
            if (buffList[i].buffInfo.effect_type == effect_type && buffList[i].round_num > 0)
            {
                have = true;
                break;
            }
        }
        if (!have)
        {
            for (int i = debuffList.Count - 1; i >= 0; i--)
            {
                if (debuffList[i].GetType() == typeof(T))
                {
                    debuffList[i].onEffectEnd();
                }
            }
        }
    }
    /// <summary>
    /// Extends only the last-listed active buff of the type, so 2 rounds plus 3 gives 5.
    /// </summary>
    public void AddBuffRound(int effect_type,int add_round) {
        for (int i = buffList.Count - 1; i >= 0; i--)
        {
            if (buffList[i].buffInfo.effect_type == effect_type && buffList[i].round_num > 0)
            {
                buffList[i].round_num += add_round;
                break;
            }
        }
    }
    public bool InDebuffEffect(){
        return debuffList.Count > 0;
    }
    /// <summary>
    /// Records the key and returns true the first time it arrives this round; repeats return false.
    /// An empty key always returns true and is never stored, so keyless attacks are never
    /// deduplicated.
    /// </summary>
    public virtual bool addUnderAttackKey(string key){
        if(key.Equals("")){
            return true;
        }
        if(!underAttackKeyList.Contains(key)){
            underAttackKeyList.Add(key);
            return true;
        }
        return false;
    }
    /// <summary>
    /// Same test as addUnderAttackKey, without recording the key.
    /// </summary>
    public bool UnContainsAttackKey(string key)
    {
        if (key.Equals(""))
        {
            return true;
        }
        if (!underAttackKeyList.Contains(key))
        {
            return true;
        }
        return false;
    }
    public virtual void clearUnderAttackKey() {
        underAttackKeyList.Clear();
    }
    /// <summary>
    /// Freezing sets face time scale to 0, empties its tracks and blocks movement. Thawing sets
    /// scale to 1, optionally loops playAni on track 0, and movement returns only if SetCanMove
    /// finds no blocking debuff; inForzen is set first so playFaceAnimation accepts the thaw
    /// animation.
    /// </summary>
    public virtual void setInForzen(bool forzen, string playAni = "") {
        inForzen = forzen;
        if (face != null) {
            if (!forzen) {
                face.timeScale = 1f;
                if (!string.IsNullOrEmpty(playAni)) {
                    playFaceAnimation(0, playAni, true);
                }
            } else {
                face.timeScale = 0f;
                stopAllAni();
            }
        }
        SetCanMove(forzen);
    }
    /// <summary>
    /// Forced moves skip the state check. Because of short-circuit evaluation, the WarManager
    /// obstacle query runs only when the unit can move and is not frozen.
    /// </summary>
    public virtual bool canMoveNext(bool compulsion = false)
    {
        if (compulsion)
        {
            return canMove && !inForzen && !haveObstacleBefore(compulsion);
        }
        return canMove && !inForzen && !haveObstacleBefore(compulsion) && state != CreatureState.WAITING_ACT
            && state != CreatureState.RELEASE_SKILL;
    }
    protected virtual bool haveObstacleBefore(bool compulsion) {
        return WarManager.Instance.haveObstacleBefore(this, compulsion);
    }
    /// <summary>
    /// True always blocks movement. False re-enables it only when no IceBuff, SilenceBuff, StunBuff
    /// or BindBuff, matched by exact type, is in debuffList; an already movable unit is left as is.
    /// </summary>
    public void SetCanMove(bool cannotmove)
    {
        if (cannotmove)
        {
            canMove = false;
        }
        else if (!canMove)
        {
            var sings = new List<Type>();
            sings.Add(typeof(IceBuff));
            sings.Add(typeof(SilenceBuff));
            sings.Add(typeof(StunBuff));
            sings.Add(typeof(BindBuff));
            for (int i = debuffList.Count - 1; i >= 0; i--)
            {
                Type type = debuffList[i].GetType();
                if (sings.Contains(type))
                {
                    return;
                }
            }
            canMove = true;
        }
    }
    public virtual void releaseSkills() {

    }
    public virtual void OnSkillEnd(BaseSkill bs)
    {

    }
    public virtual System.Collections.IEnumerator AllSkillEnd()
    {
        yield break;
    }
    public virtual void underAttack(Creature creature, float damage) {

    }
    public virtual void hitCreature(Creature creature) {

    }
    /// <summary>
    /// With a skill, reduced attack times the multiplier is added to fractions of the target's
    /// current and max life, which ignore reduction. Attack 100, multiplier 1.5, reduction 0.2,
    /// life 500 at 0.1 and max life 1000 at 0 give 120 + 50 = 170; without a skill, 100 at 0.2
    /// gives 80.
    /// </summary>
    public virtual float setDamageToTarget(Creature target) {
        if(this.skill != null){
            return attack * skill.skillData.damage_multiplier * (1 - target.injuryReductionRate)
                + (target.life * skill.skillData.cur_life_damage)
                + (target.maxLife * skill.skillData.max_life_damage);
        }
        return attack * (1 - target.injuryReductionRate);
    }
    public virtual SkillDataStruct GetActiveSkillData() {
        return null;
    }
    /// <summary>
    /// Reinitializes the skeleton with the new initial skin; face must not be null here.
    /// </summary>
    public virtual void ChangeSkin(string skinName) {
        face.initialSkinName = skinName;
        face.Initialize(true);
    }
    /// <summary>
    /// Fails with no face, while frozen or for a name not in aniNames, though the time scale is
    /// reset to 1 before the name check. isAdd queues behind the current entry with no delay
    /// instead of replacing it.
    /// </summary>
    public virtual bool playFaceAnimation(int trackIndex, string name, bool loop = false, bool isAdd = false)
    {
        if (face == null || inForzen) return false;
        face.timeScale = 1f;
        if (aniNames.Contains(name))
        {
            if (isAdd)
            {
                face.AnimationState.AddAnimation(trackIndex, name, loop, 0);
            }
            else
            {
                face.AnimationState.SetAnimation(trackIndex, name, loop);
            }
            return true;
        }
        return false;
    }
    /// <summary>
    /// Plays a sequence on track 0: the first name replaces the current animation, the rest queue
    /// behind it, and names containing daiji loop. The callback fires after the summed durations
    /// minus offsetTime, so 0.6 and 0.4 with offset 0.2 fire after 0.8 seconds. An empty list, an
    /// inactive object or a failed first name runs the callback at once.
    /// </summary>
    public void playAni(Action action, float offsetTime, params string[] aniNameArr) {
        if (aniNameArr == null || aniNameArr.Length == 0 || !gameObject.activeSelf) {
            action?.Invoke();
            return;
        }
        if (playFaceAnimation(0, aniNameArr[0], aniNameArr[0].Contains("daiji"), false)) {
            for (int i = 1; i < aniNameArr.Length;i++) {
                var loop = aniNameArr[i].Contains("daiji");
                var track = face.AnimationState.AddAnimation(0, aniNameArr[i], loop, 0f);
            }
            aniCall = action;
            // A new sequence cancels the old pending callback even when it brings none of its own.
            if (aniCallCoroutine != null) {
                StopCoroutine(aniCallCoroutine);
            }
            if (action != null) {
                aniCallCoroutine = onAniCall(findAnimationsTime(aniNameArr) - offsetTime);
                StartCoroutine(aniCallCoroutine);
            }
        }else {
            action?.Invoke();
        }
    }
    /// <summary>
    /// Starts the animation at time scale 0 and lets updateTonFrame ease it; if the animation
    /// cannot play the callback runs at once, but an inactive object drops the callback.
    /// </summary>
    public void playTonFrameAni(string aniName, float tonTime, Action call) {
        if (!gameObject.activeSelf)
            return;
        if (playFaceAnimation(0, aniName)) {
            face.timeScale = 0f;
            if (tonFrameCoroutine != null) {
                StopCoroutine(tonFrameCoroutine);
            }
            tonFrameCoroutine = updateTonFrame(aniName,tonTime, call);
            StartCoroutine(tonFrameCoroutine);
            return;
        }
        call?.Invoke();
    }
    /// <summary>
    /// Each frame lerps the time scale toward 0.05 by t/time, then restores full speed and waits
    /// out the rest of the clip before the callback; a 1.2 s clip with time 0.3 waits a further 0.9
    /// s.
    /// </summary>
    protected System.Collections.IEnumerator updateTonFrame(string aniName,float time, Action call) {
        float t = 0f;
        while (t < time) {
            t += Time.deltaTime;
            face.timeScale = Mathf.Lerp(face.timeScale, 0.05f, t / time);
            yield return 0;
        }
        face.timeScale = 1f;
        float ani_time = findAnimationsTime(aniName);
        ani_time -= time;
        yield return new WaitForSeconds(ani_time);
        call?.Invoke();
    }
    protected System.Collections.IEnumerator onAniCall(float time) {
        yield return new WaitForSeconds(time);
        aniCall?.Invoke();
    }
    /// <summary>
    /// Empties every track with no mix and stops the hit-pause coroutine but not onAniCall; nulling
    /// aniCall turns that pending call into a no-op.
    /// </summary>
    public void stopAllAni()
    {
        if (face == null) return;
        face.AnimationState.SetEmptyAnimations(0);
        if (tonFrameCoroutine != null)
        {
            StopCoroutine(tonFrameCoroutine);
        }
        aniCall = null;
        spineCallBack = null;
    }
    /// <summary>
    /// Sums durations of known names only, so a missing clip counts as 0 seconds.
    /// </summary>
    public float findAnimationsTime(params string[] names){
        float time = 0;
        foreach (string str in names) {
            if(aniNames.Contains(str)){
                time += face.SkeletonData.FindAnimation(str).Duration;
            }
        }
        return time;
    }
    /// <summary>
    /// Stops only the single move, not a path started by movePath.
    /// </summary>
    public virtual void StopMove() {
        if (moveCoroutine != null) StopCoroutine(moveCoroutine);
    }
    /// <summary>
    /// 角色移动
    /// </summary>
    /// <param name="endPos">目标点</param>
    /// <param name="time">移动时间</param>
    public virtual void moveTo(Vector3 endPos, float time = 0.5f, Action callBack = null , float delay = 0f)
    {
        if (!gameObject.activeSelf) {
            return;
        }
        // The running move stops before the canMove test, so a blocked unit also halts where it
        // is.
        if (moveCoroutine != null) {
            StopCoroutine(moveCoroutine);
        }
        if (!canMove) {
            return;
        }
        moveCoroutine = MoveCoroutine(endPos, time, callBack, delay);
        StartCoroutine(moveCoroutine);
    }
    /// <summary>
    /// time includes the delay: time 0.5 and delay 0.2 leave 0.3 seconds of lerp, and when the
    /// delay uses it all the unit snaps to endPos. The move sound plays before the delay, and a
    /// given callback replaces onMoveEnd.
    /// </summary>
    protected System.Collections.IEnumerator MoveCoroutine(Vector3 endPos, float time, Action callBack, float delay = 0f)
    {
        playMoveSound();
        yield return new WaitForSeconds(delay);
        time -= delay;
        if (time > 0f)
        {
            Vector3 startPos = transform.localPosition;
            float t = 0f;
            while (t < time)
            {
                t += Time.deltaTime;
                transform.localPosition = Vector3.Lerp(startPos, endPos, t / time);
                yield return 0;
            }
        } 
        transform.localPosition = endPos;
        if(callBack != null)
        {
            callBack.Invoke();
        }else{
            onMoveEnd();
        }
    }
    /// <summary>
    /// Unlike moveTo this ignores canMove, and its delay is added on top of time.
    /// </summary>
    public void bezierMoveTo(Vector3 endPos,float time,int moveType,bool isLocal, float delay, Action callBack){
        if (!gameObject.activeSelf) {
            return;
        }
        if (moveCoroutine != null) {
            StopCoroutine(moveCoroutine);
        }
        moveCoroutine = BezierMove(endPos, time, moveType, isLocal, delay, callBack);
        StartCoroutine(moveCoroutine);
    }
    protected System.Collections.IEnumerator BezierMove(Vector3 endPos, float time, int moveType, bool isLocal, float delay, Action callBack){
        yield return new WaitForSeconds(delay);
        float t = 0f;
        Vector3 startPos = isLocal ?  transform.localPosition : transform.position;
        if(moveType == 2){ //随机贝塞尔
            // The control point sits 20 to 80 percent along the line and is raised 1 to 3 units.
            Vector3 centerPos = MYFunc.Instance.GetBetweenPoint(startPos, endPos, UnityEngine.Random.Range(0.2f, 0.8f));
            centerPos.y += UnityEngine.Random.Range(1f, 3f);
            while (t < time){
                t += Time.deltaTime;
                if(isLocal){
                    transform.localPosition = MYFunc.Instance.GetBezierPoint(t / time, startPos, centerPos, endPos);
                }else{
                    transform.position = MYFunc.Instance.GetBezierPoint(t / time, startPos, centerPos, endPos);
                }
                yield return 0;
            }
        }else{//直线
            while (t < time){
                t += Time.deltaTime;
                if(isLocal){
                    transform.localPosition = MYFunc.Instance.GetBezierPoint(t / time, startPos, endPos);
                }else{
                    transform.position = MYFunc.Instance.GetBezierPoint(t / time, startPos, endPos);
                }
                yield return 0;
            }
        }
        // The final snap lands exactly on endPos whatever the last frame's t/time was.
        if (isLocal)
        {
            transform.localPosition = endPos;
        }
        else
        {
            transform.position = endPos;
        }
        if (callBack != null)
        {
            callBack.Invoke();
        }
        else
        {
            onMoveEnd();
        }
    }
    protected virtual void skillShakeSound() {
    }
    protected virtual void releaseSkillSound() {
    }
    protected virtual void playMoveSound() {
    }
    protected virtual void PlayDeadSound() { 
    }
    /// <summary>
    /// Runs in its own coroutine, but each leg goes through moveTo.
    /// </summary>
    public virtual void movePath(List<Vector3> path,float time,Action call = null) {
        if (!gameObject.activeSelf)
        {
            return;
        }
        if (movePathCoroutine != null)
        {
            StopCoroutine(movePathCoroutine);
        }
        movePathCoroutine = MovePathCoroutine(path, time, call);
        StartCoroutine(movePathCoroutine);
    }
    /// <summary>
    /// Splits time evenly, so 2 seconds over 4 points gives 0.5 per leg. After each leg the
    /// position snaps to the point, so a leg that moveTo refused, such as while canMove is false,
    /// still jumps there.
    /// </summary>
    protected System.Collections.IEnumerator MovePathCoroutine(List<Vector3> path, float time, Action callBack)
    {
        int index = 0;
        int max = path.Count;
        float moveTime = time / max;
        while (index < max)
        {
            moveTo(path[index], moveTime);
            yield return new WaitForSeconds(moveTime);
            transform.localPosition = path[index];
            index++;
        }
        transform.localPosition = path[max - 1];
        if (callBack != null)
        {
            callBack.Invoke();
        }
        else
        {
            onMoveEnd();
        }
    }
    protected virtual void onMoveEnd(){
       
    }
    /// <summary>
    /// Caps at maxLife but has no floor, so a negative value lowers life freely.
    /// </summary>
    public virtual void DoReplyLife(float value)
    {
        life += value;
        if (life > maxLife)
        {
            life = maxLife;
        }
        SoundManager.Instance.PlaySound(117);
    }
    /// <summary>
    /// Base version returns 0.
    /// </summary>
    protected virtual float GetInjuryReductionRate() {
        return 0f;
    }
    public virtual float GetAttack() {
        return attack;
    }
}
