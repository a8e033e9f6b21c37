/*
 * Groups the packs that share one grid size; LevelMgr.Init adds packs by rebuilding the array.
 */
using UnityEngine;

public class PackSizeInfo
{
    public Vector2 value = Vector2.one;
    public PackInfo[] packs = new PackInfo[0];
}
