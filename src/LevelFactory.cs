/*
 * Generates and analyses letter grids in which words are traced through neighbouring cells, and
 * removing a word slides the remaining letters of each row toward index 0. GenerateMap starts from
 * an empty grid and inserts the words one at a time along random, backtracked paths. Each
 * insertion shifts existing letters right, mirroring the compaction RemoveWord performs, and
 * MapInfoToJson exports the result. Generation and CheckStage work on static fields (MapForGen,
 * MapForCheck, fill counts, the current path), so their calls share and overwrite that state.
 * GetSimpleLevelSolutionEntrance and ifMapStuck instead take the map as an argument and search it
 * depth-first; cells are indexed [x, y] with y the row, and most neighbour searches apply
 * AccordingHexagon.
 */
using SimpleJSON;
using System.Collections.Generic;
using System;
using UnityEngine;

/// <summary>
/// Nearly every member is static; SetMap and MapInfo are the instance methods, and MapInfo prints
/// through MonoBehaviour.print.
/// </summary>
public class LevelFactory : MonoBehaviour {


    /// <summary>
    /// Default word list; GenerateMap and SetMap replace it, and CheckBadAnswerEntrance and
    /// MapInfoToJson read whichever list was set last.
    /// </summary>
    private static string[] words = new string[] { "Hi", "Studio", "Games" };
    /// <summary>
    /// Copy of words made by CheckBadAnswerEntrance; CheckStage compares its Count with the stage's
    /// list to tell the first stage from deeper ones.
    /// </summary>
    private static List<string> wordList = new List<string>();
    /// <summary>
    /// Grid side used by every helper that takes no size argument, including LineIsFull,
    /// WillCutMap, ReplaceMap and FindCharAround.
    /// </summary>
    private static int mapSize = 4;
    private static System.Random randomInt = new System.Random();
    /// <summary>
    /// Cells claimed by the word being placed. Backtracking removes them, and FillWordRecursion
    /// rebuilds a row's highest claimed x from what remains; emptied after each placed word.
    /// </summary>
    private static List<CharVector2> curWordPos = new List<CharVector2>();
    /// <summary>
    /// Marks an empty cell, so a word containing this character could not be told apart from a gap.
    /// </summary>
    private static char nullChar = '-';
    /// <summary>
    /// Root of the current word's path; once the search succeeds, its Child links lead through
    /// every claimed cell in order.
    /// </summary>
    private static CharVector2 curWordStartPos;
    /// <summary>
    /// mapSize and words become the static values the other helpers read. No row takes more than
    /// mapSize letters, so words totalling more than mapSize squared letters can never be placed.
    /// </summary>
    public static JSONNode GenerateMap(int mapSize, string[] words) {
        CheckStageID = 0;
        LevelFactory.mapSize = mapSize;
        LevelFactory.words = words;

        // 建立地图直到地图正确
        while (true) {

            // 初始化地图
            InitiateMap();

            // 从小到大填入词汇
            bool ifFillSuccessful = true;
            // Any word that cannot be placed abandons the whole grid, and the outer loop starts
            // over from an empty map with no limit on attempts. Words go in array order, so later
            // words may shift letters of earlier ones.
            for (int i = 0; i < words.Length; i++) {
                if (FillNewWord(LevelFactory.words[i]) == false) {
                    ifFillSuccessful = false;
                    break;
                }
            }
            if (ifFillSuccessful == false) {
                continue;
            }
            break;
        }
        return MapInfoToJson();
    }


    /// <summary>
    /// Allocates a fresh grid of nullChar and zeroes the per-row fill counts; FillNewWord resets
    /// highestPosInLines per word instead.
    /// </summary>
    public static void InitiateMap() {
        MapForGen = new char[mapSize, mapSize];
        fillCountInLines = new int[mapSize];
        for (int y = 0; y < mapSize; y++) {
            for (int x = 0; x < mapSize; x++) {
                MapForGen[x, y] = nullChar;
            }
        }
    }
    /// <summary>
    /// 填入词汇，只有填入成功才会写入MapForGen
    /// 只有词汇填入一个地图里才会终止单词的填入，进入下个单词
    /// </summary>
    /// <param name="word"></param>
    /// <returns>若(false)返回上一层，如获取Root阵列返回null阵列情况。表示填入失败，需重新填入。
    /// 若(true)返回本层</returns>
    public static bool FillNewWord(string word) {

        // Tries random roots until FillWordRecursion finds a full path, then writes the word along
        // it, so MapForGen changes only after a path is found. fillCountInLines already counts
        // claimed cells during the search, which is how later neighbour checks see them.
        curWordStartPos = null;
        List<CharVector2> rootList = GetRootList();
        // -1 per row means no letter of this word in that row yet; the ordering limit applies only
        // between letters of the same word.
        highestPosInLines = new int[mapSize];
        for (int i = 0; i < mapSize; i++) {
            highestPosInLines[i] = -1;
        }

        int wordLength = word.Length;
        while (rootList.Count != 0) {
            // A failed root is removed below, so each root is tried at most once before the word
            // gives up.
            CharVector2 thisRoot = rootList[GetRandomInt(rootList.Count)];

            curWordPos.Add(thisRoot);
            highestPosInLines[thisRoot.y] = thisRoot.x;
            fillCountInLines[thisRoot.y]++;

            curWordStartPos = thisRoot;
            if (FillWordRecursion(0, thisRoot, wordLength) == true) {
                break;
            }
            // Undo every mark set for this root before trying another.
            curWordPos.Remove(thisRoot);
            curWordStartPos = null;
            highestPosInLines[thisRoot.y] = -1;
            fillCountInLines[thisRoot.y]--;
            rootList.Remove(thisRoot);
        }

        // 如果走到这一步就说明无法生成地图了
        if (rootList.Count == 0) {
            // Every root failed; GenerateMap discards the grid and retries.
            return false;
        }

        // Picks a random reading direction. Example with path p0, p1, p2 and word "CAT": true
        // writes T, A, C and false writes C, A, T.
        bool CharWriteForward = GetRandomInt(2) == 0 ? true : false;

        for (int i = 0; i < wordLength; i++) {
            // 将对应的位置全部往后移1 个单位
            if (MapForGen[curWordStartPos.x, curWordStartPos.y] != nullChar) {
                // Makes room at x by shifting the row right, starting from the fill count, which
                // already includes this word's claimed cells. Example: row "AB--" with count 3 and
                // insertion at x=1: j=3 skips the empty [2], j=2 copies 'B' to [2], and the write
                // then gives "AXB-".
                for (int j = fillCountInLines[curWordStartPos.y]; j > curWordStartPos.x; j--) {
                    if (MapForGen[j - 1, curWordStartPos.y] != nullChar) {
                        MapForGen[j, curWordStartPos.y] = MapForGen[j - 1, curWordStartPos.y];
                    }
                }
            }
            if (CharWriteForward == true) {
                MapForGen[curWordStartPos.x, curWordStartPos.y] = word[wordLength - 1 - i];
            }
            else {
                MapForGen[curWordStartPos.x, curWordStartPos.y] = word[i];
            }
            // 准备填入下一个字母
            curWordStartPos = curWordStartPos.Child;
        }

        curWordPos.Clear();
        return true;
    }
    /// <summary>
    /// 填入父节点 使用此方法一般都会添加父节点对应词汇字符串的索引，如果填入的不是第一个字母
    /// </summary>
    /// <param name="ParentCharIndex">父节点在词汇中的索引</param>
    /// <param name="ParentPos">父节点准备嫁接的坐标位置</param>
    /// <param name="wordLength">准备填入的词汇长度</param>
    /// <returns>(true)填入成功 (false)表示填入失败</returns>
    private static bool FillWordRecursion(int ParentCharIndex, CharVector2 ParentPos, int wordLength) {

        // 递归结束 表示词汇已经全部填入
        if (ParentCharIndex == wordLength - 1) {
            // The last letter has a cell, so the whole path exists; a one-letter word succeeds on
            // its root alone.
            return true;
        }

        // 获取嫁接列表
        List<CharVector2> graftList = new List<CharVector2>();
        // Scans the 3 by 3 block around the parent under the AccordingHexagon rule. The parent
        // itself and its left neighbour fail the highestPosInLines test, so in the parent's own
        // row only x+1 can qualify.
        for (int i = -1; i <= 1; i++) {
            for (int j = -1; j <= 1; j++) {
                // 当前判断位置在地图内
                if (ParentPos.x + i >= 0 && ParentPos.x + i < mapSize && ParentPos.y + j >= 0 && ParentPos.y + j < mapSize && AccordingHexagon(ParentPos.y, i, j)) {


                    // 预备生长的位置是合理的
                    if (LineIsFull(ParentPos.y + j) == false) {
                        // Skips cells in a row that is full or that WillCutMap keeps from being
                        // filled.
                        if (WillCutMap(ParentPos.y + j) == false) {
                            // x may be any insertion point up to just past the row's current
                            // letters, claimed ones included.
                            if (ParentPos.x + i <= fillCountInLines[ParentPos.y + j]) {
                                // Must lie right of this word's earlier letters in the row, so
                                // inserting it during the write does not move them.
                                if (ParentPos.x + i > highestPosInLines[ParentPos.y + j]) {
                                    graftList.Add(new CharVector2(ParentPos.x + i, ParentPos.y + j));
                                }
                            }
                        }
                    }
                }
            }
        }

        if (graftList.Count == 0) {
            return false;
        }

        // 走嫁接列表
        while (graftList.Count != 0) {

            // 使用随机列表位置
            CharVector2 newChar = graftList[GetRandomInt(graftList.Count)];

            // Claim the cell and link it from the parent before recursing, so deeper levels and
            // the final write both see it.
            curWordPos.Add(newChar);
            highestPosInLines[newChar.y] = newChar.x;
            fillCountInLines[newChar.y]++;

            ParentPos.Child = newChar;

            // 填入下一个字母 填入成功结束 失败删除
            if (FillWordRecursion(ParentCharIndex + 1, newChar, wordLength) == true) {
                break;
            }
            curWordPos.Remove(newChar);
            // On failure, unlink and recompute the row's highest claimed x from the remaining path
            // (-1 if none), restoring the value it had before this cell was claimed.
            ParentPos.Child = null;
            int shiftChar = -1;
            for (int i = 0; i < curWordPos.Count; i++) {
                if (curWordPos[i].y == newChar.y) {
                    if (curWordPos[i].x > shiftChar) {
                        shiftChar = curWordPos[i].x;
                    }
                }
            }
            highestPosInLines[newChar.y] = shiftChar;
            fillCountInLines[newChar.y]--;
            graftList.Remove(newChar);
        }

        // 如果走到这一步 表示无法嫁接
        if (graftList.Count == 0) {
            return false;
        }

        // Reached only after a break, so the subtree succeeded.
        return true;
    }

    /// <summary>
    /// Letters per row, counting cells claimed by the word being placed.
    /// </summary>
    private static int[] fillCountInLines;
    /// <summary>
    /// Per row, the largest x claimed by the current word, or -1.
    /// </summary>
    private static int[] highestPosInLines;
    /// <summary>
    /// Grid being generated, indexed [x, y] with y the row.
    /// </summary>
    private static char[,] MapForGen;
    /// <summary>
    /// Working copy that CheckStage and FindWordRecursion erase words from and restore.
    /// </summary>
    private static char[,] MapForCheck;


    /// <summary>
    /// Debug dump of MapForGen to the console, one line per first index from mapSize-1 down.
    /// </summary>
    public static void PrintMap() {
        for (int j = mapSize - 1; j >= 0; j--) {
            for (int i = 0; i < mapSize; i++) {
                Console.Write(MapForGen[j, i] + "  ");
            }
            Console.WriteLine("");
        }
        Console.WriteLine("");
        Console.WriteLine("");
    }

    /// <summary>
    /// 获取一个正常的起始列表 可用于 MapForGen根部生长
    /// </summary>
    /// <returns>生长用列表</returns>
    public static List<CharVector2> GetRootList() {
        // Insertion points for a word's first letter: in each row that can take a letter, x=0 and
        // every x right after a written letter. Example: mapSize 4 and a row holding two letters
        // gives roots at x=0, 1 and 2.
        List<CharVector2> rootList = new List<CharVector2>();
        for (int x = 0; x < mapSize; x++) {
            for (int y = 0; y < mapSize; y++) {
                if (LineIsFull(y) == false) {
                    if (WillCutMap(y) == false) {
                        if (x == 0) {
                            rootList.Add(new CharVector2(x, y));
                        }
                        else if (MapForGen[x - 1, y] != nullChar) {
                            rootList.Add(new CharVector2(x, y));
                        }
                    }
                }
            }
        }
        return rootList;
    }
    /// <summary>
    /// 判断这行词汇是否已经排满
    /// </summary>
    /// <param name="VerticalIndex">行的垂直坐标</param>
    /// <returns>(True)这行已经排满了(False)这行没有排满</returns>
    public static bool LineIsFull(int VerticalIndex) {
        return fillCountInLines[VerticalIndex] == mapSize;
    }
    /// <summary>
    /// 通过分析相邻行判断是否隔断了地图
    /// </summary>
    /// <param name="VerticalIndex">行的垂直坐标</param>
    /// <returns></returns>
    public static bool WillCutMap(int VerticalIndex) {
        // Only a row one letter short of full can be blocked: an edge row, or a row next to a full
        // row, may be filled, and any other is refused. Example with mapSize 4: an interior row at
        // 3 letters with neighbours at 2 and 3 returns true.
        if (fillCountInLines[VerticalIndex] == mapSize - 1) {
            if (VerticalIndex == 0 || VerticalIndex == mapSize - 1) {
                return false;
            }
            if (fillCountInLines[VerticalIndex - 1] == mapSize || fillCountInLines[VerticalIndex + 1] == mapSize) {
                return false;
            }
            return true;
        }
        return false;
    }
    /// <summary>
    /// Value from 0 to max-1, drawn from the one generator all random choices share.
    /// </summary>
    public static int GetRandomInt(int max) {
        return randomInt.Next(max);
    }
    /// <summary>
    /// 获取方法
    /// </summary>
    /// <param name="map">待求解地图</param>
    /// <param name="mapSize">地图边长</param>
    /// <param name="words">词汇列表</param>
    /// <param name="solutionLists">在该方法内添加的解决方案</param>
    /// <returns>(True)有解决方案(False)无解决方案</returns>
    public static bool GetSolution(char[,] map, int mapSize, List<string> words, List<CharVector2>[] solutionLists) {
        solutionLists = new List<CharVector2>[words.Count];
        List<string> wordsRest = new List<string>();
        for (int i = 0; i < words.Count; i++) {
            solutionLists[i] = new List<CharVector2>();
            wordsRest.Add(words[i]);
        }



        bool timeOut = false;
        while (wordsRest.Count > 0) {
            if (timeOut == true) {
                return false;
            }
        }

        return true;
    }
    public static void GetSolutionRecursion(char[,] map, int size, string word, List<CharVector2> wordPosList, int BeforeCharIndex, CharVector2 ParentPos) {

    }

    /// <summary>
    /// 询问地图中是否有制定单词
    /// </summary>
    /// <param name="map">待求解地图</param>
    /// <param name="mapSize">地图边长</param>
    /// <param name="word">制定单词</param>
    public static void FindWordInMap(char[,] map, int mapSize, string word) {

    }


    /// <summary>
    /// Copies words into wordList and MapForGen into a new MapForCheck, then starts CheckStage at
    /// the top level and returns its result; the badAnswer flag it passes in stays local.
    /// </summary>
    public static bool CheckBadAnswerEntrance() {
        Console.WriteLine("CheckBadAnswerEntrance");
        wordList.Clear();
        for (int i = 0; i < words.Length; i++) {
            wordList.Add(words[i]);
        }

        bool useWordInThisStep = false;
        bool badAnswer = false;

        MapForCheck = new char[mapSize, mapSize];
        ReplaceMap(MapForGen, ref MapForCheck);
        return CheckStage(ref useWordInThisStep, wordList, ref badAnswer);
    }
    /// <summary>
    /// Depth-first stage: for each remaining word and each cell holding its first letter,
    /// FindWordRecursion traces the word, erases it from MapForCheck and calls the next stage with
    /// the other words. useFirstWord is one variable shared down the chain by ref. Once BadMap is
    /// set, the callers return false back up the chain; apart from that path, the method returns
    /// true.
    /// </summary>
    private static bool CheckStage(ref bool useFirstWord, List<string> LastWordList, ref bool BadMap) {

        /* !!功能说明!!
         *
         * 该方法是DFS中的Stage方法
         * 用于判断当前地图是否有正确答案  出现无法求解的情况则退出
         *
         * 会先把地图记录在thisStepMap中
         * restWordList记录的是上层未使用的词汇包含Stage中调用的词汇
         *
         * 如果读取的词汇可以找到所有字母会递归调用下层Stage方法，返回结果后再执行FindWordRecursion寻找其他对应的字母 */
        int thisCheckStageID = CheckStageID++;
        // Console trace labelled with this stage's ID.
        Console.WriteLine("\nNewCheckStage ID: " + thisCheckStageID);
        Console.WriteLine("WordListCount: " + LastWordList.Count);
        if (LastWordList.Count == 0) {      // 表示正确解法
            return true;
        }

        bool useWordInThisStep = false;   // 本词汇是否满足改写条件
        // Snapshot of the grid as this stage received it; every candidate starts from it.
        char[,] thisStepMap = new char[mapSize, mapSize];   // 用于记录本层的map改变，以便于方法退出的时候重置地图
        ReplaceMap(MapForCheck, ref thisStepMap);

        List<string> restWordList = new List<string>();             // 用于区分词组
        for (int i = 0; i < LastWordList.Count; i++) {
            restWordList.Add(LastWordList[i]);
        }
        List<CharVector2> WordPosList = new List<CharVector2>();  // 记录寻找词汇位置 寻找后会改写地图 所以用这个记录

        for (int wordIndex = 0; wordIndex < LastWordList.Count; wordIndex++) {
            // 初始化地图
            ReplaceMap(thisStepMap, ref MapForCheck);

            // 找到该词汇下对应的开始字母
            List<CharVector2> saveList = new List<CharVector2>();          // 保存词汇开始字母位置结果的列表
            string word = LastWordList[wordIndex];

            // The word under test is left out of the list handed to deeper stages and added back
            // at the end, so each call below sees only the other words.
            restWordList.Remove(word);


            // Fresh list per word, because FindCharFromMap appends.
            FindCharFromMap(saveList, word[0]);
            while (saveList.Count != 0) {

                ReplaceMap(thisStepMap, ref MapForCheck);
                WordPosList.Clear();

                // True whenever this stage has fewer words than wordList; recomputed per candidate
                // since nested stages write the same variable through ref.
                if (LastWordList.Count < wordList.Count) {
                    useFirstWord = true;
                }
                else {
                    useFirstWord = false;
                }

                CharVector2 oneFirstChar = saveList[0];
                WordPosList.Add(oneFirstChar);

                Console.WriteLine("\nCheckStage ID:  " + thisCheckStageID);
                Console.WriteLine("Find:  " + word);
                if (FindWordRecursion(thisStepMap, WordPosList, word, 0,
                    oneFirstChar, word.Length, ref useFirstWord, ref useWordInThisStep, ref BadMap, restWordList) == false) {

                    if (useFirstWord == true) {
                        if (BadMap == true) {
                            return false;
                        }
                    }
                }
                // 当子层检测失败时 在本层继续检测其他词首字母
                saveList.Remove(oneFirstChar);
            }
            restWordList.Add(word); // 将添加的重新补回词汇列表 供下一个词汇使用

        }

        // A stage that completed no word marks the map bad if the shared useFirstWord is true at
        // this point.
        if (useWordInThisStep == false) {
            if (useFirstWord == true) {
                BadMap = true;
            }
        }

        return true;
    }
    /// <summary>
    /// 本次stage符合要求 当删除一个词汇依然有效 则把该叶子添加到列表
    /// </summary>
    /// <param name="thisStepMap">删除字母前的地图 重置地图  避免在本特征查询本次之前使用过的单词，导致误判定</param>
    /// <param name="WordPosList">用于重新计算，避免计算替换的单词</param>
    /// <param name="Word">局部寻找的单词</param>
    /// <param name="BeforeCharIndex">判断开始字母</param>
    /// <param name="ParentPos">current pos</param>
    /// <param name="wordLength">词汇长度</param>
    /// <param name="useFirstWord">是否需要使用开头的单词</param>
    /// <param name="useWordInThisStep">是否使用了其他单词</param>
    /// <param name="LastWordList">去掉前面单词剩余需要搜索的单词</param>
    /// <returns></returns>

    public static bool FindWordRecursion(char[,] thisStepMap, List<CharVector2> WordPosList, string Word, int BeforeCharIndex,
        CharVector2 ParentPos, int wordLength, ref bool useFirstWord, ref bool useWordInThisStep, ref bool badAnswer, List<string> LastWordList) {
        // Reads the next letter before any length check, so Word needs at least two letters.
        List<CharVector2> graftList = new List<CharVector2>();

        // 寻找能使用的下一个子节点
        FindCharAround(WordPosList, graftList, ParentPos, Word[BeforeCharIndex + 1]);

        Console.WriteLine(graftList.Count + "  " + Word[BeforeCharIndex + 1] + "  Around  " + Word[BeforeCharIndex]);
        if (graftList.Count == 0) {
            // No continuation from this cell is a dead end, not an error: true lets the caller try
            // its other cells.
            return true;
        }

        // 走嫁接列表
        while (graftList.Count != 0) {
            // 记录当前字母状态
            CharVector2 newChar = graftList[0];
            WordPosList.Add(newChar);

            // 如果本次寻找词汇最后一个字母
            if (BeforeCharIndex == wordLength - 2) {
                // 由于找到了词汇最后一个字母 标记使用了新词汇
                useWordInThisStep = true;

                // 删除该列表中的词汇
                RemoveWord(WordPosList, ref MapForCheck, mapSize);



                // MapForCheck now lacks this word, with rows compacted, for the stage below.
                Console.WriteLine("Delete:  " + Word);
                PrintCheckAnswerMap();


                // 深层检测这种情况是否有问题 没有就继续删除 否则返回错误 正确则前层继续检测其他方式
                CheckStage(ref useFirstWord, LastWordList, ref badAnswer);
                // Only badAnswer is read from the nested stage; the grid is then restored to this
                // stage's snapshot for the next candidate.
                ReplaceMap(thisStepMap, ref MapForCheck);

                // 发现错误 停止递归
                if (badAnswer == true) {
                    return false;
                }
            }
            else {
                if (FindWordRecursion(thisStepMap, WordPosList, Word, BeforeCharIndex + 1,
                    newChar, wordLength, ref useFirstWord, ref useWordInThisStep, ref badAnswer, LastWordList) == false) {
                    return false;
                }
            }
            WordPosList.Remove(newChar);
            graftList.Remove(newChar);
        }
        return true;
    }
    /// <summary>
    /// 指定寻找范围的寻找方法 可适用中间节点寻找
    /// </summary>
    /// <param name="WordPosList">用来判定是否曾经使用过</param>
    /// <param name="saveList">存储允许找到的列表位置信息</param>
    /// <param name="centerPos"></param>
    /// <param name="findChar"></param>
    /// <returns></returns>
    public static bool FindCharAround(List<CharVector2> WordPosList, List<CharVector2> saveList, CharVector2 centerPos, char findChar) {
        // Unlike GetCharAround, checks all eight neighbours without AccordingHexagon, reads
        // MapForCheck, skips cells already on WordPosList and appends to saveList without clearing
        // it.
        for (int x = -1; x <= 1; x++) {
            for (int y = -1; y <= 1; y++) {
                if (centerPos.x + x >= 0 && centerPos.x + x < mapSize && centerPos.y + y >= 0 && centerPos.y + y < mapSize) {
                    if (x != 0 || y != 0) {
                        if (MapForCheck[centerPos.x + x, centerPos.y + y] == findChar) {
                            // 当前被寻找字母 没有被使用过
                            bool findCharNoBeUse = true;
                            for (int k = 0; k < WordPosList.Count; k++) {
                                if (WordPosList[k].x == centerPos.x + x && WordPosList[k].y == centerPos.y + y) {
                                    findCharNoBeUse = false;
                                    break;
                                }
                            }
                            if (findCharNoBeUse == true) {
                                saveList.Add(new CharVector2(centerPos.x + x, centerPos.y + y));
                            }
                        }
                    }
                }
            }
        }
        return saveList.Count > 0;
    }
    /// <summary>
    /// 寻找地图字母
    /// </summary>
    /// <param name="saveList">存储列表结果</param>
    /// <param name="findChar">寻找字母</param>
    /// <returns></returns>
    public static bool FindCharFromMap(List<CharVector2> saveList, char findChar) {
        // Appends every MapForCheck cell holding findChar; the caller supplies an empty list.
        for (int x = 0; x < mapSize; x++) {
            for (int y = 0; y < mapSize; y++) {
                if (MapForCheck[x, y] == findChar) {

                    saveList.Add(new CharVector2(x, y));

                }
            }
        }
        return saveList.Count > 0;
    }
    /// <summary>
    /// Debug dump of MapForCheck, one console line per first index from mapSize-1 down.
    /// </summary>
    public static void PrintCheckAnswerMap() {
        for (int y = mapSize - 1; y >= 0; y--) {
            for (int x = 0; x < mapSize; x++) {
                Console.Write(MapForCheck[y, x] + "  ");
            }
            Console.WriteLine("");
        }
        Console.WriteLine("");
        Console.WriteLine("");
    }

    /// <summary>
    /// 填入测试用的词汇和地图
    /// </summary>
    public void SetMap() {
        // Requires MapForGen to be allocated with the current mapSize and the string to hold
        // mapSize squared characters. Character k goes to cell [k / mapSize, k % mapSize], the
        // same order MapInfoToJson writes.
        words = new string[] { "KINDOM", "TIGER", "DRAGON", "PHALANX" };
        string stringTest = "HPLKNTAAAOGINDGEXROI-RDMN";
        for (int x = 0; x < mapSize; x++) {
            for (int y = 0; y < mapSize; y++) {
                MapForGen[x, y] = stringTest[x * mapSize + y];
            }
        }
    }





    /// <summary>
    /// 打印地图调试用
    /// </summary>
    public void MapInfo() {
        // Same cell order as MapInfoToJson's queue, logged through MonoBehaviour.print.
        string mapInfo = string.Empty;
        for (int y = 0; y < mapSize; y++) {
            for (int x = 0; x < mapSize; x++) {
                mapInfo += MapForGen[y, x];
            }
        }
        print("MapInfo : " + mapInfo);
    }

    /// <summary>
    /// queue lists cells with the first index outer: for mapSize 4, character 6 is MapForGen[1, 2].
    /// words is written in reverse, last filled word first, so {A, B, C} becomes [C, B, A].
    /// </summary>
    public static JSONNode MapInfoToJson() {
        JSONNode itemCell = JSONNode.Parse("{}");
        string mapInfo = string.Empty;
        for (int y = 0; y < mapSize; y++) {
            for (int x = 0; x < mapSize; x++) {
                mapInfo += MapForGen[y, x];
            }
        }
        itemCell["queue"] = mapInfo;
        for (int i = words.Length - 1; i >= 0; i--) {
            itemCell["words"][words.Length - 1 - i] = words[i];
        }
        return itemCell;
    }

    /// <summary>
    /// 判断是否无开头
    /// </summary>
    /// <param name="map"></param>
    /// <param name="size"></param>
    /// <param name="words"></param>
    /// <returns></returns>
    public static bool ifMapStuck(char[,] map, int size, List<string> words) {
        // Returns false as soon as any word can be traced from any cell holding its first letter,
        // and true only when none can.
        List<CharVector2> charPosList = new List<CharVector2>();
        List<CharVector2> wordPosList = new List<CharVector2>();
        CharVector2 curChar = null;
        for (int i = 0; i < words.Count; i++) {
            // GetCharFromMap replaces charPosList with a new list for each word.
            GetCharFromMap(ref charPosList, words[i][0], map, size);
            while (charPosList.Count > 0) {
                wordPosList.Clear();
                curChar = charPosList[0];
                wordPosList.Add(curChar);
                if (FindSingleWord(map, size, words[i], wordPosList, 0, curChar)) {
                    return false;
                }
                wordPosList.Remove(curChar);
                charPosList.Remove(curChar);
            }
        }
        return true;
    }
    /// <summary>
    /// 判断是否可以找到目标单词 BeforeCharIndex方法通过调用自身实现 用于判断map是否允许成为target
    /// </summary>
    /// <param name="map"></param>
    /// <param name="size"></param>
    /// <param name="word">查询单词</param>
    /// <param name="wordPosList">库</param>
    /// <param name="BeforeCharIndex">查询节点</param>
    /// <param name="ParentPos">词汇节点的父节点坐标</param>
    /// <returns></returns>
    public static bool FindSingleWord(char[,] map, int size, string word, List<CharVector2> wordPosList, int BeforeCharIndex, CharVector2 ParentPos) {
        // Depth-first trace with the hexagon rule, skipping cells already on wordPosList. On true,
        // wordPosList holds the full path, since both success exits return before removing
        // anything.
        List<CharVector2> resultList = new List<CharVector2>();
        GetCharAround(ref resultList, ref wordPosList, ParentPos, word[BeforeCharIndex + 1], map, size);
        if (resultList.Count == 0) {
            return false;
        }
        while (resultList.Count > 0) {
            CharVector2 curChar = resultList[0];
            wordPosList.Add(curChar);
            if (BeforeCharIndex == word.Length - 2) {
                return true;
            }
            if (FindSingleWord(map, size, word, wordPosList, BeforeCharIndex + 1, curChar)) {
                return true;
            }
            wordPosList.Remove(curChar);
            resultList.Remove(curChar);
        }
        return false;
    }

    /// <summary>
    /// 获取简易版的关卡解决方案
    /// </summary>
    /// <param name="result">其中CharVector2的对应关系为 x - 移动步数 y - 字母
    /// 每个列表都是一个单词 列表里的所有字母移动步数及字母 都对应对应的地图字母 不会包含多于的地图字母的字母</param>
    /// <param name="words">需要配合的words，地图依据此words确定</param>
    /// <param name="map">需要求解的地图</param>
    /// <param name="size">地图边长</param>
    /// <returns>(true)通关了 可以用此数据求解移动步骤(false)无解</returns>
    public static bool GetSimpleLevelSolutionEntrance(ref List<List<CharVector2>> result, string[] words, char[,] map, int size) {
        // Solves words strictly in array order and backtracks only over which path each word
        // takes. words must not be empty, since the first step reads restWords[0]. On success
        // result holds one cell list per word, each in the coordinates of the grid left after the
        // earlier words were removed.
        result = new List<List<CharVector2>>();
        List<string> restWordList = new List<string>();
        for (int i = 0; i < words.Length; i++) {
            restWordList.Add(words[i]);
        }
        if (GetSimpleLevelSolution(ref result, ref restWordList, map, size)) {
            return true;
        }
        Debug.Log("Can't Find Solution.");
        return false;
    }
    /// <summary>
    /// 获取简易版的关卡解决方案的递归部分
    /// </summary>
    /// <param name="result">存放结果集</param>
    /// <param name="restWords">存放将使用的词汇列表</param>
    /// <param name="map">地图</param>
    /// <param name="size">地图边长</param>
    /// <returns></returns>
    public static bool GetSimpleLevelSolution(ref List<List<CharVector2>> result, ref List<string> restWords, char[,] map, int size) {
        // Takes every complete path of the first remaining word in turn, removes that word from a
        // copy of the map and recurses on the rest.
        List<List<CharVector2>> tempResult = new List<List<CharVector2>>();
        GetWordSolutionEntrance(ref tempResult, restWords[0], map, size);
        if (tempResult.Count == 0) {
            return false;
        }
        while (tempResult.Count > 0) {
            List<CharVector2> oneResult = tempResult[0];
            result.Add(oneResult);
            string removeWord = restWords[0];
            restWords.RemoveAt(0);
            if (restWords.Count == 0) {
                return true;
            }
            // A copy, so backtracking leaves this level's map untouched.
            char[,] nextStepMap = CopyMap(map, size);
            RemoveWord(oneResult, ref nextStepMap, size);
            if (GetSimpleLevelSolution(ref result, ref restWords, nextStepMap, size)) {
                return true;
            }
            // Put the word back at the front and drop the path before trying the next one.
            restWords.Insert(0, removeWord);
            result.Remove(oneResult);
            tempResult.Remove(oneResult);
        }
        return false;
    }


    /// <summary>
    /// 获取某个单词在地图里的所有节点 其中 只包含起点和终点的正确节点
    /// </summary>
    /// <param name="results">存放结果集 其中只包含唯一的正确结果</param>
    /// <param name="target">目标单词</param>
    /// <param name="map">带求解地图</param>
    /// <param name="size">地图边长</param>
    public static void GetWordSolutionEntrance(ref List<List<CharVector2>> results, string target, char[,] map, int size) {
        // results is replaced, so earlier content is discarded; an empty list means the word
        // cannot be traced anywhere.
        results = new List<List<CharVector2>>();
        List<CharVector2> findResult = new List<CharVector2>();
        if (!GetCharFromMap(ref findResult, target[0], map, size)) {
            return;
        }
        while (findResult.Count > 0) {
            List<List<CharVector2>> findOneCharResult = new List<List<CharVector2>>();
            List<CharVector2> retList = new List<CharVector2>();
            CharVector2 curChar = findResult[0];
            GetWordSolutionFromRoot(curChar, target, 0, map, size, ref retList, ref findOneCharResult);
            for (int i = 0; i < findOneCharResult.Count; i++) {
                results.Add(findOneCharResult[i]);
            }
            findResult.Remove(curChar);
        }
    }
    /// <summary>
    /// 获取某个单词在地图里的所有节点的递归算法
    /// </summary>
    /// <param name="root">根节点</param>
    /// <param name="target">目标单词</param>
    /// <param name="index">地图的下标 用于判定是否该结束递归</param>
    /// <param name="map">地图</param>
    /// <param name="size">地图边长</param>
    /// <param name="solutionResult">在该方法中提供的节点记录 会循环利用</param>
    /// <param name="solutionResults">解析后得到的最终记录</param>
    public static void GetWordSolutionFromRoot(CharVector2 root, string target, int index, char[,] map, int size, ref List<CharVector2> solutionResult, ref List<List<CharVector2>> solutionResults) {
        // Enumerates every path spelling target from root with the hexagon rule, never reusing a
        // cell; index is the letter at root, and target needs at least two letters. At index 0 it
        // starts a new path list, so the caller's retList is replaced.
        if (index == 0) {
            solutionResult = new List<CharVector2>();
            solutionResult.Add(root);
        }
        List<CharVector2> findCharResult = new List<CharVector2>();
        GetCharAround(ref findCharResult, ref solutionResult, root, target[index + 1], map, size);
        if (findCharResult.Count == 0) {
            return;
        }
        while (findCharResult.Count > 0) {
            CharVector2 oneResult = findCharResult[0];
            solutionResult.Add(oneResult);
            if (index == target.Length - 2) {
                // Stores a copy, because solutionResult keeps being edited as the search backs
                // out.
                solutionResults.Add(new List<CharVector2>(solutionResult));
            }
            else {
                GetWordSolutionFromRoot(oneResult, target, index + 1, map, size, ref solutionResult, ref solutionResults);
            }
            solutionResult.Remove(oneResult);
            findCharResult.Remove(oneResult);
        }
    }
    /// <summary>
    /// 从地图中删除某个单词
    /// </summary>
    /// <param name="removeList">删除列表</param>
    /// <param name="map">地图</param>
    /// <param name="size">地图边长</param>
    public static void RemoveWord(List<CharVector2> removeList, ref char[,] map, int size) {
        // Blanks the listed cells, then compacts each row toward x=0 by swapping each gap with the
        // next letter to its right. Example, size 4: row "A-B-" becomes "AB--"; at x=2 only gaps
        // remain, so the row scan ends.
        for (int i = 0; i < removeList.Count; i++) {
            map[removeList[i].x, removeList[i].y] = nullChar;
        }
        for (int y = 0; y < size; y++) {
            for (int x = 0; x < size - 1; x++) {
                if (map[x, y] == nullChar) {
                    for (int k = x + 1; k < size; k++) {
                        if (map[k, y] != nullChar) {
                            char tempChar = map[k, y];
                            map[k, y] = map[x, y];
                            map[x, y] = tempChar;
                            break;
                        }
                        else if (k == size - 1) {
                            // Only gaps remain to the right, so stop scanning this row.
                            x = size;
                            break;
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// 复制地图 用于专门使用从check列表复制回来 只是个小方法 不多余处理size
    /// </summary>
    /// <param name="template">被复制的模板</param>
    /// <param name="duplicate">复制到的对象</param>
    public static void ReplaceMap(char[,] template, ref char[,] duplicate) {
        // 不检测  
        for (int i = 0; i < mapSize; i++) {
            // Copies a mapSize by mapSize block using the static mapSize, whatever sizes the
            // arrays have; duplicate must already be allocated.
            for (int j = 0; j < mapSize; j++) {
                duplicate[i, j] = template[i, j];
            }
        }
    }
    /// <summary>
    /// Allocates a new size by size grid, so edits to the copy leave template unchanged.
    /// </summary>
    public static char[,] CopyMap(char[,] template, int size) {
        char[,] duplicate = new char[size, size];
        for (int i = 0; i < size; i++) {
            for (int j = 0; j < size; j++) {
                duplicate[i, j] = template[i, j];
            }
        }
        return duplicate;
    }
    /// <summary>
    /// 遍历获取某个点周围指定字符的位置
    /// </summary>
    /// <param name="result">存储结果的列表</param>
    /// <param name="ignoreList">避免获取的列表</param>
    /// <param name="center">中心点位置</param>
    /// <param name="target">寻找的目标字符</param>
    /// <param name="map">地图</param>
    /// <param name="size">地图边长</param>
    /// <returns>返回result列表中是否有元素 true - result中有数据 false - result中无数据</returns>
    public static bool GetCharAround(ref List<CharVector2> result, ref List<CharVector2> ignoreList, CharVector2 center, char target, char[,] map, int size) {
        // Finds hexagon neighbours of center that hold target and are not on ignoreList. Results
        // are appended, and the return value reflects the whole list, including anything already
        // in it.
        for (int x = -1; x <= 1; x++) {
            for (int y = -1; y <= 1; y++) {
                if (!AccordingHexagon(center.y, x, y)) {
                    continue;
                }

                if (center.x + x >= 0 && center.x + x < size && center.y + y >= 0 && center.y + y < size) {
                    if (x != 0 || y != 0) {
                        if (map[center.x + x, center.y + y] == target) {

                            // 寻找被寻找字符 是否被使用过
                            bool findCharNoBeUse = true;
                            for (int k = 0; k < ignoreList.Count; k++) {
                                if (ignoreList[k].x == center.x + x && ignoreList[k].y == center.y + y) {
                                    findCharNoBeUse = false;
                                    break;
                                }
                            }
                            if (findCharNoBeUse == true) {
                                result.Add(new CharVector2(center.x + x, center.y + y));
                            }
                        }
                    }
                }
            }
        }
        return result.Count > 0;
    }
    /// <summary>
    /// column is passed the row index. A row change is allowed only toward one side: from an odd
    /// row, x offset 0 or +1; from an even row, -1 or 0; same-row moves always pass. Example: from
    /// (2, 3) the allowed cells in rows 2 and 4 are x=2 and x=3, giving six neighbours.
    /// </summary>
    public static bool AccordingHexagon(int column, int x, int y) {
        // 不针对y的情况 不符合该方式 可以无视规则
        // 规则是：当为偶数行 y正方向为左侧 负方向为右侧
        if (y != 0) {
            // 当column为奇数的时候 y正方向为右侧 负方向为左侧
            if (column % 2 == 1) {
                // 当偏移方向不正确的时候 告诉它方向不正确
                if (x == -1) {
                    return false;
                }

            }
            // 当column为偶数的时候 y正方向为左侧 负方向为右侧
            else {
                if (x == 1) {
                    return false;
                }
            }
        }
        return true;
    }
    /// <summary>
    /// 遍历获取某个点周围指定字符的位置
    /// </summary>
    /// <param name="result">存储结果的列表</param>
    /// <param name="center">中心点位置</param>
    /// <param name="target">寻找的目标字符</param>
    /// <param name="map">地图</param>
    /// <param name="size">地图边长</param>
    /// <returns>返回result列表中是否有元素 true - result中有数据 false - result中无数据</returns>
    public static bool GetCharAround(ref List<CharVector2> result, CharVector2 center, char target, char[,] map, int size) {
        // Plain eight-neighbour variant with no hexagon rule and no exclusion list; appends to
        // result.
        for (int x = -1; x <= 1; x++) {
            for (int y = -1; y <= 1; y++) {
                if (center.x + x >= 0 && center.x + x < size && center.y + y >= 0 && center.y + y < size) {
                    if (x != 0 || y != 0) {
                        if (map[center.x + x, center.y + y] == target) {
                            result.Add(new CharVector2(center.x + x, center.y + y));
                        }
                    }
                }
            }
        }
        return result.Count > 0;
    }
    /// <summary>
    /// 遍历获取指定字符的位置
    /// </summary>
    /// <param name="result">存储结果的列表</param>
    /// <param name="target">寻找的目标字符</param>
    /// <param name="map">地图</param>
    /// <param name="size">地图边长</param>
    /// <returns>返回result列表中是否有元素 true - result中有数据 false - result中无数据</returns>
    public static bool GetCharFromMap(ref List<CharVector2> result, char target, char[,] map, int size) {
        // Replaces result with a new list, then collects every cell holding target.
        result = new List<CharVector2>();
        for (int x = 0; x < size; x++) {
            for (int y = 0; y < size; y++) {
                if (map[x, y] == target) {
                    result.Add(new CharVector2(x, y));
                }
            }
        }
        return result.Count > 0;
    }
    /// <summary>
    /// Counter that labels CheckStage console output; GenerateMap resets it to 0.
    /// </summary>
    private static int CheckStageID = 0;
}
