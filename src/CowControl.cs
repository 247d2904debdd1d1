/*
 * Places and animates the cows for each throw, working from the time since RunCow. In herd mode
 * four cows cross from the start point to its mirror on the far side, each leaving cowRunInterval
 * after the one before. In cow 6 mode cow 6 stands at its spot and changes step every cowRunTime.
 * SetCowInfo has to come first, because it supplies the timings, offset and leg-lift pattern that
 * both modes read. RunCow chooses the mode from RopeControl's currentCowId. CalCow and CalCow6
 * turn the current positions and step into the id that is sent when the rope is thrown.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 牛的控制：四头跑牛从右往左跑过，或者6号牛原地抬腿转身。
/// 位置在 Update 里按 RunCow 之后经过的时间算出来。
/// </summary>
public class CowControl : MonoBehaviour
{
	/// <summary>
	/// 本类的实例
	/// </summary>
	private static CowControl _instance;

	/// <summary>
	/// 影子图片
	/// </summary>
	public static Dictionary<string, Sprite> cowShadowDty = new Dictionary<string, Sprite>();

	/// <summary>
	/// 6号牛
	/// </summary>
	public GameObject cow6;
	/// <summary>
	/// 四头跑的牛
	/// </summary>
	public GameObject[] runCows = new GameObject[CMD.MAX_COWRUN_COUNT];
	/// <summary>
	/// 跑的牛，按编号0-3
	/// </summary>
	public Dictionary<int, GameObject> runCowsDty = new Dictionary<int, GameObject>();
	/// <summary>
	/// 跑的牛的类型
	/// </summary>
	public int[] cowType = new int[CMD.MAX_COWRUN_COUNT];
	/// <summary>
	/// 牛出现的位置（跑道起点，屏幕右边外）
	/// </summary>
	public Transform cowShowPos;
	/// <summary>
	/// 6号牛站的位置
	/// </summary>
	public Transform cow6pos1;
	/// <summary>
	/// 飞起时地上的影子
	/// </summary>
	public GameObject flyShadow;

	/// <summary>
	/// 6号牛的朝向，每换一步翻转一次
	/// </summary>
	[HideInInspector]
	public bool cow6RunDir = false;
	[HideInInspector]
	public bool stopDraw = false;
	[HideInInspector]
	public bool stopDraw2 = false;

	public enum Cow6AniType
	{
		Struggle1,
		Struggle2
	}

	/// <summary>
	/// 绳圈的半宽
	/// </summary>
	readonly float ropeHalfWidth = 0.5f;

	/// <summary>
	/// SetCowInfo copies these timings, the offset and the leg-lift pattern in from the server
	/// message. UpdateCow6 indexes legLifts with steps 0 to 5.
	/// </summary>
	float cowRunTime;
	float cowRunInterval;
	float cowReRunInterval;
	float offset;
	bool[] legLifts = new bool[6];

	/// <summary>
	/// RunCow 之后经过的时间
	/// </summary>
	float runTime = 0;
	/// <summary>
	/// 牛群是否在跑
	/// </summary>
	bool herdRun = false;
	/// <summary>
	/// 6号牛是否在走步
	/// </summary>
	bool cow6Run = false;
	/// <summary>
	/// 6号牛当前的步
	/// </summary>
	int cow6Step = 0;
	/// <summary>
	/// 每头牛是否正在跑道上
	/// </summary>
	bool[] cowOnRun = new bool[CMD.MAX_COWRUN_COUNT];

	public static CowControl GetInstance()
	{
		return _instance;
	}

	void Awake()
	{
		// Makes this component the shared instance. GetInstance returns null until some Awake has
		// run.
		_instance = gameObject.GetComponent<CowControl>();

		for (int i = 0; i < runCows.Length; i++)
		{
			// Keys each herd cow by its array index, which is the same index CalCow returns.
			runCowsDty[i] = runCows[i];
		}
	}

	void Update()
	{
		// With neither mode on, runTime does not advance, so stopped cows keep the positions they
		// had.
		if (!herdRun && !cow6Run)
		{
			return;
		}
		runTime += Time.deltaTime;
		if (herdRun)
		{
			UpdateHerd();
		}
		if (cow6Run)
		{
			UpdateCow6();
		}
	}

	/// <summary>
	/// 设置这一轮牛的参数
	/// </summary>
	public void SetCowInfo(CMD.CMD_S_COW info)
	{
		cowType = info.cowType;
		cowRunTime = info.cowRunTime;
		cowRunInterval = info.cowRunInterval;
		cowReRunInterval = info.cowReRunInterval;
		offset = info.offset;
		legLifts = info.legLifts;
	}

	/// <summary>
	/// 开始跑
	/// </summary>
	public void RunCow()
	{
		stopDraw = false;
		// Both modes measure time from zero, so each throw starts its herd cycle or its cow 6
		// steps from the beginning.
		runTime = 0;

		// The mode comes from the cow id that RopeControl already holds, so that id must be set
		// before this call.
		if (RopeControl.GetInstance().currentCowId == 6)
		{
			// Hiding the herd and clearing cowOnRun stops CalCow from picking a herd cow while cow
			// 6 is up.
			for (int i = 0; i < runCows.Length; i++)
			{
				runCows[i].SetActive(false);
				cowOnRun[i] = false;
			}
			cow6.SetActive(true);
			cow6.transform.position = cow6pos1.position;
			SetShadow(cow6, "shadow_run", true);

			// 6号牛原地跑，第0步开始
			herdRun = false;
			cow6Run = true;
			cow6RunDir = false;
			cow6Step = 0;
			// Step 0 is triggered here because UpdateCow6 only sets a trigger when the step
			// changes.
			cow6.GetComponent<Animator>().SetTrigger(legLifts[0] ? "lift" : "run");
		}
		else
		{
			cow6.SetActive(false);
			for (int i = 0; i < runCows.Length; i++)
			{
				runCows[i].SetActive(true);
				runCows[i].GetComponent<Animator>().SetTrigger("run");
				SetShadow(runCows[i], "shadow_run", true);
			}
			cow6Run = false;
			herdRun = true;
			// Placing the herd straight away puts cow 0 on the start point, with the others
			// waiting there, before the first frame.
			UpdateHerd();
		}
	}

	/// <summary>
	/// 跑道起点
	/// </summary>
	Vector3 StartPos()
	{
		Vector3 pos = cowShowPos.position;
		// Only the start point is shifted by offset. The end point in UpdateHerd stays at the
		// mirror of cowShowPos without it.
		pos.x += offset;
		return pos;
	}

	/// <summary>
	/// 按经过的时间放牛：第i头牛在 i*cowRunInterval 后出发，cowRunTime 跑完，
	/// 最后一头跑完后等 cowReRunInterval 再来一轮；不在跑的牛在起点等
	/// </summary>
	void UpdateHerd()
	{
		Vector3 startPos = StartPos();
		float endX = -cowShowPos.position.x;
		// One cycle lasts until cow 3 finishes, plus the rest gap. For example, interval 1, run 4
		// and rest 2 give 3 + 4 + 2 = 9 seconds, so runTime 10 maps to t = 1.
		float cycle = 3 * cowRunInterval + cowRunTime + cowReRunInterval;
		float t = runTime;
		if (cycle > 0)
		{
			t = runTime % cycle;
		}

		for (int i = 0; i < runCows.Length; i++)
		{
			// With those numbers at t = 1, cow 0 has local 1 and is a quarter of the way across.
			// Cow 1 has local 0 and sits on the start point. Cow 2 has local -1 and waits.
			float local = t - i * cowRunInterval;
			Vector3 pos = startPos;
			// If cowRunTime is zero, every cow stays on the start point and counts as off the run.
			if (cowRunTime > 0 && local >= 0 && local <= cowRunTime)
			{
				pos.x = startPos.x + (endX - startPos.x) * local / cowRunTime;
				cowOnRun[i] = true;
			}
			else
			{
				cowOnRun[i] = false;
			}
			runCows[i].transform.position = pos;
		}
	}

	/// <summary>
	/// 6号牛每 cowRunTime 换一步，抬腿或跑，并转身
	/// </summary>
	void UpdateCow6()
	{
		if (cowRunTime <= 0)
		{
			return;
		}
		// Steps repeat every six cowRunTime periods. For example, cowRunTime 0.5 and runTime 1.3
		// give step 2. Each change of step flips the facing and sets lift or run from legLifts.
		int step = (int)(runTime / cowRunTime) % 6;
		if (step != cow6Step)
		{
			cow6Step = step;
			cow6RunDir = !cow6RunDir;
			cow6.GetComponent<Animator>().SetTrigger(legLifts[step] ? "lift" : "run");
		}
	}

	/// <summary>
	/// 全部停下，位置不变
	/// </summary>
	public void StopAll()
	{
		herdRun = false;
		cow6Run = false;
	}

	/// <summary>
	/// 6号牛停止走步
	/// </summary>
	public void StopCow6Run()
	{
		cow6Run = false;
	}

	/// <summary>
	/// 牛回到起点
	/// </summary>
	public void ResetCowPos()
	{
		// Both modes are stopped too, so Update won't move the cows off the start point again
		// until RunCow is called.
		herdRun = false;
		cow6Run = false;
		runTime = 0;
		cow6Step = 0;

		Vector3 startPos = StartPos();
		for (int i = 0; i < runCows.Length; i++)
		{
			runCows[i].transform.position = startPos;
			cowOnRun[i] = false;
		}
		cow6.transform.position = cow6pos1.position;
	}

	/// <summary>
	/// 算出绳圈下的牛（0-3），没有返回-1
	/// </summary>
	public int CalCow()
	{
		float ropeX = RopeControl.GetInstance().ropeReady.transform.position.x;
		int id = -1;
		// Starting the best distance at ropeHalfWidth means only heads within 0.5 of the rope
		// count. Because the test is <=, a tie goes to the higher index.
		float minDis = ropeHalfWidth;
		for (int i = 0; i < runCows.Length; i++)
		{
			// Cows that are waiting at the start or hidden are skipped, even if their head is near
			// the rope.
			if (!cowOnRun[i] || !runCows[i].activeSelf)
			{
				continue;
			}
			float dis = Mathf.Abs(runCows[i].transform.FindChild("runHeadPos").position.x - ropeX);
			if (dis <= minDis)
			{
				minDis = dis;
				id = i;
			}
		}
		return id;
	}

	/// <summary>
	/// 6号牛在绳圈下且腿没抬起返回0，否则-1
	/// </summary>
	public int CalCow6()
	{
		float ropeX = RopeControl.GetInstance().ropeReady.transform.position.x;
		float dis = Mathf.Abs(cow6.transform.FindChild("runHeadPos").position.x - ropeX);
		// Cow 6 counts as caught only when its head is within the half width and the current step
		// is not a lift step. It then returns 0, not a herd index.
		if (dis <= ropeHalfWidth && !legLifts[cow6Step])
		{
			return 0;
		}
		return -1;
	}

	/// <summary>
	/// 6号牛踢开绳子
	/// </summary>
	public void Cow6KickRope(float ropeX)
	{
		cow6.GetComponent<Animator>().SetTrigger("kick");
		AudioControl.GetInstance().PlayKickRope(0.1f);
	}

	/// <summary>
	/// 6号牛挣扎
	/// </summary>
	public void PlayCow6Ani(GameObject cow, Cow6AniType type)
	{
		Animator ani = cow.GetComponent<Animator>();
		if (type == Cow6AniType.Struggle1)
		{
			ani.SetTrigger("struggle1");
		}
		else
		{
			ani.SetTrigger("struggle2");
		}
	}

	/// <summary>
	/// 其他在跑的牛：套中了就害怕，没套中就笑
	/// </summary>
	public void CowScareOrSmile(int cowinId, float ropeX)
	{
		for (int i = 0; i < runCows.Length; i++)
		{
			// The caught cow and any cows waiting at the start get no trigger. A cowinId of -1
			// means nothing was caught, so the others smile.
			if (i == cowinId || !cowOnRun[i])
			{
				continue;
			}
			runCows[i].GetComponent<Animator>().SetTrigger(cowinId != -1 ? "scare" : "smile");
		}
	}

	/// <summary>
	/// 设置牛的影子
	/// </summary>
	void SetShadow(GameObject cow, string name, bool active)
	{
		GameObject shadow = cow.transform.FindChild("shadow").gameObject;
		shadow.SetActive(active);
		// If the name is missing from cowShadowDty, the shadow is still shown, with whatever
		// sprite it had before.
		if (cowShadowDty.ContainsKey(name))
		{
			shadow.GetComponent<SpriteRenderer>().sprite = cowShadowDty[name];
		}
	}

	/// <summary>
	/// 挣扎的影子
	/// </summary>
	public void ShowStruggleShadow(GameObject cow)
	{
		SetShadow(cow, "shadow_struggle", true);
	}

	/// <summary>
	/// 飞起时隐藏牛的影子，地上显示飞影子，time 秒后隐藏
	/// </summary>
	public void ShowFlyShadow(GameObject cow, int cowType, Vector2 from, float groundY, float time)
	{
		cow.transform.FindChild("shadow").gameObject.SetActive(false);

		flyShadow.SetActive(true);
		flyShadow.transform.position = new Vector3(from.x, groundY, flyShadow.transform.position.z);
		// The key is the prefix joined to the cow type, so type 3 looks up shadow_3.
		if (cowShadowDty.ContainsKey("shadow_" + cowType))
		{
			flyShadow.GetComponent<SpriteRenderer>().sprite = cowShadowDty["shadow_" + cowType];
		}
		// HideFlyShadow can also be called directly. The coroutine still runs and hides the shadow
		// again after time seconds.
		StartCoroutine(DelayHideFlyShadow(time));
	}

	IEnumerator DelayHideFlyShadow(float time)
	{
		yield return new WaitForSeconds(time);
		HideFlyShadow();
	}

	/// <summary>
	/// 落地后的影子
	/// </summary>
	public void ShowHoldShadow(GameObject cow)
	{
		SetShadow(cow, "shadow_hold", true);
	}

	public void HideFlyShadow()
	{
		flyShadow.SetActive(false);
	}
}
