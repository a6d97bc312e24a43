/*
 * Keeps the soldier board and runs each step of a match turn on it, in an order the caller drives.
 * First, searchCanEleminateByChangeIndex keeps a matching swap, or searchCanEleminateImmdiately
 * finds ready matches. Then onEleminateSoldier clears the pending groups and places the specials
 * they earn, clearUselessData raises survivors toward row 5, fillData fills the gaps, and
 * clearEleminateSearchResult empties the pending groups. specials are found by cell, so any
 * soldier that moves in MapData must carry its special along.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The soldiers' 6x6 match-3 board, indexed [row, column]. Row 5 borders the wall: after a match the
/// survivors rise toward it and new soldiers take the free cells below them. Occupied or frozen
/// cells (CanMoveData.canMove false) neither move, match nor swap.
/// </summary>
public class SoldierMaker {
	static SoldierMaker _instance;
	public static SoldierMaker Instance {
		get {
			if(_instance == null) {
				_instance = new SoldierMaker();
			}
			return _instance;
		}
	}
	public const int SIZE = 6;
	/// <summary>
	/// These are the four orthogonal neighbours; NONE stands for no swapped cell and makes search
	/// scan the whole board.
	/// </summary>
	static readonly Vector2Int[] sides = { new Vector2Int(1, 0), new Vector2Int(-1, 0), new Vector2Int(0, 1), new Vector2Int(0, -1) };
	static readonly Vector2Int NONE = new Vector2Int(-1, -1);
	//上阵士兵类型
	public List<int> usedType = new List<int>();
	//地图数据(士兵类型, 0为空)
	public int[,] MapData = new int[SIZE, SIZE];
	//等待消除的组
	public List<EleminateSearchResult> EleminateSearchArr = new List<EleminateSearchResult>();
	//存活士兵的移动路径
	public List<SoldierMovePath> SoldierMovePathArr = new List<SoldierMovePath>();
	//需要新建士兵的格子
	public List<Vector2Int> NeedCreateSoldierArr = new List<Vector2Int>();
	//钉耙爆炸范围
	public List<Vector2Int> eDingIndex = new List<Vector2Int> {
		new Vector2Int(-1, -1), new Vector2Int(-1, 0), new Vector2Int(-1, 1), new Vector2Int(0, -1),
		new Vector2Int(0, 1), new Vector2Int(1, -1), new Vector2Int(1, 0), new Vector2Int(1, 1)
	};
	/// <summary>
	/// A null entry means a free cell; an entry with canMove false blocks its cell until
	/// onEleminateSoldier runs its waitRound down.
	/// </summary>
	protected CanMoveData[,] canMoveMap = new CanMoveData[SIZE, SIZE];
	protected List<SpecialSoldier> specials = new List<SpecialSoldier>();
	//五消法师与特殊士兵交换时, 同类士兵临时获得的特殊效果
	protected List<SpecialSoldier> tempSpecials = new List<SpecialSoldier>();
	//一步可消除的交换
	protected List<EleminateSearchResult> waitEleminateArr = new List<EleminateSearchResult>();

	//生成无现成消除且至少有一步可消除的地图
	public void initData() {
		clearData();
		// Up to 100 boards are drawn; when none of them has a possible swap, the last one stays.
		for(int n = 0; n < 100; n++) {
			for(int x = 0; x < SIZE; x++) {
				for(int y = 0; y < SIZE; y++) {
					List<int> types = new List<int>(usedType);
					// Drops any type that would complete three with the two earlier cells in
					// either direction, so the new board starts without a ready match.
					if(y >= 2 && MapData[x, y - 1] == MapData[x, y - 2]) {
						types.Remove(MapData[x, y - 1]);
					}
					if(x >= 2 && MapData[x - 1, y] == MapData[x - 2, y]) {
						types.Remove(MapData[x - 1, y]);
					}
					// When every type was dropped (one or two types in use), any type is allowed,
					// even if it completes a match.
					if(types.Count == 0) {
						types = usedType;
					}
					MapData[x, y] = types[Random.Range(0, types.Count)];
				}
			}
			searchCanEleminateByMoveOneTime();
			if(CanEleminate()) {
				return;
			}
		}
	}
	//展示模式地图
	public void setTestData() {
		initData();
	}
	public void clearData() {
		MapData = new int[SIZE, SIZE];
		canMoveMap = new CanMoveData[SIZE, SIZE];
		specials.Clear();
		tempSpecials.Clear();
		waitEleminateArr.Clear();
		EleminateSearchArr.Clear();
		SoldierMovePathArr.Clear();
		NeedCreateSoldierArr.Clear();
	}
	public bool isLegalIndexInMap(int x, int y) {
		return x >= 0 && x < SIZE && y >= 0 && y < SIZE;
	}
	public int getMapDataByIndex(Vector2Int index) {
		return MapData[index.x, index.y];
	}
	public void setMapDataByIndex(Vector2Int index, int value) {
		MapData[index.x, index.y] = value;
	}
	public CanMoveData getCanMoveDataByIndex(int x, int y) {
		return canMoveMap[x, y];
	}
	//记录或清除被占用/冰冻的格子
	public void setCanMoveDataByIndex(int x, int y, CanMoveData data = null) {
		canMoveMap[x, y] = data;
	}
	protected bool blocked(int x, int y) {
		return canMoveMap[x, y] != null && !canMoveMap[x, y].canMove;
	}
	//格子有可参与消除的士兵(五消法师不按颜色消除)
	protected bool usable(int x, int y) {
		return isLegalIndexInMap(x, y) && MapData[x, y] > 0 && !blocked(x, y);
	}
	protected bool matchable(int x, int y) {
		return usable(x, y) && MapData[x, y] != (int)SoldierType.ELEMINATE_FIVE_MAGE;
	}
	public SpecialSoldier GetSpecialSoldier(Vector2Int index) {
		return specials.Find(s => s.index == index);
	}
	public SpecialSoldier GetTempSpecialSoldier(Vector2Int index) {
		return tempSpecials.Find(s => s.index == index);
	}
	//交换两个格子的数据, 特殊士兵跟随
	protected void swap(Vector2Int a, Vector2Int b) {
		int t = MapData[a.x, a.y];
		MapData[a.x, a.y] = MapData[b.x, b.y];
		MapData[b.x, b.y] = t;
		// Specials are looked up by cell, so their index follows the swap; temporary specials do
		// not move.
		foreach(SpecialSoldier s in specials) {
			if(s.index == a) {
				s.index = b;
			} else if(s.index == b) {
				s.index = a;
			}
		}
	}
	//交换两个相邻格子, 能消除则保留交换并记录消除组, 否则还原
	public bool searchCanEleminateByChangeIndex(Vector2Int a, Vector2Int b) {
		if(!usable(a.x, a.y) || !usable(b.x, b.y)) {
			return false;
		}
		tempSpecials.Clear();
		swap(a, b);
		// On success the swap stays in MapData and its groups are appended after any already
		// pending; on failure the second swap restores the board.
		List<EleminateSearchResult> res = search(a, b, true);
		if(res.Count == 0) {
			swap(a, b);
			return false;
		}
		EleminateSearchArr.AddRange(res);
		return true;
	}
	//补充之后场中已经成型的消除
	public void searchCanEleminateImmdiately() {
		tempSpecials.Clear();
		EleminateSearchArr.AddRange(search(NONE, NONE, true));
	}
	//搜索所有一步可消除的交换(提示, 无解重排)
	public void searchCanEleminateByMoveOneTime() {
		waitEleminateArr.Clear();
		for(int x = 0; x < SIZE; x++) {
			for(int y = 0; y < SIZE; y++) {
				for(int k = 0; k < 2; k++) {
					// k = 0 pairs a cell with the next column and k = 1 with the next row; pairs
					// that fall off the board fail usable.
					Vector2Int a = new Vector2Int(x, y), b = new Vector2Int(x + k, y + 1 - k);
					if(!usable(x, y) || !usable(b.x, b.y) || (MapData[x, y] == MapData[b.x, b.y] && matchable(x, y))) {
						continue;
					}
					swap(a, b);
					// The probe is not real, so it makes no temporary specials, and the second
					// swap restores both MapData and the special positions.
					List<EleminateSearchResult> res = search(a, b, false);
					swap(a, b);
					if(res.Count > 0) {
						// Only the first group is kept, tagged with the swapped pair and with
						// whether any group of that swap sets off a special.
						res[0].keyIndex = a;
						res[0].changeIndex = b;
						res[0].isUsedSpecail = res.Exists(r => r.isUsedSpecail);
						waitEleminateArr.Add(res[0]);
					}
				}
			}
		}
	}
	public bool CanEleminate() {
		return waitEleminateArr.Count > 0;
	}
	//引导时取第一个, 以便提示与引导框一致
	public EleminateSearchResult getRandomWaitEleminate(bool inGuide) {
		if(waitEleminateArr.Count == 0) {
			return null;
		}
		return waitEleminateArr[inGuide ? 0 : Random.Range(0, waitEleminateArr.Count)];
	}
	//能触发特殊士兵的交换, 成对返回
	public List<Vector2Int> GetCloserSpecail() {
		List<Vector2Int> list = new List<Vector2Int>();
		foreach(EleminateSearchResult r in waitEleminateArr) {
			if(r.isUsedSpecail) {
				list.Add(r.keyIndex);
				list.Add(r.changeIndex);
			}
		}
		return list;
	}
	//a,b为本次交换的格子(NONE表示搜索全图), real为真实交换(生成临时特殊)
	protected List<EleminateSearchResult> search(Vector2Int a, Vector2Int b, bool real) {
		// taken is shared by all groups of one search, so each cell lands in at most one group,
		// whether by line or by blast.
		bool[,] taken = new bool[SIZE, SIZE];
		List<EleminateSearchResult> list;
		int mage = (int)SoldierType.ELEMINATE_FIVE_MAGE;
		// A mage on either swapped cell replaces line matching with clearing every soldier of its
		// partner's type.
		if(a != NONE && (MapData[a.x, a.y] == mage || MapData[b.x, b.y] == mage)) {
			//五消法师: 消除与交换对象同类的全部士兵
			Vector2Int key = MapData[a.x, a.y] == mage ? a : b, other = key == a ? b : a;
			EleminateSearchResult r = new EleminateSearchResult {
				eType = EleminateType.FIVE, keyIndex = key, changeIndex = other,
				soldierType = (SoldierType)MapData[other.x, other.y]
			};
			r.arr.Add(key);
			taken[key.x, key.y] = true;
			SpecialSoldier sp = GetSpecialSoldier(other);
			r.isUsedSpecail = true;
			// In a real swap of the mage with a non-five special, each soldier of that type
			// without its own special gets a temporary copy, which triggerSpecial then sets off.
			r.isFCombo = real && sp != null && sp.eType != EleminateType.FIVE;
			for(int x = 0; x < SIZE; x++) {
				for(int y = 0; y < SIZE; y++) {
					Vector2Int c = new Vector2Int(x, y);
					if(taken[x, y] || !usable(x, y) || (MapData[x, y] != (int)r.soldierType && r.soldierType != SoldierType.ELEMINATE_FIVE_MAGE)) {
						continue;
					}
					taken[x, y] = true;
					r.arr.Add(c);
					if(r.isFCombo && GetSpecialSoldier(c) == null) {
						// A line copy gets a random direction, 0 for row or 1 for column; other
						// kinds copy the partner's direction.
						tempSpecials.Add(new SpecialSoldier {
							eType = sp.eType, index = c, sType = r.soldierType,
							eForword = sp.eType == EleminateType.FOUR ? Random.Range(0, 2) : sp.eForword
						});
					}
				}
			}
			list = new List<EleminateSearchResult> { r };
		} else {
			list = findGroups(a, b, taken);
		}
		foreach(EleminateSearchResult r in list) {
			triggerSpecial(r, taken);
		}
		return list;
	}
	//同类三个及以上连线的格子, 共享格子的横竖连线合为一组
	protected List<EleminateSearchResult> findGroups(Vector2Int a, Vector2Int b, bool[,] taken) {
		// h is the run through a cell along its row (changing column) and v the run along its
		// column; cells that cannot match get 0.
		int[,] h = new int[SIZE, SIZE], v = new int[SIZE, SIZE];
		bool[,] seen = new bool[SIZE, SIZE];
		for(int x = 0; x < SIZE; x++) {
			for(int y = 0; y < SIZE; y++) {
				h[x, y] = runLength(x, y, 0, 1);
				v[x, y] = runLength(x, y, 1, 0);
			}
		}
		List<EleminateSearchResult> list = new List<EleminateSearchResult>();
		for(int x = 0; x < SIZE; x++) {
			for(int y = 0; y < SIZE; y++) {
				if(seen[x, y] || (h[x, y] < 3 && v[x, y] < 3)) {
					continue;
				}
				EleminateSearchResult r = new EleminateSearchResult { soldierType = (SoldierType)MapData[x, y] };
				r.arr.Add(new Vector2Int(x, y));
				seen[x, y] = true;
				int maxH = 0, maxV = 0;
				Vector2Int cross = r.arr[0];
				// Walks r.arr while it grows, adding a neighbour that continues a run of three or
				// more, so a row and a column that share a cell form one group.
				for(int i = 0; i < r.arr.Count; i++) {
					Vector2Int c = r.arr[i];
					int ch = h[c.x, c.y] >= 3 ? h[c.x, c.y] : 0, cv = v[c.x, c.y] >= 3 ? v[c.x, c.y] : 0;
					maxH = Mathf.Max(maxH, ch);
					maxV = Mathf.Max(maxV, cv);
					if(ch > 0 && cv > 0) {
						cross = c;
					}
					foreach(Vector2Int d in sides) {
						Vector2Int n = c + d;
						if((d.x == 0 ? ch : cv) > 0 && isLegalIndexInMap(n.x, n.y) && !seen[n.x, n.y] && MapData[n.x, n.y] == MapData[c.x, c.y]
							&& (d.x == 0 ? h[n.x, n.y] : v[n.x, n.y]) >= 3) {
							seen[n.x, n.y] = true;
							r.arr.Add(n);
						}
					}
				}
				// In a real swap, groups that touch neither swapped cell are dropped; their cells
				// stay seen, so no later seed picks them up.
				if(a != NONE && !r.arr.Contains(a) && !r.arr.Contains(b)) {
					continue;
				}
				int max = Mathf.Max(maxH, maxV);
				// Example: a row of four gives FOUR with direction 0; an L of three and three
				// gives DING with direction 2; any run of five gives FIVE, even inside a cross.
				r.eType = max >= 5 ? EleminateType.FIVE : maxH > 0 && maxV > 0 ? EleminateType.DING : max == 4 ? EleminateType.FOUR : EleminateType.THREE;
				//0横向 1纵向 2横竖
				r.eleminateForword = maxH > 0 && maxV > 0 ? 2 : maxH > 0 ? 0 : 1;
				// The key is the swapped cell in the group, else the crossing cell, else arr[Count
				// / 2]. A straight run is walked in order from its first cell, so a run of three
				// gives its middle cell.
				r.keyIndex = r.arr.Contains(a) ? a : r.arr.Contains(b) ? b : r.eleminateForword == 2 ? cross : r.arr[r.arr.Count / 2];
				r.changeIndex = r.keyIndex == a ? b : r.keyIndex == b ? a : r.keyIndex;
				r.canMakeSpecial = r.eType != EleminateType.THREE;
				foreach(Vector2Int c in r.arr) {
					taken[c.x, c.y] = true;
				}
				list.Add(r);
			}
		}
		return list;
	}
	protected int runLength(int x, int y, int dx, int dy) {
		if(!matchable(x, y)) {
			return 0;
		}
		int n = 1;
		for(int s = -1; s <= 1; s += 2) {
			// Empty, blocked, mage or off-board cells end a run. Example: A A A B along a row
			// gives 3 for each A and 1 for B.
			for(int i = 1; matchable(x + s * dx * i, y + s * dy * i) && MapData[x + s * dx * i, y + s * dy * i] == MapData[x, y]; i++) {
				n++;
			}
		}
		return n;
	}
	//组内的特殊士兵引爆, 范围内的士兵加入该组(连锁)
	protected void triggerSpecial(EleminateSearchResult r, bool[,] taken) {
		// This is an indexed loop over a growing list, so cells added by a blast are checked too,
		// and a special caught in a blast sets off its own.
		for(int i = 0; i < r.arr.Count; i++) {
			Vector2Int c = r.arr[i];
			SpecialSoldier sp = GetSpecialSoldier(c) ?? (r.isFCombo ? GetTempSpecialSoldier(c) : null);
			if(sp == null) {
				continue;
			}
			r.isUsedSpecail = true;
			for(int x = 0; x < SIZE; x++) {
				for(int y = 0; y < SIZE; y++) {
					if(taken[x, y] || !usable(x, y) || !inBlast(sp, c, x, y, r.soldierType)) {
						continue;
					}
					taken[x, y] = true;
					r.arr.Add(new Vector2Int(x, y));
				}
			}
		}
	}
	protected bool inBlast(SpecialSoldier sp, Vector2Int c, int x, int y, SoldierType sType) {
		switch(sp.eType) {
			case EleminateType.FOUR:
				return (x == c.x && sp.eForword != 1) || (y == c.y && sp.eForword != 0);
			case EleminateType.DING:
				return eDingIndex.Contains(new Vector2Int(x - c.x, y - c.y));
			case EleminateType.FIVE:
				// Takes every cell of the group's type, or every cell when the group's type is the
				// mage.
				return sType == SoldierType.ELEMINATE_FIVE_MAGE || MapData[x, y] == (int)sType;
		}
		return false;
	}
	//消除: 清空格子, 登记4/5/钉耙消除产生的特殊士兵, 相邻的被占用/冰冻格子减少等待回合
	public List<CanMoveData> onEleminateSoldier() {
		bool[,] hit = new bool[SIZE, SIZE];
		// Every group is cleared before any special is placed, so clearing a later group cannot
		// erase a special just written at a key cell.
		foreach(EleminateSearchResult r in EleminateSearchArr) {
			foreach(Vector2Int c in r.arr) {
				hit[c.x, c.y] = true;
				MapData[c.x, c.y] = 0;
				specials.RemoveAll(s => s.index == c);
			}
		}
		foreach(EleminateSearchResult r in EleminateSearchArr) {
			if(r.canMakeSpecial) {
				// The special keeps the group's direction; a five-match turns its key cell into a
				// mage, while other kinds keep the group's soldier type.
				SpecialSoldier sp = new SpecialSoldier {
					eType = r.eType, index = r.keyIndex, eForword = r.eleminateForword,
					sType = r.eType == EleminateType.FIVE ? SoldierType.ELEMINATE_FIVE_MAGE : r.soldierType
				};
				specials.Add(sp);
				MapData[sp.index.x, sp.index.y] = (int)sp.sType;
			}
		}
		List<CanMoveData> list = new List<CanMoveData>();
		for(int x = 0; x < SIZE; x++) {
			for(int y = 0; y < SIZE; y++) {
				CanMoveData d = canMoveMap[x, y];
				if(d == null || d.canMove) {
					continue;
				}
				// A blocked cell next to any cleared cell loses one wait round per call, however
				// many of its neighbours were cleared, and is freed at 0 or below. Each touched
				// entry is returned once, freed or not.
				foreach(Vector2Int s in sides) {
					if(isLegalIndexInMap(x + s.x, y + s.y) && hit[x + s.x, y + s.y]) {
						d.index = new Vector2Int(x, y);
						if(--d.waitRound <= 0) {
							d.canMove = true;
							canMoveMap[x, y] = null;
						}
						list.Add(d);
						break;
					}
				}
			}
		}
		return list;
	}
	public void clearEleminateSearchResult() {
		EleminateSearchArr.Clear();
	}
	//回合切换时清除本回合的临时特殊数据
	public void clearItemEleminateCountKeyIndex() {
		tempSpecials.Clear();
	}
	public bool NeedFill() {
		foreach(int t in MapData) {
			if(t == 0) {
				return true;
			}
		}
		return false;
	}
	//存活士兵向墙的方向(行号增大)上升, 被占用/冰冻的格子不动并隔断所在列
	public void clearUselessData() {
		SoldierMovePathArr.Clear();
		NeedCreateSoldierArr.Clear();
		//格子已空(被占用后释放等)的特殊士兵作废
		specials.RemoveAll(s => MapData[s.index.x, s.index.y] == 0);
		for(int y = 0; y < SIZE; y++) {
			// top is the cell the next soldier rises to, and a blocked cell resets it to just
			// below itself. Example, rows 5 to 2 of a column: empty, A, empty, B. A moves to 5
			// with path [5], and B moves to 4 with path [3, 4].
			int top = SIZE - 1;
			for(int x = SIZE - 1; x >= 0; x--) {
				if(blocked(x, y)) {
					top = x - 1;
					continue;
				}
				if(MapData[x, y] == 0) {
					continue;
				}
				if(top != x) {
					SoldierMovePath p = new SoldierMovePath();
					p.Init();
					p.index = new Vector2Int(x, y);
					p.endIndex = new Vector2Int(top, y);
					for(int i = x + 1; i <= top; i++) {
						p.path.Add(new Vector2Int(i, y));
					}
					SoldierMovePathArr.Add(p);
					// Specials on empty cells were dropped above, so the target holds none and the
					// old cell's special can take the new index.
					MapData[top, y] = MapData[x, y];
					MapData[x, y] = 0;
					SpecialSoldier sp = GetSpecialSoldier(p.index);
					if(sp != null) {
						sp.index = p.endIndex;
					}
				}
				top--;
			}
		}
	}
	//空格子随机补充新士兵
	public void fillData() {
		for(int x = 0; x < SIZE; x++) {
			for(int y = 0; y < SIZE; y++) {
				if(MapData[x, y] == 0) {
					MapData[x, y] = usedType[Random.Range(0, usedType.Count)];
					NeedCreateSoldierArr.Add(new Vector2Int(x, y));
				}
			}
		}
	}
	//随机把一个普通士兵变为特殊士兵
	public Vector2Int RandomMakeSpecial(EleminateType eType) {
		List<Vector2Int> list = new List<Vector2Int>();
		for(int x = 0; x < SIZE; x++) {
			for(int y = 0; y < SIZE; y++) {
				// Candidates are unblocked ordinary soldiers without a special; NONE is returned
				// when there are none.
				if(matchable(x, y) && GetSpecialSoldier(new Vector2Int(x, y)) == null) {
					list.Add(new Vector2Int(x, y));
				}
			}
		}
		if(list.Count == 0) {
			return NONE;
		}
		Vector2Int c = list[Random.Range(0, list.Count)];
		// A line special gets a random direction and other kinds get 2; a five special turns the
		// cell into a mage.
		SpecialSoldier sp = new SpecialSoldier {
			eType = eType, index = c, eForword = eType == EleminateType.FOUR ? Random.Range(0, 2) : 2,
			sType = eType == EleminateType.FIVE ? SoldierType.ELEMINATE_FIVE_MAGE : (SoldierType)MapData[c.x, c.y]
		};
		specials.Add(sp);
		MapData[c.x, c.y] = (int)sp.sType;
		return c;
	}
	//随机移除特殊士兵, 格子变空
	public List<Vector2Int> RemoveSpecial(int count) {
		List<Vector2Int> list = new List<Vector2Int>();
		// Stops when no specials remain: asking for 3 with 2 on the board returns 2 cells.
		while(list.Count < count && specials.Count > 0) {
			SpecialSoldier sp = specials[Random.Range(0, specials.Count)];
			specials.Remove(sp);
			MapData[sp.index.x, sp.index.y] = 0;
			list.Add(sp.index);
		}
		return list;
	}
	//肉鸽: 距墙最近的若干个同列士兵加入该消除组
	public void SpecailStrongAttack(EleminateSearchResult result, int col, int count) {
		// Scans from row 5 toward row 0, skipping empty or blocked cells and any cell already in a
		// pending group or in result; each cell taken is emptied at once and loses its special.
		for(int x = SIZE - 1; x >= 0 && count > 0; x--) {
			Vector2Int c = new Vector2Int(x, col);
			if(!usable(x, col) || EleminateSearchArr.Exists(r => r.arr.Contains(c)) || result.arr.Contains(c)) {
				continue;
			}
			MapData[x, col] = 0;
			specials.RemoveAll(s => s.index == c);
			result.arr.Add(c);
			count--;
		}
	}
}
