/*
 * Holds one puzzle level read from JSON: the letter queue, the grid side derived from its length,
 * the words with and without punctuation, where each kept letter sat in its original word, and an
 * optional trace path. The constructors call FromJson, which returns false on bad input and keeps
 * any fields already set. isExist shows whether a grid side was found. ToJson writes back only the
 * queue and the cleaned words.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

[System.Serializable]
public class LevelInfo
{
	/// <summary>
	/// ' '代表一个空字符
	/// </summary>
	public static char SPACE_CHAR = ' ';

	/// <summary>
	/// '-'代表一个空格
	/// </summary>
	public static char NULL_CHAR = '-';
	/// <summary>
	/// 不算在词内容里面的标点符号
	/// </summary>
	public static string PUNCTUATION_SET = ".,!?;:/-\'\"";
	/// <summary>
	/// 关卡编号
	/// </summary>
	public int level;
	/// <summary>
	/// 原始题词列表（可能带有标点符号）
	/// </summary>
	public string[] wordsOrig;
	/// <summary>
	/// 实际的题词列表（不带标点符号，但是词结尾用空格分开）
	/// </summary>
	public string[] words;
	/// <summary>
	/// 有效非空字符在词列表里原始位置
	/// </summary>
	public int[][] charIndicesInOrig; 
	/// <summary>
	/// 队列数据
	/// </summary>
	public string queue = string.Empty;
	/// <summary>
	/// 地图边长
	/// </summary>
	public int mapSize;
	/// <summary>
	/// 一笔画字母路径
	/// </summary>
	public string trace;
    
	/// <summary>
	/// 存在（数据是否读取有效）
	/// </summary>
	public bool isExist { get { return mapSize != 0; } }

	/// <summary>
	/// 单词长度的最大值
	/// </summary>
	private const int WORD_MAXI_LEN = 10;

	/// <summary>
	/// Every field stays at its default, so isExist is false until FromJson succeeds.
	/// </summary>
	public LevelInfo ()
	{

	}

	/// <summary>
	/// 初始化
	/// </summary>
	/// <param name="leveljsn">JSON节点</param>
	public LevelInfo (JSONNode leveljsn, int level = 0)
	{
		// The bool from FromJson is dropped here; callers check isExist or words instead. level is
		// set after parsing, so parsing cannot overwrite it.
		FromJson (leveljsn);
		this.level = level;
	}

	/// <summary>
	/// 初始化
	/// </summary>
	/// <param name="leveljsn">JSON字符串</param>
	public LevelInfo (string leveljsn, int level = 0)
	{
		FromJson (leveljsn);
		this.level = level;
	}

	/// <summary>
	/// 从JSON字符串加载关卡
	/// </summary>
	/// <param name="leveljsn">JSON字符串</param>
	/// <returns>操作的布尔值结果</returns>
	public bool FromJson (string leveljsn)
	{
		return FromJson (JSONNode.Parse (leveljsn));
	}

	/// <summary>
	/// 从JSON节点加载关卡
	/// </summary>
	/// <param name="leveljsn">JSON节点</param>
	/// <returns>操作的布尔值结果</returns>
	public bool FromJson (JSONNode leveljsn)
	{
		if (leveljsn ["queue"] == null) {
			return false;
		}

		// Strips the surrounding double quotes from the node's text form, leaving just the
		// letters.
		queue = leveljsn ["queue"].ToString ().Trim (new char[] { '"' });

		// Picks the smallest side from 2 to 8 whose square holds the queue: 9 letters give 3 and
		// 10 give 4. A queue longer than 64 leaves mapSize unchanged, which is 0 for a new
		// instance.
		for (int size = 2; size < 9; size++) {
			if (queue.Length <= size * size) {
				mapSize = size;
				break;
			}   
		}

		// 词判断，先判断是否存在words_seq键，然后判断words
		if (leveljsn ["words_seq"] != null) {
			// 以空格分割
			wordsOrig = leveljsn ["words_seq"].Value.Split (new char[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
			// RemoveEmptyEntries means runs of spaces never produce empty words.
			int wordCount = wordsOrig.Length;
			if (wordCount < 1) {
				return false;
			}

			words = new string[wordCount];
			charIndicesInOrig = new int[wordCount] [];
			for (int i = 0; i < wordCount; i++) {
				words [i] = string.Empty;
				string singleWord = wordsOrig [i];
				List<int> tempCharIndex = new List<int> ();
				for (int j = 0; j < singleWord.Length; j++) {
					string letter = singleWord [j].ToString ();
					// Each character is tested against the punctuation set as a one-letter string;
					// for example "don't," becomes "dont" with original indices 0, 1, 2, 4.
					if (!PUNCTUATION_SET.Contains (letter)) {
						words [i] += letter;
						tempCharIndex.Add (j);
					}
				}

				// 字符串判断
				if (words [i].Length > WORD_MAXI_LEN) {
					return false;
				}

				// 原始下标
				charIndicesInOrig [i] = tempCharIndex.ToArray ();
			}
		} else if (leveljsn ["words"] != null) {
			// Entries from the plain words array are kept verbatim, so each index map is just 0 to
			// length-1.
			int wordCount = leveljsn ["words"].Count;
			if (wordCount < 1) {
				return false;
			}
			words = new string[wordCount];
			wordsOrig = new string[wordCount];
			charIndicesInOrig = new int[wordCount] [];
			for (int i = 0; i < wordCount; i++) {
				wordsOrig [i] = leveljsn ["words"] [i];
				words [i] = wordsOrig [i];
				charIndicesInOrig [i] = new int[wordsOrig [i].Length];
				for (int j = 0; j < wordsOrig[i].Length; j ++) {
					charIndicesInOrig [i] [j] = j;
				}
				if (words [i].Length > WORD_MAXI_LEN) {
					return false;
				}
			}


		}

		// 处理新的一笔画路径
		if (leveljsn ["trace"] != null) { 
			string _trace = leveljsn ["trace"].Value;
			// Brackets and any trailing '#' characters are removed: "[AB##]" becomes "AB".
			if (_trace.StartsWith ("[")) {
				_trace = _trace.Substring (1);
			}
			if (_trace.EndsWith ("]")) {
				_trace = _trace.Substring (0, _trace.Length - 1);
			}
			for (; _trace.EndsWith ("#"); _trace = _trace.Substring(0, _trace.Length - 1)) {
			}
			this.trace = _trace;
		}

		// 操作完成
		return true;
	}

	/// <summary>
	/// 把关卡转化为JSON节点
	/// </summary>
	/// <returns>转化得到的JSON节点</returns>
	public JSONNode ToJson ()
	{
		// Parsing "{}" gives an empty object to fill.
		JSONNode jsn = JSONNode.Parse ("{}");

		// 队列
		jsn ["queue"] = queue;

		// 词
		for (int i = 0; words != null && i < words.Length; i ++) {
			// Only cleaned words are written, so wordsOrig, the index maps and trace are not kept
			// on a round trip.
			jsn ["words"] [i] = words [i];
		}

		return jsn;
	}


	public override string ToString ()
	{
		return ToJson ().ToString ();
	}
}
