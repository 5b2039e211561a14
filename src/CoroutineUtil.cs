/*
 * Waits a given number of real seconds in a coroutine, yielding once per frame regardless of
 * Time.timeScale.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;


public static class CoroutineUtil
{
    public static IEnumerator WaitForRealSeconds(float time)
    {
        float start = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup < start + time)
        {
            yield return null;
        }
    }
}
