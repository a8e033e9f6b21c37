/*
 * Coroutine that waits one second, then logs a number taken from a per-instance counter.
 */
using System.Collections;
using UnityEngine;

public class TestOtherIEnumerator
{
    private int count;

    public IEnumerator LogCountAfterOneSecond()
    {
        var number = count++;
        yield return new WaitForSeconds(1);
        Debug.Log("this is Other's IEnumerator : " + number);
    }
}
