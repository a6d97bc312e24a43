/*
 * Keeps one lazily created manager for every enemy-side unit on a 6x6 grid, held in separate
 * lists: main enemies (including bosses), summoned units, occupiers placed on soldier cells, and
 * attached items. It spawns units from a type grid by loading prefabs from a bundle through a
 * pool, finds free anchor cells for multi-cell bodies, and converts a grid index into a board
 * position. The enemy round runs as a step machine. changeStep looks up a callback in stepCallDic,
 * each "call" step queues the acting units in actionEnemyList and triggers them, and
 * onEnemyAttackEnd removes each finished unit and advances the step once that list is empty. The
 * rest of the class answers targeting, skill-range, push and move queries over the same lists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class EnemyManager
{
    /// <summary>
    /// Created on first access to Instance, never replaced by code here, and shared by every
    /// caller.
    /// </summary>
    private static EnemyManager _instance;
    public static EnemyManager Instance
    {
        get
        {
            // The first access builds the manager and runs Init. Init reads
            // WarManager.Instance.transform, so WarManager.Instance must already exist at that
            // moment.
            if (_instance == null)
            {
                _instance = new EnemyManager();
                _instance.Init();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Main board units, bosses included. Occupancy checks (getEnemyByIndex, getEnmptyIndex,
    /// CanMakeInHere) read only this list and summonerList.
    /// </summary>
    public List<Enemy> enemies;
    /// <summary>
    /// Units whose action in the current step has started but not yet reported its end. The step
    /// advances only when this list empties. Bosses are also added here as soon as their prefab
    /// loads (see makeEnemyByIndex).
    /// </summary>
    public List<Enemy> actionEnemyList;
    public Transform baseEnemyLayer;
    public Transform tempEnemyLayer;
    /// <summary>
    /// Runs once from Instance. It must build every list and the step table before anything else
    /// touches them, because the other methods assume these fields are non-null.
    /// </summary>
    private void Init()
    {
        // Finds child transforms by name. A missing child leaves the layer null, and pooled units
        // would then be parented to null.
        baseEnemyLayer = WarManager.Instance.transform.Find("enemyLayer");
        tempEnemyLayer = WarManager.Instance.transform.Find("tempEnemyLayer");

        enemies = new List<Enemy>();
        actionEnemyList = new List<Enemy>();
        summonerList = new List<Enemy>();
        itemList = new List<Enemy>();
        makeOccupyDatas = new List<MakeOccupyData>();
        // Starts loading the enemy bundle with no callback, so later GetGameObjectInBundle calls
        // can be served from it.
        getEnemyPrefab();

        // Step keys come in pairs: 0/1 boss, 2/3 summoned/occupier/item, 4/5 special, 6/7 normal,
        // 8 round end. Even keys queue and trigger units. onEnemyAttackEnd's changeStep(++step)
        // moves from an even key to the following odd "end" key, which then jumps to the next even
        // key.
        stepCallDic = new Dictionary<int, System.Action>();

        stepCallDic.Add(0, onBossActionCall);
        stepCallDic.Add(1, onBossActionEnd);
        stepCallDic.Add(2, onSummorActionCall);
        stepCallDic.Add(3, onSummorActionEnd);
        stepCallDic.Add(4, onSpecialActionCall);
        stepCallDic.Add(5, onSpecialActionEnd);
        stepCallDic.Add(6, onNormalActionCall);
        stepCallDic.Add(7, onNormalActionEnd);
        // The method group converts to System.Action, so this binds the parameterless protected
        // onEnemyAttackEnd, not the params object[] overload.
        stepCallDic.Add(8, onEnemyAttackEnd);

        speicalTypeList = new List<EnemyType>();

        occupyEnemy = new List<Enemy>();
    }

    /// <summary>
    /// Walks enemies from the end and acts with the first living boss it meets, then returns.
    /// Completion then comes through onEnemyAttackEnd, which advances to step 1. With no living
    /// boss it moves straight to step 1.
    /// </summary>
    private void onBossActionCall()
    {
        for (int i = enemies.Count - 1; i >= 0; i--)
        {
            Enemy enemy = enemies[i];
            if (enemy.isBoss && enemy.life > 0)
            {
                actionEnemyList.Add(enemy);
                enemy.afterARound();
                return;
            }
        }

        changeStep(1);
    }
    private void onBossActionEnd()
    {
        Debug.Log("BOSS攻击完成");
        // When playerRound is 1, this branch starts the soldier coroutine and does not advance the
        // step here. Any other value goes on to the summoned step.
        if (WarManager.Instance.playerRound == 1)
        {
            //生兵
            WarManager.Instance.StartCoroutine(SoldierManager.Instance.makeSoldier());
        }
        else
        {
            changeStep(2);
        }
    }

    /// <summary>
    /// Summoned units. getEnemyTarget checks them before main enemies, and AddSheildToEnemy moves
    /// shield units out of this list.
    /// </summary>
    protected List<Enemy> summonerList;
    /// <summary>
    /// Units spawned onto soldier cells by MakeOccupy, OnSummorSkill and SummonOccupy. They act in
    /// step 2 and are removed by DamageToOccupy, KillOccupyEnemy or ClearOccupy.
    /// </summary>
    protected List<Enemy> occupyEnemy;
    /// <summary>
    /// Collects the living units from summonerList, occupyEnemy and itemList into both a local list
    /// and actionEnemyList, then triggers them. Every unit triggered here must later report through
    /// onEnemyAttackEnd, or the step never reaches 3.
    /// </summary>
    private void onSummorActionCall()
    {
        List<Enemy> tempList = new List<Enemy>();
        for (int i = summonerList.Count - 1; i >= 0; i--)
        {
            Enemy enemy = summonerList[i];
            if (enemy.life > 0)
            {
                tempList.Add(enemy);
                actionEnemyList.Add(enemy);
            }
        }
        for (int i = occupyEnemy.Count - 1; i >= 0; i--)
        {
            Enemy enemy = occupyEnemy[i];
            if (enemy.life > 0)
            {
                tempList.Add(enemy);
                actionEnemyList.Add(enemy);
            }
        }
        for (int i = itemList.Count - 1; i >= 0; i--)
        {
            Enemy enemy = itemList[i];
            if (enemy.life > 0)
            {
                tempList.Add(enemy);
                actionEnemyList.Add(enemy);
            }
        }
        Debug.LogFormat("召唤物攻击个数：{0}", tempList.Count);
        if (tempList.Count > 0)
        {
            // bubbleSortEnemy orders by row descending, and the loop below walks from the end, so
            // units fire in ascending row order. Example: rows [2,5,0] sort to [5,2,0] and fire as
            // 0, 2, 5.
            bubbleSortEnemy(tempList);
            for (int i = tempList.Count - 1; i >= 0; i--)
            {
                Enemy enemy = tempList[i];
                if (enemy != null)
                    enemy.afterARound();
            }
        }
        else
        {
            // Nothing to act with, so the step jumps straight to the end step, with no completion
            // to wait for.
            changeStep(3);
        }
    }
    private void onSummorActionEnd()
    {
        Debug.Log("召唤物攻击完成");
        changeStep(4);
    }

    /// <summary>
    /// Picks living non-boss units whose type is in speicalTypeList. onNormalActionCall takes the
    /// rest, so each living non-boss lands in exactly one of the two steps.
    /// </summary>
    private void onSpecialActionCall()
    {
        List<Enemy> tempList = new List<Enemy>();
        for (int i = enemies.Count - 1; i >= 0; i--)
        {
            Enemy enemy = enemies[i];
            if (!enemy.isBoss && speicalTypeList.Contains(enemy.enemyType) && enemy.life > 0)
            {
                tempList.Add(enemy);
                actionEnemyList.Add(enemy);
            }
        }
        Debug.LogFormat("特殊小兵攻击个数：{0}", tempList.Count);
        if (tempList.Count > 0)
        {
            bubbleSortEnemy(tempList);
            for (int i = tempList.Count - 1; i >= 0; i--)
            {
                Enemy enemy = tempList[i];
                if (enemy != null)
                    enemy.afterARound();
            }
        }
        else
        {
            // Same empty-case shortcut as the summoned step: go directly to the special end step.
            changeStep(5);
        }
    }
    private void onSpecialActionEnd()
    {
        Debug.Log("特殊小兵攻击完成");
        changeStep(6);
    }

    /// <summary>
    /// Same pattern for living non-boss units whose type is not in speicalTypeList, fired in
    /// ascending row order after the sort.
    /// </summary>
    private void onNormalActionCall()
    {
        List<Enemy> tempList = new List<Enemy>();
        for (int i = enemies.Count - 1; i >= 0; i--)
        {
            Enemy enemy = enemies[i];
            if (!enemy.isBoss && !speicalTypeList.Contains(enemy.enemyType) && enemy.life > 0)
            {
                tempList.Add(enemy);
                actionEnemyList.Add(enemy);
            }
        }
        Debug.LogFormat("普通小兵攻击个数：{0}", tempList.Count);
        if (tempList.Count > 0)
        {
            bubbleSortEnemy(tempList);
            for (int i = tempList.Count - 1; i >= 0; i--)
            {
                Enemy enemy = tempList[i];
                if (enemy != null)
                    enemy.afterARound();
            }
        }
        else
        {
            changeStep(7);
        }
    }
    private void onNormalActionEnd()
    {
        Debug.Log("普通小兵攻击完成");
        changeStep(8);
    }

    /// <summary>
    /// Current step key. It is set before the callback runs, so onEnemyAttackEnd can advance with
    /// ++step from within or after that callback.
    /// </summary>
    public int step;
    /// <summary>
    /// True from the start of an enemy round with units on the board until the parameterless
    /// onEnemyAttackEnd runs.
    /// </summary>
    public bool InAttacking = false;
    protected Dictionary<int, System.Action> stepCallDic;
    /// <summary>
    /// Records the step and runs its callback. A key missing from the table only records the
    /// number.
    /// </summary>
    private void changeStep(int step)
    {
        this.step = step;
        if (stepCallDic.ContainsKey(step))
        {
            stepCallDic[step]?.Invoke();
        }
    }

    #region 制造敌人

    /// <summary>
    /// Walks the type grid from the highest row down and from column 0 to the right. Zero cells and
    /// types with no config entry are skipped. The level comes from EnemyMaker's LevelData at the
    /// same cell, so that array must be at least as large as enemyData. Each unit goes to its own
    /// cell if its body fits there, otherwise to a free anchor from randomEmptyIndex. It is skipped
    /// when neither works.
    /// </summary>
    public void makeEnemy(int[,] enemyData, BaseBoss isSummonBy = null)
    {
        int row = enemyData.GetLength(0);
        int col = enemyData.GetLength(1);
        int _x = 0;
        int _y = 0;
        for (int i = row - 1; i >= 0; i--)
        {
            for (int j = 0; j < col; j++)
            {
                int level = EnemyMaker.Instance.LevelData[i, j];
                int type = enemyData[i, j];
                if (type == 0)
                    continue;

                _x = i;
                _y = j;
                EnemyDataStruct data = EnemyConfig.Instance.GetItem(type);
                if (data == null)
                    continue;

                // The || short-circuits, so randomEmptyIndex runs only when the grid cell cannot
                // hold the body. When it does run, it overwrites _x and _y with the anchor it
                // chose.
                if (!CanMakeInHere(_x, _y, data?.size) && !randomEmptyIndex(ref _x, ref _y, data))
                    continue;

                // The load may finish after this loop has moved on. Placement, list insertion and
                // the summon link all happen in this callback, not here.
                makeEnemyByIndex(_x, _y, (EnemyType)type, level, (enemy) =>
                {
                    if (enemy == null)
                        return;

                    addEnemyToList(enemy);

                    Vector3 toPos = getPosition(enemy);
                    // Starts the unit above the board, 12 plus its row in local y, then slides it
                    // down to toPos over 0.5 seconds.
                    enemy.gameObject.transform.localPosition = new Vector3(toPos.x, 12 + enemy.index.x, 0);
                    enemy.moveTo(toPos, 0.5f);
                    // For boss summons the unit is linked both ways: it records its boss, and the
                    // boss's summonSoldiers list gets the unit.
                    if (isSummonBy != null)
                    {
                        enemy.isSummonBy = isSummonBy;
                        enemy.onSummoned = true;
                        isSummonBy.summonSoldiers.Add(enemy);
                    }
                });
            }
        }
    }

    /// <summary>
    /// Checks the body footprint. size[0] is the width across columns starting at y, and size[1] is
    /// the height across rows going down from x. Example: x=4, y=1, size [2,2] checks rows 4 and 3
    /// in columns 1 and 2. A null size gives false. Only main enemies count as blockers here.
    /// </summary>
    protected bool CanMakeInHere(int x, int y, List<int> size)
    {
        if (size == null)
            return false;
        for (int i = x; i > x - size[1]; i--)
        {
            for (int j = y; j < y + size[0]; j++)
            {
                if (!EnemyMaker.Instance.isLegalIndex(i, j) || getEnemyByIndex(i, j) != null)
                    return false;
            }
        }

        return true;
    }
    /// <summary>
    /// Ranged units (attack_type 2) take the first free anchor, which getEnmptyIndex lists first:
    /// the highest row, leftmost column. Every other attack type picks uniformly at random. It
    /// returns false and leaves x and y unchanged when no anchor fits.
    /// </summary>
    protected bool randomEmptyIndex(ref int x, ref int y, EnemyDataStruct data)
    {
        if (data == null)
            return false;

        var size = data.size;
        bool isRemote = data.attack_type == 2;

        var enmptyIndex = getEnmptyIndex(size);
        if (enmptyIndex == null || enmptyIndex.Count == 0)
            return false;

        int index = 0;
        if (!isRemote)
            index = UnityEngine.Random.Range(0, enmptyIndex.Count);

        x = enmptyIndex[index].x;
        y = enmptyIndex[index].y;

        return true;
    }
    /// <summary>
    /// Builds a 6x6 occupancy map from the bodies of main enemies and summoned units, then lists
    /// every anchor whose whole footprint is legal and free. Anchors are scanned from row 5 down
    /// and from column 0 right. Example: size [1,2] on an empty board gives anchors in rows 5 to 1
    /// only, because row 0 would need row -1. A null size gives null, not an empty list.
    /// </summary>
    protected List<Vector2Int> getEnmptyIndex(List<int> size)
    {
        if (size == null)
            return null;
        List<Vector2Int> val = new List<Vector2Int>();
        bool[,] occupy = new bool[6, 6];
        foreach (var enemy in enemies)
        {
            int x = enemy.index.x;
            int y = enemy.index.y;
            // The anchor is marked without a legality check, so every unit anchor must lie within
            // 0..5 on both axes, or this indexing throws.
            occupy[x, y] = true;
            for (int i = x; i > x - enemy.BodySize[1]; i--)
            {
                for (int j = y; j < y + enemy.BodySize[0]; j++)
                {
                    if (EnemyMaker.Instance.isLegalIndex(i, j))
                    {
                        occupy[i, j] = true;
                    }
                }
            }
        }
        foreach (var item in summonerList)
        {
            int x = item.index.x;
            int y = item.index.y;
            occupy[x, y] = true;
            for (int i = x; i > item.index.x - item.BodySize[1]; i--)
            {
                for (int j = y; j < y + item.BodySize[0]; j++)
                {
                    if (EnemyMaker.Instance.isLegalIndex(i, j))
                    {
                        occupy[i, j] = true;
                    }
                }
            }
        }


        for (int i = 5; i >= 0; i--)
        {
            for (int j = 0; j < 6; j++)
            {
                if (occupy[i, j] == false)
                {
                    bool CanMake = true;
                    // Once any footprint cell fails, the row loop stops early, because the
                    // candidate is already rejected.
                    for (int i1 = i; i1 > i - size[1]; i1--)
                    {
                        for (int j1 = j; j1 < j + size[0]; j1++)
                        {
                            if (!EnemyMaker.Instance.isLegalIndex(i1, j1) || occupy[i1, j1] == true)
                            {
                                CanMake = false;
                            }
                        }
                        if (!CanMake)
                            break;
                    }

                    if (CanMake)
                    {
                        val.Add(new Vector2Int(i, j));
                    }
                }
            }
        }

        return val;
    }

    /// <summary>
    /// Loads, pools and configures one unit, then hands it to LoadAction. The callback receives
    /// null for EMPTY, an empty or null script name, a failed bundle load, or a pool miss. Callers
    /// must handle null and must not assume the callback runs before this method returns.
    /// </summary>
    private void makeEnemyByIndex(int x, int y, EnemyType type, int level, System.Action<Enemy> LoadAction)
    {
        if (type == EnemyType.EMPTY)
        {
            LoadAction?.Invoke(null);
            return;
        }

        string res_name = EnemyConfig.Instance.GetScriptName((int)type);
        if (res_name != null && !res_name.Equals(string.Empty))
        {
            BundleManager.Instance.GetGameObjectInBundle("war/enemy", res_name, (baseObj) =>
            {
                if (baseObj == null)
                {
                    LoadAction?.Invoke(null);
                    return;
                }
                // Pool key is "enemy" plus the type name. Every recover call in this class uses
                // the same key, so pooled objects come back under the type they were made for.
                GameObject newObj = MYPool.Instance.getItem("enemy" + type.ToString(), baseObj, baseEnemyLayer, false);
                if (newObj == null)
                {
                    LoadAction?.Invoke(null);
                    return;
                }
                Enemy enemy;
                // The component class is resolved from the configured script name. A pooled object
                // may already carry it, so the component is added only when missing.
                System.Type curType = System.Type.GetType(res_name);
                enemy = newObj.GetComponent(curType) as Enemy;
                if (enemy == null)
                {
                    enemy = newObj.AddComponent(curType) as Enemy;
                }
                enemy.level = level;
                enemy.isBoss = EnemyMaker.Instance.isBoos((int)type);
                enemy.setIndex(x, y);
                enemy.setType(type);

                // Bosses join actionEnemyList as soon as they load. fillEnemy reads that list's
                // count to decide whether its callback must wait.
                if (enemy.isBoss)
                {
                    actionEnemyList.Add(enemy);
                }
                LoadAction?.Invoke(enemy);
            });
        }
        else
        {
            LoadAction?.Invoke(null);
        }
    }

    /// <summary>
    /// Summoned units win over main enemies on the same cell. Items and occupiers are never
    /// returned, and an out-of-board index gives null.
    /// </summary>
    public Enemy getEnemyTarget(int x, int y)
    {
        if (!EnemyMaker.Instance.isLegalIndex(x, y))
            return null;
        for (int i = summonerList.Count - 1; i >= 0; i--)
        {
            Enemy enemy = summonerList[i];
            if (enemy.IsSelfIndex(x, y))
            {
                return enemy;
            }
        }
        return getEnemyByIndex(x, y);
    }

    /// <summary>
    /// Uses IsSelfIndex, while getEnemyByMainIndex matches only the anchor. The loop scans from the
    /// end, so the later-added unit wins if two match.
    /// </summary>
    public Enemy getEnemyByIndex(int x, int y)
    {
        if (!EnemyMaker.Instance.isLegalIndex(x, y))
            return null;
        for (int i = enemies.Count - 1; i >= 0; i--)
        {
            Enemy enemy = enemies[i];
            if (enemy.IsSelfIndex(x, y))
            {
                return enemy;
            }
        }
        return null;
    }

    public Enemy getEnemyByMainIndex(int x, int y)
    {
        if (!EnemyMaker.Instance.isLegalIndex(x, y))
            return null;
        for (int i = enemies.Count - 1; i >= 0; i--)
        {
            Enemy enemy = enemies[i];
            if (enemy.index.x == x && enemy.index.y == y)
            {
                return enemy;
            }
        }
        return null;
    }

    /// <summary>
    /// Skips adding when another unit already has the same anchor. A second unit with that anchor
    /// stays spawned but is not tracked in enemies.
    /// </summary>
    public void addEnemyToList(Enemy enemy)
    {
        for (int i = enemies.Count - 1; i >= 0; i--)
        {
            if (enemies[i].index == enemy.index)
            {
                return;
            }
        }
        enemies.Add(enemy);
    }

    /// <summary>
    /// True when any main enemy with a lower row overlaps this unit's column span. Example: this
    /// unit at y=1 with width 2 covers columns 1..2, and another at a lower row with y=2 and width
    /// 1 covers column 2, so the answer is true.
    /// </summary>
    public bool haveEnemyBefore(Enemy enemy)
    {
        int x = enemy.index.x;
        int y1 = enemy.index.y;
        int y2 = enemy.index.y + enemy.BodySize[0] - 1;
        for (int i = enemies.Count - 1; i >= 0; i--)
        {
            Enemy other = enemies[i];
            if (other.index.x < x)
            {
                int other_y1 = other.index.y;
                int other_y2 = other.index.y + other.BodySize[0] - 1;
                if (y2 >= other_y1 && y1 <= other_y2)
                    return true;
            }
        }
        return false;
    }
    #endregion

    private void getEnemyPrefab()
    {
        string Url = "war/enemy.unity3d".ToLower();

        BundleManager.Instance.LoadAssets(Url, null);
    }

    /// <summary>
    /// Searches only main enemies, then summoned units. Items and occupiers give null.
    /// </summary>
    public Enemy getEnemyByGameObject(GameObject obj)
    {
        for (int i = enemies.Count - 1; i >= 0; i--)
        {
            Enemy enemy = enemies[i];
            if (enemy.gameObject == obj)
            {
                return enemy;
            }
        }
        for (int i = summonerList.Count - 1; i >= 0; i--)
        {
            Enemy enemy = summonerList[i];
            if (enemy.gameObject == obj)
            {
                return enemy;
            }
        }

        return null;
    }

    /// <summary>
    /// Scans a box around the caller's anchor with half-sizes rangeX/2 and rangeY/2, using integer
    /// division. A range of 3 or 2 both give -1..+1. Only the anchor cell itself is skipped. A unit
    /// covering several scanned cells is added once per cell, which raises its chance of being
    /// picked. The attack key filter drops units that UnContainsAttackKey rejects.
    /// </summary>
    public Enemy getRandomEnemyInRange(GameObject obj, int rangeX, int rangeY, string attackKey = "")
    {
        Enemy curenemy = getEnemyByGameObject(obj);
        if (curenemy == null)
        {
            return null;
        }
        int curIndexX = curenemy.index.x;
        int curIndexY = curenemy.index.y;
        List<Enemy> enemyList = new List<Enemy>();
        for (int i = curIndexX - rangeX / 2; i <= curIndexX + rangeX / 2; i++)
        {
            for (int j = curIndexY - rangeY / 2; j <= curIndexY + rangeY / 2; j++)
            {
                if (curIndexX == i && curIndexY == j) continue;
                Enemy enemy = getEnemyTarget(i, j);
                if (enemy != null)
                {
                    if (enemy.UnContainsAttackKey(attackKey))
                    {
                        enemyList.Add(enemy);
                    }
                }
            }
        }
        if (enemyList.Count > 0)
        {
            return enemyList[UnityEngine.Random.Range(0, enemyList.Count)];
        }
        return null;
    }

    /// <summary>
    /// Main enemies anchored in the same column at a higher row, compared by anchor only.
    /// </summary>
    public List<Enemy> getBehandEnemys(Vector2Int index)
    {
        List<Enemy> enemys = new List<Enemy>();
        for (int i = enemies.Count - 1; i >= 0; i--)
        {
            Enemy tempEnemy = enemies[i];
            if (index.y == tempEnemy.index.y && index.x < tempEnemy.index.x)
            {
                enemys.Add(tempEnemy);
            }
        }
        return enemys;
    }

    /// <summary>
    /// Walks down the column from the row below the anchor and returns the row just above the first
    /// occupied cell, or 0 if the column is clear. Example: x=4 with a unit at row 1 gives 2. With
    /// x=0 the loop does not run and 0 is returned. Only the anchor column is checked.
    /// </summary>
    protected int getBeforeCanMoveEnemys(Vector2Int index)
    {
        int tempX = index.x;
        for (int i = index.x - 1; i >= 0; i--)
        {
            if (getEnemyByIndex(i, index.y) != null)
            {
                tempX = i + 1;
                break;
            }
            tempX = i;
        }
        return tempX;
    }

    /// <summary>
    /// Cleans up every main, summoned and item unit and returns it to the pool, then empties the
    /// action queue, drops any pending fillCall, resets the step to 0 and clears occupiers.
    /// </summary>
    public void clearEnemy()
    {
        for (int i = enemies.Count - 1; i >= 0; i--)
        {
            Enemy enemy = enemies[i];
            if (enemy != null)
            {
                enemy.clear();
                MYPool.Instance.recover("enemy" + enemy.enemyType.ToString(), enemy.gameObject);
            }
        }
        enemies.Clear();
        for (int i = summonerList.Count - 1; i >= 0; i--)
        {
            Enemy enemy = summonerList[i];
            if (enemy != null)
            {
                enemy.clear();
                MYPool.Instance.recover("enemy" + enemy.enemyType.ToString(), enemy.gameObject);
            }
        }
        summonerList.Clear();

        for (int i = itemList.Count - 1; i >= 0; i--)
        {
            Enemy enemy = itemList[i];
            if (enemy != null)
            {
                enemy.clear();
                MYPool.Instance.recover("enemy" + enemy.enemyType.ToString(), enemy.gameObject);
            }
        }
        itemList.Clear();

        actionEnemyList.Clear();
        fillCall = null;
        step = 0;

        ClearOccupy();
    }
    #region 敌人回合
    /// <summary>
    /// Coroutine for the enemy turn. It returns early on game over, recovers special balls, waits
    /// 0.5 seconds, then switches the state to ENEMYATTACK. With main enemies present it starts the
    /// step machine at 0. Otherwise it reports the round and either wins, when the server round
    /// equals MaxRound, or asks WarManager to refill.
    /// </summary>
    public IEnumerator onEnemyRound()
    {
        if (WarManager.Instance.GameState == GameState.GAMEOVER)
            yield break;

        Debug.Log("敌人回合");
        WarManager.Instance.recoverSpecailBall(() =>
        {
            WarManager.Instance.hideCombo();
        });
        yield return new WaitForSeconds(0.5f);

        WarManager.Instance.GameState = GameState.ENEMYATTACK;

        if (enemies.Count > 0)
        {
            // Clears leftovers before step 0, so only units queued during this round can hold the
            // steps back.
            actionEnemyList.Clear();
            InAttacking = true;

            changeStep(0);
        }
        else
        {
            PlayerManager.Instance.FightValue(WarManager.Instance.CurChapterId, EnemyMaker.Instance.getNowFightRound(), (round) =>
            {
                if (round == EnemyMaker.Instance.MaxRound)
                {
                    WarManager.Instance.endType = "Win";
                    WarManager.Instance.onGameOver(false);
                }
                else
                {
                    WarManager.Instance.DoFillEnemy();
                }
            });
        }
    }

    /// <summary>
    /// Callback deferred by fillEnemy while queued units exist. The next onEnemyAttackEnd(args)
    /// call runs it, clears actionEnemyList and returns without advancing the step.
    /// </summary>
    private System.Action fillCall;
    /// <summary>
    /// Processes queued occupy requests from the last to the first, one at a time. The next one
    /// starts only from the previous MakeOccupy callback. Null entries are skipped, and call runs
    /// once the queue is empty, at once if it was already empty.
    /// </summary>
    public void MakeOccupyByData(System.Action call)
    {
        if (makeOccupyDatas.Count == 0)
        {
            call?.Invoke();
            return;
        }

        int index = makeOccupyDatas.Count - 1;
        var mdata = makeOccupyDatas[index];
        makeOccupyDatas.RemoveAt(index);
        if (mdata != null)
        {
            MakeOccupy(mdata.start, mdata.startIndex, mdata.ranges, mdata.type, mdata.num, () =>
           {
               mdata.callBack?.Invoke();
               MakeOccupyByData(call);
           });
        }
        else
        {
            MakeOccupyByData(call);
        }
    }

    /// <summary>
    /// Outside a boss fight it waits 0.2 seconds and hands the turn back. In a boss fight it resets
    /// the step and hands the turn back only if no unit is still queued.
    /// </summary>
    protected IEnumerator onFillSuccess()
    {
        Debug.LogFormat("是否进入boss战：{0}", EnemyMaker.Instance.inBossFight);
        if (!EnemyMaker.Instance.inBossFight)
        {
            //填充完成 战斗回合
            yield return new WaitForSeconds(0.2f);

            WarManager.Instance.changeRound();
        }
        else
        {
            step = 0;
            if (actionEnemyList.Count == 0)
                WarManager.Instance.changeRound();
        }
    }

    /// <summary>
    /// Returns at once if a fill is already in progress, because GameState is set to FILLENEMY
    /// before any work. If another round exists, it advances the round counter, loads that round's
    /// data, appends a zero fight time, raises UpdateRoundNum and spawns MapData. Without another
    /// round it follows the same win or refill path as onEnemyRound.
    /// </summary>
    public void fillEnemy(bool useIt, System.Action call = null)
    {
        if (WarManager.Instance.GameState == GameState.FILLENEMY)
            return;
        WarManager.Instance.GameState = GameState.FILLENEMY;
        WarManager.Instance.canRequestSettlement = true;
        PlayerManager.Instance.GetChapterData(WarManager.Instance.CurChapterId);
        if (EnemyMaker.Instance.haveNextRound())
        {
            int curRound = EnemyMaker.Instance.getNowFightRound();
            EnemyMaker.Instance.setNowFightRound(curRound + 1);
            EnemyMaker.Instance.setDataByRound(EnemyMaker.Instance.getNowFightRound());
            WarManager.Instance.RoundFightTimes.Add(0f);
            EventManager.Instance.CallAction(EventEnum.UpdateRoundNum);
            makeEnemy(EnemyMaker.Instance.MapData);
            // The count is read right after makeEnemy, so only bosses whose load callbacks have
            // already run are counted. With any counted, call waits in fillCall until
            // onEnemyAttackEnd.
            if (useIt)
            {
                //填充成功
                if (actionEnemyList.Count > 0)
                    fillCall = call;
                else
                    call?.Invoke();
            }
            else
            {
                call?.Invoke();
            }
        }
        else
        {
            PlayerManager.Instance.FightValue(WarManager.Instance.CurChapterId, EnemyMaker.Instance.getNowFightRound(), (round) =>
            {
                if (round == EnemyMaker.Instance.MaxRound)
                {
                    WarManager.Instance.endType = "Win";
                    WarManager.Instance.onGameOver(false);
                    return;
                }
                WarManager.Instance.DoFillEnemy();
            });
        }
    }

    /// <summary>
    /// In-place bubble sort by row, descending. A swap happens only on a strict less-than, so equal
    /// rows keep their order, and a pass with no swap ends the sort.
    /// </summary>
    protected void bubbleSortEnemy(List<Enemy> list)
    {
        for (int i = 0; i < list.Count - 1; i++)
        {
            bool flag = false;
            for (int j = 0; j < list.Count - 1 - i; j++)
            {
                if (list[j].index.x < list[j + 1].index.x)
                {
                    flag = true; // 表示该躺冒泡排序有交换过, 如果没有交换过, 后面不用走了
                    var temp = list[j + 1];
                    list[j + 1] = list[j];
                    list[j] = temp;
                }
            }

            if (!flag) break;
        }
    }

    /// <summary>
    /// 敌人攻击完成后回调
    /// </summary>
    public void onEnemyAttackEnd(params object[] args)
    {
        // A pending fill callback takes priority. It empties the queue and returns before any step
        // logic runs.
        if (fillCall != null)
        {
            actionEnemyList.Clear();
            fillCall?.Invoke();
            fillCall = null;
            return;
        }

        if (actionEnemyList.Count == 0)
            return;

        // args[0] must be a boxed Vector2Int anchor, or the cast throws. Only the first queued
        // unit found from the end with that anchor is removed.
        Vector2Int curIndex = (Vector2Int)args[0];

        for (int i = actionEnemyList.Count - 1; i >= 0; i--)
        {
            if (actionEnemyList[i].index == curIndex)
            {
                actionEnemyList.RemoveAt(i);
                break;
            }
        }
        // When the queue empties it either ends the whole round, when IsReboring is set, or moves
        // from the current call step to its end step. Example: step 2 becomes 3, whose callback
        // moves on to 4.
        if (actionEnemyList.Count == 0)
        {
            if (WarManager.Instance.IsReboring)
                onEnemyAttackEnd();
            else
                changeStep(++step);
        }
    }

    /// <summary>
    /// Final round step. It clears the attacking flag, hands shield summons to the units on their
    /// cells, then passes the turn on.
    /// </summary>
    protected void onEnemyAttackEnd()
    {
        Debug.Log("全部敌人 攻击完成");
        InAttacking = false;
        AddSheildToEnemy();
        WarManager.Instance.changeRound();
    }
    #endregion 敌人回合

    /// <summary>
    /// Units not tracked in enemies or actionEnemyList are cleaned up and pooled straight away.
    /// Tracked ones go through removeEnemy's animated recovery.
    /// </summary>
    public void removeEnemyByIndex(Enemy item)
    {
        if (!removeEnemy(item))
        {
            item.clear();
            MYPool.Instance.recover("enemy" + item.enemyType.ToString(), item.gameObject);
        }
    }

    /// <summary>
    /// A queued unit first reports its end, so a step waiting on it can advance. The unit is pooled
    /// only after onRecoverSelf calls back, but it leaves enemies immediately.
    /// </summary>
    protected bool removeEnemy(Enemy item)
    {
        if (enemies.Contains(item) || actionEnemyList.Contains(item))
        {
            if (actionEnemyList.Contains(item))
            {
                onEnemyAttackEnd(new object[] { item.index });
            }
            item.onRecoverSelf(() =>
            {
                MYPool.Instance.recover("enemy" + item.enemyType.ToString(), item.gameObject);
            });
            enemies.Remove(item);

            return true;
        }
        return false;
    }

    /// <summary>
    /// Centres x across the body width and takes y from the bottom row of the body. Example: index
    /// (5,0), size [1,1] gives x = -2.42 and y = -2.62 + 0.99*5 = 2.33. For size [2,2] at (5,0), x
    /// = -1.9325 and y = -2.62 + 0.99*4 = 1.34. In exhibition mode y drops by 7.25.
    /// </summary>
    public Vector3 getPosition(Enemy enemy)
    {
        float _posX = -2.42f + 0.975f * (enemy.index.y + enemy.BodySize[0] / 2f - 0.5f);
        float _posY = -2.62f + 0.99f * (enemy.index.x - enemy.BodySize[1] + 1);
        if (WarManager.Instance.inExhibition)
            _posY -= 7.25f;
        return new Vector3(_posX, _posY);
    }
    /// <summary>
    /// Same formula as getPosition, with size.x as the width and size.y as the height, for
    /// positions computed from config sizes.
    /// </summary>
    public Vector3 GetSizePosition(Vector2Int index, Vector2Int size)
    {
        float _posX = -2.42f + 0.975f * (index.y + size.x / 2f - 0.5f);
        float _posY = -2.62f + 0.99f * (index.x - size.y + 1);
        if (WarManager.Instance.inExhibition)
            _posY -= 7.25f;
        return new Vector3(_posX, _posY);
    }

    /// <summary>
    /// Pre-increments summorRound and loads round data at summorRound + MaxRound, so summon waves
    /// use ids past the normal rounds. Example: MaxRound 10 and summorRound 0 load round 11. The
    /// wave is spawned linked to the boss.
    /// </summary>
    public void OnBossSummonSoldier(BaseBoss boss)
    {
        EnemyMaker.Instance.setDataByRound(++EnemyMaker.Instance.summorRound + EnemyMaker.Instance.MaxRound);
        makeEnemy(EnemyMaker.Instance.MapData, boss);
    }

    /// <summary>
    /// Distinct anchor columns of main enemies, in order of first appearance while scanning from
    /// the end.
    /// </summary>
    public List<int> getHaveEnemyHorizontalIndexList()
    {
        List<int> list = new List<int>();
        for (int i = enemies.Count - 1; i >= 0; i--)
        {
            Enemy enemy = enemies[i];
            if (!list.Contains(enemy.index.y))
            {
                list.Add(enemy.index.y);
            }
        }
        return list;
    }

    /// <summary>
    /// 进入战备
    /// </summary>
    public void EnterCombatReadiness()
    {
        for (int i = enemies.Count- 1; i >= 0; i--)
        {
            enemies[i].onEnterCombatReadiness();
        }
    }

    /// <summary>
    /// Pushes the unit toward higher rows by up to repelCellNum rows. Bosses move only under
    /// compulsion. Each row across the unit's width is scanned: an empty cell advances curMax, a
    /// movable occupant is collected and curMax takes its anchor row, and a blocker stops the push
    /// and undoes that row. Example: a unit at (1,2), width 1, push 2, with row 2 empty and a
    /// movable unit at row 3: the pushed unit ends at row 3 and the other drops to row 2.
    /// </summary>
    public void OnRepelEnemy(Enemy enemy, string attackKey, int repelCellNum, bool compulsion)
    {
        if (enemy.isBoss && !compulsion) return;
        int curX = enemy.index.x;
        int curY = enemy.index.y;
        int curMax = curX;
        List<Enemy> otherEnemies = new List<Enemy>();
        bool blocked = false;

        for (int i = curX + 1; !blocked && EnemyMaker.Instance.isLegalIndex(i, curY) && i <= curX + repelCellNum; i++)
        {
            // A blocker anywhere in the row stops the push before that row.
            int rowMax = curMax;
            int rowCount = otherEnemies.Count;
            for (int j = curY; j < curY + enemy.BodySize[0]; j++)
            {
                Enemy temp = getEnemyByIndex(i, j);
                if (temp == null)
                {
                    curMax = i;
                }
                else
                {
                    // A blocker is a boss without compulsion or a unit that refuses canMoveNext.
                    // The row's progress and any units collected in that row are rolled back, so
                    // the push stops before it.
                    if ((temp.isBoss && !compulsion) || !temp.canMoveNext(true))
                    {
                        blocked = true;
                        curMax = rowMax;
                        otherEnemies.RemoveRange(rowCount, otherEnemies.Count - rowCount);
                        break;
                    }
                    curMax = temp.index.x;
                    // An enemy covering several of the cells passed is moved back once.
                    if (!otherEnemies.Contains(temp))
                        otherEnemies.Add(temp);
                }
            }
        }
        // Nothing moves when no row could be entered.
        if (curMax != curX)
        {
            DamageManager.Instance.PlayDamageAni(enemy, "text_94");
            enemy.setIndex(curMax, curY);
            enemy.moveTo(getPosition(enemy));

            for (int i = otherEnemies.Count - 1; i >= 0; i--)
            {
                Enemy temp = otherEnemies[i];
                temp.addUnderAttackKey(attackKey);
                // Each displaced unit drops by the pushed unit's height, filling the rows the
                // pushed unit left, and gets the attack key added.
                temp.setIndex(temp.index.x - enemy.BodySize[1], temp.index.y);
                temp.moveTo(getPosition(temp));
            }
        }
    }
    
    /// <summary>
    /// Goes up column j from row 1 to row 5 and slides each non-boss, movable unit anchored there
    /// down to the lowest free row. Lower units move first, so the upper ones settle on top of
    /// them.
    /// </summary>
    public void moveEnemyToFront(int j)
    {
        for (int i = 1; i < 6; i++)
        {
            Enemy enemy = getEnemyByMainIndex(i, j);
            if (enemy != null && !enemy.isBoss && enemy.canMove)
            {
                int newX = getBeforeCanMoveEnemys(enemy.index);
                if (newX != enemy.index.x)
                {
                    enemy.setIndex(newX, enemy.index.y);
                    enemy.moveTo(getPosition(enemy));
                }
            }
        }
    }

    /// <summary>
    /// Shifts every unit found below this one's footprint up by its height, then anchors it at row
    /// height-1, so its body reaches row 0. Example: height 2 gives anchor row 1, covering rows 1
    /// and 0.
    /// </summary>
    public void moveEnemyToFront(Enemy enemy)
    {
        if (enemy == null)
            return;
        for (int i = enemy.index.x - enemy.BodySize[1]; i >= 0; i--)
        {
            for (int j = enemy.index.y; j < enemy.index.y + enemy.BodySize[0]; j++)
            {
                Enemy temp = getEnemyByIndex(i, j);
                if (temp != null)
                {
                    temp.setIndex(temp.index.x + enemy.BodySize[1], temp.index.y);
                    temp.moveTo(getPosition(temp));
                }
            }
        }
        enemy.setIndex(enemy.BodySize[1] - 1, enemy.index.y);
        enemy.moveTo(getPosition(enemy));
    }

    #region 召唤物操作
    /// <summary>
    /// Footprint match over summoned units only. The later-added unit wins when several match.
    /// </summary>
    public Enemy getSummorByIndex(int x, int y)
    {
        for (int i = summonerList.Count - 1; i >= 0; i--)
        {
            Enemy enemy = summonerList[i];
            if (enemy.IsSelfIndex(x, y))
            {
                return enemy;
            }
        }
        return null;
    }

    /// <summary>
    /// Anchor-only match over summoned units.
    /// </summary>
    public Enemy getSummorByMainIndex(int x, int y)
    {
        for (int i = summonerList.Count - 1; i >= 0; i--)
        {
            Enemy enemy = summonerList[i];
            if (enemy.index.x == x && enemy.index.y == y)
            {
                return enemy;
            }
        }
        return null;
    }

    /// <summary>
    /// Drops the summoned unit from the list at once but pools it only after its recovery callback.
    /// It returns false when no summoned unit covers the cell.
    /// </summary>
    public bool removeSummorByIndex(int x, int y)
    {
        Enemy item = getSummorByIndex(x, y);
        if (item != null)
        {
            item.onRecoverSelf(() =>
            {
                MYPool.Instance.recover("enemy" + item.enemyType.ToString(), item.gameObject);
            });
            summonerList.Remove(item);
            return true;
        }
        return false;
    }

    public Enemy getItemByIndex(int x, int y)
    {
        for (int i = itemList.Count - 1; i >= 0; i--)
        {
            Enemy enemy = itemList[i];
            if (enemy.IsSelfIndex(x, y))
            {
                return enemy;
            }
        }
        return null;
    }

    /// <summary>
    /// Same removal flow as removeSummorByIndex, applied to itemList.
    /// </summary>
    public bool removeItemByIndex(int x, int y)
    {
        Enemy item = getItemByIndex(x, y);
        if (item != null)
        {
            item.onRecoverSelf(() =>
            {
                MYPool.Instance.recover("enemy" + item.enemyType.ToString(), item.gameObject);
            });
            itemList.Remove(item);
            return true;
        }
        return false;
    }
    /// <summary>
    /// A shield summon standing on a main enemy's cell is attached to that enemy and leaves
    /// summonerList. Shields with no enemy under them stay. The loop runs backwards so RemoveAt
    /// does not skip entries.
    /// </summary>
    public void AddSheildToEnemy()
    {
        for (int i = summonerList.Count - 1; i >= 0; i--)
        {
            Enemy enemy = summonerList[i];
            if (enemy.isShield)
            {
                Enemy other = getEnemyByIndex(enemy.index.x, enemy.index.y);
                if (other != null)
                {
                    other.addSheild(enemy as BaseShield);
                    summonerList.RemoveAt(i);
                }
            }
        }
    }
    #endregion 召唤物操作

    /// <summary>
    /// With both lists non-empty, a list is picked 50/50 before a uniform pick inside it, so list
    /// sizes do not weight the choice. Example: with 1 summoned unit and 9 main enemies, the
    /// summoned unit is chosen half the time. Both lists empty gives null.
    /// </summary>
    public Enemy getRandomEnemy()
    {
        if (enemies.Count > 0 || summonerList.Count > 0)
        {
            if (summonerList.Count == 0)
            {
                return enemies[UnityEngine.Random.Range(0, enemies.Count)];
            }
            else if (enemies.Count == 0)
            {
                return summonerList[UnityEngine.Random.Range(0, summonerList.Count)];
            }
            else
            {
                if (UnityEngine.Random.Range(0f, 1f) < 0.5)
                {
                    return enemies[UnityEngine.Random.Range(0, enemies.Count)];
                }
                else
                {
                    return summonerList[UnityEngine.Random.Range(0, summonerList.Count)];
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Uniform pick over all main and summoned units, except those covering selfIndex. Null when
    /// none remain.
    /// </summary>
    public Enemy getRandomEnemy(Vector2Int selfIndex)
    {
        List<Enemy> canList = new List<Enemy>();
        foreach (var enemy in enemies)
        {
            if (!enemy.IsSelfIndex(selfIndex.x, selfIndex.y))
            {
                canList.Add(enemy);
            }
        }
        foreach (var item in summonerList)
        {
            if (!item.IsSelfIndex(selfIndex.x, selfIndex.y))
            {
                canList.Add(item);
            }
        }

        if (canList.Count > 0 )
        {
            return canList[UnityEngine.Random.Range(0, canList.Count)];
        }

        return null;
    }

    /// <summary>
    /// Lowest life wins, and the strict comparison keeps the first found on ties. Summoned units
    /// are scanned first, so they win ties. They are excluded by anchor, while main enemies are
    /// excluded by footprint.
    /// </summary>
    public Enemy GetLowerLifeEnemy(Vector2Int selfIndex)
    {
        Enemy enemy = null;
        float val = float.MaxValue;
        for (int i = summonerList.Count - 1; i >= 0; i--)
        {
            if (summonerList[i].life < val && summonerList[i].index != selfIndex)
            {
                enemy = summonerList[i];
                val = summonerList[i].life;
            }
        }

        for (int i = enemies.Count - 1; i >= 0; i--)
        {
            if (enemies[i].life < val && !enemies[i].IsSelfIndex(selfIndex.x, selfIndex.y))
            {
                enemy = enemies[i];
                val = enemies[i].life;
            }
        }

        return enemy;
    }

    /// <summary>
    /// Inclusive box from min to max through getEnemyTarget, so summoned units shadow main enemies
    /// there. Null when the box holds no unit.
    /// </summary>
    public Enemy GetLowerLifeEnemy(Vector2Int min, Vector2Int max)
    {
        Enemy enemy = null;
        float val = float.MaxValue;
        for (int i = min.x; i <= max.x; i++)
        {
            for (int j = min.y; j <= max.y; j++)
            {
                var temp = getEnemyTarget(i, j);
                if (temp != null && temp.life < val)
                {
                    enemy = temp;
                    val = temp.life;
                }
            }
        }
        return enemy;
    }

    /// <summary>
    /// Returns null, not an empty list, when no unit of that type exists. Callers must null-check.
    /// </summary>
    public List<Creature> GetSameTypeEnemys(EnemyType eType)
    {
        List<Creature> enemys = null;
        for (int i = summonerList.Count - 1; i >= 0; i--)
        {
            if (summonerList[i].enemyType == eType)
            {
                if (enemys == null)
                    enemys = new List<Creature>();

                enemys.Add(summonerList[i]);
            }
        }

        for (int i = enemies.Count - 1; i >= 0; i--)
        {
            if (enemies[i].enemyType == eType)
            {
                if (enemys == null)
                    enemys = new List<Creature>();

                enemys.Add(enemies[i]);
            }
        }

        return enemys;
    }

    /// <summary>
    /// Summoned units come first, then main enemies, both in reverse list order. Null when both
    /// lists are empty.
    /// </summary>
    public List<Creature> GetOwnSideCreatures()
    {
        List<Creature> enemys = null;
        for (int i = summonerList.Count - 1; i >= 0; i--)
        {
            if (enemys == null)
                enemys = new List<Creature>();

            enemys.Add(summonerList[i]);
        }

        for (int i = enemies.Count - 1; i >= 0; i--)
        {
            if (enemys == null)
                enemys = new List<Creature>();

            enemys.Add(enemies[i]);
        }

        return enemys;
    }

    /// <summary>
    /// Range offsets are (column, row), so they are added swapped: x gains range.y and y gains
    /// range.x. A target row below 0 adds the wall once, rows 0..5 add the unit there once, and
    /// rows 6 and up are ignored. Example: start (2,3) with offset (1,-3) reaches row -1, so the
    /// wall is added.
    /// </summary>
    public List<Creature> GetAllInSkillRange(List<Vector2Int> effect_range, Vector2Int startIndex)
    {
        if (effect_range == null)
            return null;

        List<Creature> val = new List<Creature>();

        for (int i = effect_range.Count - 1; i >= 0; i--)
        {
            Vector2Int curIndex = startIndex;
            curIndex.x += effect_range[i].y;
            curIndex.y += effect_range[i].x;
            if (curIndex.x < 0)
            {
                if (val.IndexOf(WarManager.Instance.wall) == -1)
                    val.Add(WarManager.Instance.wall);
            }
            else if (curIndex.x < 6)
            {
                Enemy enemy = getEnemyTarget(curIndex.x, curIndex.y);
                if (enemy != null && val.IndexOf(enemy) == -1)
                    val.Add(enemy);
            }
        }

        return val;
    }

    public List<Creature> GetOwnSideInSkillRange(List<Vector2Int> effect_range, Vector2Int startIndex)
    {
        if (effect_range == null)
            return null;

        List<Creature> val = new List<Creature>();

        // A single (99,99) offset selects every main enemy except one covering startIndex. It does
        // not include summoned units or the wall.
        if (effect_range.Count == 1 && effect_range[0].Equals(new Vector2Int(99, 99)))
        {
            for (int i = enemies.Count - 1; i >= 0; i--)
            {
                if (!enemies[i].IsSelfIndex(startIndex.x, startIndex.y))
                    val.Add(enemies[i]);
            }
        }
        else
        {
            // Same swapped offsets as GetAllInSkillRange, but with no wall case; getEnemyTarget
            // returns null off the board.
            for (int i = effect_range.Count - 1; i >= 0; i--)
            {
                Vector2Int curIndex = startIndex;
                curIndex.x += effect_range[i].y;
                curIndex.y += effect_range[i].x;
                Enemy enemy = getEnemyTarget(curIndex.x, curIndex.y);
                if (enemy != null && val.IndexOf(enemy) == -1)
                    val.Add(enemy);
            }
        }

        return val;
    }

    /// <summary>
    /// Checks the 3x3 cells around the target's anchor, the target's own cell included. For each
    /// unit marked inInductive it draws a bolt from the target and applies the attacker's hit when
    /// the bolt finishes playing. A multi-cell unit can be found from several cells and struck once
    /// per cell.
    /// </summary>
    public void hitNearlyCreatureInInductive(Creature attacker, Creature target)
    {
        if (attacker == null || target == null)
            return;
        int targetX = target.index.x;
        int targetY = target.index.y;
        for (int i = targetX - 1; i <= targetX + 1; i++)
        {
            for (int j = targetY - 1; j <= targetY + 1 ; j++)
            {
                var temp = getEnemyTarget(i, j);
                if (temp != null && temp.inInductive)
                {
                    WarManager.Instance.GetEffect<BoltLineEffect>(boltLine =>
                    {
                        if (boltLine != null)
                        {
                            Vector3[] linePosArray = new Vector3[] { target.transform.position, temp.transform.position };
                            boltLine.setLine(linePosArray);
                            boltLine.Play(() =>
                            {
                                WarManager.Instance.underAttackBetweenCreatures(attacker, temp);
                            });
                        }
                    });
                }
            }
        }
    }

    /// <summary>
    /// Finds runs of fully empty columns from left to right, each run capped at maxLength columns.
    /// Each run gets a random unit of that width, anchored so its body reaches row 0 at the run's
    /// first column. Example: empty columns 1, 2, 3 with maxLength 2 give runs [1,2] and [3].
    /// callBack fires when the last run's unit lands, or right away for a last run with no data or
    /// when no run exists.
    /// </summary>
    public void OnVieplumeSummon(System.Action callBack)
    {
        //先确定插入位置
        List<List<int>> insertIndx = new List<List<int>>();
        int maxLength = EnemyMaker.Instance.GetMaxSizeX(false);
        for (int i = 0; i < 6; i++)
        {
            if (CheckVerticalIsEmpty(i))
            {

                List<int> jIndx = new List<int>();
                jIndx.Add(i);
                // When the cap is reached, i stays on the last column added, so the outer i++
                // starts the next run on the following column.
                while (CheckVerticalIsEmpty(i + 1))
                {
                    if (jIndx.Count >= maxLength)
                        break;
                    jIndx.Add(++i);
                }

                insertIndx.Add(jIndx);
            }
        }

        if (insertIndx.Count > 0)
        {
            for (int i = 0; i < insertIndx.Count; i++)
            {
                int length = insertIndx[i].Count;
                var data = EnemyMaker.Instance.GetRandomEnemyBySize(length);
                if (data != null)
                {
                    //x 单位宽度  y 单位的高度
                    int _x = data.size[1] - 1;
                    // The loop index is copied before the load, so each enemy's landing callback
                    // knows whether it is the last group even when the bundle loads later.
                    int curI = i;
                    int maxI = insertIndx.Count - 1;
                    makeEnemyByIndex(_x, insertIndx[i][0], (EnemyType)data.id, 1, (e) =>
                    {
                        if (e == null)
                            return;

                        enemies.Add(e);

                        Vector3 toPos = getPosition(e);
                        // Starts the unit at world y 12 and rushes it down for 0.8 seconds. On
                        // landing it attacks the wall and plays a burst effect.
                        e.gameObject.transform.position = new Vector3(toPos.x, 12, 0);
                        RushEffect rushE = null;
                        WarManager.Instance.GetEffect<RushEffect>(rush =>
                        {
                            if (rush == null)
                                return;
                            rushE = rush;
                            rush.Play();
                            rush.transform.SetParent(e.transform);
                            rush.transform.localPosition = Vector3.zero;
                            rush.transform.localScale = new Vector3(50f, 50f, 50f);
                        });

                        e.moveTo(toPos, 0.8f, () =>
                        {
                            rushE?.onAniEnd();
                            if (curI == maxI)
                                callBack?.Invoke();

                            WarManager.Instance.onWallAttackedByEnemy(e);

                            WarManager.Instance.GetEffect<RushsBoomEffect>(effect =>
                            {
                                if (effect == null)
                                    return;
                                effect.transform.position = e.transform.position;
                                effect?.Play();
                            });
                        });
                        e.onSummoned = true;
                    });
                }
                else
                {
                    if (i == insertIndx.Count - 1)
                        callBack?.Invoke();
                }
            }
        }
        else
        {
            callBack?.Invoke();
        }
    }

    /// <summary>
    /// Columns outside 0..5 count as not empty, which ends column runs at the board edge. Summoned
    /// units block as well as main enemies.
    /// </summary>
    public bool CheckVerticalIsEmpty(int j)
    {
        if (j >= 6 || j < 0)
            return false;
        for (int i = 5; i >= 0; i--)
        {
            if (getEnemyTarget(i, j) != null)
                return false;
        }
        return true;
    }

    /// <summary>
    /// Ends the skill at once when the owner is off board at (-1,-1) or no range is set. Otherwise
    /// it spawns bullets_num sets of occupiers, one per range offset, added directly to the owner
    /// index without the swap used in GetAllInSkillRange. Each starts at the owner's position under
    /// tempEnemyLayer.
    /// </summary>
    public void OnSummorSkill(BaseSkill skill)
    {
        if (skill == null)
            return;

        Vector2Int startIndex = skill.owner.index;
        if (startIndex.Equals(new Vector2Int(-1, -1)))
        {
            skill.OnSkillEnd();
            return;
        }

        var countShell = skill.skillData.bullets_num;
        Vector3 start = skill.owner.transform.position;
        if (skill.skillData.effect_range == null)
        {
            skill.OnSkillEnd();
            return;
        }
        for (int i = 0; i < countShell; i++)
        {
            for (int index = skill.skillData.effect_range.Count - 1; index >= 0; index--)
            {
                Vector2Int newIndex = startIndex + skill.skillData.effect_range[index];
                // Only the last cell of the last shell ends the skill.
                bool last = i == countShell - 1 && index == 0;
                makeEnemyByIndex(newIndex.x, newIndex.y, (EnemyType)skill.skillData.occupy_id, 1, (e) =>
                {
                    if (e == null)
                    {
                        if (last)
                            skill.OnSkillEnd();
                        return;
                    }

                    e.transform.SetParent(tempEnemyLayer);
                    e.gameObject.transform.position = start;
                    occupyEnemy.Add(e);
                    if (last)
                        skill.OnSkillEnd();
                });
            }
        }
    }

    /// <summary>
    /// Spawns one occupier at newIndex, starting from start under tempEnemyLayer, with no
    /// completion callback.
    /// </summary>
    public void SummonOccupy(Vector2Int newIndex, Vector3 start, EnemyType etype)
    {
        makeEnemyByIndex(newIndex.x, newIndex.y, etype, 1, (e) =>
        {
            e.transform.SetParent(tempEnemyLayer);
            e.gameObject.transform.position = start;
            occupyEnemy.Add(e);
        });
    }

    /// <summary>
    /// Makes up to num occupiers. Each picks a random occupiable soldier cell within ranges of
    /// startIndex, flies there on a bezier path with a delay of 0.2 times its number, and marks
    /// that soldier occupied with its life. Example: num 3 gives delays 0, 0.2 and 0.4 seconds.
    /// callBack fires when the last one lands, or at once when the last pick finds no soldier.
    /// </summary>
    public void MakeOccupy(Vector3 start, Vector2Int startIndex, List<Vector2Int> ranges, int type, int num, System.Action callBack)
    {
        if (ranges == null || ranges.Count == 0)
        {
            callBack?.Invoke();
            return;
        }

        // An unknown config type or empty ranges completes at once, so MakeOccupyByData keeps
        // draining its queue.
        var playerOper = EnemyConfig.Instance.GetItem(type);
        if (playerOper == null)
        {
            callBack?.Invoke();
            return;
        }

        for (int i = 0; i < num; i++)
        {
            var s = SoldierManager.Instance.GetRandomSoldierCanOccupied(startIndex, ranges);
            if (s != null)
            {
                int curI = i;
                int tNum = num - 1;
                makeEnemyByIndex(s.index.x, s.index.y, (EnemyType)type, 1, (e) =>
                {
                    if (e == null)
                        return;
                    e.gameObject.transform.position = start;
                    occupyEnemy.Add(e);
                    e.setIndex(s.index);
                    Vector3 toPos = s.gameObject.transform.position;
                    e.bezierMoveTo(toPos, 0.5f, 2, false, 0.2f * curI, () =>
                    {
                        if (curI == tNum)
                            callBack?.Invoke();
                        e.onEnterCombatReadiness();

                    });
                    SoldierManager.Instance.SetOccupied(s, e.life);
                });
            }
            else
            {
                if (i == num - 1)
                    callBack?.Invoke();
            }
        }
    }

    /// <summary>
    /// Moves an existing unit onto a random occupiable soldier, with no range limit. It does not
    /// add the unit to occupyEnemy. call runs after landing, or at once when no soldier is
    /// available.
    /// </summary>
    public void EnemyOccupy(Enemy e, System.Action call)
    {
        var s = SoldierManager.Instance.GetRandomSoldierCanOccupied(Vector2Int.zero, null);
        if (s != null)
        {
            e.transform.SetParent(baseEnemyLayer);
            e.setIndex(s.index);
            Vector3 toPos = s.gameObject.transform.position;
            e.bezierMoveTo(toPos, 0.5f, 2, false, 0, () =>
            {
                call?.Invoke();
                e.onEnterCombatReadiness();
            });
            SoldierManager.Instance.SetOccupied(s, e.life);
        }
        else
        {
            call?.Invoke();
        }
    }

    /// <summary>
    /// Cleans up and pools every occupier, then empties the list.
    /// </summary>
    public void ClearOccupy()
    {
        for (int i = occupyEnemy.Count - 1; i >= 0; i--)
        {
            var item = occupyEnemy[i];
            if (item != null)
            {
                item.clear();
                MYPool.Instance.recover("enemy" + item.enemyType.ToString(), item.gameObject);
            }
        }
        occupyEnemy.Clear();
    }

    /// <summary>
    /// For each update, the first occupier anchored at that index takes damage equal to its life
    /// minus waitRound. Example: life 3 and waitRound 1 deal 2. When canMove is set, the soldier
    /// map cell is cleared and the occupier leaves the list.
    /// </summary>
    public void DamageToOccupy(List<CanMoveData> updateDatas)
    {
        foreach (var updateD in updateDatas)
        {
            for (int i = occupyEnemy.Count - 1; i >= 0; i--)
            {
                var enemy = occupyEnemy[i];

                if (enemy == null)
                    continue;

                if (enemy.index == updateD.index)
                {
                    enemy.underAttack(null, enemy.life - updateD.waitRound);
                    if (updateD.canMove)
                    {
                        SoldierMaker.Instance.setMapDataByIndex(updateD.index, 0);
                        occupyEnemy.RemoveAt(i);
                    }
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Lists anchors the unit could move to. Occupancy counts only the other main enemies, so the
    /// current spot qualifies if free. With canback the rows run from index.x+move_cellx down to
    /// index.x-height-move_cellx, exclusive. Without it they run from index.x-1 down to
    /// index.x-move_cellx. Example: x=4, height 1, move 1 with canback gives rows 5, 4 and 3.
    /// Columns widen by move_celly on each side.
    /// </summary>
    public List<Vector2Int> GetCanMoveIndexList(Enemy moveE, int move_cellx, int move_celly, bool canback = true)
    {
        if (moveE == null)
            return null;
        List<Vector2Int> canMove = new List<Vector2Int>();

        bool[,] occupy = new bool[6, 6];
        foreach (var e in enemies)
        {
            if (e == moveE)
                continue;

            int x = e.index.x;
            int y = e.index.y;
            occupy[x, y] = true;
            for (int i = x; i > x - e.BodySize[1]; i--)
            {
                for (int j = y; j < y + e.BodySize[0]; j++)
                {
                    if (EnemyMaker.Instance.isLegalIndex(i, j))
                    {
                        occupy[i, j] = true;
                    }
                }
            }
        }

        int start_x = 0;
        int end_x = 0;

        if (canback)
        {
            end_x = moveE.index.x + move_cellx;
            start_x = moveE.index.x - moveE.BodySize[1] - move_cellx;
        }
        else
        {
            start_x = moveE.index.x - move_cellx - 1;
            end_x = moveE.index.x - 1;
        }

        // Every candidate anchor must fit the whole footprint, legal and unoccupied, exactly as in
        // getEnmptyIndex.
        for (int i = end_x; i > start_x; i--)
        {
            for (int j = moveE.index.y - move_celly; j < moveE.index.y + moveE.BodySize[0] + move_celly; j++)
            {
                if (EnemyMaker.Instance.isLegalIndex(i, j) && !occupy[i, j])
                {
                    bool CanMake = true;
                    for (int i1 = i; i1 > i - moveE.BodySize[1]; i1--)
                    {
                        for (int j1 = j; j1 < j + moveE.BodySize[0]; j1++)
                        {
                            if (!EnemyMaker.Instance.isLegalIndex(i1, j1) || occupy[i1, j1] == true)
                            {
                                CanMake = false;
                            }
                        }
                        if (!CanMake)
                            break;
                    }

                    if (CanMake)
                    {
                        canMove.Add(new Vector2Int(i, j));
                    }
                }
            }
        }

        return canMove;
    }

    /// <summary>
    /// Candidates are the current anchor plus each offset, with x as the row and y as the column,
    /// added without swapping. Each is kept only if the full footprint is legal and free of other
    /// main enemies.
    /// </summary>
    public List<Vector2Int> GetCanMoveIndexList(Enemy moveE, List<Vector2Int> offset)
    {
        if (moveE == null)
            return null;
        List<Vector2Int> canMove = new List<Vector2Int>();

        bool[,] occupy = new bool[6, 6];
        foreach (var e in enemies)
        {
            if (e == moveE)
                continue;

            int x = e.index.x;
            int y = e.index.y;
            occupy[x, y] = true;
            for (int i = x; i > x - e.BodySize[1]; i--)
            {
                for (int j = y; j < y + e.BodySize[0]; j++)
                {
                    if (EnemyMaker.Instance.isLegalIndex(i, j))
                    {
                        occupy[i, j] = true;
                    }
                }
            }
        }

        for (int size = offset.Count - 1; size >= 0; size--)
        {
            Vector2Int temp = offset[size];
            var i = temp.x + moveE.index.x;
            var j = temp.y + moveE.index.y;
            {
                if (EnemyMaker.Instance.isLegalIndex(i, j) && !occupy[i, j])
                {
                    bool CanMake = true;
                    for (int i1 = i; i1 > i - moveE.BodySize[1]; i1--)
                    {
                        for (int j1 = j; j1 < j + moveE.BodySize[0]; j1++)
                        {
                            if (!EnemyMaker.Instance.isLegalIndex(i1, j1) || occupy[i1, j1] == true)
                            {
                                CanMake = false;
                            }
                        }
                        if (!CanMake)
                            break;
                    }

                    if (CanMake)
                    {
                        canMove.Add(new Vector2Int(i, j));
                    }
                }
            }
        }

        return canMove;
    }

    /// <summary>
    /// Lowest anchor row wins. Summoned units are scanned first and win ties through the strict
    /// comparison. Null when both lists are empty.
    /// </summary>
    public Enemy GetCloseWallTarget()
    {
        Enemy enemy = null;
        int val = int.MaxValue;
        for (int i = summonerList.Count - 1; i >= 0; i--)
        {
            if (summonerList[i].index.x < val)
            {
                enemy = summonerList[i];
                val = summonerList[i].index.x;
            }
        }

        for (int i = enemies.Count - 1; i >= 0; i--)
        {
            if (enemies[i].index.x < val)
            {
                enemy = enemies[i];
                val = enemies[i].index.x;
            }
        }

        return enemy;
    }

    /// <summary>
    /// Applies the skill's hit to every summoned and main unit whose inForzen flag is set.
    /// </summary>
    public void OnGetColdWave(BaseSkill skill)
    {
        for (int i = summonerList.Count - 1; i >= 0; i--)
        {
            if (summonerList[i].inForzen)
                skill.hitCreature(summonerList[i]);
        }

        for (int i = enemies.Count - 1; i >= 0; i--)
        {
            if (enemies[i].inForzen)
                skill.hitCreature(enemies[i]);
        }
    }

    /// <summary>
    /// Spawns up to 4 units of config entry 2014 at distinct random free anchors, at the summoner's
    /// level. Each flies from the summoner's position to its anchor. endCall fires when the last
    /// one lands, or at once when the config entry or free anchors are missing.
    /// </summary>
    public void OnMoltenGiantSummon(BaseBoss summonE, System.Action endCall)
    {
        EnemyDataStruct edata = EnemyConfig.Instance.GetItem(2014);
        if (edata == null)
        {
            endCall?.Invoke();
            return;
        }

        var emptyIndex = getEnmptyIndex(edata.size);
        if (emptyIndex.Count == 0)
        {
            endCall?.Invoke();
            return;
        }

        // Example: 6 free anchors give 4 spawns, 2 give 2. Removing each chosen anchor keeps the
        // picks distinct.
        int born_count = Mathf.Min(emptyIndex.Count, 4);
        for (int i = 0; i < born_count; ++i)
        {
            int randomIndex = Random.Range(0, emptyIndex.Count);
            var curIndex = emptyIndex[randomIndex];
            emptyIndex.RemoveAt(randomIndex);
            int curI = i;
            int tNum = born_count - 1;
            makeEnemyByIndex(curIndex.x, curIndex.y, EnemyType.MOLTEN_GIANT, summonE.level, (eMoltenGiant) =>
            {
                if (eMoltenGiant == null)
                    return;

                SoundManager.Instance.PlaySound(189, false);

                eMoltenGiant.isSummonBy = summonE;

                eMoltenGiant.onSummoned = true;
                eMoltenGiant.gameObject.transform.position = summonE.transform.position;
                enemies.Add(eMoltenGiant);
                var targetPos = GetSizePosition(curIndex, new Vector2Int(edata.size[0], edata.size[1]));
                eMoltenGiant.bezierMoveTo(targetPos, 0.5f, 2, true, 0.2f, () =>
                {
                    if (curI == tNum)
                        endCall?.Invoke();
                });
            });
        }
    }

    /// <summary>
    /// Spawns a level-0 pit into itemList at pos and sets its size. The loaded component must be a
    /// Pit for the cast to work.
    /// </summary>
    public void MakePit(Vector2Int index, List<int> size, Vector3 pos)
    {
        makeEnemyByIndex(index.x, index.y, EnemyType.PIT, 0, (e) =>
        {
            if (e == null)
                return;
            e.gameObject.transform.position = pos;
            itemList.Add(e);
            (e as Pit).SetPitSize(size);
        });
    }

    /// <summary>
    /// Counts main enemies not anchored at index and not carrying the INFECT buff.
    /// </summary>
    public int GetUnInfectionCount(Vector2Int index)
    {
        int count = 0;
        for (int i = enemies.Count - 1; i >= 0; i--)
        {
            if (!enemies[i].index.Equals(index) && !enemies[i].ContainsBuff((int)BufferEnum.INFECT))
            {
                count++;
            }
        }

        return count;
    }

    public int GetOccupyEnemyCount(EnemyType enemyType)
    {
        int count = 0;
        for (int i = occupyEnemy.Count - 1; i >= 0; i--)
        {
            if (occupyEnemy[i].enemyType == enemyType)
                count++;
        }
        return count;
    }

    /// <summary>
    /// Coroutine. It first takes every occupier of the type out of occupyEnemy, then kills them
    /// from the highest row down, one every 0.01 seconds. Each kill clears its soldier map cell and
    /// makes the skill owner hit the wall. Example: rows 1, 4, 2 die in the order 4, 2, 1. endCall
    /// runs after the last kill.
    /// </summary>
    public IEnumerator KillOccupyEnemy(BaseSkill skill,EnemyType enemyType, System.Action endCall)
    {
        List<Enemy> waitDestory = new List<Enemy>();
        for (int i = occupyEnemy.Count - 1; i >= 0; i--)
        {
            if (occupyEnemy[i].enemyType == enemyType)
            {
                waitDestory.Add(occupyEnemy[i]);
                occupyEnemy.RemoveAt(i);
            }
        }

        waitDestory.Sort((a, b) =>
        {
            return -a.index.x.CompareTo(b.index.x);
        });
        foreach (var item in waitDestory)
        {
            var index = item.index;
            item.underAttack(null, item.life);
            SoldierMaker.Instance.setMapDataByIndex(index, 0);
            WarManager.Instance.underAttackBetweenCreatures(skill.owner, WarManager.Instance.wall);
            yield return new WaitForSeconds(0.01f);
        }

        endCall?.Invoke();
    }

    /// <summary>
    /// Queue of pending occupy requests, consumed from the end by MakeOccupyByData.
    /// </summary>
    protected List<MakeOccupyData> makeOccupyDatas;

    protected List<Enemy> itemList;//小怪物附带的物体
    protected List<EnemyType> speicalTypeList;//特殊兵种类型
}
