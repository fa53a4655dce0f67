/*
 * Holds app-wide back-key and resume events and pause flags. The static constructor runs once on
 * first use; it creates the events so listeners can be added at once, and makes a GameObject kept
 * across scene loads that carries an IOSlave.
 */
using UnityEngine;

public static class GlobalInputManager
{
    public static UnityEngine.Events.UnityEvent BackKeyEvent;
    public static UnityEngine.Events.UnityEvent AppResumeEvent;
    public static bool IsAppPaused = false;
    public static bool AppPauseCheck = true;

    static GlobalInputManager()
    {
        BackKeyEvent = new UnityEngine.Events.UnityEvent();
        AppResumeEvent = new UnityEngine.Events.UnityEvent();
        IsAppPaused = false;
        AppPauseCheck = true;

        GameObject go = new GameObject("GlobalInputManagerSlave");
        Object.DontDestroyOnLoad(go);
        go.AddComponent<IOSlave>();
    }
}
