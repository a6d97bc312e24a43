/*
 * Runs the soldier side of a match-three battle board. It turns a grid of soldier types, held by
 * SoldierMaker, into pooled soldier objects, and keeps the on-board ones in `soldiers`, keyed by
 * (row, column) index. A round starts in onSoldierRound and reaches the CHOOSESOLDIER state
 * through onSoldierAttack. onClickSoldier then feeds two adjacent soldiers through
 * addChooseSoldier into changeSoldier. ElenimateSoldier moves each matched group out of `soldiers`
 * into a keyed batch in battleDic and starts its skill coroutine. OnSoldierAttackEnd counts each
 * batch's skill releases and attack ends: once every batch has released, fillSoldier refills the
 * board, and when the last batch ends onActionAllEnd closes the round.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine;
using DG.Tweening;
using LitJson;
using UnityEngine.EventSystems;

/// <summary>
/// A lazily created singleton; every method reaches shared board state through Instance.
/// </summary>
public class SoldierManager {
	/// <summary>
	/// Set on the first read of Instance and never cleared in this class.
	/// </summary>
	static SoldierManager _instance;
	/// <summary>
	/// Init reads child transforms of WarManager.Instance, so the first access must come after
	/// WarManager exists.
	/// </summary>
	public static SoldierManager Instance {
		get {
			if(_instance == null) {
				_instance = new SoldierManager();
				_instance.Init();
			}
			return _instance;
		}
	}
	/// <summary>
	/// Returns the live list itself, so callers see every later add and remove.
	/// </summary>
	public List<Soldier> Soldiers {
		get {
			return soldiers;
		}
	}
	//士兵集合父对象
	public Transform baseSoldierLayer;
	//临时士兵集合对象
	public Transform tempSoldierLayer;
	//场中士兵
	protected List<Soldier> soldiers;
	//产生动作的士兵
	protected List<Soldier> actionSoldiers;
	//已选择的士兵
	protected List<Creature> choosedSoldier;
	//当前还有多少等待交换的数据
	public int waitElenimateCount;
    //点击士兵状态
    public bool inClickSoldierState;
	//本次操作是否执行完毕
	public bool endAction;
	//当前连击数量(消除士兵数量)
	public int comboCount;
	//上一次按下的位置
	private Vector3 lastPos;
	//展示模式临时位置
	private List<Vector3> tempPos;
	//展示模式临时索引
	private List<Vector2Int> tempIndex;
	/// <summary>
	/// Creates every collection the other methods use, battleDic and the rogue skill list included,
	/// and starts preloading the soldier asset bundle.
	/// </summary>
	private void Init() {
		baseSoldierLayer = WarManager.Instance.transform.Find("soliderLayer");
		tempSoldierLayer = WarManager.Instance.transform.Find("tempSoliderLayer");
		choosedSoldier = new List<Creature>();
		soldiers = new List<Soldier>();
		actionSoldiers = new List<Soldier>();
		getSoldierPrefab();
        inClickSoldierState = false;
		waitElenimateCount = 0;
		battleDic = new Dictionary<string, EleminateSoldier>();
		InitExtraList();
    }
	//士兵回合
	public IEnumerator onSoldierRound() {
		// When SoldierMaker reports empty cells, the refill coroutine is started without waiting
		// on it, and a fixed 1.1 s pause covers its 0.2 s and 0.5 s waits before the wall's
		// end-of-round step.
		if(SoldierMaker.Instance.NeedFill()) {
			WarManager.Instance.StartCoroutine(fillSoldier());
			yield return new WaitForSeconds(1.1f);
		}
		// The game state is checked right after this call, so a game over raised here stops the
		// round.
		WarManager.Instance.wall.afterARound();
		//游戏结束
		if(WarManager.Instance.GameState == GameState.GAMEOVER) {
			yield break;
		}
		//搜索当前移动数据可消除情况
		SoldierMaker.Instance.searchCanEleminateByMoveOneTime();
		//如果当前无法消除
		if(!SoldierMaker.Instance.CanEleminate()) {
			WarManager.Instance.rebornSoldier();
			yield break;
		}
		yield return new WaitForSeconds(0.5f);
		int eCount = EnemyManager.Instance.enemies.Count;
		Debug.Log(string.Format("士兵回合, 剩余敌人数量{0}", eCount));
		// With no enemies left, enemies are refilled instead and the combo and endAction values
		// stay as they were.
		if(eCount == 0) {
			WarManager.Instance.DoFillEnemy();
			yield break;
		}
		//攻击计数蹭0开始
		endAction = false;
		// Resetting endAction lets onActionAllEnd close this round once, and comboCount restarts
		// so the combo tier counts only this round's matches.
		comboCount = 0;
		onShowGuildEnd();
    }
	/// <summary>
	/// The return value of the rogue skill UI call is kept as the inChooseRogueSKill flag, and
	/// onChoosedCallBack continues the round once a choice is made.
	/// </summary>
	protected void onShowGuildEnd() {
		EnemyManager.Instance.EnterCombatReadiness();
		WarManager.Instance.inChooseRogueSKill = WarManager.Instance.showChooseRogueSkillUI(onChoosedCallBack);
    }
	/// <summary>
	/// The id passed on is always -1, so playAttackUpAni skips its sound and animation and only
	/// clears inChooseRogueSKill before attacking. When showUI is false, the attack starts at once
	/// and the flag is left as set.
	/// </summary>
	protected void onChoosedCallBack(bool showUI ,RogueSkillDataStruct skill) {
		if(showUI) {
			int soldierID = -1;
			WarManager.Instance.StartCoroutine(playAttackUpAni(soldierID));
		}else {
			onSoldierAttack();
        }
    }
	/// <summary>
	/// Every on-board soldier whose type value equals id plays the animation, followed by a 1 s
	/// pause, before the flag is cleared and the attack starts.
	/// </summary>
	protected IEnumerator playAttackUpAni(int id) {
		if(id != -1) {
			SoundManager.Instance.PlaySound(81);
			Debug.LogWarning(string.Format("士兵{0}：播放攻击力上升动画", id));
			for(int i = soldiers.Count -1; i >= 0;i --) {
				Soldier s = soldiers[i];
				if((int)s.soldierType == id) {
					s.playAttackUpAni();
				}
			}
			yield return new WaitForSeconds(1f);
		}
		WarManager.Instance.inChooseRogueSKill = false;
		onSoldierAttack();
    }
	//士兵攻击
	public void onSoldierAttack() {
		//on soldier round 士兵回合结束触发肉鸽技能
		RogueManager.Instance.onSoldierRoundRogueSkill();
		// Clears each on-board soldier's under-attack key before the player picks a new swap.
		for(int i = soldiers.Count -1; i>=0;i--) {
			soldiers[i].clearUnderAttackKey();
        }
		//如果没有执行过换兵引导
		if(!PlayerManager.Instance.isHaveGuild(102)) {
			WarManager.Instance.waitForTipsTime = 0f;
			EleminateSearchResult res = SoldierMaker.Instance.getRandomWaitEleminate(true);
			Soldier before = SoldierManager.Instance.getSoldierByIndex(res.keyIndex);
			Soldier after = SoldierManager.Instance.getSoldierByIndex(res.changeIndex);
			makeRectTransform(res.keyIndex, res.changeIndex);
			PlayerManager.Instance.ShowGuidInID(102,WarManager.Instance.rect, Vector3.zero, Vector3.zero, delegate {
				WarManager.Instance.StartCoroutine(changeSoldier(before, after));
			}, true, Vector3.zero);
		}else if(!PlayerManager.Instance.isHaveGuild(125)) {
			//获取互换范围内的士兵
			List<Vector2Int> allIndex = SoldierMaker.Instance.GetCloserSpecail();
			// GetCloserSpecail returns a flat list in which each even entry and the next one form
			// a swap pair. For 6 entries, Range(0, 3) gives 0, 1 or 2, so rd is 0, 2 or 4 and the
			// pair is (rd, rd + 1). An empty list shows no guide and delays hints by 5 s.
			if(allIndex.Count == 0) {
				WarManager.Instance.waitForTipsTime = 5f;
			}else {
				WarManager.Instance.waitForTipsTime = 0f;
				int rd = UnityEngine.Random.Range(0, allIndex.Count/2) * 2;
				Soldier before = SoldierManager.Instance.getSoldierByIndex(allIndex[rd]);
				Soldier after = SoldierManager.Instance.getSoldierByIndex(allIndex[rd + 1]);
				makeRectTransform(allIndex[rd], allIndex[rd + 1]);
				PlayerManager.Instance.ShowGuidInID(125, WarManager.Instance.rect, Vector3.zero, Vector3.zero, delegate {
					WarManager.Instance.StartCoroutine(changeSoldier(before, after));
				}, true, Vector3.zero);
			}
		}else {
			// Once both guides are done, only the 5 s hint delay is set.
			WarManager.Instance.waitForTipsTime = 5f;
		}
		// onClickSoldier accepts input only in CHOOSESOLDIER, and playerRound counts one per
		// attack phase.
		WarManager.Instance.GameState = GameState.CHOOSESOLDIER;
		WarManager.Instance.playerRound ++;
    }
	/// <summary>
	/// Sizes and places the guide highlight rectangle over two adjacent cells in UI units, with 98
	/// units per cell. Vertical pairs get 100x200 and are placed from the cell with the larger row.
	/// Horizontal pairs get 200x100, are placed from the cell with the smaller column and are
	/// shifted by (50, 66). For example, key (3,1) with change (3,2) gives (-246 + 98, -190 - 196)
	/// + (50, 66) = (-98, -320).
	/// </summary>
	public void makeRectTransform(Vector2Int keyIndex, Vector2Int changeIndex) {
		int w, h;
		Vector2 pos;
		pos = new Vector2();
		if(keyIndex.x > changeIndex.x) {
			w = 100;
			h = 200;
			//底高
			pos.y = -174 - 98 * (5 - keyIndex.x);
			//左到又
			pos.x = -246 + 98 * keyIndex.y;
		}else if(keyIndex.x < changeIndex.x) {
			w = 100;
			h = 200;
			//底高
			pos.y = -174 - 98 * (5 - changeIndex.x);
			//左到又
			pos.x = -246 + 98 * changeIndex.y;
		} else {
			if(keyIndex.y > changeIndex.y) {
				w = 200;
				h = 100;
				//底高
				pos.y = -190 - 98 * (5 - changeIndex.x);
				//左到又
				pos.x = -246 + 98 * changeIndex.y;
			} else {
				w = 200;
				h = 100;
				//底高
				pos.y = -190 - 98 * (5 - keyIndex.x);
				//左到又
				pos.x = -246 + 98 * keyIndex.y;
			}
			pos.x += 50f;
			pos.y += 66f;
		}

		WarManager.Instance.rect.sizeDelta = new Vector2(w, h);
		WarManager.Instance.rect.anchoredPosition = pos;
    }
	//进关卡产生士兵
	public void createSoldier(int[,] soldierData) {
		// Row i starts below the board at y = -5 - 1.02 * (h - i) and rises to its cell over 0.5
		// s; with a second dimension of 6, row 0 starts at -11.12 and row 5 at -6.02. Creation is
		// asynchronous, and a null soldier (empty or failed) is skipped.
		int b = soldierData.GetLength(0);
		int h = soldierData.GetLength(1);
		for (int i = 0; i < b; i++) {
			for (int j = 0; j < h; j++) {
				makeSoldierByIndex(i, j, (SoldierType)soldierData[i, j], (Soldier item)=> {
					if (item == null) {
						return;
					}
					addSoldierToList(item);
					Vector3 pos = SoldierManager.Instance.getSoldierPositionByIndex(item.index.x, item.index.y);
					item.gameObject.transform.localPosition = new Vector3(pos.x, -5f - 1.02f * (h - i), 0);
					item.moveTo(pos, 0.5f);
				});
			}
		}
    }
	//获取某一格子中心位置
	public Vector3 getSoldierPositionByIndex(int i, int j) {
		// Row i sets y and column j sets x, with 0.98 per cell and cell (0,0) at (-2.44, -2.15).
		// For example, (5,2) gives (-0.48, 2.75).
		return new Vector3(-2.44f + 0.98f * j, -2.15f + 0.98f * i);
    }
    //行进部分填充
    public void fillSoldier(int[,] soliderData) {
		//存活的士兵进行移动
		foreach(SoldierMovePath mData in  SoldierMaker.Instance.SoldierMovePathArr) {
			// Each soldier's index is set to its final cell before it moves, so index lookups see
			// the new layout at once. Entries with an empty path keep the soldier in place, and
			// the others follow their path over 0.36 s.
			Creature s = getSoldierByIndex(mData.index);
			if(s != null) {
				s.setIndex(mData.endIndex);
				//除开那些不需要移动的把需要的移动数据取出
				if(mData.path.Count != 0) {
					List<Vector3> pos = new List<Vector3>();
					foreach(var t in mData.path) {
						pos.Add(getSoldierPositionByIndex(t.x, t.y));
					}
					s.movePath(pos, 0.36f);
				}
			}
		}
		//创建尚未存在的士兵
		foreach(var need in SoldierMaker.Instance.NeedCreateSoldierArr){
			// New soldiers for empty cells start at y = -5 - 1.02 * (6 - row) and rise over 0.36
			// s; row 3, for example, starts at -8.06.
			makeSoldierByIndex(need.x, need.y, (SoldierType)soliderData[need.x, need.y], (Soldier item) => {
				if (item == null) {
					return;
				}
				addSoldierToList(item);
				Vector3 pos = SoldierManager.Instance.getSoldierPositionByIndex(need.x, need.y);
				item.gameObject.transform.localPosition = new Vector3(pos.x, -5f - 1.02f * (6 - need.x), 0);
				item.moveTo(pos, 0.36f);
			});
		}
	}
	/// <summary>
	/// Replaces whatever soldier holds the cell, so a cell keeps at most one tracked soldier, then
	/// loads the prefab asynchronously. The component class is found with Type.GetType on the
	/// resource name, so the script class must carry that exact name. The new soldier is not added
	/// to `soldiers`; callers do that in LoadAction. EMPTY, an empty name and a failed load all
	/// invoke LoadAction with null.
	/// </summary>
	public void makeSoldierByIndex(int x, int y, SoldierType type, Action<Soldier> LoadAction) {
		if(type == SoldierType.EMPTY) {
			LoadAction?.Invoke(null);
			return;
        }
		Soldier s = getSoldierByIndex(x, y);
		//移除已经存在的士兵
		if(s != null) {
			s.clear();
			MYPool.Instance.recover(s.signKey,s.gameObject);
			soldiers.Remove(s);
			s = null;
		}
		string res_name = null;
		if(type == SoldierType.ELEMINATE_FIVE_MAGE) {
			res_name = "EleminateFiveMage";
		}else {
			res_name = SoldierConfig.Instance.GetScriptName((int)type);
		}
		if(res_name != null && !res_name.Equals("")) {
			BundleManager.Instance.GetGameObjectInBundle("war/soldier", res_name, (GameObject baseObj)=> {
				if(baseObj == null) {
					LoadAction?.Invoke(null);
					return;
				}
				// The pool key depends on the type, so pooled objects are reused only for the same
				// soldier type.
				GameObject go = MYPool.Instance.getItem("Soldier_" + type.ToString(), baseObj, baseSoldierLayer, false);

				Soldier newSoldier;
				Type t = Type.GetType(res_name);

				newSoldier = go.GetComponent(t) as Soldier;
				if(newSoldier == null) {
					newSoldier = go.AddComponent(t) as Soldier;
				}
				newSoldier.setIndex(x, y);
				newSoldier.setType(type);
				LoadAction?.Invoke(newSoldier);
			});
		}else {
			LoadAction?.Invoke(null);
		}
    }
	//通过坐标获取士兵
	public Soldier getSoldierByIndex(Vector2Int index) {
		// x is the row and y is the column, as in every index in this class.
		return getSoldierByIndex(index.x, index.y);
    }
	//通过矩阵坐标获取士兵实体
	public Soldier getSoldierByIndex(int x,int y) {
		// Out-of-map indices return null before scanning. Soldiers moved into battle batches are
		// not in the list, so their cells read as empty.
		if(!SoldierMaker.Instance.isLegalIndexInMap(x,y)) {
			return null;
		}
		for(int i = soldiers.Count -1; i >=0; i--) {
			Soldier item = soldiers[i];
			if(item.index.x == x && item.index.y == y) {
				return item;
			}
		}
		return null;
    }
	/// <summary>
	/// Searches only on-board soldiers, so a soldier inside a battle batch returns null.
	/// </summary>
	public Soldier getSoldierByGameObject(GameObject obj) {
		for(int i = soldiers.Count - 1; i >= 0; i--) {
			Soldier item = soldiers[i];
			if(item.gameObject == obj) {
				return item;
			}
		}
		return null;
    }
	/// <summary>
	/// When a listed soldier already holds the same index, the new item is not added.
	/// </summary>
	public void addSoldierToList(Soldier item) {
		for(int i = soldiers.Count-1; i >=0;i--) {
			Soldier temp = soldiers[i];
			//在执行过程中,可能某个位置已经被占用了
			if(temp != null && temp.index == item.index) {
				return;
			}
		}
		soldiers.Add(item);
    }
	//加载prefab
	private void getSoldierPrefab() {
		// Starts loading the soldier bundle with no callback; the name is lowercased before use.
		string bundleName = "war/soldier.unity3d".ToLower();
		BundleManager.Instance.LoadAssets(bundleName, null);
    }
	//以两个物体移动到彼此位置
	public IEnumerator changeSoldier(Creature before, Creature after) {

		// Stops the running swap hint before the real swap starts.
		WarManager.Instance.StopTipsChange();


		// Clearing the selection here lets the next taps start a new pair.
		choosedSoldier.Clear();

		// A distance of exactly 1 allows only orthogonal neighbours; a diagonal gives the square
		// root of 2 and the same cell gives 0.
		int dx = before.index.x - after.index.x;
		int dy = before.index.y - after.index.y;
		//只有相邻格子才可以互换
		if(Mathf.Sqrt(dx * dx + dy * dy) != 1) {
			// A rejected pair plays the failure sound and returns to choosing without moving
			// anything.
			SoundManager.Instance.PlaySound(23);
			WarManager.Instance.GameState = GameState.CHOOSESOLDIER;
			yield break;
		}
		// Leaving CHOOSESOLDIER blocks onClickSoldier while the swap animates.
		WarManager.Instance.GameState = GameState.CHANGESOLDIER;
		Vector3 beforePosition = before.transform.localPosition;
		Vector3 afterPosition = after.transform.localPosition;
		// Both moves start before validation; a failed swap is undone after 0.2 s.
		before.moveTo(afterPosition, 0.2f);
		after.moveTo(beforePosition, 0.2f);
		//验证能否消除
		bool sc = SoldierMaker.Instance.searchCanEleminateByChangeIndex(before.index, after.index);
		if(sc) {
			// The first successful swap completes guide 102.
			if(!PlayerManager.Instance.isHaveGuild(102)) {
				PlayerManager.Instance.GuildEnd(102);
            }
			GuildUI_C.CloseUI();
			SoundManager.Instance.PlaySound(22);
			// Copies both indices first, because setIndex on one would otherwise lose the other's
			// value.
			Vector2Int temp = before.index;
			Vector2Int temp1 = after.index;
			//基础数据处理
			before.setIndex(temp1);
			after.setIndex(temp);
			//计算等待处理的数量
			waitElenimateCount += SoldierMaker.Instance.EleminateSearchArr.Count;
			//做一个过渡动画
			yield return new WaitForSeconds(0.2f);
			//当前总共移动次数
			WarManager.Instance.playerMoveCount ++;
			//开始搜寻
			WarManager.Instance.searchCanEleminate();
		}else {
			// No match: wait for the swap to finish, move both soldiers back, wait again, then
			// accept input.
			SoundManager.Instance.PlaySound(23);
			//等待目标移动完毕
			yield return new WaitForSeconds(0.2f);
			//返回
			before.moveTo(beforePosition, 0.2f);
			after.moveTo(afterPosition, 0.2f);
			//等待返回完毕
			yield return new WaitForSeconds(0.2f);
			WarManager.Instance.GameState = GameState.CHOOSESOLDIER;
		}
	}
	/// <summary>
	/// Plays a hint swap and moves both soldiers back without changing their indices, then
	/// schedules the next hint in 3 s.
	/// </summary>
	public IEnumerator tipsChangeSoldier(Creature before, Creature after) {
		//交换过程
		Vector3 beforePosition = before.transform.localPosition;
		Vector3 afterPosition = after.transform.localPosition;
		before.moveTo(afterPosition, 0.2f);
		after.moveTo(beforePosition, 0.2f);
		yield return new WaitForSeconds(0.2f);
		before.moveTo(beforePosition, 0.2f);
		after.moveTo(afterPosition, 0.2f);
		yield return new WaitForSeconds(0.2f);
		WarManager.Instance.waitForTipsTime = 3f;
	}
	//清理场中所有士兵
	public void clearSolider() {
		// Each on-board soldier's type and level is reported through AddSoldierLevel before it is
		// pooled. Soldiers in battle batches are pooled without being reported. endAction and
		// comboCount are left unchanged.
		for(int i = soldiers.Count-1; i >= 0; i--) {
			Soldier item = soldiers[i];
			if(item != null) {
				WarManager.Instance.AddSoldierLevel((int)item.soldierType, item.level, 1, false);
				item.clear();
				MYPool.Instance.recover(item.signKey,item.gameObject);
				soldiers.RemoveAt(i);
			}
		}
		soldiers.Clear();
		choosedSoldier.Clear();
		actionSoldiers.Clear();
		foreach(var item in battleDic) {
			foreach(var item1 in item.Value.sList) {
				item1.clear();
				MYPool.Instance.recover(item1.signKey, item1.gameObject);
            }
			item.Value.sList.Clear();
        }
		battleDic.Clear();
		inClickSoldierState = false;
		waitElenimateCount = 0;
	}
	/// <summary>
	/// Exhibition mode reuses the existing MapData without initData and goes straight to choosing.
	/// Normal mode builds new map data and hands over the round after the 0.5 s rise.
	/// </summary>
	public IEnumerator makeSoldier() {
		if(WarManager.Instance.inExhibition) {
			createSoldier(SoldierMaker.Instance.MapData);
			yield return new WaitForSeconds(0.5f);
			EnemyManager.Instance.EnterCombatReadiness();
			WarManager.Instance.GameState = GameState.CHOOSESOLDIER;

		} else {
			SoldierMaker.Instance.initData();
			createSoldier(SoldierMaker.Instance.MapData);
			yield return new WaitForSeconds(0.5f);
			WarManager.Instance.changeRound();
		}
    }
	//播放连击动画
	protected void playComboAni(Action act) {
		// Tiers by comboCount: 0–2 gives 0, 3–4 gives 1, 5–6 gives 2, 7–9 gives 3, and 10 or more
		// gives 4; a comboCount of 6, for example, plays tier 2. Tier 0 runs act at once, and
		// higher tiers hand act to the combo effect.
		int type = 0;
		if(comboCount < 3) {
			type = 0;
        }else if(comboCount < 5) {
			type = 1;
		}else if(comboCount < 7) {
			type = 2;
		}else if(comboCount < 10) {
			type = 3;
		}else {
			type = 4;
        }
		if(type > 0) {
			WarManager.Instance.GetEffect<ComboEffect>(delegate (ComboEffect cbEffect) {
				if(cbEffect != null) {
					Debug.Log(string.Format("播放连击类型{0}", type));
					cbEffect.Play(type, act);
				}

			});
		}else {
			act?.Invoke();
        }
    }
	//士兵消除之后产生的特殊效果: 4or5消除之后产生的效果, 特效在目标位置产生
	protected Dictionary<string, EleminateSoldier> battleDic;
	//获取士兵根据坐标
	protected Soldier GetSoldier(Vector2Int index, List<Soldier> list) {
		// Searches any given list by index, such as a battle batch whose soldiers are no longer in
		// `soldiers`.
		if(list == null) {
			return null;
		}
		for(int i = list.Count - 1; i >= 0;i --) {
			if(list[i].index.Equals(index)) {
				return list[i];
            }
        }
		return null;
    }
	//播放消除音效
	protected void PlayEleminateSound(EleminateType eType) {
		// Types without a case, DING included, play no sound.
		switch(eType) {
			case EleminateType.THREE:
				SoundManager.Instance.PlaySound(24);
				break;
			case EleminateType.FOUR:
				SoundManager.Instance.PlaySound(25);
				SoundManager.Instance.PlaySound(27);
				break;
			case EleminateType.FIVE:
				SoundManager.Instance.PlaySound(26);
				SoundManager.Instance.PlaySound(28);
				break;
		}
    }
	/// <summary>
	/// Plays effects for each tagged soldier in sList that carries special data. DING plays at the
	/// soldier and at each eDingIndex neighbour that is among the eliminated cells. FIVE plays at
	/// every other tag's soldier. Returns true when any tagged soldier was special.
	/// </summary>
	protected bool makeEffect(EleminateSoldierList value,List<Soldier> sList) {
		bool is4or5Eff = false;
		foreach(var item in value.tagList) {
			//为每一个tag获取士兵
			Soldier s = this.GetSoldier(item.index, sList);
			if(s != null && s.specialData != null) {
				is4or5Eff = true;
				EleminateType t = s.specialData.eType;
				switch (t) {
					case EleminateType.FOUR:
						playFourEffect(s);
						break;
					case EleminateType.DING:
						//播放钉耙效果
						playDingEffect(s.transform.position);
						for(int i = SoldierMaker.Instance.eDingIndex.Count-1; i>=0;i--) {
							Vector2Int nIndex = s.index + SoldierMaker.Instance.eDingIndex[i];
							//且被消除的格子中有这个格子
							if(value.indexArr.Contains(nIndex)) {
								Soldier ns = GetSoldier(nIndex, sList);
								if(ns != null) {
									playDingEffect(ns.transform.position);
                                }
                            }
                        }
						break;
					case EleminateType.FIVE:
						playDingEffect(s.transform.position);
						//target位置的其他位置,可能是钉耙, 可能没有
						foreach(var k in value.tagList) {
							if(!k.index.Equals(item.index)) {
								Soldier ns = GetSoldier(k.index, sList);
								if(ns != null) {
									playDingEffect(ns.transform.position);
									playGlowEffect(ns.transform.position);
                                }
                            }
                        }
						break;
                }
            }
        }
		return is4or5Eff;
    }
	//播放四连消效果
	protected void playFourEffect(Soldier s) {
		// A direction of -1 plays nothing.
		if(s.specialData.eForword == -1) {
			return;
        }
		WarManager.Instance.GetEffect<EleminateFour>(delegate (EleminateFour ef) {
			if(ef != null) {
				Vector3 temp = s.transform.position;
				temp.y += 0.45f;
				// Direction 0 keeps 0°, 1 rotates the effect 90°, and 2 fetches a second effect at
				// 90° while keeping the first at 0°. Every effect sits 0.45 above the soldier.
				switch(s.specialData.eForword) {
					case 0:
						ef.transform.localRotation = Quaternion.Euler(0, 0, 0);
						break;
					case 1:
						ef.transform.localRotation = Quaternion.Euler(0, 0, 90);
						break;
					case 2:
						WarManager.Instance.GetEffect<EleminateFour>(delegate (EleminateFour ef2) {
							ef.transform.localRotation = Quaternion.Euler(0, 0, 0);
							ef2.transform.localRotation = Quaternion.Euler(0, 0, 90);
							ef2.transform.position = temp;
							ef2.Play();
						});
						break;
                }
				ef.transform.position = temp;
				ef.Play();
			}
		});
    }
	//播放钉耙效果
	protected void playDingEffect(Vector3 tP) {
		// tP is a copy of the caller's vector, so raising it by 0.45 changes only the effect
		// position.
		WarManager.Instance.GetEffect<EleminateDing>(delegate (EleminateDing eD) {
			if(eD != null) {
				tP.y += 0.45f;
				eD.transform.position = tP;
				eD.Play();
			}
		});
    }
	//以特效框形态播放发光效果
	protected void playGlowEffect(Vector3 temp) {
		// Same 0.45 upward offset as the rake effect, applied to the glow frame.
		WarManager.Instance.GetEffect<GlowEffect>(delegate (GlowEffect glowEffect) {
			if(glowEffect != null) {
				temp.y += 0.45f;
				glowEffect.transform.position = temp;
				glowEffect.Play();
			}
		});
	}
	//整个动作都执行完毕了
	public void onActionAllEnd() {
		// endAction makes the round close only once, until onSoldierRound resets it. Nothing
		// happens while any batch is still in battleDic or any match is still counted.
		if(endAction) {
			return;
		}
		if(battleDic.Count == 0 && waitElenimateCount <= 0) {
			Debug.Log("场中士兵逻辑已经完成");
			//展示模式不走后续
            if (WarManager.Instance.inExhibition) {
				return;
            }
			// Set before the search and the callbacks so that reentrant calls return early.
			endAction = true;
			//清空结果
			waitElenimateCount = 0;
			//搜索当前移动状态可消除数量
			SoldierMaker.Instance.searchCanEleminateByMoveOneTime();
			// No possible move: the board is reborn and the combo effect is skipped.
			if(!SoldierMaker.Instance.CanEleminate()) {
				WarManager.Instance.rebornSoldier();
				return;
			}
			//先判断是否有连击效果
			playComboAni(delegate {
				WarManager.Instance.changeRound();
			});
		}
    }
	//补充数据(数据和表现和逻辑)
	public IEnumerator fillSoldier() {
		// The FILLSOLIDER state keeps a second refill from starting while one is running.
		if(WarManager.Instance.GameState == GameState.GAMEOVER || WarManager.Instance.GameState == GameState.FILLSOLIDER) {
			yield break;
		}
		//进入补充数据状态
		WarManager.Instance.GameState = GameState.FILLSOLIDER;
		//清理不需要的数据
		SoldierMaker.Instance.clearUselessData();
		//填充数据
		SoldierMaker.Instance.fillData();
		//搜索即可消除的数量
		SoldierMaker.Instance.searchCanEleminateImmdiately();
		//总共可以消除的数量
		waitElenimateCount += SoldierMaker.Instance.EleminateSearchArr.Count;
		Debug.Log(string.Format("场中新增等待消除个数{0}, 目前总共{1}", SoldierMaker.Instance.EleminateSearchArr.Count, waitElenimateCount));
		yield return new WaitForSeconds(0.2f);
		// The 0.5 s wait after the visual fill outlasts its 0.36 s moves before matches are
		// searched again.
		fillSoldier(SoldierMaker.Instance.MapData);
		yield return new WaitForSeconds(0.5f);
		WarManager.Instance.searchCanEleminate();
	}
	//加入一个士兵
	public void addChooseSoldier(Creature item) {
		// A null tap leaves the current selection unchanged.
		if(item == null) {
			return;
		}
		// The first soldier waits for a partner and the second starts the swap. changeSoldier
		// clears the list as it starts, and any larger count is cleared.
		choosedSoldier.Add(item);
		int num = choosedSoldier.Count;
		switch(num) {
			case 1:
				break;
			case 2:
				WarManager.Instance.StartCoroutine(changeSoldier(choosedSoldier[0], choosedSoldier[1]));
				break;
			default:
				choosedSoldier.Clear();
				break;
		}
    }
	//通过坐标获取士兵
	public Creature getCloserSoldierByPos(Vector3 pos) {
		// Reverses getSoldierPositionByIndex with a 0.61 offset, rounding the row and taking the
		// ceiling of the column. For local (0.5, 1.0): row = round(2.54 / 0.98 ≈ 2.59) = 3 and
		// column = ceil(2.33 / 0.98 ≈ 2.38) = 3. A soldier that cannot move is returned as null,
		// so it can't be selected.
		pos = baseSoldierLayer.InverseTransformPoint(pos);
		int i = Mathf.RoundToInt((2.15f + pos.y - 0.61f) / 0.98f);
		int j = Mathf.CeilToInt((2.44f + pos.x - 0.61f) / 0.98f);
		Creature s = getSoldierByIndex(i, j);
		if(s != null && !s.canMove) {
			return null;
        }
		return s;
    }
	//通过坐标获取士兵index
	public Vector2Int getIndexByPos(Vector3 pos) {
		// Same mapping as getCloserSoldierByPos without a lookup, so the result may lie outside
		// the map.
		pos = baseSoldierLayer.InverseTransformPoint(pos);
		int i = Mathf.RoundToInt((2.15f + pos.y - 0.61f) / 0.98f);
		int j = Mathf.CeilToInt((2.44f + pos.x - 0.61f) / 0.98f);
		return new Vector2Int(i,j);
    }
	//通过物体索引获取某一范围内的一个随机物体
	public Soldier getRandomSoldierInRange(GameObject obj, int rangeX, int rangeY, string attackKey = "") {
		 // Integer halving makes a range of 3 span ±1 (3x3); a range of 2 also spans ±1, and a
		 // range of 1 covers only the centre. The centre soldier itself can be picked. Soldiers
		 // for which UnContainsAttackKey returns false are left out, and the pick is uniform.
		 Soldier s = getSoldierByGameObject(obj);
		if(s == null) {
			return null;
        }
		int x = s.index.x;
		int y = s.index.y;

		List<Soldier> list = new List<Soldier>();
		for(int i = x - rangeX/2; i <= x + rangeX / 2; i ++) {
			for(int j = y - rangeY/2; j <= y + rangeY/2; j ++) {
				Soldier item = getSoldierByIndex(i, j);
				if(item != null && item.UnContainsAttackKey(attackKey)) {
					list.Add(item);
				}
			}
		}
		if(list.Count > 0) {
			return list[UnityEngine.Random.Range(0, list.Count)];
		}
		return null;
    }
	//获取士兵初始攻击力
	public float getSoldierBaseAttack(SoldierType soldierType) {
		// Returns 0 when the soldier config or the player's card data is missing; otherwise it
		// returns the attack value at the card's level.
		float value = 0;
		SoldierDataStruct sItem = SoldierConfig.Instance.GetItem((int)soldierType);
		if(sItem == null) {
			return value;
        }
		CardData cd = PlayerManager.Instance.GetCardData((int)soldierType);
		if(cd == null) {
			return value;
        }
		value = UpgradeConfig.Instance.GetLevelValue(sItem.attack_id, cd.CardLv);
		return value;
    }
	//点击士兵
	public void onClickSoldier() {
		// Input counts only in CHOOSESOLDIER and when the pointer is not over UI.
		if(WarManager.Instance == null || WarManager.Instance.GameState != GameState.CHOOSESOLDIER || EventSystem.current.IsPointerOverGameObject()) {
			return;
        }
		// On press the world point is stored for the drag. Exhibition mode records the pressed
		// cell and its centre, and normal mode selects the soldier under the pointer.
		if(Input.GetMouseButtonDown(0)) {
			WarManager.Instance.waitForTipsTime = 5;
			inClickSoldierState = true;
			//第一个点击
			Vector3 nowPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			lastPos = nowPos;
			//展示模式使用临时数据
			if(WarManager.Instance.inExhibition) {
				if(tempPos == null) {
					tempPos = new List<Vector3>();
					tempIndex = new List<Vector2Int>();
				}
				tempPos.Clear();
				tempIndex.Clear();
				Vector2Int index = getIndexByPos(nowPos);
                tempIndex.Add(index);
				tempPos.Add(getSoldierPositionByIndex(index.x,index.y));
			}else {
				Creature s = getCloserSoldierByPos(nowPos);
				addChooseSoldier(s);
			}
		}
		// Drags shorter than 0.4 world units are ignored, which leaves a tap selection in place.
		// The dominant axis sets the direction: horizontal changes the column and vertical changes
		// the row, with up meaning a larger row. A drag of (0.6, -0.2), for example, gives offset
		// (0, 1).
		if(Input.GetMouseButtonUp(0)) {
			inClickSoldierState = false;
			Vector3 offVector3 = Camera.main.ScreenToWorldPoint(Input.mousePosition) - lastPos;
			if(offVector3.magnitude < 0.4f) {
				return;
			}
			Vector2Int offSet = new Vector2Int();
			if(MathF.Abs(offVector3.x) > MathF.Abs(offVector3.y)) {
				if(offVector3.x > 0) {
					offSet.y = 1;
				} else {
					offSet.y = -1;
				}
			}else {
				if(offVector3.y > 0) {
					offSet.x = 1;
				} else {
					offSet.x = -1;
				}
			}
			//第二次点击
			if (WarManager.Instance.inExhibition) {
				//计算另一个士兵位置
				offSet = tempIndex[0] + offSet;
				//伪造第二次点击士兵的情况
				tempIndex.Add(offSet);
				tempPos.Add(getSoldierPositionByIndex(offSet.x, offSet.y));
				// Exhibition mode builds the second cell from the first pressed cell and swaps
				// through the special path.
				WarManager.Instance.StartCoroutine(inExChangeSoldier());

			} else {
				// The neighbour is taken from the first selected soldier. Any soldier found
				// becomes the second choice, and an empty cell passes null, which changes nothing.
				if(choosedSoldier.Count > 0) {
					offSet = choosedSoldier[0].index + offSet;
					Creature s = getSoldierByIndex(offSet);
					if(s != null && s.canMove) {
						addChooseSoldier(s);
					} else {
						if(s != null) {
							addChooseSoldier(s);
						} else {
							addChooseSoldier(null);
						}
					}
				}
			}
		}
	}
	//展示模式下特殊处理
	protected IEnumerator inExChangeSoldier() {
		// Copies then clears the temporary lists. The soldiers swap only when the search finds a
		// match, but elimination always runs after 0.2 s. A missing soldier at either cell is
		// skipped.
		Vector3 p1 = tempPos[0];
		Vector3 p2 = tempPos[1];
		Vector2Int k1 = tempIndex[0];
		Vector2Int k2 = tempIndex[1];
		tempPos.Clear();
		tempIndex.Clear();
		Creature s1 = getSoldierByIndex(k1);
		Creature s2 = getSoldierByIndex(k2);
		bool sc = SoldierMaker.Instance.searchCanEleminateByChangeIndex(k1, k2);
		Debug.Log(string.Format("进入特殊交换逻辑{0}", sc));
		if (sc) {
			if (s1 != null) {
				s1.moveTo(p2, 0.2f);
				s1.setIndex(k2);
			}
			if (s2 != null) {
				s2.moveTo(p1, 0.2f);
				s2.setIndex(k1);
			}
		}
		yield return new WaitForSeconds(0.2f);
		//直接走消除逻辑
		ElenimateSoldier();
	}
	#region-技能用函数
	//随机选定一定数量的可以作为禁锢的士兵
	public List<Soldier> getRandomSoldierCanImprison(int count) {
		// No random draw: the first count eligible soldiers in reverse list order are taken. The
		// count is checked only after an add, so a count of 0 returns every eligible soldier.
		List<Soldier> list = new List<Soldier>();
		for(int i = soldiers.Count -1; i>=0;i--) {
			Soldier item = soldiers[i];
			if(item.canMove && !item.inForzen && !item.inBurning) {
				list.Add(item);
				if(list.Count == count) {
					break;
                }
            }
        }
		return list;
    }
	//随机获取一个士兵
	public Soldier getRandomSoldier() {
		// An empty board gives null.
		if(soldiers.Count > 0) {
			return soldiers[UnityEngine.Random.Range(0, soldiers.Count)];
        }
		return null;
    }
	//随机获取一个可以占领的士兵(参数为空,则代表全地图随机)
	public Soldier GetRandomSoldierCanOccupied(Vector2Int startIndex,List<Vector2Int> ranges) {
		// A null range, or the single offset (99,99), means the whole board; otherwise each offset
		// is added to startIndex. Normal soldiers are preferred, and special ones are used only
		// when no normal one exists. A repeated offset lists the same soldier twice and doubles
		// its chance.
		if(soldiers.Count == 0) {
			return null;
        }
		List<Soldier> normalList = new List<Soldier>();//普通士兵
		List<Soldier> specialList = new List<Soldier>();//特殊士兵
		if(ranges == null || (ranges.Count == 1 && ranges[0].Equals(new Vector2Int(99, 99)))) {
			foreach(var s in soldiers) {
				if(SoldierMaker.Instance.GetSpecialSoldier(s.index) != null) {
					specialList.Add(s);
				}else {
					normalList.Add(s);
				}
			}
		}else {
			foreach(var range in ranges) {
				Vector2Int temp = range + startIndex;
				Soldier s = getSoldierByIndex(temp);
				if(s != null) {
					if(SoldierMaker.Instance.GetSpecialSoldier(s.index) != null) {
						specialList.Add(s);
					}else {
						normalList.Add(s);
                    }
                }
            }
		}
		if(normalList.Count > 0) {
			return normalList[UnityEngine.Random.Range(0, normalList.Count)];
        }else {
			if(specialList.Count > 0) {
				return specialList[UnityEngine.Random.Range(0, specialList.Count)];
			}else {
				return null;
            }
		}
    }
	//让某个格子被占用一段时间
	public void SetOccupied(Soldier s, float life) {
		//数据层面
		SoldierMaker.Instance.setCanMoveDataByIndex(s.index.x, s.index.y, new CanMoveData {
			index = s.index,
			canMove = false,
			waitRound = (int)life
        });
		//表现层面
		soldiers.Remove(s);
		// The cell is marked unmovable for life rounds, with the fraction dropped (2.7 gives 2),
		// and its soldier leaves the list and goes back to the pool.
		MYPool.Instance.recover(s.signKey, s.gameObject);
		s.clear();
	}
	//获取屏幕内所有某一类型的士兵
	public List<Creature> GetSameTypeSoliders(SoldierType sType) {
		// Returns null rather than an empty list when no soldier matches.
		List<Creature> allList = null;
		for(int i = soldiers.Count - 1; i>=0;i--) {
			if(soldiers[i].soldierType == sType) {
				if(allList == null) {
					allList = new List<Creature>();
				}
				allList.Add(soldiers[i]);
            }
        }
		return allList;
    }
	//获取场中所有的己方士兵
	public List<Creature> GetOwnSideCreatures() {
		// Returns null when the board is empty.
		List<Creature> allList = null;
		for(int i = soldiers.Count - 1; i >= 0; i--) {
			if(allList == null) {
				allList = new List<Creature>();
			}
			allList.Add(soldiers[i]);
		}
		return allList;
	}
	//获取一定范围内所有的敌人
	public List<Creature> GetAllInSkillRange(List<Vector2Int> effect_range, Vector2Int startIndex) {
		if(effect_range == null) {
			return null;
        }
		List<Creature> res = new List<Creature>();
		for(int i = effect_range.Count - 1; i >= 0; i--) {
			Vector2Int temp = startIndex;
			// Range offsets are (column, row), so they are swapped onto the (row, column) index.
			// Rows 6 and above hit the wall, which is added once. Rows below 0 are skipped.
			temp.x += effect_range[i].y;
			temp.y += effect_range[i].x;
			if(temp.x >= 6) {
				if(res.IndexOf(WarManager.Instance.wall) == -1) {
					res.Add(WarManager.Instance.wall);
                }
            } else if(temp.x >= 0) {
				// IndexOf keeps a soldier reached by several offsets from being added twice.
				Soldier s = getSoldierByIndex(temp.x, temp.y);
				if(s != null && res.IndexOf(s) == -1) {
					res.Add(s);
				}
			}
		}
		return res;
    }
	//获取一定范围内的自身士兵
	public List<Creature> GetOwnSideInSkillRange(List<Vector2Int> effect_range, Vector2Int startIndex) {
		// Same offset swap as GetAllInSkillRange without the wall. Cells outside the map are
		// skipped because the lookup returns null for them.
		if(effect_range == null) {
			return null;
		}
		List<Creature> allList = new List<Creature>();
		for(int i = effect_range.Count - 1; i >= 0; i--) {
			Vector2Int temp = startIndex;
			temp.x += effect_range[i].y;
			temp.y += effect_range[i].x;
			Soldier s = getSoldierByIndex(temp.x, temp.y);
			if(s != null && allList.IndexOf(s) == -1) {
				allList.Add(s);
			}
		}
		return allList;
	}
	//使用雷兵攻击身边所有敌人
	public void hitNearlyCreatureInInductive(Creature attacker, Creature target) {
		// Checks the 3x3 block around the target, its own cell included. Each inInductive soldier
		// gets a bolt line from the target, and the attacker hits it when the line finishes. s is
		// declared inside the loop, so each callback keeps its own soldier.
		if(attacker == null || target == null) {
			return;
        }
		//开放四个方向的雷兵技能
		int x = target.index.x;
		int y = target.index.y;
		for(int i = x - 1; i <= x + 1; i ++) {
			for(int j=y-1;j <= y + 1; j ++) {
				Soldier s = getSoldierByIndex(i, j);
				if(s != null && s.inInductive) {
					WarManager.Instance.GetEffect<BoltLineEffect>(delegate (BoltLineEffect boltLine) {
						if(boltLine != null) {
							boltLine.setLine(new Vector3[] {
							target.transform.position,s.transform.position
							});
							boltLine.Play(delegate {
								attacker.hitCreature(s);
							});
						}
					});
                }
            }
        }
    }
    #endregion
    #region-技能, 消除相关
    //消除的士兵全部结束攻击或者释放技能,死亡会导致协程被销毁
    public class EleminateSoldier {
		//攻击的士兵组
		public List<Soldier> sList;
		//消除类型导致的表现不同
		public EleminateType eType;
		//是否散发星星
		public bool isFCombo;
		//完成释放技能计数
		public int releaseCount;
		//完成攻击计数
		public int endCount;
		//消除的关键坐标(生成特殊的方向可能会用到)
		public Vector2Int keyIndex;
	}
	//清顶行士兵缓存数据
	protected void ClearActionList() {
		// Pools every cached soldier and then empties the cache.
		for(int i = actionSoldiers.Count -1; i >= 0; i --) {
			if(actionSoldiers[i] != null) {
				actionSoldiers[i].clear();
				MYPool.Instance.recover(actionSoldiers[i].signKey, actionSoldiers[i].gameObject);
            }
        }
		actionSoldiers.Clear();
    }
	//消除士兵
	public void ElenimateSoldier() {
		//缓存的数据先全部清除掉
		ClearActionList();
		//改变场景状态 抛砖引玉
		WarManager.Instance.GameState = GameState.ELEMINATESOLIDER;
		// Board occupancy is updated and occupied cells are damaged before any batch is built, and
		// each remaining soldier receives its new movable data.
		SoldierMaker sm = SoldierMaker.Instance;
		//获取消除后的占用情况
		List<CanMoveData> afterEleminateCanMoveList = sm.onEleminateSoldier();
		//攻击要塞, 在此之后
		EnemyManager.Instance.DamageToOccupy(afterEleminateCanMoveList);
		//全部清除的时候, 可能会勾出一些还不可消除的行动, 此时又再次探测了
		foreach(CanMoveData item in afterEleminateCanMoveList) {
			Soldier s = GetSoldier(item.index, soldiers);
			if(s != null) {
				s.updataCanMoveData(item);
            }
        }
		// Each match group gets a unique 32-hex-digit key, and that key later arrives in
		// OnSoldierAttackEnd's arguments. Batches go into battleDic before their soldiers are
		// moved so the bookkeeping is complete.
		Dictionary<string, EleminateSoldier> waintForSoldiersDic = new Dictionary<string, EleminateSoldier>();
		int count = sm.EleminateSearchArr.Count;
		for(int i = count-1; i>=0; i --) {
			string key = Guid.NewGuid().ToString("N");
			//肉鸽触发内容:肉鸽技能并没有消除
			RogueManager.Instance.OnTriggerItem(sm.EleminateSearchArr[i]);
			EleminateSoldier es = new EleminateSoldier {
				//士兵
				sList = new List<Soldier>(),
				//消除类型
				eType = sm.EleminateSearchArr[i].eType,
				//客串连击
				isFCombo = sm.EleminateSearchArr[i].isFCombo,
				//释放技能计数
				releaseCount = 0,
				//攻击结束计数
				endCount = 0,
				//消除开始的index
				keyIndex = sm.EleminateSearchArr[i].keyIndex
			};
			//先把数据放入等待列表，以免计算特殊效果时不完整
			waintForSoldiersDic.Add(key, es);
			//先手动放入总排除
			battleDic.Add(key, es);
			for(int j = sm.EleminateSearchArr[i].arr.Count-1; j>=0; j--) {
				//士兵列表
				Soldier s = getSoldierByIndex(sm.EleminateSearchArr[i].arr[j]);
				if(s == null) {
					Debug.LogWarning(string.Format("错误的士兵索引{0}", sm.EleminateSearchArr[i].arr[j]));
				}else {
					// Members leave `soldiers`, so their cells read as empty, and are parented
					// under the temporary layer while they fight.
					s.attackKey = key;
					soldiers.Remove(s);
					s.transform.parent = tempSoldierLayer;
					battleDic[key].sList.Add(s);
				}
			}
		}
		//消除数量增长
		WarManager.Instance.eleminateCount += count;
		//连击数量增加
		comboCount += count;
		// Both counters grow by the number of groups, not soldiers: two groups add 2 to
		// comboCount. The search result is cleared only after the loop that reads it.
		sm.clearEleminateSearchResult();
		// Skill coroutines start only once every batch is registered, and they run over the local
		// dictionary so that earlier batches are not restarted.
		foreach(var item in waintForSoldiersDic)
			WarManager.Instance.StartCoroutine(SoldiersReleaseSkill(item.Value));
	}
	//消除后不播放动画了, 逻辑直接释放
	protected IEnumerator SoldiersReleaseSkill(EleminateSoldier eSoldier) {
		//播放对应消除音效
		PlayEleminateSound(eSoldier.eType);
		// For combo batches, a member with no special data picks up any temporary special at its
		// index and animates, followed by a 0.8 s pause.
		SoldierMaker sm = SoldierMaker.Instance;
		//先产生特殊锁攻击的新数据状态 因为有攻击动画耗时, 否则可能导致该协程被动销毁
		if(eSoldier.isFCombo) {
			for(int i = eSoldier.sList.Count - 1; i >= 0; i--) {
				SpecialSoldier temp = sm.GetTempSpecialSoldier(eSoldier.sList[i].index);
				if(temp != null && eSoldier.sList[i].specialData == null) {
					//如果临时特殊位置有新的数据(现象是消除4直接变5), 时间换空间, 遍历
					eSoldier.sList[i].specialData = temp;
					eSoldier.sList[i].playSpecailAni();
					playGlowEffect(eSoldier.sList[i].transform.position);
				}
			}
			//特殊士兵产生动画
			yield return new WaitForSeconds(0.8f);
		}

		//生成特效
		if(MakeSpecailEffect(eSoldier)) {
			// Special effects add a 0.5 s pause before skills are released.
			yield return new WaitForSeconds(0.5f);
		}

		//攻击后删除数据比较
		if(eSoldier.sList.Count > 3) {
			for(int i = eSoldier.sList.Count-1; i>=0;i--) {
				playGlowEffect(eSoldier.sList[i].transform.position);
            }
        }
		// OnSoldierAttackEnd compares its release and end counters against this batch's size.
		for(int i = eSoldier.sList.Count-1; i>=0;i--) {
			eSoldier.sList[i].releaseSkills(eSoldier.eType);
        }
    }
	//是否产生特殊效果
	protected bool MakeSpecailEffect(EleminateSoldier eSoldier) {
		// Like makeEffect but limited to batch members: DING neighbours play only when they are in
		// the same batch, and FIVE plays on every member once for each FIVE-special soldier.
		bool is4or5Eff = false;
		SoldierMaker sm = SoldierMaker.Instance;
		for(int i = eSoldier.sList.Count-1; i >= 0; i--) {
			Soldier s = eSoldier.sList[i];
			if(s.specialData != null) {
				is4or5Eff = true;
				EleminateType it = s.specialData.eType;
				switch(it) {
					case EleminateType.FOUR:
						Debug.Log(string.Format("{0}产生{1}方向消除", s.index, s.specialData.eForword));
						playFourEffect(s);//上下 左右
						break;
					case EleminateType.DING:
						playDingEffect(s.transform.position);
						for(int j = sm.eDingIndex.Count - 1; j >= 0; j--) {
							Vector2Int nIndex = s.index + sm.eDingIndex[j];
							Soldier ns = GetSoldier(nIndex, eSoldier.sList);
							if(ns != null) {
								playDingEffect(ns.transform.position);
							}
						}
						break;
					case EleminateType.FIVE:
						for(int j = eSoldier.sList.Count - 1; j >= 0; j--) {
							playDingEffect(eSoldier.sList[j].transform.position);
							playGlowEffect(eSoldier.sList[j].transform.position);
						}
						break;
				}
			}
		}
		return is4or5Eff;
	}
	//使用协程回调等待到最后一单位完成攻击
	public void OnSoldierAttackEnd(params object[] args) {
		// args[0] is the batch key and args[2] tells an attack end (true) from a skill release
		// (false); the casts throw on other types. Unknown keys are ignored.
		if(battleDic.Count == 0) {
			return;
		}
		string key = (string)args[0];
		Vector2Int targetIndex = (Vector2Int)args[1];
		bool is_attack_end = (bool)args[2];
		if(battleDic.ContainsKey(key)) {
			SoldierMaker sm = SoldierMaker.Instance;
			EleminateSoldier eSoldier = battleDic[key];
			//攻击动作已经结束
			if(is_attack_end) {
				// When the end count reaches the batch size (the third report in a batch of 3, for
				// example), the batch is pooled, removed and counted off. onActionAllEnd is called
				// on every end report and waits for itself.
				eSoldier.endCount++;
				//攻击结束了
				if(eSoldier.endCount >= eSoldier.sList.Count) {
					for(int i = eSoldier.sList.Count-1; i >=0; i --) {
						Soldier item = eSoldier.sList[i];
						item.clear();
						MYPool.Instance.recover(item.signKey, item.gameObject);
					}
					eSoldier.sList.Clear();
					battleDic.Remove(key);
					waitElenimateCount--;
				}
				onActionAllEnd();
			}else {
				bool next = false;
				// When every member has released, the members hide, and a special soldier is
				// created at the batch's key cell if SoldierMaker holds one there and the cell is
				// empty.
				eSoldier.releaseCount++;
				//结束了
				if(eSoldier.releaseCount >= eSoldier.sList.Count) {
					for(int i = eSoldier.sList.Count-1; i >= 0; i--) {
						eSoldier.sList[i].inBattleHideSelf();
					}
					//防止中途主动攻击打死引起的连锁不成立问题
					//特殊逻辑(行进逻辑生效),生成特殊对象
					SpecialSoldier sp = sm.GetSpecialSoldier(eSoldier.keyIndex);
					if(sp != null) {
						Debug.Log(string.Format("攻击完成将在{0}生成特殊{1}",sp.index,sp.eType));
						//可能因為那張圖片已經生成才要求產生此圖片，於是被覆蓋了
						if(getSoldierByIndex(sp.index) == null) {
							makeSoldierByIndex(sp.index.x, sp.index.y, sp.sType, (Soldier s) => {
								if(s != null) {
									SoundManager.Instance.PlaySound(29);
									Vector3 posWd = SoldierManager.Instance.getSoldierPositionByIndex(s.index.x, s.index.y);
									// Placed directly on its cell without the rise animation.
									s.gameObject.transform.localPosition = posWd;
									addSoldierToList(s);
									s.specialData = sp;
									s.playSpecailAni();
								}
							});
						}
					}
					next = true;
				}
				if(next) {
					// The refill starts only when every batch in battleDic has finished releasing.
					// Exhibition mode never refills.
					bool complete = true;
					//监视所有的攻击是否结束
					foreach(KeyValuePair<string, EleminateSoldier> item in battleDic) {
						if(item.Value.releaseCount < item.Value.sList.Count) {
							complete = false;
							break;
						}
					}
					if(complete) {
						Debug.Log("当前攻击士兵隐藏完毕， 开始补充数据");
						//展示模式不做补充
						if(WarManager.Instance.inExhibition) {
							return;
						}
						WarManager.Instance.StartCoroutine(fillSoldier());
					}
				}
			}
		}
	}


	#endregion

	#region-肉鸽领域内容

	//肉鸽额外攻击力加成系数
	protected List<SoldierRogueSkill> SoldierRogueSkills;
	//初始化额外列表
	protected void InitExtraList() {
		// Rogue skills are kept per soldier type in a list that is created once here.
		SoldierRogueSkills = new List<SoldierRogueSkill>();
	}
	//初始化数据
	public void InitExtraData() {
		// Adds one entry with an empty skill list for each type in SoldierMaker.usedType.
		SoldierRogueSkills.Clear();
		foreach(int idx in SoldierMaker.Instance.usedType) {
			SoldierRogueSkills.Add(new SoldierRogueSkill {
				//士兵(中兵使用sID作为已经获得的肉鸽改变)
				sID = idx,
				//肉鸽技能	
				skills = new List<SkillDataStruct>()
			});
		}
	}
	/// <summary>
	/// The skill config is deep-cloned so later changes don't reach the config, and it is added to
	/// every entry whose id matches. On-board soldiers of that type above level 1 animate, and the
	/// sound plays once.
	/// </summary>
	public void OnGetRogueGain(int skill_id, int soldier_id) {
		bool ok = false;
		foreach(SoldierRogueSkill sItem in SoldierRogueSkills) {
			if(sItem.sID == soldier_id) {
				SkillDataStruct rogueSkill = MYFunc.Instance.DeepClone<SkillDataStruct>(SkillConfig.Instance.GetItem(skill_id));
				if(rogueSkill != null) {
					ok = true;
					sItem.skills.Add(rogueSkill);
				}
			}
		}
		//没有找到对应的士兵
		if(!ok) {
			return;
        }
		//获取士兵类型
		SoldierType sType = (SoldierType)soldier_id;
		//是否播放过升级提示音
		bool isPlaySound = false;
		//是否士兵具有对应的类型
		foreach(Soldier s in soldiers) {
			if(s.soldierType == sType && s.level > 1) {
				isPlaySound = true;
				s.playAttackUpAni();
			}
		}
		if(isPlaySound) {
			SoundManager.Instance.PlaySound(81);
		}
	}
	//获取肉鸽临场技能
	public List<SkillDataStruct> GetExtraRogueSkill(int soldier_id) {
		// Returns the live skill list for the type, or null for an unknown id.
		foreach(SoldierRogueSkill item in SoldierRogueSkills) {
			if(item.sID == soldier_id) {
				return item.skills;
            }
        }
		return null;
    }
	#endregion

	#region-花瓶外面的内容
	//生成一个特殊的士兵
	public void MakeSpecailSoldier(EleminateType eleminateType) {
		//调配数据
		Vector2Int rdIndex = SoldierMaker.Instance.RandomMakeSpecial(eleminateType);
		//生成士兵
		makeSoldierByIndex(rdIndex.x, rdIndex.y, (SoldierType)SoldierMaker.Instance.getMapDataByIndex(rdIndex), (Soldier s) => {
			// Runs after the asynchronous load. The soldier is placed directly at the cell chosen
			// by RandomMakeSpecial, and its type comes from the map data. Any soldier already
			// there was replaced, and the special data is copied from SoldierMaker.
			SoundManager.Instance.PlaySound(81);
			addSoldierToList(s);
			//设置位置
			Vector3 posWd = SoldierManager.Instance.getSoldierPositionByIndex(rdIndex.x, rdIndex.y);
			s.gameObject.transform.localPosition = posWd;
			//符合条件
			s.specialData = SoldierMaker.Instance.GetSpecialSoldier(rdIndex);
			//特殊生成士兵动画
			s.playSpecailAni();
			s.playAttackUpAni();
		});
	}
	//获取寒霜士兵并冻结
	public IEnumerator OnGetColdWave(BaseSkill skill, Action endCall) {
		//选择当前所有冻结的士兵
		List<Soldier> list = new List<Soldier>();
		// Collects every frozen on-board soldier.
		for(int i = soldiers.Count - 1; i >= 0;i --) {
			Soldier s = soldiers[i];
			if(s != null && s.inForzen) {
				list.Add(s);
			}
		}
		//先从上到下排序
		list.Sort((Soldier a, Soldier b) => {
			// Sorts by descending row, so upper rows are hit first: rows 1, 4, 2 become 4, 2, 1.
			return -a.index.x.CompareTo(b.index.x);
		});
		//生成一个寒冰之刃
		foreach(var item in list) {
			// Hits are spaced 0.01 s apart and endCall runs after the last one; with no frozen
			// soldiers it runs at once.
			skill.hitCreature(item);
			yield return new WaitForSeconds(0.01f);
		}
		endCall?.Invoke();
	}
	//移除一定数量的特殊士兵
	public void RemoveSpecail(int count) {
		// SoldierMaker picks which special cells to remove. Each soldier found there gets a fire
		// burst 0.4 above its position for 1.5 s, and the position is copied before the soldier is
		// pooled.
		List<Vector2Int> removeList = SoldierMaker.Instance.RemoveSpecial(count);
        for(int i = removeList.Count -1; i>=0; i--) {
			Soldier s = getSoldierByIndex(removeList[i]);
			if(s != null) {
				//移除士兵  播放向下移动然后消失的特效
				Vector3 temp = s.transform.position;
				WarManager.Instance.GetParticleEffect("fire_boom2", delegate (BaseParticleEffect obj) {
					if(obj == null) {
						return;
                    }
					temp.y += 0.4f;
					obj.transform.position = temp;
					obj.Play(1.5f);
				});
				// The soldiers are pooled and removed from the soldiers list here.
				soldiers.Remove(s);
				s.clear();
				MYPool.Instance.recover(s.signKey, s.gameObject);
			}
        }
    }
	#endregion
}
