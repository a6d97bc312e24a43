/*
 * Runs one match-three battle: a singleton scene controller loads the chapter map and any saved
 * progress, then alternates soldier and enemy turns. Awake wires the scene layers and event
 * listeners. enterGame resets everything through clearGame, then chains callback-based loads, the
 * map bundle first and the server war data second, before it spawns enemies and soldiers. Turn
 * order comes from a two-entry action list indexed by roundActionNum, which changeRound,
 * DoFillEnemy and DoReborn all advance or reset. Combat helpers resolve skill ranges on the grid,
 * apply critical and execute damage, and push creatures back. Effect helpers take pooled prefabs
 * from bundles and track balls in effectList so recoverSpecailBall can cash them in; battle
 * statistics collect in fields that are copied into WarGameData and reports.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Runtime;
using XGame;


/// <summary>
/// 战斗场景
/// </summary>
public class WarManager : MonoBehaviour {

	/// <summary>
	/// 战斗地图全局单例
	/// </summary>
	private static WarManager _instance;
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it is null before the scene object wakes and after
    /// it is destroyed; replyLife and totalAttackAni also go through it rather than this.
    /// </summary>
    public static WarManager Instance
    {
        get
        {
            return _instance;
        }
    }

    /// <summary>
    /// 游戏的回合状态
    /// </summary>
    protected GameState gameState;
	/// <summary>
	/// 获取游戏的回合状态
	/// </summary>
	public GameState GameState {
		get {
			return gameState;
		}
		// Setting through the property also toggles the soldier mask, which is shown only during
		// ENEMYATTACK; DoReborn writes the field directly, so the mask is left as it was there.
		set {
			gameState = value;
			soldierMask.SetActive( value == GameState.ENEMYATTACK );
		}
	}
	/// <summary>
	/// 战士回合遮罩
	/// </summary>
	protected GameObject soldierMask;
	/// <summary>
	/// 长时间没有操作，开始提示的时间
	/// </summary>
	public float waitForTipsTime;

	/// <summary>
	/// 子弹生成的父节点
	/// </summary>
	private Transform baseBulletLayer;
	/// <summary>
	/// 特效生成的父节点
	/// </summary>
	private Transform baseEffectLayer;
	/// <summary>
	/// 地图生成的父节点
	/// </summary>
	private Transform baseMapLayer;
	/// <summary>
	/// 特效管理
	/// </summary>
	private List<BaseEffect> effectList;
	/// <summary>
	/// 战斗无敌功能
	/// </summary>
	public bool invincible;
	
	/// <summary>
	/// 玩家回合计数
	/// </summary>
	[HideInInspector]
	public int playerRound;
	/// <summary>
	/// 是否在选择天赋状态
	/// </summary>
	[HideInInspector]
	public bool inChooseRogueSKill;
	/// <summary>
	/// 连击的数量
	/// </summary>
	public int comboNum;
	/// <summary>
	/// 是否可以请求结算
	/// </summary>
	[HideInInspector]
	public bool canRequestSettlement;
	/// <summary>
	/// 每回合的战斗时间
	/// </summary>
	protected List<float> roundFightTimes;
	/// <summary>
	/// 获取每回合的战斗时间
	/// </summary>
	public List<float> RoundFightTimes {
		get {
			return roundFightTimes;
		}
	}
	/// <summary>
	/// 战斗总时间
	/// </summary>
	public float totalFightTime {
		// Recomputed on every read by summing the per-round slots, e.g. slots 12.5 and 30 give
		// 42.5; DoReport truncates the sum to whole seconds.
		get {
			float total = 0;
			foreach( float time in roundFightTimes )
			{
				total += time;
			}
			return total;
		}
	}
	
	/// <summary>
	/// 经历回合数
	/// </summary>
	[HideInInspector]
	public int playerMoveCount;
	/// <summary>
	/// 获得天赋数量
	/// </summary>
	[HideInInspector]
	public int getRogueCount;
	/// <summary>
	/// 战斗中所有连击总和
	/// </summary>
	[HideInInspector]
	public int allComboCount;
	/// <summary>
	/// 战斗中消除总次数
	/// </summary>
	[HideInInspector]
	public int eleminateCount;
	/// <summary>
	/// 击杀总敌人数量
	/// </summary>
	public int killEnemyCount;
	/// <summary>
	/// 造成总伤害值
	/// </summary>
	[HideInInspector]
	public float totalHurtNum;

	/// <summary>
	/// 关卡类型
	/// </summary>
	[HideInInspector]
	public string levelType;
	/// <summary>
	/// 战斗结束类型
	/// </summary>
	[HideInInspector]
	public string endType;
	
	/// <summary>
	/// 每次进入战斗战场保留战场数据
	/// </summary>
	protected List<WarGameData> gameData;
	
	/// <summary>
	/// 当前战斗攻击力
	/// </summary>
	public float BaseAttack;
	/// <summary>
	/// 战斗中额外全局攻击加成
	/// </summary>
	public float ExtraGlobalAttack;
	/// <summary>
	/// 当前战斗的战斗总攻击力
	/// </summary>
	public float TotalAttack {
		get {
			// Only BaseAttack is written by setDataToWarData; ExtraGlobalAttack is reset to 0 on
			// every enterGame, so it does not survive a resume.
			return BaseAttack + ExtraGlobalAttack;
		}
	}
	/// <summary>
	/// 当前战斗的关卡ID
	/// </summary>
	protected int curChapterId;
	/// <summary>
	/// 获取当前战斗的关卡ID
	/// </summary>
	public int CurChapterId
	{
		get
		{
			return curChapterId;
		}
	}

	/// <summary>
	/// 特效图层容器
	/// </summary>
	[HideInInspector]
	public RectTransform rect;
	
	/// <summary>
	/// 当前章节战斗使用地图
	/// </summary>
	public BaseMap mapComponent;
	
	/// <summary>
	/// 是否为展示模式
	/// </summary>
	public bool inExhibition;
	/// <summary>
	/// When set and not in exhibition mode, enterGame loads test enemy data instead of a round, but
	/// it still opens a round-time slot and shows the war UI.
	/// </summary>
	public bool inTestStage;

	/// <summary>
	/// 回合
	/// </summary>
	protected List<System.Action> roundActionList;
	/// <summary>
	/// 回合序列值
	/// </summary>
	public int roundActionNum;
	/// <summary>
	/// 测试第几回合
	/// </summary>
	[SerializeField]
	private int EnterRound;

	/// <summary>
	/// 等级数据
	/// </summary>
	protected Dictionary<int,List<int>> LevelDic;

	/// <summary>
	/// 正在消除敌人数量
	/// </summary>
	public int DingEnemyCount;
	/// <summary>
	/// 是否已经复活
	/// </summary>
	public bool Reborned;
	/// <summary>
	/// 是否正在复活
	/// </summary>
	public bool IsReboring;

	/// <summary>
	/// Filled from the player's game init info once the map has loaded, and zeroed again in
	/// clearGame.
	/// </summary>
	public int ADBuySkill;
	public int FreeBuySkill;

	/// <summary>
	/// 需要提示的魔物
	/// </summary>
	protected List<Soldier> tipsChanges;
	/// <summary>
	/// 提示协程
	/// </summary>
	protected IEnumerator tipsCoroutine;

	/// <summary>
	/// 测试增加的体力
	/// </summary>
	public int add_health;
	/// <summary>
	/// 测试添加的卡牌
	/// </summary>
	public int add_card;
	/// <summary>
	/// 测试添加的卡牌经验
	/// </summary>
	public int exp;


    /// <summary>
    /// 实例布局
    /// </summary>
    private void Awake () {
        // The log shows whether an instance already existed; the singleton is overwritten either
        // way.
        UnityEngine.Debug.Log("战斗地图初始化  "+ (_instance == null).ToString());
		_instance = this;
		// Needs children named mask, bulletLayer, effectLayer, mapLayer and wall; Transform.Find
		// returns null for a missing name, and the member access that follows would then throw.
		soldierMask = transform.Find( "mask" ).gameObject;
		soldierMask.SetActive( false );
		roundFightTimes = new List<float>();

        effectList = new List<BaseEffect>();
		baseBulletLayer = transform.Find( "bulletLayer" );
		baseEffectLayer = transform.Find( "effectLayer" );
		baseMapLayer = transform.Find( "mapLayer" );

		// Requests the bullet bundle up front; getBulletPrefabByType later reads its prefabs from
		// the war/bullet bundle.
		getBulletPrefab();

		//预定注册几个事件监听
		EventManager.Instance.AddAction( EventEnum.CompleteBattleOnce, GetCall );
		EventManager.Instance.AddAction( EventEnum.LeaveWarMap, GetCall );
		EventManager.Instance.AddAction( EventEnum.EnemyCompleteBattleOnce, GetCall );
		EventManager.Instance.AddAction( EventEnum.QuitGame, GetCall );
		EventManager.Instance.AddAction(EventEnum.OnChooseRogueSkill, GetCall);
		EventManager.Instance.AddAction(EventEnum.OnEnemyHit, GetCall);

		// The empty RectTransform is parented under Canvas/Back and exposed as rect;
		// GameObject.Find needs that path to exist when Awake runs.
		GameObject g = new GameObject();
        g.name = "guid_rect";
        rect = g.AddComponent<RectTransform>();
		Transform tb = GameObject.Find("Canvas/Back").transform;
		g.transform.SetParent(tb);


        // A two-step cycle: index 0 starts the soldier round and index 1 the enemy round, both as
        // coroutines on this object, so StopAllCoroutines here also halts them; changeRound runs
        // the entry at roundActionNum and then advances it modulo 2.
        roundActionList = new List<Action>();
        roundActionList.Add(() => { StartCoroutine(SoldierManager.Instance.onSoldierRound()); });
        roundActionList.Add(() => { StartCoroutine(EnemyManager.Instance.onEnemyRound()); });
        roundActionNum = 0;

        // The Wall component is added at runtime, so the wall child needs no Wall in the scene.
        wall = transform.Find("wall").gameObject.AddComponent<Wall>();

        LevelDic = new Dictionary<int, List<int>>();
        // Builds the type-to-prefab-name table that GetEffect looks up; it must exist before any
        // effect is requested.
        InitEffectDic();
    }

    /// <summary>
    /// 敌人受击，累计连击
    /// </summary>
    private void onEnemyHit()
    {
        // Every OnEnemyHit event adds to the battle-wide combo total, which is saved and restored,
        // separately from the per-chain comboNum.
        allComboCount++;
        RogueManager.Instance.onAddCombo();
    }


    /// <summary>
    /// 进入游戏
    /// </summary>
    public void enterGame()
	{
        // The reset comes first, so calling enterGame during a running battle discards that
        // battle.
        clearGame();
        GuildUI_C.CloseAll();
        UnityEngine.Debug.Log("开始游戏");
        ChapterData chapterData = PlayerManager.Instance.GetChapterData( PlayerManager.Instance.curSelectChapterID );
		// cData is stored even when null; showChooseRogueSkillUI and DoReport return early when it
		// is missing.
		cData = chapterData;
		if( chapterData != null && chapterData.curChaperFightInfo != null )
		{
			curChapterId = PlayerManager.Instance.curSelectChapterID;
			// Fills SoldierMaker.usedType from the deployed cards before the map loads.
			if( !setMakerUseType() )
			{
				UnityEngine.Debug.LogError( "没有上阵卡牌数据" );
				return;
			}
			// Everything after this point runs inside the map-load callback, and the rest inside
			// the war-data callback nested in it, so the final log at the end of this method can
			// appear before the battle is actually built.
			getMapByChapterId( curChapterId, ( BaseMap basemap ) =>
			{
				mapComponent = basemap;
				if( mapComponent == null )
				{
					UnityEngine.Debug.LogError( string.Format( "没有{0}对应的地图", curChapterId ) );
					return;
				}

                ADBuySkill = PlayerManager.Instance.gameInitInfo.ad_buy_skill;
                FreeBuySkill = PlayerManager.Instance.gameInitInfo.free_buy_skill;

                // The enemy maker receives this chapter's fight info before the saved round is
                // checked against its MaxRound below.
                EnemyMaker.Instance.setInfo( chapterData.curChaperFightInfo );

                WebRequestManager.Instance.GetWarGameData( curChapterId, ( List<WarGameData> data ) =>
                {
                    // Exhibition mode switches the chapter id to 0, so the saved-data lookup and
                    // any later save use chapter 0 rather than the selected chapter.
                    if ( inExhibition )
					{
						curChapterId = 0;
					}
					bool haveGameData = false;
					gameData = data;
					TermManager.Instance.UpdateTermsInfo( PlayerManager.Instance.ShipID );
					WarGameData cData = getCurChapterWarGameData( curChapterId );
					wall.maxLife = TermManager.Instance.GetCurLife();
					int cRound = 1;
					// On resume the wall keeps its saved life, a saved attack of 0 falls back to
					// the current term attack, and the counters and round times carry on from the
					// save.
					if( cData != null )
					{
						wall.life = cData.LeftWallLife;
						if( cData.TotalAttack == 0 )
						{
							BaseAttack = TermManager.Instance.GetCurAttack();
						}
						else
						{
							BaseAttack = cData.TotalAttack;	
						}
						playerMoveCount = cData.PlayerMoveCount;
                        getRogueCount = cData.GetRogueCount;
                        allComboCount = cData.AllComboCount;
                        eleminateCount = cData.EleminateCount;
                        killEnemyCount = cData.KillEnemyCount;
                        totalHurtNum = cData.TotalHurtNum;
                        if (cData.RoundFightTimes != null)
							roundFightTimes = cData.RoundFightTimes;
						haveGameData = true;

						// Resumes at the wave after the last one passed, capped at MaxRound; e.g.
						// with MaxRound 5, PassWoves 3 resumes at 4 and PassWoves 7 at 5.
						cRound = cData.PassWoves + 1;
						if( cRound >= EnemyMaker.Instance.MaxRound )
							cRound = EnemyMaker.Instance.MaxRound;
                    }
					else
					{
						wall.life = wall.maxLife;
						BaseAttack = TermManager.Instance.GetCurAttack();
					}
					// The wall, soldier extras, global bonus and rogue skills are set up before
					// the map enters; the global bonus is zeroed even on resume, and
					// restoreRogueSkill receives the saved record or null.
					wall.OnEnter();
					SoldierManager.Instance.InitExtraData();
					ExtraGlobalAttack = 0;
					RogueManager.Instance.restoreRogueSkill( cData );
                    mapComponent.enterMap( haveGameData );
					levelType = cRound >= 1 ? "Normal" : "Restore";
					if( inExhibition )
					{
						EnemyMaker.Instance.setTestData();
						SoldierMaker.Instance.setTestData();
					}
					else
					{
						if (inTestStage)
						{
							EnemyMaker.Instance.setTestData();
						}
						else
						{
							// With the GM flag, the inspector value EnterRound replaces the
							// computed round.
							EnemyMaker.Instance.setRound(Init.Instance.isGM ? EnterRound : cRound);
						}
						// Opens a new time slot that FixedUpdate fills; exhibition mode skips
						// this, so it records no fight time unless resumed slots exist.
						roundFightTimes.Add( 0 );
						WarUI_C.ShowUI();
					}

					// Enemies spawn from the maker's map data in every mode; soldiers are spawned
					// here only when the current round is not a boss fight.
					EnemyManager.Instance.makeEnemy( EnemyMaker.Instance.MapData, null );

					SoundManager.Instance.PlaySound(8);
					SoundManager.Instance.PlayBGMList(new string[] { "battle1", "battle4" });

					if (!EnemyMaker.Instance.inBossFight)
					{
						StartCoroutine(SoldierManager.Instance.makeSoldier());
					}
                } );
            } );
		}
		else
			UnityEngine.Debug.Log( string.Format( "找不到当前章节战斗数据，章节{0}", PlayerManager.Instance.curSelectChapterID ) );
		UnityEngine.Debug.Log("开始游戏结束");
	}

	/// <summary>
	/// 得到对话战场预存数据
	/// </summary>
	/// <param name="chapterId">章节ID</param>
	/// <returns></returns>
	private WarGameData getCurChapterWarGameData( int chapterId )
	{
		return null;
	}

	/// <summary>
	/// 给对话战场存储预存数据
	/// </summary>
	/// <returns></returns>
	public bool setCurChapterWarGameData()
	{
		return false;
	}

	/// <summary>
	/// 保存预存数据
	/// </summary>
	/// <param name="temp"></param>
	private void setDataToWarData(WarGameData temp) {
		// Copies the chapter id, wall life, rogue skill lists and statistics into the record; only
		// BaseAttack is saved as attack, so ExtraGlobalAttack is not carried over.
		temp.ChapterId = curChapterId;
		temp.LeftWallLife = wall.life;
		temp.GetedRogueSkillIdList = RogueMaker.Instance.ObtainedSkillIdArr;
		temp.GetedRogueSkillRoundList = RogueMaker.Instance.ObtainedRound;
		temp.InUsedRogueSkillIdList = RogueMaker.Instance.InUseSkillIdArr;

		temp.TotalAttack = BaseAttack;
        temp.PlayerMoveCount = playerMoveCount;
        temp.GetRogueCount = getRogueCount;
        temp.AllComboCount = allComboCount;
        temp.EleminateCount = eleminateCount;
        temp.KillEnemyCount = killEnemyCount;
        temp.TotalHurtNum = totalHurtNum;
        temp.RoundFightTimes = roundFightTimes;

		// Stores the current fight round; enterGame resumes one wave after this value.
		temp.PassWoves = EnemyMaker.Instance.getNowFightRound();
	}

	/// <summary>
	/// 清除章节战斗预存数据
	/// </summary>
	private void clearWarGameData( int chapterId )
	{
		// Returns when no war data has been received; otherwise it removes at most one entry for
		// the chapter, searching from the end, and then sends the whole list even when nothing
		// matched.
		if( gameData == null )
			return;
		for( int i = gameData.Count - 1; i >= 0; i-- )
		{
			if( gameData[i].ChapterId == chapterId )
			{
				gameData.RemoveAt( i );
				break;
			}
		}
    WebRequestManager.Instance.SetWarGameData( gameData, chapterId );
    }
    /// <summary>
    /// 测试Rogue
    /// </summary>
    [ContextMenu( "testRandomChoose" )]
	public void testRandomChoose()
	{
		// Opens the chooser without a callback, for use from the inspector context menu.
		ChooseRogueUI_C.ShowUI( null );
	}

	/// <summary>
	/// 显示选择天赋界面
	/// </summary>
	public bool showChooseRogueSkillUI(System.Action<bool,RogueSkillDataStruct> choosedCall)
	{
        // Returns false without calling choosedCall when no chapter is loaded; otherwise the
        // callback is handed to the UI, or called at once with false and null when no skill can be
        // offered this round.
        if (cData == null || cData.curChapterInfo == null) return false;

        if ( RogueMaker.Instance.canRandomRogueSkill( cData.curChapterInfo.chapterid, EnemyMaker.Instance.getNowFightRound() ) )
		{
            ChooseRogueUI_C.ShowUI(choosedCall);
            return true;
		}

		if (choosedCall != null) choosedCall(false,null);		
		return false;
    }
    /// <summary>
    /// 设置战士配置数据
    /// </summary>
    private bool setMakerUseType()
	{
		// Clearing first keeps types from piling up across battles; with no cards deployed a fixed
		// default set of four types is used, otherwise every card id in the player's list.
		SoldierMaker.Instance.usedType.Clear();
		Dictionary<int, int> cardList = PlayerManager.Instance.GetCardList();
		if( cardList.Count == 0 )
		{
			SoldierMaker.Instance.usedType.Add( 1001 );
			SoldierMaker.Instance.usedType.Add( 1002 );
			SoldierMaker.Instance.usedType.Add( 1004 );
			SoldierMaker.Instance.usedType.Add( 1005 );
			return true;
		}
		foreach( int id in cardList.Values )
		{
			SoldierMaker.Instance.usedType.Add( id );
		}
		return true;
	}

	/// <summary>
	/// 获取卡牌颜色
	/// </summary>
	/// <param name="cardId">卡牌ID</param>
	/// <returns>颜色索引</returns>
	public int getCardColor( int cardId )
	{
		// Returns the slot key plus one for the first slot holding this card, e.g. a card under
		// key 2 gives 3; a card not in the list gives 1.
		foreach( var item in PlayerManager.Instance.GetCardList() )
		{
			if( item.Value == cardId )
				return item.Key + 1;
			
		}
		return 1;
	}

	/// <summary>
	/// 清空游戏
	/// </summary>
	private void clearGame()
	{
        // Time scale goes back to 1 before anything else, so the next battle runs at normal speed.
        Time.timeScale = 1;
        roundActionNum = 0;
		curChapterId = -1;
		canRequestSettlement = false;
		playerRound = 1;
		comboNum = 0;
		// Stops only coroutines started on this object, which include the soldier and enemy round
		// coroutines, the hint animation and pending round changes.
		StopAllCoroutines();
		DamageManager.Instance.Clear();
		SoldierMaker.Instance.clearData();
		EnemyMaker.Instance.clearData();
		RogueMaker.Instance.clearData();
        WallDamageManager.Instance.Clear();
		EnemyManager.Instance.clearEnemy();
		SoldierManager.Instance.clearSolider();
		clearEffectList();
		roundFightTimes.Clear();
		// Set through the property, so the enemy-turn mask is hidden along with the state change.
		GameState = GameState.NULL;
		playerMoveCount = 0;
		getRogueCount = 0;
		allComboCount = 0;
		eleminateCount = 0;
		killEnemyCount = 0;
		totalHurtNum = 0;
		levelType = "";
		endType = "";
		soldierMask.SetActive( false );
		LevelDic.Clear();
		// The map leaves before its object is destroyed, and the reference is nulled, so a second
		// clearGame skips this block.
		if (mapComponent != null)
		{
			mapComponent.leaveMap();
            Destroy(mapComponent.gameObject);
            mapComponent = null;
        }
		canRequestSettlement = false;
		destroyAllLayersChildren();
		WarUI_C.CloseUI();
		Reborned = false;
		DingEnemyCount = 0;
		IsReboring = false;
		wall.clear();
		ADBuySkill = 0;
		FreeBuySkill = 0;

	}	

	/// <summary>
	/// 清除所有实例战斗容器
	/// </summary>
	public void destroyAllLayersChildren() {
		// Each loop walks a layer from the last child to the first; Destroy takes effect at the
		// end of the frame, so the objects stay children until then.
		for (int i = baseBulletLayer.childCount - 1; i >= 0; i--)
		{
			Destroy( baseBulletLayer.GetChild( i ).gameObject );
		}

		for (int i = baseEffectLayer.childCount - 1; i >= 0; i--)
		{
			Destroy( baseEffectLayer.GetChild( i ).gameObject );
		}

		for (int i = baseMapLayer.childCount - 1; i >= 0; i--) {
			Destroy( baseMapLayer.GetChild( i ).gameObject );
		}

		for (int i = EnemyManager.Instance.baseEnemyLayer.childCount - 1; i >= 0; i--) {
			Destroy( EnemyManager.Instance.baseEnemyLayer.GetChild( i ).gameObject );
		}

		for (int i = EnemyManager.Instance.tempEnemyLayer.childCount - 1; i >= 0; i--)
		{
			Destroy( EnemyManager.Instance.tempEnemyLayer.GetChild( i ).gameObject );
		}

		for (int i = SoldierManager.Instance.baseSoldierLayer.childCount - 1; i >= 0; i--) {
			Destroy( SoldierManager.Instance.baseSoldierLayer.GetChild( i ).gameObject );
		}

		for (int i = SoldierManager.Instance.tempSoldierLayer.childCount - 1; i >= 0; i--) {
			Destroy( SoldierManager.Instance.tempSoldierLayer.GetChild( i ).gameObject );
		}
	}

	/// <summary>
	/// 游戏结束
	/// </summary>
	/// <param name="advance">是否提前结束</param>
	public void onGameOver( bool advance = false ) {
		// Coroutines are stopped before the repeat check, so even a call that is ignored halts
		// running rounds; once GAMEOVER is set, further calls do nothing unless advance is true.
		UnityEngine.Debug.Log( string.Format( "游戏结束，GameState = {0} , advance = {1} ", GameState, advance ) );
		StopAllCoroutines();
		if( !advance && GameState == GameState.GAMEOVER )
			return;
		GameState = GameState.GAMEOVER;
		bool win;
		// Only Win counts as a win; Fail, Quit, an empty endType and any other value are losses.
		switch(endType)
		{
			case "Win":
				win = true;
				break;
			case "Fail":
			case "Quit":
				win = false;
				break;
			default:
				win = false;
				break;
		}
		
		UnityEngine.Debug.Log(string.Format("是否通关了游戏：{0}", win));
		// In the reward callback, only Fail offers a revive; declining it, or any other end type,
		// shows the game-over screen with that reward.
		PlayerManager.Instance.EndGame((ReceiveUserSpecailTempData reward) =>
		{
			if (endType == "Fail")
			{
				IsReboring = true;
				RebornUI_C.ShowUI((bool reborn) =>
				{
					if (reborn)
					{
						StartCoroutine(DoReborn());
					}
					else
					{
						GameOverUI_C.ShowUI(reward, win);
					}
				});
			}
			else
			{
				GameOverUI_C.ShowUI(reward, win);
			}

		}, curChapterId, EnemyMaker.Instance.getNowFightRound(), win, killEnemyCount);
		// Saved progress for the chapter is cleared right after the end request is sent, without
		// waiting for its callback.
		clearWarGameData( curChapterId );
	}

	private IEnumerator DoReborn()
	{
		// Waits in 0.1 s steps until no enemy attack is running, then writes gameState directly,
		// so the mask is not toggled here.
		while (EnemyManager.Instance.InAttacking)
		{
			yield return new WaitForSeconds(0.1f);
		}
		gameState = GameState.CHOOSESOLDIER;
		// Must be cleared before changeRound, which refuses to switch rounds while a revive is
		// pending.
		IsReboring = false;
		wall.ClearBuff();
		// Life is set to 0 and refilled by half of max life, so the revived wall always has
		// exactly half, e.g. max 800 gives 400, whatever it had before.
		wall.life = 0;
		wall.DoReplyLife(wall.maxLife * 0.5f);
		// Resetting the index makes changeRound start with the soldier round.
		roundActionNum = 0;
		changeRound();
	}

	/// <summary>
	/// 退出战斗
	/// </summary>
	[ContextMenu( "leaveWarMap" )]
	public void leaveWarMap()
	{
		UnityEngine.Debug.Log( "退出战场" );
		// Unlike enterGame, leaving also empties the object pool and stops the music.
		clearGame();
		MYPool.Instance.clearAll();
		SoundManager.Instance.StopBGM();
	}


    /// <summary>
    /// 主动退出战斗
    /// </summary>
    private void onClickQuitGame()
	{
		// Passes advance as false, so a quit after the game is already over is ignored by
		// onGameOver.
		endType = "Quit";
		onGameOver( false );
	}


	/// <summary>
	/// 攻击力加坑
	/// </summary>
	public void onAttackUp( System.Action callBack )
	{
		// The callback runs only when comboNum is 0 or 1, and comboNum is reset in both cases.
		if( comboNum < 2 && callBack != null )
			callBack();	//combo等于1时队伍攻击力加成
		comboNum = 0;
	}

	/// <summary>
	/// 关闭连击
	/// </summary>
	public void hideCombo() {
        TermManager.Instance.TermTrigger(9);
        // Resets the chain counter and notifies listeners through OnHideCombo; term trigger 9
        // fires first.
        comboNum = 0;
		EventManager.Instance.CallAction( EventEnum.OnHideCombo );
	}


	/// <summary>
	/// 击杀敌人
	/// </summary>
	/// <param name="index">敌人索引</param>
	/// <param name="pos">坐标</param>
	public void onKillEnemy( Vector2Int index, Vector3 pos )
	{		
		// Each kill lowers DingEnemyCount, which DoChangeRound polls until it is 0 or less, and
		// adds to the kill total that is saved and passed to EndGame.
		DingEnemyCount--;
		killEnemyCount ++;
		TermManager.Instance.TermTrigger(8);
	}

	void Update()
	{
		// Input and the idle hint countdown run every frame in any state; tipsUpdate filters by
		// state itself.
		onClick();
		tipsUpdate();
	}

	void FixedUpdate()
	{
		// Adds to the newest round slot only; inside FixedUpdate Time.deltaTime returns the fixed
		// step, so the total is scaled game time and stops when timeScale is 0.
		if( GameState == GameState.GAMEOVER || roundFightTimes == null  )
			return;
		int c = roundFightTimes.Count;
		if( c == 0 )
			return;
		roundFightTimes[c - 1]+= Time.deltaTime;
	}
	/// <summary>
	/// 随时判断点击地图
	/// </summary>
	private void onClick()
	{
		// While the rogue skill chooser is open, clicks are not passed to soldiers at all.
		if (inChooseRogueSKill)
		{
			return;
		}
		// A held left button closes any open rogue tip before the soldier click handler runs.
		if( Input.GetMouseButton( 0 ) && RogueTipsUI_C.Instance  != null )
			RogueTipsUI_C.Instance.closeAni();
		SoldierManager.Instance.onClickSoldier();
	}

	/// <summary>
	/// 魔物位置互换提示更新
	/// </summary>
	private void tipsUpdate()
	{
		// Counts down only in CHOOSESOLDIER with no soldier selected; waitForTipsTime is the
		// countdown itself, so its inspector value is used up.
		if( SoldierManager.Instance.inClickSoldierState || this.GameState != GameState.CHOOSESOLDIER )
			return;
		// Once the timer drops below 0 this branch stops running, so the hint fires once until the
		// field is set again.
		if( waitForTipsTime >= 0 )
		{
			waitForTipsTime -= Time.deltaTime;
			if( waitForTipsTime <= 0 )
			{

				// Requests a random swap that would make an elimination, passing along whether the
				// guide UI is open.
				EleminateSearchResult eleSearch = SoldierMaker.Instance.getRandomWaitEleminate( UIManager.Instance.isShowUI( "GuildUI" ) );
				if( eleSearch != null )
				{
					Soldier soldier = SoldierManager.Instance.getSoldierByIndex( eleSearch.keyIndex );
					Soldier targetSoldier = SoldierManager.Instance.getSoldierByIndex( eleSearch.changeIndex );
					// Gives up if either cell is empty or holds a fixed soldier; the timer is
					// already spent, so this countdown shows no hint.
					if( soldier == null || targetSoldier == null )
						return;
					if( !soldier.canMove || !targetSoldier.canMove )
						return;
					if( tipsChanges == null )
						tipsChanges = new List<Soldier>();
					tipsChanges.Clear();
					tipsChanges.Add( soldier );
					tipsChanges.Add( targetSoldier );
					// Only one hint animation runs at a time; the previous coroutine is stopped
					// before the new one starts.
					if( tipsCoroutine != null )
						StopCoroutine( tipsCoroutine );
					tipsCoroutine = SoldierManager.Instance.tipsChangeSoldier( soldier, targetSoldier );
					StartCoroutine( tipsCoroutine );
				}
			}
		}
	}

	/// <summary>
	/// 关闭魔物对调动画
	/// </summary>
	public void StopTipsChange()
	{
		// Stops the hint animation and puts both hinted soldiers back at the positions of their
		// grid indices, undoing any partial swap; the list is kept, so a second call just places
		// them again.
		if( tipsCoroutine != null )
		{
			StopCoroutine( tipsCoroutine );
			tipsCoroutine = null;
		}
			
		if( tipsChanges == null )
			return;
		for( int i = tipsChanges.Count - 1; i >= 0; i -- )
		{
			Soldier soldier = tipsChanges[i];
			if( soldier != null )
			{
				soldier.StopMove();
				soldier.transform.localPosition = SoldierManager.Instance.getSoldierPositionByIndex( soldier.index.x, soldier.index.y );
			}
		}
	}

	/// <summary>
	/// 补充敌人后
	/// </summary>
	/// <returns></returns>
	IEnumerator onFillEnemySuccess()
	{
		// Points the cycle back at the soldier step, then waits 1.1 s before searching again.
		roundActionNum = 0;
		yield return new WaitForSeconds(1.1f);
		searchCanEleminate();
	}

	/// <summary>
	/// 填充竖列敌人
	/// </summary>
	public void DoFillEnemy()
	{
		// After the fill, the cycle is forced back to index 0: the soldier round starts and the
		// index is left at 1, so the next changeRound runs the enemy round.
		EnemyManager.Instance.fillEnemy(true, () =>
		{
			roundActionNum = 0;
			roundActionList[roundActionNum]?.Invoke();
			roundActionNum = (roundActionNum + 1) % roundActionList.Count;
		});
	}

	/// <summary>
	/// 进入产生消除检索
	/// </summary>
	public void searchCanEleminate()
	{
		// Setting SEARCHELEMINATE first blocks re-entry; when there are no pending eliminations
		// the method returns with the state left at SEARCHELEMINATE.
		if( GameState == GameState.GAMEOVER || GameState == GameState.SEARCHELEMINATE )
			return;
		GameState = GameState.SEARCHELEMINATE;
		if ( SoldierMaker.Instance.EleminateSearchArr.Count > 0 )
        {
            // Eliminations are pending but the enemy board is empty: enemies are refilled first
            // and onFillEnemySuccess takes over after the fill.
            if (EnemyManager.Instance.enemies.Count == 0)
            {
                UnityEngine.Debug.Log("searchCanEleminate----------等待补充敌人");
                EnemyManager.Instance.fillEnemy(true, () =>
                {
                    StartCoroutine(onFillEnemySuccess());
                }
                );
            }
            else
            {
                UnityEngine.Debug.Log("进入直接消除逻辑");
                SoldierManager.Instance.ElenimateSoldier();
            }
        }
    }

    /// <summary>
    /// 切换行动回合
    /// </summary>
    [ContextMenu( "changeRound" )]
	public void changeRound()
	{
        // Refused while a revive is pending; DoReborn clears IsReboring and then calls back in.
        if(IsReboring)
        {
			UnityEngine.Debug.Log("复活阶段，无法切换回合");
			return;
        }
        UnityEngine.Debug.Log("切换操作回合");
        SoldierMaker.Instance.clearItemEleminateCountKeyIndex();
        // An empty enemy board skips the normal cycle, and DoFillEnemy starts a soldier round
        // whichever step was next.
        if (EnemyManager.Instance.enemies.Count == 0)
        {
            UnityEngine.Debug.Log("changeRound--------等待补充敌人");
            DoFillEnemy();
            return;
        }

        StartCoroutine(DoChangeRound());
    }

	/// <summary>
	/// 切换回合
	/// </summary>
	/// <returns></returns>
	protected IEnumerator DoChangeRound()
	{
		// Polls every 0.5 s until no eliminations are in progress, then runs the current step and
		// advances; e.g. index 1 runs the enemy round and wraps to 0.
		while (DingEnemyCount > 0)
		{
			yield return new WaitForSeconds(0.5f);
		}

		roundActionList[roundActionNum]?.Invoke();
		roundActionNum = (roundActionNum + 1) % roundActionList.Count;

	}


	/// <summary>
	/// 重新产生战士
	/// </summary>
	[ContextMenu( "rebornSoldier" )]
	public void rebornSoldier()
	{
		UnityEngine.Debug.Log( "没有可以产生消除的逻辑，全部重新生成" );
		// Soldiers, maker data and enemy occupancy are cleared before makeSoldier builds a fresh
		// grid.
		SoldierManager.Instance.clearSolider();
		SoldierMaker.Instance.clearData();
		EnemyManager.Instance.ClearOccupy();
		StartCoroutine( SoldierManager.Instance.makeSoldier() );
	}
	
	/// <summary>
	/// 获取一个指定tag与对象的实例
	/// </summary>
	/// <param name="obj">对象</param>
	/// <param name="tag">对象tag</param>
	/// <returns>指定生物</returns>
	public Creature getCreatureByTagAndObj( GameObject obj, string tag )
	{
		// Tags other than Soldier and Enemy give null, as in the two lookups below.
		switch( tag )
		{
			case "Soldier":
				return SoldierManager.Instance.getSoldierByGameObject( obj );
			case "Enemy":
				return EnemyManager.Instance.getEnemyByGameObject( obj );
		}
		return null;
	}
	
	/// <summary>
	/// 获取随机目标后，该目标可能由于被保护而再指定目标
	/// </summary>
	/// <param name="obj">攻击者的实例引用</param>
	/// <param name="tag">攻击目标的标签</param>
	/// <param name="rangeX">x方向上的行数范围</param>
	/// <param name="rangeY">y方向上的列数范围</param>
	/// <param name="attackKey">攻击Key字符串</param>
	///  <returns>指定对象</returns>
	public Creature getRandomCreatureInRange( GameObject obj, string tag, int rangeX, int rangeY, string attackKey = "" )
	{
		switch( tag )
		{
			case "Enemy":
				return EnemyManager.Instance.getRandomEnemyInRange( obj, rangeX, rangeY, attackKey );				
			case "Soldier":
				return SoldierManager.Instance.getRandomSoldierInRange( obj, rangeX, rangeY, attackKey );
		}
		return null;
	}

	/// <summary>
	/// 获取一个指定tag范围内的随机的敌人或者魔物
	/// </summary>
	/// <param name="tag">tag名称</param>
	/// <returns>生物</returns>
	public Creature getRandomCreature( string tag )
	{
		switch( tag )
		{
			case "Enemy":
				return EnemyManager.Instance.getRandomEnemy(); ;
			case "Soldier":
				return SoldierManager.Instance.getRandomSoldier();
		}
		return null;
	}

	
	/// <summary>
    /// 判断攻击对象受伤
    /// </summary>
    /// <param name="attacker">攻击者</param>
    /// <param name="target">受击者</param>
    public void underAttackBetweenCreatures( Creature attacker, Creature target )
	{
		// Every hit on a creature goes through the same three steps: hitCreature, damage through
		// attackRangeCreature, then DoSkillEffect for knockback.
		if( target == null || attacker == null )
			return;
		SkillDataStruct attackerData = attacker.GetActiveSkillData();
		if( attackerData == null )
			return;
		List<Vector2Int> effectRange = attackerData.effect_range;
		// A null or empty effect_range does nothing.
		if( effectRange != null && effectRange.Count > 0 )
		{
			//singleTarget
			if( effectRange.Count == 1 )
			{
				Vector2Int pos = effectRange[0];
				// A single (0,0) offset is the plain single-target case; a creature never hits
				// itself.
				if( pos.Equals( Vector2Int.zero ) )
				{
					if( attacker == target )
						return;
					attacker.hitCreature( target );
					attackRangeCreature( attacker, target );
					DoSkillEffect( attacker, target );
					return;
				}
			}

			// In multi-cell patterns each offset is applied around the target; the list keeps a
			// creature from being hit twice when several offsets land on it.
			List<Creature> creatureArr = new List<Creature>();
			foreach ( Vector2Int pos in effectRange )
			{
				//同位置的直接~~~~
				if( pos.Equals( Vector2Int.zero ) )
				{
					// A (0,0) entry inside a larger pattern hits the target itself, again skipping
					// self-hits.
					if( attacker != target )
					{
						attacker.hitCreature( target );
						attackRangeCreature( attacker, target );
						DoSkillEffect( attacker, target );
					}
						
					continue;
				}
				Creature other = null;
				switch( target.tag )
				{
					case "Enemy":
						// The offset axes are swapped: pos.y shifts index.x and pos.x shifts
						// index.y, e.g. target (3,2) with offset (1,0) looks up cell (3,3).
						other = EnemyManager.Instance.getEnemyTarget(target.index.x + pos.y, target.index.y + pos.x );
						break;
					case "Soldier":
						other = SoldierManager.Instance.getSoldierByIndex(target.index.x + pos.y, target.index.y + pos.x );
						break;
				}

				if( other != null && !creatureArr.Contains( other ) )
				{
					creatureArr.Add( other );
					attacker.hitCreature( other );
					attackRangeCreature( attacker, other );
					DoSkillEffect( attacker, other );
				}
			}
			creatureArr.Clear();
			creatureArr = null;
		}
	}

    /// <summary>
    /// 伤害计算判断
    /// </summary>
    /// <param name="attacker"></param>
    /// <param name="target"></param>
    private void attackRangeCreature(Creature attacker, Creature target)
	{
		SkillDataStruct attackerskillData = attacker.GetActiveSkillData();
		if (attackerskillData == null) return;

		// setDamageToTarget gives the base damage; the critical and execute steps below only
		// change the value passed to underAttack.
		float damage = attacker.setDamageToTarget( target );

		//暴击
		float criticalRate = attacker.criticalRate;
		// A rate above 1 always crits; otherwise a roll in [0,1] at or below the rate crits, and a
		// crit multiplies damage by 1.5, e.g. 40 becomes 60.
		if (criticalRate > 0)
		{
			if (criticalRate > 1)
				damage *= 1.5f;
			else
			{
				float rate = UnityEngine.Random.Range(0, 1f);
				if (rate <= criticalRate)
					damage *= 1.5f;
			}
		}



		// Execute rule: if the hit would leave the target alive at or below terminate_percent of
		// max life, damage becomes its whole remaining life; e.g. life 100, max 200, damage 70
		// leaves 15%, so terminate_percent 20 turns the hit into 100.
		float hpPercent = (target.life - damage) / target.maxLife;//目标剩余血量百分比
		if (hpPercent > 0 && attackerskillData.terminate_percent > 0 && attackerskillData.terminate_percent / 100f >= hpPercent)
		{
			damage = target.life;
		}
		
		//jizhongtexiao
		if (target.tag == "Enemy")
		{
			// The Hit effect is shown only on enemies that are not knocked back (no repel, or
			// unable to move) and only for skills without a bullet resource; it is scaled to 1.34
			// and raised 0.5 above the enemy.
			if (attackerskillData.repel <= 0 || ((Enemy)target).canMove == false)
			{
				Enemy enemy = (Enemy)target;
				if (attackerskillData.bullet_res.Equals(""))
				{
					GetEffect<Hit>((Hit hit) =>
					{
						if (hit != null)
						{
							Vector3 hitPos = enemy.transform.position;
							hit.transform.localScale = new Vector3(1.34f, 1.34f, 1.34f);
							hitPos.y = hitPos.y + 0.5f;
							hit.transform.position = hitPos;
						}
					});
				}
			}
		}

        target.underAttack(attacker, damage);
    }

    /// <summary>
    /// 产生爆气球
    /// </summary>
    /// <param name="temp"></param>
    protected void createComboBall(Vector3 temp, float attack_up)
	{
		// No attack ball is made while comboNum is below 1.
		if( comboNum < 1 )
			return;

		// Registered in effectList so recoverSpecailBall can collect it later; it flies 0.5 s to a
		// point offset by the same random amount up to one unit on x, y and z, then plays its
		// animation.
		GetEffect<ComboBall>((ComboBall comboBall) =>
		{
			if( comboBall != null )
			{
				comboBall.transform.position = temp;
				comboBall.SetData(attack_up);
				addToEffectList(comboBall);

				Vector3 randomP = temp + Vector3.one * UnityEngine.Random.Range(-1f, 1f);
				comboBall.bezierMoveTo(randomP, 0.5f, 2, 0, () => { comboBall.playAni(); });
			}
		});
	}

	/// <summary>
	/// 产生补血气球
	/// </summary>
	/// <param name="temp"></param>
	protected void createReplyLifeBall( Vector3 temp, SkillDataStruct sData )
	{
		// Same flow as the attack ball, but it carries the skill data, whose damage_multiplier
		// replyLife reads as a fraction of wall max life.
		GetEffect<SpecailBall>( ( SpecailBall spBall ) =>
		{
			if( spBall != null )
			{
				spBall.transform.position = temp;
				spBall.SetData( sData );
				addToEffectList( spBall );

				Vector3 randomP = temp + Vector3.one * UnityEngine.Random.Range( -1f, 1f );
				spBall.bezierMoveTo( randomP, 0.5f, 2, 0, () => { spBall.playAni(); } );
			}
		} );
	}

	/// <summary>
	/// 产生技能气球
	/// </summary>
	/// <param name="skill_id"></param>
	/// <param name="temp"></param>
	public void createSpecailBall( int skill_id, Vector3 temp, float baseAttack )
	{
		// Skill id 0 or an unknown skill makes nothing; type 3 spawns a healing ball, type 4 an
		// attack ball worth damage_multiplier times baseAttack (e.g. 0.1 × 500 = 50), and other
		// types are ignored.
		if( skill_id == 0 )
			return;
		SkillDataStruct skillData = SkillConfig.Instance.GetItem( skill_id );
		if( skillData == null )
			return;

		switch( skillData.type )
		{
			//回血
			case 3:
				createReplyLifeBall( temp, skillData );
				break;
			//攻击力加成
			case 4:
				float attack_up = skillData.damage_multiplier * baseAttack;
				createComboBall(temp, attack_up);
				break;
		}
	}

	/// <summary>
	/// 回收气球加血
	/// </summary>
	/// <param name="call"></param>
	public void recoverSpecailBall( System.Action call )
	{
		// The combo is settled first, even when no balls are waiting.
		RogueManager.Instance.OnSettleCombo();//结算当前连击
		if (effectList.Count == 0 )
		{
			if( call != null )
				call();
			return;
		}

		List<SpecailBall> sList = new List<SpecailBall>();
		List<ComboBall> cList = new List<ComboBall>();
		// Balls are sorted by the sign strings InitEffectDic registers for SpecailBall and
		// ComboBall; any other effect stays in the list.
		for( int i = effectList.Count - 1; i >= 0; i -- )
		{
			if( effectList[i].sign == "sp_ball" )
			{
				SpecailBall sb = effectList[i] as SpecailBall;
				sList.Add( sb );
			}
			else if( effectList[i].sign == "qiu" )
			{
				ComboBall attackBall = effectList[i] as ComboBall;
				cList.Add( attackBall );
			}
		}

		if( sList.Count > 0 || cList.Count > 0 )
		{
			// With both kinds present, only the attack sequence gets call; it lasts about 0.8 s
			// against about 0.7 s for healing, so call runs once and after both.
			if( sList.Count > 0 )
				StartCoroutine( replyLife( sList, cList.Count > 0 ? null : call ) );
			if( cList.Count > 0 )
				StartCoroutine( totalAttackAni( cList, call ) );
		}
		else
		{
			if( call != null )
				call();
		}
	}

	/// <summary>
	/// 气球回复墙壁生命值
	/// </summary>
	/// <param name="list"></param>
	/// <param name="call"></param>
	protected IEnumerator replyLife( List<SpecailBall> sList, System.Action call )
	{
		// Sums damage_multiplier times wall max life over all healing balls, e.g. two balls at
		// 0.05 with max 1000 restore 100; they fly to the origin for 0.2 s and are recovered, then
		// the wall heals and its display refreshes with animation.
		yield return new WaitForSeconds( 0.3f );
		Vector3 moveTo = Vector3.zero;
		float moveDuring = 0.2f;
		float replyLife = 0;
		for( int i = sList.Count - 1; i >= 0; i -- )
		{
			replyLife += sList[i].SkillData.damage_multiplier * wall.maxLife;
			sList[i].bezierMoveTo( moveTo, moveDuring, 1, 0, null );
		}
		yield return new WaitForSeconds( moveDuring );
		for( int i = sList.Count - 1; i >= 0; i -- )
		{
			Instance.removeEffectFromList( sList[i] );
		}
		wall.DoReplyLife( replyLife );
		onUpdateWallLife( true );
		yield return new WaitForSeconds( 0.2f );
		if( call != null )
			call();
	}

	/// <summary>
	/// 攻击力提升ani
	/// </summary>
	/// <param name="cList"></param>
	/// <param name="call"></param>
	/// <returns></returns>
	protected IEnumerator totalAttackAni( List<ComboBall> cList, System.Action callBack )
	{
		// Sums attack_up of all balls, flies them to (2,0,0) and recovers them; the total is
		// truncated to an int before it is added, e.g. 12.6 + 7.9 = 20.5 adds 20, and BaseAttack
		// is the value setDataToWarData saves.
		yield return new WaitForSeconds( 0.5f );
		float attack_up = 0;
		float moveDuring = 0.1f;
		Vector3 moveTo = new Vector3( 2, 0, 0 );
		for( int i = cList.Count - 1; i >= 0; i -- )
		{
			attack_up += cList[i].attack_up;
			cList[i].bezierMoveTo( moveTo, moveDuring, 1, 0, null );
		}
		yield return new WaitForSeconds( moveDuring );
		for( int i = cList.Count - 1; i >= 0; i-- )
		{
			Instance.removeEffectFromList( cList[i] );
		}
		BaseAttack += (int)attack_up;
		EventManager.Instance.CallAction( EventEnum.OnAttackUp, (int)attack_up );
		SoundManager.Instance.PlaySound(83);
		yield return new WaitForSeconds( 0.2f );
		if( callBack != null )
			callBack();
	}

	/// <summary>
	/// 瞬时攻击邻近生物
	/// </summary>
	/// <param name="attacker"></param>
	/// <param name="target"></param>
	public void hitNearlyCreatureInInductive( Creature attacker, Creature target )
	{
		// Dispatches on the target's tag and does nothing for other tags; target must not be null,
		// since its tag is read directly.
		switch( target.tag )
		{
			case "Enemy":
				EnemyManager.Instance.hitNearlyCreatureInInductive( attacker, target );
				break;
			case "Soldier":
				SoldierManager.Instance.hitNearlyCreatureInInductive( attacker, target );
				break;
		}
	}

	/// <summary>
	/// 技能击中目标的效果
	/// </summary>
	/// <param name="attacker"></param>
	/// <param name="target"></param>
	public void DoSkillEffect( Creature attacker, Creature target )
	{
		if( target == null || attacker == null )
			return;
		SkillDataStruct skillData = attacker.GetActiveSkillData();
		if( skillData == null )
			return;
		// When addUnderAttackKey returns false for this attacker's key, the method stops and no
		// knockback is applied.
		if (!target.addUnderAttackKey(attacker.attackKey)) return;

		//击退效果
		if( skillData.repel > 0 && target.canMove )
			repelCreature( target, attacker.attackKey, skillData.repel );
	}

    /// <summary>
    /// 击退生物
    /// </summary>
    /// <param name="creature"></param>
    /// <param name="repelCellNum"></param>
    /// <param name="compulsion"></param>
    private void repelCreature( Creature creature,string attackKey, int repelCellNum, bool compulsion = false )
	{
		int posRow = creature.index.x;
		int posCol = creature.index.y;

		// Enemy knockback is left to EnemyManager; only soldiers are moved here.
		if (creature.tag == "Enemy")
		{
			EnemyManager.Instance.OnRepelEnemy((Enemy)creature, attackKey, repelCellNum, compulsion);
		}
		else if (creature.tag == "Soldier")
		{
			List<Soldier> removeList = new List<Soldier>();
			// Collects up to repelCellNum movable soldiers in a row above, at row-1, row-2 and so
			// on, stopping at row 0, an empty cell or a fixed soldier.
			for (int i = posRow - 1; i >= posRow - repelCellNum && i >= 0; i--)
			{
				Soldier before = SoldierManager.Instance.getSoldierByIndex(i, posCol);
				if (before != null && before.canMove)
				{
					removeList.Add(before);
				}
				else
				{
					break;
				}
			}
			// With nothing in the way the soldier does not move, even if the cells beyond are
			// empty.
			if (removeList.Count == 0)
			{
				return;
			}
			// The soldier takes the farthest collected row and each collected one shifts down a
			// row; e.g. a soldier at row 4 with repel 2 and movable soldiers at rows 3 and 2 ends
			// at row 2, and those move to rows 4 and 3.
			int posIndex = removeList[removeList.Count - 1].index.x;
			Vector3 soldierPos = SoldierManager.Instance.getSoldierPositionByIndex(posIndex, posCol);
			creature.setIndex(posIndex, posCol);
			creature.moveTo(soldierPos, 0.5f);

			foreach (var soldier in removeList)
			{
				posIndex = soldier.index.x + 1;
				soldierPos = SoldierManager.Instance.getSoldierPositionByIndex(posIndex, posCol);
				soldier.setIndex(posIndex, posCol);
				soldier.moveTo(soldierPos, 0.5f);
			}
		}
	}
	
	/// <summary>
	/// 获取指定区域内的最低血量生物
	/// </summary>
	/// <returns></returns>
	public Creature FindLowerLifeCreature( string tag, Vector2Int range, Vector2Int attackerIndex )
	{
		if( tag == "Enemy" )
		{
			// The window centres range.x rows on attacker y and range.y columns on attacker x,
			// clamped to 0..6; e.g. attacker (3,1) with range (3,3) gives rows 0..3 and columns
			// 2..5. Only the Enemy tag is handled.
			int firstRow = attackerIndex.y - range.x / 2;
			int lastRow = firstRow + range.x;
			if( firstRow < 0 )
				firstRow = 0;
			if( lastRow > 6 )
				lastRow = 6;

			int firstCol = attackerIndex.x - range.y/2;
			int lastCol = firstCol + range.y;
			if( firstCol < 0 )
				firstCol = 0;
			if( lastCol > 6 )
				lastCol = 6;

			return EnemyManager.Instance.GetLowerLifeEnemy( new Vector2Int( firstCol, firstRow ), new Vector2Int( lastCol, lastRow ) );
		}

		return null;
	}
	
	/// <summary>
	/// 获取定点追踪对象
	/// </summary>
	/// <param name="range">范围</param>
	/// <param name="tag">魔物或怪物判断</param>
	/// <param name="attackerIndex">施法者坐标</param>
	/// <returns>指定魔物/怪物</returns>
	public Creature getTracked( Vector2Int range, string tag, Vector2Int attackerIndex, bool isBuffSkill = false )
	{
		// A range of (0,99) or (0,0) gives no tracked target.
		if( ( range.x == 0 && range.y == 99 ) || range.Equals( Vector2Int.zero ) )
			return null;
		
		if( tag == "Soldier" )
		{
			return getTrackedSoldier( range, attackerIndex, isBuffSkill );
		}
		if( tag == "Enemy" )
		{
			return getTrackedEnemy( range, attackerIndex, isBuffSkill );
		}

		return null;
	}
	
	
	/// <summary>
	/// 获取定点追踪魔物
	/// </summary>
	/// <param name="range">范围</param>
	/// <param name="attackerIndex">施法者坐标</param>
	/// <returns>指定魔物</returns>
	protected Soldier getTrackedSoldier( Vector2Int range, Vector2Int attackerIndex, bool isBuffSkill )
	{
		// Uses the same clamped window; integer Random.Range excludes its upper bound, so lastRow
		// and lastCol are never picked, e.g. columns 2..5 yield 2, 3 or 4.
		int firstRow = attackerIndex.y - range.x / 2;
		int lastRow = firstRow + range.x;
		if( firstRow < 0 )
			firstRow = 0;
		if( lastRow > 6 )
			lastRow = 6;

		int firstCol = attackerIndex.x - range.y/2;
		int lastCol = firstCol + range.y;
		if( firstCol < 0 )
			firstCol = 0;
		if( lastCol > 6 )
			lastCol = 6;

		int targetIndex_x = 0;
		int targetIndex_y = 0;
		Soldier soldier = null;
		// Tries at most 100 random cells; a buff skill also rejects frozen soldiers, and when the
		// tries run out the result is null.
		int count = 100;
		do
		{
			if( -- count < 0 )
			{
				soldier = null;
				break;
			}
			targetIndex_x = UnityEngine.Random.Range( firstCol, lastCol );
			targetIndex_y = UnityEngine.Random.Range( firstRow, lastRow );

			soldier = SoldierManager.Instance.getSoldierByIndex( targetIndex_x, targetIndex_y );
		}
		while( soldier == null || ( isBuffSkill && soldier.inForzen ) );
		return soldier;
	}

	/// <summary>
	/// 获取定点追踪怪物
	/// </summary>
	/// <param name="range">范围</param>
	/// <param name="attackerIndex">施法者坐标</param>
	/// <returns>指定怪物</returns>
	protected Enemy getTrackedEnemy( Vector2Int range, Vector2Int attackerIndex, bool isBuffSkill )
	{
		// Same window and 100-try limit as getTrackedSoldier, with no frozen check.
		int firstRow = attackerIndex.y - range.x / 2;
		int lastRow = firstRow + range.x;
		if( firstRow < 0 )
			firstRow = 0;
		if( lastRow > 6 )
			lastRow = 6;

		int firstCol = attackerIndex.x - range.y/ 2;
		int lastCol = firstCol + range.y;
		if( firstCol < 0 )
			firstCol = 0;
		if( lastCol > 6 )
			lastCol = 6;
		int targetIndex_x = 0;
		int targetIndex_y = 0;
		Enemy enemy = null;
		int count = 100;
		do
		{
			if(-- count < 0 )
			{
				enemy = null;
				break;
			}
			targetIndex_x = UnityEngine.Random.Range( firstCol, lastCol );
			targetIndex_y = UnityEngine.Random.Range( firstRow, lastRow );

			enemy = EnemyManager.Instance.getEnemyTarget( targetIndex_x, targetIndex_y );
		}
		while( enemy == null );
		return enemy;
	}


	/// <summary>
	/// 判断前方是否遇到障碍
	/// </summary>
	/// <param name="creature"></param>
	/// <param name="compulsion"></param>
	/// <returns></returns>
	public bool haveObstacleBefore( Creature creature, bool compulsion )
	{
		// Tags other than Enemy and Soldier report no obstacle.
		switch (creature.tag)
		{
			case "Enemy":
				return haveObstacleBeforeInEnemyList((Enemy)creature,compulsion);
			case "Soldier":
				return haveObstacleBeforeInSoldierList( (Soldier)creature, compulsion );

		}

		return false;
	}
	
	protected bool haveObstacleBeforeInEnemyList( Enemy item, bool compulsion )
	{
		bool haveObstacle = false;
		// For each column the enemy spans (BodySize[0] from index.y), checks the move_cell_num
		// cells just ahead of its front edge at index.x - BodySize[1], or one cell without enemy
		// data; e.g. index (5,2), BodySize {2,1} and move 2 checks rows 3 and 4 in columns 2 and
		// 3.
		for( int i = item.index.y; i < item.index.y + item.BodySize[0] ; i ++)
		{
			for (int j = (item.enemyData == null ? 1:item.enemyData.move_cell_num) - 1; j >= 0; j --)
			{
				if (EnemyManager.Instance.getEnemyByIndex(item.index.x - item.BodySize[1] - j, i) != null)
					return true;
				if(haveObstacle)
					break;
			}
		}

		return haveObstacle;
	}
	
	protected bool haveObstacleBeforeInSoldierList( Soldier item, bool compulsion )
	{
		// Only the cell directly above (row-1) matters, and only a soldier there that cannot move;
		// an empty cell is not an obstacle.
		Soldier with = SoldierManager.Instance.getSoldierByIndex( item.index.x - 1, item.index.y );
		if( with  != null && with.canMove == false )
			return true;

		return false;
	}

	/// <summary>
	/// 被敌人攻击
	/// </summary>
	/// <param name="enemy"></param>
	public void onWallAttackedByEnemy( Enemy enemy )
	{
		// The hit is registered first, then the enemy computes its damage against the wall.
		enemy.hitCreature( wall );
		wall.underAttack( enemy, enemy.setDamageToTarget( wall ) );
	}





	/// <summary>
	/// 产生伤害球
	/// </summary>
	/// <param name="startPos"></param>
	protected void createDamageBall( Vector3 startPos )
	{
		// The ball is registered in effectList and flies 0.5 s from startPos to a fixed point,
		// then finishes and refreshes the wall display with animation.
		GetEffect<DamageBall>( ( DamageBall dball ) =>
		{
			if( dball != null )
			{
				Vector3 endPos = new Vector3( -2.4f, -7.7f, 0f );
				dball.transform.position = startPos;
				addToEffectList( dball );
				dball.bezierMoveTo( endPos, 0.5f, 2, 0, () =>
				{
					dball.onPlayEnd();
					onUpdateWallLife();
				} );
			}
		} );
	}
	

	/// <summary>
	/// 通知ui更新墙壁血量
	/// </summary>
	public void onUpdateWallLife( bool needAni = true )
	{
        // Needs a loaded map: mapComponent is null before enterGame's map callback and after
        // clearGame.
        mapComponent.onWallLifeUpdate( needAni );
		EventManager.Instance.CallAction( EventEnum.UpdateWallLife, needAni );
	}


	/// <summary>
	/// 保存当前章节的数据
	/// </summary>
	public void RecordMapData()
	{
        // The whole cached list is sent for the current chapter; nothing is sent before any war
        // data has been received.
        setCurChapterWarGameData();
        if ( gameData != null )
        {
            WebRequestManager.Instance.SetWarGameData( gameData, curChapterId );
        }
    }

	/// <summary>
	/// 获取子弹预制体
	/// </summary>
	private void getBulletPrefab()
	{
		string fileName = "war/bullet.unity3d".ToLower();
		BundleManager.Instance.LoadAssets( fileName );
	}

	/// <summary>
	/// 获取子弹预制体根据类型
	/// </summary>
	public void getBulletPrefabByType( string bullet_res, System.Action<GameObject> LoadAction )
	{
		// Fetches the prefab named bullet_res from the war/bullet bundle and asks MYPool for an
		// item under that key, parented to the bullet layer.
		BundleManager.Instance.GetGameObjectInBundle( "war/bullet", bullet_res, ( GameObject bulletobj ) =>
		 {
			 LoadAction?.Invoke( MYPool.Instance.getItem( bullet_res, bulletobj, baseBulletLayer, false ) );
		 } ); ;
	}

	/// <summary>
	/// Shared loader for the effect helpers below: looks up the name in the effect bundle and asks
	/// MYPool for an item under the effect layer; callers check the result for null.
	/// </summary>
	public void GetEffectPrefabByName( string name, System.Action<GameObject> LoadAction )
	{
		BundleManager.Instance.GetGameObjectInBundle( "effect", name, ( GameObject effectobj) =>
		{
			LoadAction?.Invoke( MYPool.Instance.getItem( name, effectobj, baseEffectLayer, false ) );
		} );
	}

	/// <summary>
	/// A pooled object without a ShootEffect gets one added, so the callback receives a component
	/// whenever the object loaded.
	/// </summary>
	public void getShootEffectByName( string effectName, System.Action<ShootEffect> LoadAction )
	{
		GetEffectPrefabByName( effectName, ( GameObject obj ) =>
		 {
			 if( obj == null )
				 LoadAction?.Invoke( null );
			 else
			 {
				 ShootEffect effect = obj.GetComponent<ShootEffect>();
				 if (effect == null)
					 effect = obj.AddComponent<ShootEffect>();
				 LoadAction?.Invoke( effect );
			 }
			 
		 }
		);
	}

	/// <summary>
	/// Same as getShootEffectByName, but with BoomEffect.
	/// </summary>
	public void getBoomEffectByName( string effectName, System.Action<BoomEffect> LoadAction )
	{
		GetEffectPrefabByName( effectName, ( GameObject obj ) =>
		{
			if( obj == null )
				LoadAction?.Invoke( null );
			else
			{
				BoomEffect effect = obj.GetComponent<BoomEffect>();
				if( effect == null )
					effect = obj.AddComponent<BoomEffect>();
				LoadAction?.Invoke( effect );
			}

		}
		);
	}
	/// <summary>
	/// 加入特效列表
	/// </summary>
	/// <param name="effect"></param>
	public void addToEffectList( BaseEffect effect )
	{
		// An effect already in the list is ignored, so it is recovered only once.
		foreach( var item in effectList )
		{
			if( item == effect )
				return;
		}
		effectList.Add( effect );
	}

	/// <summary>
	/// 删除特效
	/// </summary>
	/// <param name="effect"></param>
	public void removeEffectFromList( BaseEffect effect )
	{
		// The effect is recovered even when it was not in the list.
		effect.recover();
		effectList.Remove( effect );
	}

	/// <summary>
	/// 回收全部特效
	/// </summary>
	public void clearEffectList()
	{
		// Recovers each remaining effect from the back; entries whose objects were destroyed
		// compare equal to null and are skipped, and the final Clear removes them.
		for (int i = effectList.Count - 1; i >= 0; i--)
		{
			BaseEffect effect = effectList[i];
			if (effect != null)
			{
				effect.recover();
				effectList.RemoveAt( i );
			}
		}
		effectList.Clear();
	}

	/// <summary>
	/// 震动
	/// </summary>
	public void shakePhone()
	{
		JavaCall.Instance.OnVibrator(new long[] { 0, 150 }, -1);
	}

	/// <summary>
	/// 震动主屏幕
	/// </summary>
	[ContextMenu( "shakeScreen" )]
	public void shakeScreen()
	{
		// Returns to the origin and completes any running tween first, so shakes that overlap do
		// not leave the layer offset; after the 0.5 s shake it returns to the origin again.
		transform.position = Vector3.zero;
		transform.DOComplete( false );
		transform.DOShakePosition( 0.5f, 
			new Vector3( 0.1f, 0.1f, 0 ), 
			10, 
			90, 
			false, 
			true ).OnComplete(() => { transform.position = Vector3.zero; });
	}
	/// <summary>
	/// 产生墙壁对象
	/// </summary>
	public Wall wall
	{ get; private set; }



	/// <summary>
	/// 获取当前地图数据
	/// </summary>
	public ChapterData cData { get; private set; }

	/// <summary>
	/// 获取对应scene容器的场景物体
	/// </summary>
	/// <param name="id"></param>
	private void getMapByChapterId( int id, System.Action<BaseMap> LoadAction )
	{
		// An unknown chapter reports null, which enterGame logs before it stops; otherwise the map
		// prefab is instantiated under the map layer and initialised before the callback.
		ChapterInfo chapter = ChapterConfig.Instance.GetValue(id);
		if( chapter == null )
		{
			LoadAction?.Invoke( null );
			return;
		}
		BundleManager.Instance.GetGameObjectInBundle( "map", chapter.map, ( GameObject map ) =>
		{
			BaseMap bMap = Instantiate(map, baseMapLayer ).GetComponent<BaseMap>();
			bMap.Init();
			LoadAction?.Invoke(bMap);
		} );
	}

	void OnDestroy()
	{
		// Clears the singleton and removes the six listeners Awake added.
		_instance = null;
		EventManager.Instance.RemoveAction( EventEnum.CompleteBattleOnce, GetCall );
		EventManager.Instance.RemoveAction( EventEnum.LeaveWarMap, GetCall );
		EventManager.Instance.RemoveAction( EventEnum.EnemyCompleteBattleOnce, GetCall );
		EventManager.Instance.RemoveAction( EventEnum.QuitGame, GetCall );
		EventManager.Instance.RemoveAction( EventEnum.OnChooseRogueSkill, GetCall );
		EventManager.Instance.RemoveAction( EventEnum.OnEnemyHit, GetCall );
	}

	private void GetCall( EventEnum _type, params object[] args )
	{
		// Battle-end events forward their args to the managers; OnChooseRogueSkill expects args[0]
		// to be a RogueSkillDataStruct.
		switch( _type )
		{
			case EventEnum.CompleteBattleOnce:
				SoldierManager.Instance.OnSoldierAttackEnd( args );
				break;
			case EventEnum.EnterWarMap:
				enterGame();
				break;
			case EventEnum.LeaveWarMap:
				leaveWarMap();
				break;
			case EventEnum.EnemyCompleteBattleOnce:
				EnemyManager.Instance.onEnemyAttackEnd( args );
				break;
			case EventEnum.QuitGame:
				onClickQuitGame();
				break;
			case EventEnum.OnChooseRogueSkill:
				RogueManager.Instance.onGetRogueSkill((RogueSkillDataStruct)args[0], false);
				break;
			case EventEnum.OnEnemyHit:
				onEnemyHit();
				break;


		}
	}
	public void AddSoldierLevel(int id, int level, int count, bool isChooseRogue = false)
	{
		List<int> cList = null;
		// LevelDic holds a list of queued level entries per soldier type id; a level above the
		// list's first entry clears the list before new entries are added.
		if (LevelDic.ContainsKey(id))
		{
			cList = LevelDic[id];
			if (cList.Count > 0 && level > cList[0])
				cList.Clear();
		}
		else
		{
			cList = new List<int>();
			LevelDic.Add(id, cList);
		}
		// For a rogue choice, up to count existing soldiers of this type below the level are
		// upgraded on the spot, each using one count, and only the remaining count is queued; e.g.
		// count 3 with two lower soldiers upgrades both and queues one entry.
		if (isChooseRogue)
		{
			SoldierType type = (SoldierType)id;
			bool isPlaySound = false;
			foreach (var item in SoldierManager.Instance.Soldiers)
			{
				if (item.soldierType == type && count > 0 && item.level < level)
				{
					isPlaySound = true;
					count--;
					item.playAttackUpAni();
					item.level = level;
					item.ChangeSkinByLevel(level);
				
				}
			}
			if (isPlaySound)
			{
				SoundManager.Instance.PlaySound(81);
			}

		}
		for (int i = 0; i < count; i++)
		{
			cList.Add(level);
		}
	}

	/// <summary>
	/// 获取等级数据
	/// </summary>
	/// <param name="id"></param>
	/// <returns></returns>
	public int GetSoliderLevel(int id)
	{
		return 2;
	}

    [ContextMenu("增加体力")]
    public void AddHealth()
    {
        // Context-menu helpers read their amounts from the serialized fields add_health, add_card
        // and exp.
        PlayerManager.Instance.Health += add_health;
    }
    
    [ContextMenu("添加卡牌")]
    public void AddCard()
    {
        // The card change is saved at once.
        PlayerManager.Instance.AddCard(add_card, 1);
        PlayerManager.Instance.SaveCardData();
    }
    
    [ContextMenu("打开设置")]
    public void OpenSetting()
    {
        SettingUI_C.ShowUI();
    }
    [ContextMenu("随机特殊道具")]
    public void RandomSpeacial()
    {
        // Picks one of the three special types with equal chance; integer Random.Range excludes
        // arr.Length.
        EleminateType[] arr = { EleminateType.FOUR,EleminateType.DING,EleminateType.FIVE};
        int index = UnityEngine.Random.Range(0, arr.Length);
        SoldierManager.Instance.MakeSpecailSoldier(arr[index]);
    }
    [ContextMenu("一键升级")]
    public void LevelUp()
    {
        // Sets every soldier to level 3, queues one level-3 entry per soldier in LevelDic and
        // updates its skin.
        foreach(var item in SoldierManager.Instance.Soldiers)
        {
            item.level = 3;
            AddSoldierLevel((int)item.soldierType, 3, 1);
            item.ChangeSkinByLevel(item.level);
        }
    }
    [ContextMenu("添加卡牌经验")]
    public void AddCardExp()
    {
        PlayerManager.Instance.AddCard(add_card, exp);
        PlayerManager.Instance.SaveCardData();
    }

    /// <summary>
    /// 添加上报
    /// </summary>
    /// <param name="g_action"></param>
    public void DoReport(string g_action)
	{
		// Returns when no chapter data is loaded; otherwise it reports the action with the chapter
		// name, the current round and the total fight time in whole seconds, e.g. 42.9 s becomes
		// 42.
		if (cData == null || cData.curChapterInfo == null)
			return;
		XGame.KVItems kv = new XGame.KVItems ();
        kv.Add("g_action", g_action);
        kv.Add("chapter_name", cData.curChapterInfo.name_report);
		kv.Add ("lv_id", EnemyMaker.Instance.getNowFightRound ());
		kv.Add ("lv_time",  (int)totalFightTime);
		SDKManager.Instance.ReportMultipleEvent("game", kv);
	}

	#region Debug
	/// <summary>
	/// Draws a red wire cube 4 units below each cell of the 6×6 grid that is marked as unable to
	/// move.
	/// </summary>
	private void OnDrawGizmos()
	{
		SoldierMaker maker = SoldierMaker.Instance;
		Gizmos.color = Color.red;
		for (int i = 0; i < 6; i++)
		{
			for (int j = 0; j < 6; j++)
			{
				CanMoveData data = maker.getCanMoveDataByIndex(i, j);
				if (data != null)
				{
					if (!data.canMove)
					{
						Vector3 pos = SoldierManager.Instance.getSoldierPositionByIndex(i, j);
						pos.y -= 4;
						Gizmos.DrawWireCube(pos, new Vector3(1, 1, 1));

					}
				}
			}
		}


	}


	#endregion


	#region 特效中心

	/// <summary>
	/// Maps effect component types to prefab names in the effect bundle; GetEffect also copies the
	/// name into sign, which recoverSpecailBall filters on.
	/// </summary>
	private Dictionary<Type, string > _effectDic;

	/// <summary>
	/// 加载以类型名命名的Buff特效
	/// </summary>
	/// <param name="LoadAction"></param>
	public void GetBuffEffect<T>(System.Action<T> LoadAction) where T : BaseBuff
	{
		// The prefab name is the class name itself, e.g. FireBuff loads the prefab named FireBuff,
		// so buffs need no entry in _effectDic.
		Type t = typeof(T);
		GetEffectPrefabByName(t.Name, (GameObject obj) =>
		{
			if (obj == null)
			{
				LoadAction?.Invoke(null);
			}
			else
			{
				T effect = obj.GetComponent<T>();
				if (effect == null)
					effect = obj.AddComponent<T>();
				effect.sign = t.Name;
				LoadAction?.Invoke(effect);
			}

		});
	}

	private void InitEffectDic()
	{
		// Dictionary.Add throws on a duplicate key, so each type can be registered only once.
		_effectDic = new Dictionary<Type, string>();

		_effectDic.Add(typeof(SpecailBall), "sp_ball");
		//墙壁伤害
		_effectDic.Add(typeof(WallDamageEffect), "wall_damage");
		_effectDic.Add(typeof(EleminateDing), "ding_effect");
		_effectDic.Add(typeof(DingBgEffect), "dingBg_effect");
		_effectDic.Add(typeof(EleminateFour), "heng_effect");
		_effectDic.Add(typeof(ArrowEffect), "arrow_effect");
		_effectDic.Add(typeof(ComboEffect), "lianji");
		_effectDic.Add(typeof(EnemyDie), "enemy_die");
		_effectDic.Add(typeof(DamageBall), "damage_ball");
		_effectDic.Add(typeof(Hit), "jizhong");
		_effectDic.Add(typeof(Damage), "shanghai");
		_effectDic.Add(typeof(FireBuff), "FireBuff");
		_effectDic.Add(typeof(IceBuff), "IceBuff");
		_effectDic.Add(typeof(BoltBuff), "BoltBuff");
		_effectDic.Add(typeof(IceBrokenEffect), "bing_buff_die");
		_effectDic.Add(typeof(BoltLineEffect), "bolt_line_effect");
		_effectDic.Add(typeof(ComboBall), "qiu");
		//光效
		_effectDic.Add(typeof(GlowEffect), "glow");
		//攻击力提示
		_effectDic.Add(typeof(AttackUpIcon), "attack_up_icon");
		_effectDic.Add(typeof(AttackUpParticle), "gongji_buff");
		_effectDic.Add(typeof(WallUnderAttack), "WallUnderAttack");
		_effectDic.Add(typeof(LaserLineEffect), "laserLine");
		_effectDic.Add(typeof(RushEffect), "cong");
		_effectDic.Add(typeof(RushsBoomEffect), "zhuang_boom");
		_effectDic.Add(typeof(Die), "die2");
		_effectDic.Add(typeof(MantisDieEffect), "duyeqiu");
		_effectDic.Add(typeof(SmallAgaricDie), "SmallAgaricDie");
		_effectDic.Add(typeof(BatIceBoom), "bat_ice_boom");
		_effectDic.Add(typeof(HIceBoom), "HIceBoom");
		_effectDic.Add(typeof(IceBreath), "IceBreath");
		_effectDic.Add(typeof(ColdWave), "ColdWave");
		_effectDic.Add(typeof(WallReplyEffect), "WallReplyEffect");		
		_effectDic.Add(typeof(StarAni), "StarAni"); 
	}

	public void GetEffect<T>(System.Action<T> LoadAction) where T : BaseEffect
	{
		Type t = typeof(T);
		// A type not registered in _effectDic gets a null callback right away; a registered type
		// is loaded through GetEffectPrefabByName and gets the component if it lacks one.
		if (_effectDic.ContainsKey(t))
		{
			GetEffectPrefabByName(_effectDic[t], (GameObject obj) =>
			{
				if (obj == null)
				{
					LoadAction?.Invoke(null);
				}
				else
				{
					T effect = obj.GetComponent<T>();
					if (effect == null)
						effect = obj.AddComponent<T>();
					effect.sign = _effectDic[t];
					LoadAction?.Invoke(effect);
				}

			});
		}
		else
		{
			LoadAction?.Invoke(null);
		}

		
	}

	/// <summary>
	///加载指定的激光线特效
	/// </summary>
	/// <param name="prefabName">激光线预置资源</param>
	/// <param name="LoadAction"></param>
	public void GetLaserLine(string prefabName,System.Action<LaserLineEffect> LoadAction)
	{		
		// Unlike the other loaders, a prefab without a LaserLineEffect yields null instead of
		// having the component added; sign is set to the prefab name.
		GetEffectPrefabByName(prefabName, ( GameObject obj ) =>
		{
			if( obj == null )
			{
				LoadAction?.Invoke( null );
			}
			else
			{
				LaserLineEffect effect = obj.GetComponent<LaserLineEffect>();
				if( effect == null )
				{
					LoadAction?.Invoke( null );
				}
				else
				{
					effect.sign = prefabName;
					LoadAction?.Invoke( effect );
				}
			}
	
		} );
	}


	/// <summary>
	/// 加载指定的粒子特效
	/// </summary>
	/// <param name="prefabName">粒子特效预置资源</param>
	/// <param name="LoadAction"></param>
	public void GetParticleEffect(string prefabName, System.Action<BaseParticleEffect> LoadAction)
	{
		// Adds a BaseParticleEffect when the object lacks one and tags it with the prefab name as
		// its sign.
		GetEffectPrefabByName(prefabName, (GameObject obj) =>
		{
			if (obj == null)
			{
				LoadAction?.Invoke(null);
			}
			else
			{
				BaseParticleEffect effect = obj.GetComponent<BaseParticleEffect>();
				if (effect == null)
				{
					effect = obj.AddComponent<BaseParticleEffect>();
				}
				effect.sign = prefabName;
				LoadAction?.Invoke(effect);
			}

		});
	}

	#endregion



}
