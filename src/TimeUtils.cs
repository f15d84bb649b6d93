using System;
using System.Collections;

public static class TimeUtils
{
    /// <summary>
    /// Run as a coroutine: waits one frame, then calls the action.
    /// </summary>
    public static IEnumerator OneFrameLater(Action action)
    {
        yield return null;
        action();
    }
}
