using UnityEngine;
using System;

/// <summary>
/// 计时器：每 delayTime 秒回调一次。totalNum 为 -1 时一直计数（1, 2, 3...），
/// 否则回调剩余次数（totalNum-1 到 0），结束后回调 endCallback。
/// </summary>
public class TimerItem : MonoBehaviour
{
	int totalNum;
	float delayTime;
	Action<int> callback;
	Action endCallback;

	/// <summary>
	/// 是否在计时
	/// </summary>
	bool isRunning = false;
	/// <summary>
	/// 距上次回调经过的时间
	/// </summary>
	float passTime;
	/// <summary>
	/// 已回调的次数
	/// </summary>
	int count;

	public void Run(int totalNum, float delayTime, Action<int> callback, Action endCallback)
	{
		this.totalNum = totalNum;
		this.delayTime = delayTime;
		this.callback = callback;
		this.endCallback = endCallback;
		passTime = 0;
		count = 0;
		isRunning = true;
	}

	/// <summary>
	/// 停止，不回调 endCallback
	/// </summary>
	public void Stop()
	{
		isRunning = false;
	}

	void Update()
	{
		if (!isRunning)
		{
			return;
		}
		passTime += Time.deltaTime;
		// 一帧时间较长时补齐每一次回调；回调里可能停掉自己，所以每次回调后都要检查
		while (isRunning && passTime >= delayTime)
		{
			passTime -= delayTime;
			count++;
			if (callback != null)
			{
				callback(totalNum < 0 ? count : totalNum - count);
			}
			if (isRunning && totalNum >= 0 && count >= totalNum)
			{
				isRunning = false;
				if (endCallback != null)
				{
					endCallback();
				}
			}
		}
	}
}
