/*
 * Keeps a fixed array of prefab instances parked under a Location transform. P_ObjectPool holds
 * the prefab, the array and Location, and the static P_PoolHelper fills, parks and destroys the
 * instances. InitPool must run before Count, BackToPool or indexing, since Count reads
 * Pool.Length. Clear sets the array back to null.
 */
using UnityEngine;

public abstract class P_ObjectPool : MonoBehaviour
{
    public int Count
    {
        get
        {
            return Pool.Length;
        }

    }

    public GameObject Prefab;

    [HideInInspector]
    public GameObject[] Pool;

    public Transform Location;
    
}

public static class P_PoolHelper
{
    public static void InitPool(P_ObjectPool aPool, int count)
    {
        aPool.Pool = new GameObject[count];

        // Location is deactivated first, so every instance parented under it is inactive in the
        // hierarchy until it is moved elsewhere. BackToPool hides objects by reparenting them
        // here.
        aPool.Location.gameObject.SetActive(false);

        for (int i = 0; i < count; i++)
        {
            GameObject temp = Object.Instantiate(aPool.Prefab);
            aPool.Pool[i] = temp;
            temp.transform.SetParent(aPool.Location);
        }
    }

    public static void InitPool(P_ObjectPool aPool, GameObject prefab, int count)
    {
        aPool.Prefab = prefab;

        aPool.Pool = new GameObject[count];

        aPool.Location.gameObject.SetActive(false);

        for (int i = 0; i < count; i++)
        {
            GameObject temp = Object.Instantiate(aPool.Prefab);
            aPool.Pool[i] = temp;
            temp.transform.SetParent(aPool.Location);
        }
    }

    public static void BackToPool(P_ObjectPool aPool)
    {
        for (int i = 0; i < aPool.Count; i++)
        {
            aPool.Pool[i].transform.SetParent(aPool.Location);
        }
    }

    public static void BackToPool(P_ObjectPool aPool, int index)
    {
        if (index >= 0 && index < aPool.Count)
        {
            aPool.Pool[index].transform.SetParent(aPool.Location);
        }
        else
        {
            Debug.Log("the index is out of objpool length!");
        }
    }

    public static void Clear(P_ObjectPool aPool)
    {
        if (aPool.Pool != null)
        {
            for (int i = 0; i < aPool.Count; i++)
            {
                // DestroyImmediate removes each instance at once, not at the end of the frame.
                GameObject.DestroyImmediate(aPool.Pool[i]);
            }
            aPool.Pool = null;
        }
    }
}
