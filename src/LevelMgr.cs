/*
 * Loads pack definitions and the normal and daily level tables through AY_Data, then answers
 * lookups over them. It turns a global level number into a 1-based pack and sub-level and back,
 * computes scores and pack progress, and works out the current daily challenge from the start
 * date. Init must run first, because every other member reads _packs, _packSizes, levelDict or the
 * parsed start date. Packs are also grouped by grid size into PackSizeInfo entries in first-seen
 * order. The daily properties combine the day count since the start date with the player's top
 * reached and finished daily levels.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using RalbeVex.Public;
using SimpleJSON;
using UnityEngine;

public class LevelMgr
{
    public const string LEVEL_CATEG_NORMAL = "levels"; // 普通关卡表
    public const string LEVEL_CATEG_DAILY = "levels_daily"; // 每日挑战关卡表
    public const string PACKS = "packs";

    private PackSizeInfo[] _packSizes;
    private PackInfo[] _packs;

    private Dictionary<string, JSONNode> levelDict = new Dictionary<string, JSONNode>();

    /// <summary>
    /// Used only until Init parses the configured start date.
    /// </summary>
    private DateTime referenceTime = new DateTime(2016, 2, 24);

    public LevelMgr()
    {
    }

    public void Init()
    {
        // 读取每日挑战起始日期
        string refString = AY_Data.GetString("gameparams", "dp_begin", ParamsUtils.GetDefault <string>("dp_begin"));
        string[] formats = { "yyyy-MM-dd" };
        try
        {
            // The configured dp_begin must be exactly year-month-day. If it fails to parse, the
            // ParamsUtils default is used instead, and a failure there is not caught.
            referenceTime = DateTime.ParseExact(refString, formats, System.Globalization.CultureInfo.InvariantCulture,
                                                System.Globalization.DateTimeStyles.None);
        }
        catch (Exception)
        {
            referenceTime = DateTime.ParseExact(ParamsUtils.GetDefault <string>("dp_begin"), formats,
                                                System.Globalization.CultureInfo.InvariantCulture,
                                                System.Globalization.DateTimeStyles.None);
        }

        // 添加资源类型
        AY_Data.AddResourceCategory(PACKS, "Data/packs");
        AY_Data.AddResourceCategory(LevelMgr.LEVEL_CATEG_NORMAL, "Data/levels");
        AY_Data.AddResourceCategory(LevelMgr.LEVEL_CATEG_DAILY, "Data/levels_daily");

        // 读取数据
        JSONNode packsNode = AY_Data.GetJsonNode(PACKS);
        // 解析完毕后存入对象池
        List <PackInfo> packInfos = new List <PackInfo>();
        List <PackSizeInfo> packSizes = new List<PackSizeInfo>();
        foreach (var item in packsNode.Childs)
        {
            // 数据转换
            var pack = new PackInfo();
            // The level range reads as "begin-end", e.g. "21-40"; with fewer than two parts
            // levelBegin and levelEnd keep their default of 1.
            var level = item[LEVEL_CATEG_NORMAL].Value.Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
            // size holds two comma-separated integers, so "4,4" gives Vector2(4,4); a missing or
            // non-numeric part throws in int.Parse.
            var size = item["size"].Value.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

            // 解析数据并存储
            pack.title = item["title"].Value;
			pack.desc = item["desc"].Value; // 原始描述
            pack.score = item["score"].AsInt;
            pack.size = new Vector2(int.Parse(size[0]), int.Parse(size[1]));

            // 解析其他title
            foreach (var key in item.Keys)
            {
                // A key such as "title_xx" is stored under the part after the six-character
                // prefix.
                if (key.StartsWith("title_"))
                {
                    pack.specTitles.Add(key.Substring(6), item[key].Value);
                }
            }

            // 解析数据并添加到尺寸列表
            PackSizeInfo currSize = null;
            // This linear search puts packs whose size vectors are equal into the same group.
            foreach (var p in packSizes)
            {
                if (p.value.Equals(pack.size))
                {
                    currSize = p;
                    break;
                }
            }
            if (currSize == null)
            {
                currSize = new PackSizeInfo();
                currSize.value = pack.size;
                packSizes.Add(currSize);
            }
            // The group exposes a fixed array, so each new pack rebuilds it through a list.
            var packsOfASize = new List<PackInfo>(currSize.packs);
            packsOfASize.Add(pack);
            currSize.packs = packsOfASize.ToArray();

            // 解析剩余数据
            if (level.Length > 1)
            {
                pack.levelBegin = int.Parse(level[0]);
                pack.levelEnd = int.Parse(level[1]);
            }
            packInfos.Add(pack);

        }
        _packs = packInfos.ToArray();
        _packSizes = packSizes.ToArray();

        // Both tables are cached here; GetLevelCount and GetLevelInfo read only from this
        // dictionary.
        levelDict[LevelMgr.LEVEL_CATEG_NORMAL] = AY_Data.GetJsonNode(LevelMgr.LEVEL_CATEG_NORMAL);
        levelDict[LevelMgr.LEVEL_CATEG_DAILY] = AY_Data.GetJsonNode(LevelMgr.LEVEL_CATEG_DAILY);
    }

    #region 关卡尺寸包相关函数
    public PackSizeInfo[] packSizes
    {
        get { return _packSizes; }
    }

    public int packSizeCount
    {
        get { return _packSizes.Length; }
    }

    /// <summary>
    /// 根据数据获得尺寸包的索引
    /// </summary>
    /// <param name="info">大关数据</param>
    /// <returns>尺寸包索引，未找到时为-1</returns>
    public int GetPackSizeIndex(PackInfo info)
    {
        // Finds the first size group that holds this exact instance, compared by reference, and
        // returns -1 if there is none.
        int index = -1;
        
        for (var i = 0; i < _packSizes.Length; i ++)
        {
            var packsOfASize = _packSizes[i].packs;
            for (var j = 0; j < packsOfASize.Length; j ++)
            {
                if (packsOfASize[j] == info)
                {
                    index = i;
                    break;
                }
            }
            if (index > -1)
            {
                break;
            }
        }
        return index;
    }

    /// <summary>
    /// 获得已经解锁的关卡尺寸包
    /// </summary>
    /// <param name="level">传入关卡的Level</param>
    public int GetPackSizeUnlocked(int level)
    {

        // ConvertToPack is 1-based, hence the -1. The result is a 1-based group index, or 0 when
        // the pack is in no group.
        var pack = this.ConvertToPack (level);
        var packInfo = this._packs [pack - 1];
        return this.GetPackSizeIndex (packInfo) + 1;
    }
    #endregion

	#region 关卡包相关函数
    public PackInfo[] packs
    {
        get { return _packs; }
    }

    public int packCount
    {
        get { return _packs.Length; }
    }

	/// <summary>
	/// 获得已经解锁的大关
	/// </summary>
	/// <param name="level">传入关卡的Level</param>
	public int GetPackUnlocked(int level)
	{
		// A level outside every pack's range reports the last pack.
		int packIndex = ConvertToPack (level);
		return packIndex;
	}

    /// <summary>
    /// 根据数据获得大关的索引
    /// </summary>
    /// <param name="info">大关数据</param>
    /// <returns>大关索引，未找到时为-1</returns>
    public int GetPackIndex(PackInfo info)
    {
        int index = -1;

        for (var i = 0; i < _packs.Length; i ++)
        {
            // Compared by reference, so an equal but separate PackInfo is not found.
            if (_packs[i] == info)
            {
                index = i;
                break;
            }
        }
        return index;
    }

	/// <summary>
	/// 获取某一大关的进度
	/// </summary>
	/// <returns>The pack process.</returns>
	/// <param name="pack">大关</param>
	/// <param name="level">当前关卡</param>
	public int GetPackProcess (int pack, int level)
	{
		// 边界情况
		
        if (level > GetLevelCount (LevelMgr.LEVEL_CATEG_NORMAL))
        {
            // Any level past the end of the normal table counts as every pack finished.
            return -2;
        }

		// 正常情况
		int levelPack;
		int levelSubLevel;
		// With packs of 20 starting at level 1, level 25 is pack 2, sub-level 5: GetPackProcess(2,
		// 25) gives 4 done, pack 1 gives -2 for passed, pack 3 gives -1 for not reached.
		ConvertToPackAndSubLevel (level, out levelPack, out levelSubLevel);
		if (pack == levelPack) {
			return levelSubLevel - 1;
		} else if (pack < levelPack) {
			return -2;
		} else {
			return -1;
		}
	}
	#endregion

	#region 容量相关方法
	/// <summary>
	/// 指定容量名称获得对应关卡的总数量
	/// </summary>
	/// <returns>The level count.</returns>
	/// <param name="categ">Category.</param>
	private int GetLevelCount (string categ = LEVEL_CATEG_NORMAL)
	{
		// This is the number of child nodes in the table; an unknown category throws
		// KeyNotFoundException.
		return levelDict [categ].Count;
	}
    #endregion

	#region 关卡数量相关属性
	/// <summary>
	/// 小关卡的总数量
	/// </summary>
	/// <value>小关卡的总数量.</value>
	public int levelCount{
		get {
			return GetLevelCount (LEVEL_CATEG_NORMAL);
		}
	}
	public int dailyLevelCount{
		get {
			return GetLevelCount (LEVEL_CATEG_DAILY);
		}
	}
    #endregion

    #region 标题
	public string GetMainLevelTitle (int mainLevel)
	{
		// mainLevel is 1-based.
		return packs [mainLevel - 1].title;
	}

	public string GetSpecialMainLevelTitle (string tag, int mainLevel)
	{
		// Throws if the pack has no title under this tag.
		return packs [mainLevel - 1].specTitles [tag];
	}
    #endregion

    #region 关卡
    /// <summary>
    /// 获得指定关卡的信息
    /// </summary>
    /// <param name="level">关卡数</param>
    /// <returns>关卡的JSON节点</returns>
    public JSONNode GetLevelInfo(string categ = LEVEL_CATEG_NORMAL, int level = 1)
    {
        // Levels are keyed by their number as text, e.g. "12".
        return levelDict[categ][level.ToString()];
    }
    #endregion

    #region 关卡索引转换
	/// <summary>
	/// 是否是大关的最后一小关
	/// </summary>
	/// <returns><c>true</c>, if last level of pack was ised, <c>false</c> otherwise.</returns>
	/// <param name="level">关卡数</param>
	public bool IsLastLevelOfPack (int level)
	{
		int index = ConvertToPack (level);
		// Out-of-range levels map to the last pack, so only that pack's levelEnd can match for
		// them.
		return level == _packs [index - 1].levelEnd;
	}


	/// <summary>
	/// 把关卡Level转换为包索引
	/// </summary>
	/// <param name="level">关卡数</param>
	/// <returns>包索引（从1开始）</returns>
	public int ConvertToPack (int level)
	{
		int index = 0;
		// 找: 区间[关卡起始级数,关卡结束级数]
		for (int i = 0; i < _packs.Length; i ++) {
			// Ranges are inclusive and the first match wins: with 1-20 and 21-40, level 25 gives
			// 2.
			if (level >= _packs [i].levelBegin && level <= _packs [i].levelEnd) {
				index = i + 1;
				break;
			}
		}
		if (index == 0) {
			// 不在任何包内的情况，取最后一个包
			index = _packs.Length;
		}
		return index;
	}

	/// <summary>
	/// 把关卡级数Level转换为小关卡索引
	/// </summary>
	/// <param name="level">关卡数</param>
	/// <returns>小关卡索引（从1开始）</returns>
	public int ConvertToSubLevel (int level)
	{
		int pIndex = ConvertToPack (level);
		// Level 25 in a pack starting at 21 gives 5. For levels outside every range this counts
		// from the last pack's start and can be below 1 or above its size.
		return level - _packs [pIndex - 1].levelBegin + 1;
	}

	/// <summary>
	/// 把关卡级数转换为大关索引和小关索引
	/// </summary>
	/// <param name="level">关卡数</param>
	public void ConvertToPackAndSubLevel (int level, out int pack, out int subLevel)
	{
		pack = ConvertToPack (level);
		subLevel = ConvertToSubLevel (level);
	}

	/// <summary>
	/// 把大小关卡索引转换为关卡级数
	/// </summary>
	/// <param name="pack">大关索引</param>
	/// <param name="subLevel">小关索引</param>
	public int ConvertToLevel (int pack, int subLevel)
	{
		// Reverses the conversion without bounds checks: pack 2, sub-level 5, start 21 gives 25.
		int level = _packs [pack - 1].levelBegin;
		level += subLevel - 1;
		return level;
	}
    #endregion

    /// <summary>
    /// 计算某个大关的解决率（极少数玩家完成度/总玩家完成度）
    /// </summary>
    /// <param name="level">关卡</param>
    /// <returns>解决率</returns>
	public float SolvePercentGet (int level)
    {
        var degree = 0.0f;
			
		// Traced: level 100 gives 100.42 - 14 - 3.7 = 82.72, level 400 gives 21.43 - 15.6 = 5.83.
		// Zero and negative levels fall into the second branch, so 0 gives 21.43, and levels above
		// 580 stay 0.
		if ((level <= 340)&&(level>0))
		{
			degree = 100.42f-level*0.14f-level*level*0.00037f;
		}else if((level < 480)){
			degree = 21.43f-0.039f * level;
		}else if ((level <= 580)){
			degree = 6.05f -0.0104f * level;
		}


		// The result is clamped to 0..100.
		if (degree > 100) {
			degree = 100;
		}
		if (degree < 0){
			degree = 0;
		}

        return degree;
    }

	/// <summary>
	/// 计算当前关卡获得的分数区间
	/// </summary>
	/// <param name="mainLevel">大关</param>
	/// <param name="subLevel">小关</param>
	public void ScoreGetByLevel(int mainLevel, int subLevel, out int from, out int to)
	{
		// Start of the range: scores of all earlier packs plus sub-level - 1 steps, where a step
		// is the pack score / 10 in packs 1 and 2 and / 20 after that, using integer division.
		// With earlier scores 100 and 200 and pack 3 scoring 400, sub-level 4 gives from 360 and
		// to 380.
		var myFrom = 0;
		for (int j = 0; j < mainLevel - 1; j++)
		{
			myFrom += packs[j].score;
		}
		for (int j = 0; j < subLevel - 1; j++)
		{
			if (mainLevel <= 2)
			{
				myFrom += packs[mainLevel - 1].score / 10;
			}
			else
			{
				myFrom += packs[mainLevel - 1].score / 20;
			}
		}
		

		from = myFrom;
		if (mainLevel <= 2)
		{
			to = myFrom + packs[mainLevel - 1].score / 10;
		}
		else
		{
			to = myFrom + packs[mainLevel - 1].score / 20;
		}
	}

	/// <summary>
	/// Returns the total score after finishedLevel is done. Unlike the first overload it counts all
	/// subLevel steps, so it equals the other overload's "to", and it reads packs through
	/// GameApp.levelMgr. Zero or negative input gives 0.
	/// </summary>
	public void ScoreGetByLevel(int finishedLevel,out int now)
	{
		if(finishedLevel<=0){
			now = 0;
			return;
		}
		var myFrom = 0;
		int mainLevel=0;
		int subLevel=0;
		ConvertToPackAndSubLevel (finishedLevel, out mainLevel, out subLevel);

		// Pack index 31 is treated as 30 before summing.
		if(mainLevel == 31){
			mainLevel = 30;
		}
		for (int j = 0; j < mainLevel - 1; j++)
		{
			if(j<GameApp.levelMgr.packCount){
				myFrom += GameApp.levelMgr.packs[j].score;
			}else{
				Debug.Log("Error: 没有第 "+mainLevel+" 大关的分数!");
				now = 0;
				return;
			}
			
		}
		for (int j = 0; j < subLevel; j++)
		{
			if (mainLevel <= 2)
			{
				myFrom += GameApp.levelMgr.packs[mainLevel - 1].score / 10;
			}
			else
			{
				myFrom += GameApp.levelMgr.packs[mainLevel - 1].score / 20;
			}
		}

		now = myFrom;
	}

	public string GetDpBeginString ()
	{
		// The text follows the current culture's short date format.
		return referenceTime.ToShortDateString ();
	}


	/// <summary>
	/// 初始化最高达到的每日关卡
	/// </summary>
	/// <value>The init top reached level.</value>
	public int InitTopReachedLevel {
		get {
			// On a valid day N these start at N - 1 reached and N - 2 finished, e.g. 9 and 8 on
			// day 10; otherwise 1 and 0.
			return IsReasonableDailyLevel ? CurrentDailyLevel - 1 : 1;
		}
	}

	/// <summary>
	/// 初始化最高完成的每日关卡
	/// </summary>
	/// <value>The init top reached level.</value>
	public int InitTopFinishedLevel {
		get {
			return IsReasonableDailyLevel ? CurrentDailyLevel - 2 : 0;
		}
	}

    #region 每日一题

	/// <summary>
	/// 每日一题当前进度
	/// </summary>
	/// <value>The current day level.</value>
	public int CurrentDailyLevel {
		get {
            // Counts calendar days since the start date, so the start day itself is 0 and daily
            // level 1 falls on the next day.
            return GameUtils.DateDiff(referenceTime, DateTime.Now);
		}
	}

	/// <summary>
	/// 当前每日一题关卡是否有效
	/// </summary>
	/// <value>The current level.</value>
	public bool IsReasonableDailyLevel {
		get {
            // Valid days run from 1 to the daily table size, inclusive.
            return CurrentDailyLevel > 0 && CurrentDailyLevel <= this.dailyLevelCount;
		}
	}
    #endregion

    #region 新每日一题代码
    /// <summary>
    /// 当前关卡是否是有效的每日一题关卡
    /// </summary>
    public bool IsEffectiveDailyLevel
    {
        get
        {
            // True when today is valid, not yet finished, and not below the player's top reached
            // daily level.
            return IsReasonableDailyLevel && !IsCurrentLevelFinished
                   && !(CurrentDailyLevel < GameApp.player.DailyTopReachedLevel);
        }
    }

    /// <summary>
    /// 当前关卡是否已经完成(不特指每日一题)
    /// </summary>
    public bool IsCurrentLevelFinished
    {
        // Today counts as finished once its number is at most the top finished daily level.
        get { return CurrentDailyLevel <= GameApp.player.DailyTopFinishedLevel; }
    }

    /// <summary>
    /// 返回DailyTopReachedLevel和DailyTopFinishedLevel最近的日子的索引。
    /// </summary>
    public int NextEffectiveDailyLevel
    {
        get
        {
            // Reached 12 and finished 12 gives 13; reached 15 and finished 12 gives 15.
            return Mathf.Max(GameApp.player.DailyTopReachedLevel, GameApp.player.DailyTopFinishedLevel + 1);
        }
    }
    #endregion

}
