/*
 * Feeds GameLogic locally built messages in place of server replies. SendReady sends a game start
 * with a base score of 1000 and 3 ropes, and after 3 s it sends a cow run. SendRopeCow computes
 * the hit through CowControl, reports it with suc false, and schedules the next run 8.1 s after a
 * hit or 3 s after a miss. currentId is private and stays 1, so every scheduled run takes the type
 * 1 branch.
 */
using UnityEngine;
using System.Collections;

public class SimulativeServer : MonoBehaviour
{
	private static SimulativeServer _instance;

	int currentId = 1;

	public static SimulativeServer GetInstance() {
		return _instance;
	}


	void Awake()
    {
        _instance = gameObject.GetComponent<SimulativeServer>();
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SendReady()
    {
		CMD.CMD_S_GameStart info;
        info.lBaseScores = 1000;
        info.lGameTaxBase = 1000;
		info.ropeNum = 3;
        GameLogic.GetInstance().GameStart(info);
        StartCoroutine(DelaySendCowRun(3f, currentId));

    }



    IEnumerator DelaySendCowRun(float time, int type)
    {
        yield return new WaitForSeconds(time);
		// stopDraw2 is cleared before the new run is sent.
		CowControl.GetInstance().stopDraw2 = false;

		CMD.CMD_S_COW cow = new CMD.CMD_S_COW();
		cow.legLifts = new bool[6];
		cow.cowType = new int[CMD.MAX_COWRUN_COUNT];
		for (int i = 0; i < cow.legLifts.Length; i++)
		{
			cow.legLifts[i] = false;
		}
		for (int i = 0; i < cow.cowType.Length; i++)
		{
			cow.cowType[i] = 0;
		}

		if (type == 1)
		{
			cow.cowId = 1;
			cow.cowRunInterval = 2f;
			cow.cowReRunInterval = 2f;
			cow.ropeMove = 1;
			cow.ropeMoveTime = 1.4f;
			cow.ropeMoveDis = 0.4f;
			cow.cowRunTime = 8f;
			cow.groundMoveSpeed = 1;
			cow.ropeTimeOut = 20;
			cow.offset = 0f;
			cow.sucRate = 0f;
			// An array size with an initializer must be a constant equal to the item count, so
			// this requires MAX_COWRUN_COUNT to be 4.
			int[] cowtype = new int[CMD.MAX_COWRUN_COUNT] { 1, 2, 3, 4 };
			cow.cowType = cowtype;

			GameLogic.GetInstance().RunCow(cow);
		}
		else
		{
			cow.cowId = 6;
			cow.cowRunInterval = 0f;
			cow.cowReRunInterval = 0f;
			cow.ropeMove = 1;
			cow.ropeMoveTime = 1f;
			cow.ropeMoveDis = 0.4f;
			cow.cowRunTime = 1.6f;
			cow.groundMoveSpeed = 0;
			cow.ropeTimeOut = 15;
			cow.offset = 0f;
			cow.sucRate = 0f;
			// The cow-6 run does not set the four cow types, so they stay at 0.
			cow.legLifts = new bool[6] { true, true, false, false , true, true};

			GameLogic.GetInstance().RunCow(cow);
		}
    }

    public void SendRopeCow(CMD.CMD_C_RopeCow ropecowInfo)
	{
		CMD.CMD_S_RopeCowResult result;

		if (RopeControl.GetInstance().currentCowId == 6)
		{
			result.cowid = CowControl.GetInstance().CalCow6();
		}
		else
		{
			result.cowid = CowControl.GetInstance().CalCow();
		}

		// With suc false, RopeControl.RopeResult treats a hit on a normal cow as a broken rope and
		// turns any cow-6 result into a miss.
		result.suc = false;
		GameLogic.GetInstance().RopeCowResult(result);
        if (result.cowid != -1)
        {
            StartCoroutine(DelaySendCowRun(8.1f, currentId));
        }
        else
        {
            StartCoroutine(DelaySendCowRun(3f, currentId));
        }
    }

    public void SendGoOn(CMD.CMD_C_GoOn goonInfo)
    {
    }

    public void SendPayToGoOn(CMD.CMD_C_PayToGoOn goonInfo)
    {
    }

    public void DestroyClientKernel()
    {
    }
}
