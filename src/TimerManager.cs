/*
 * Keeps a static map from names to TimerItem components, each on its own new GameObject named
 * after its key. Register replaces an existing key by stopping it, destroying its object and
 * removing its entry, then adds and runs a new item. UnRegister and ClearAllTimer stop items and
 * destroy their GameObjects.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class TimerManager
{
    public TimerManager() { }
    static Dictionary<string, TimerItem> dictList = new Dictionary<string, TimerItem>();
    public static void Register(string timerKey, int totalNum, float delayTime, Action<int> callback, Action endCallback)
    {
        TimerItem timerItem = null;
        if (dictList.ContainsKey(timerKey))
        {
            UnRegister(timerKey);
            // UnRegister does not remove the entry, so it is removed here; otherwise
            // Dictionary.Add would throw on the duplicate key.
            dictList.Remove(timerKey);
        }

        GameObject go = new GameObject();
        go.name = timerKey;
        timerItem = go.AddComponent<TimerItem>();
        dictList.Add(timerKey, timerItem);
        if(timerItem != null)
            timerItem.Run(totalNum, delayTime, callback, endCallback);
    }

    public static void UnRegister(string timerKey)
    {
        if (!dictList.ContainsKey(timerKey))
        {
            return;
        }
        TimerItem timerItem = dictList[timerKey];
        // A destroyed Unity component compares equal to null, so entries whose object is already
        // gone are skipped.
        if (timerItem != null)
        {
            timerItem.Stop();
            UnityEngine.Object.Destroy(timerItem.gameObject);
        }
    }

    public static void ClearAllTimer()
    {
        if(dictList.Keys.Count == 0)
        {
            return;
        }
        // The loop only reads dictList, which is required while it enumerates Keys.
        foreach(string timerKey in dictList.Keys)
        {
            TimerItem timerItem = dictList[timerKey];
            if (timerItem != null)
            {
                timerItem.Stop();
                UnityEngine.Object.Destroy(timerItem.gameObject);
            }
        }
    }
}
