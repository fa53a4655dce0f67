/*
 * Forwards back-key presses and app resumes to GlobalInputManager's events.
 */
using UnityEngine;

public class IOSlave : MonoBehaviour {

	void Update()
	{
		if (STM.I.Is_PRESS_BACK (this))
		{
			if (GlobalInputManager.BackKeyEvent != null) {
				GlobalInputManager.BackKeyEvent.Invoke ();
			}

		}
	}

	void OnApplicationPause(bool isPaused)
	{
		// Fires resume only on a paused-to-unpaused change while AppPauseCheck is set.
		if (GlobalInputManager.AppPauseCheck && GlobalInputManager.IsAppPaused && !isPaused) {
			GlobalInputManager.AppResumeEvent.Invoke ();
		}
		GlobalInputManager.IsAppPaused = isPaused;
	}
}
