using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Runs an action after a delay, as a coroutine of the owner: it is dropped if the owner is
/// disabled or destroyed first.
/// </summary>
public static class TaskUtil
{
    public static Coroutine Delay(MonoBehaviour owner, Action action, float seconds)
    {
        return owner.StartCoroutine(DelayRoutine(action, seconds));
    }

    private static IEnumerator DelayRoutine(Action action, float seconds)
    {
        yield return new WaitForSeconds(seconds);
        action?.Invoke();
    }
}
