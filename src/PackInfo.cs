/*
 * Describes one pack: its title, variant titles keyed by tag, score, grid size and inclusive range
 * of global level numbers, as filled by LevelMgr.Init.
 */
using System.Collections.Generic;
using UnityEngine;

public class PackInfo
{
	//以下是添加的字段;
	public string title;
	public string desc;
	public int score;
	public int levelBegin = 1;
	public int levelEnd = 1;
	public Vector2 size = Vector2.one;
	public Dictionary<string, string> specTitles = new Dictionary<string, string>();

	public int levelCount{
		get {
			// Both ends are inclusive: 21 to 40 gives 20.
			return levelEnd - levelBegin + 1;
		}
	}
}
