/*
 * Static helpers for collecting components: by index from an array of GameObjects, from every
 * descendant of a transform, or from the nearest transform up the parent chain.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 常用的数组转换处理
/// </summary>
public class P_ArrayHelper : MonoBehaviour
{

    #region array convert
    public static T[] GetTypeArray<T>(GameObject[] temps)
    {
        T[] arrays = new T[temps.Length];
        for (var i = 0; i < temps.Length; i++)
        {
            arrays[i] = temps[i].GetComponent<T>();
        }
        return arrays;
    }

    public static void FindInChild<T>(Transform root, List<T> list)
    {
        for(int i=0;i< root.childCount;i++)
        {
            T t = root.GetChild(i).GetComponent<T>();
            if(t != null)
            {
                list.Add(t);
            }
            // The walk is depth-first and pre-order. It skips root itself and appends to the
            // caller's list without clearing it.
            FindInChild<T>(root.GetChild(i).transform, list);
        }
    }

    /// <summary>
    /// root 根中的t local之间有父子关系存在
    /// </summary>
    public static T FindInParent<T>(Transform root) where T : Component
    {
        T t = null;
        // The search starts at root itself, so a T on root wins. The method returns null when no
        // transform up the chain has one.
        for(; root != null; root = root.parent)
        {
            t = root.GetComponent<T>();
            if (t != null)
                break;
        }
        return t;
    }

    #endregion
}
