/*
 * Exercises TimerManager by registering two timers: "oneTime" (total -1, interval 1) logs each
 * tick and unregisters itself once the tick value reaches 20, and "twoTime" (total 5, interval 2)
 * logs its ticks and its end callback.
 */
using UnityEngine;


public class Test : MonoBehaviour {
	// Use this for initialization
	void Start () {
        TimerManager.Register("oneTime", -1, 1, delegate (int time) {
            Debug.Log("one time : " + time);
            if (time >= 20)
            {
                TimerManager.UnRegister("oneTime");
            }
        },
            delegate {
                Debug.Log("one time end callback !");
            });
        TimerManager.Register("twoTime", 5, 2, delegate (int time) {
            Debug.Log("two time : " + time);
        },
            delegate {
                Debug.Log("two time end callback !");
            });
    }
}
