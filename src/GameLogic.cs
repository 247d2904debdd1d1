/*
 * Connects server messages to the scene. Each incoming message calls one method here, and that
 * method drives UIControl, RopeControl, CowControl, BgControl and AudioControl. Each player choice
 * is sent back through SimulativeServer when test is set, and through OpenInterface otherwise. The
 * canRope flag gates throwing: RunCow opens it for one throw, and a throw, the server's timeout or
 * the game end closes it.
 */
using UnityEngine;
using System;

/// <summary>
/// 游戏逻辑：收服务端消息，驱动界面、绳子和牛，把玩家的操作发给服务端。
/// test 为 true 时由 SimulativeServer 充当服务端。
/// </summary>
public class GameLogic : MonoBehaviour
{
	/// <summary>
	/// 本类的实例
	/// </summary>
	private static GameLogic _instance;

	/// <summary>
	/// 测试模式：用 SimulativeServer 代替服务端
	/// </summary>
	public bool test = false;
	/// <summary>
	/// 游戏是否开始
	/// </summary>
	[HideInInspector]
	public bool gameStart = false;
	/// <summary>
	/// 是否收到场景消息
	/// </summary>
	[HideInInspector]
	public bool getScene = false;

	/// <summary>
	/// 当前玩家
	/// </summary>
	public static CMD.TagUserData currentUser;
	public static string username;
	public static UInt16 levelID;
	/// <summary>
	/// 本局得分
	/// </summary>
	public static long score;

	/// <summary>
	/// 当前是否可以套牛
	/// </summary>
	bool canRope = false;

	public static GameLogic GetInstance()
	{
		return _instance;
	}

	void Awake()
	{
		_instance = gameObject.GetComponent<GameLogic>();
	}

	public void SetGetScene()
	{
		getScene = true;
	}

	/// <summary>
	/// 准备
	/// </summary>
	public void GameReady()
	{
		// The start panel countdown is stopped before the ready message goes out.
		UIControl.GetInstance().StopStartPanelClock();
		if (test)
		{
			SimulativeServer.GetInstance().SendReady();
		}
		else
		{
			OpenInterface.SendReady();
		}
	}

	/// <summary>
	/// 游戏开始
	/// </summary>
	public void GameStart(CMD.CMD_S_GameStart info)
	{
		UIControl.GetInstance().StopStartPanelClock();
		UIControl.GetInstance().ClosePanel();
		UIControl.GetInstance().ResetCowList();
		UIControl.GetInstance().UpdateRopeNum(info.ropeNum);
		UIControl.GetInstance().ShowStartTipPanel();
		BgControl.GetInstance().SetDefultGround(0);
		AudioControl.GetInstance().PlayGameBGM(-1);
		gameStart = true;
	}

	/// <summary>
	/// 溜牛
	/// </summary>
	public void RunCow(CMD.CMD_S_COW cow)
	{
		// Opens exactly one throw for this cow run. RopeCow clears it on the first attempt.
		canRope = true;

		// The cow id must be set before StartRun, because both CowControl.RunCow and RopeCow
		// branch on currentCowId.
		RopeControl.GetInstance().SetCurrentCowId(cow.cowId);
		RopeControl.GetInstance().SetIfRopeMove(cow.ropeMove);
		RopeControl.GetInstance().SetRopeReadyParameters(cow.ropeMoveTime, cow.ropeMoveDis);
		RopeControl.GetInstance().SetGroundMoveSpeed(cow.groundMoveSpeed);
		RopeControl.GetInstance().SetIfShowTip(cow.cowId == 1);
		// 套绳倒计时
		UIControl.GetInstance().SetCowRunTime(cow.ropeTimeOut);
		CowControl.GetInstance().SetCowInfo(cow);
		AudioControl.GetInstance().PlayGameBGM(-2);

		RopeControl.GetInstance().StartRun();
	}

	/// <summary>
	/// 套牛。false：服务端通知套绳时间到；true：玩家甩出绳子
	/// </summary>
	public void RopeCow(bool flag)
	{
		if (!flag)
		{
			// A timeout closes throwing even if the player never threw, and nothing is sent to the
			// server.
			canRope = false;
			RopeControl.GetInstance().SetCannotRope();
			UIControl.GetInstance().StopRopeCowClock();
			return;
		}

		// A second throw, or a throw before any cow run, is dropped, so the server gets at most
		// one RopeCow per run.
		if (!canRope)
		{
			return;
		}
		canRope = false;

		CMD.CMD_C_RopeCow ropecowInfo;
		// The id sent is -1 when no cow is under the rope, 0 when cow 6 is caught, and otherwise
		// the herd index.
		if (RopeControl.GetInstance().currentCowId == 6)
		{
			ropecowInfo.id = CowControl.GetInstance().CalCow6();
		}
		else
		{
			ropecowInfo.id = CowControl.GetInstance().CalCow();
		}

		if (test)
		{
			SimulativeServer.GetInstance().SendRopeCow(ropecowInfo);
		}
		else
		{
			OpenInterface.SendRopeCow(ropecowInfo);
		}
	}

	/// <summary>
	/// 套牛结果
	/// </summary>
	public void RopeCowResult(CMD.CMD_S_RopeCowResult result)
	{
		RopeControl.GetInstance().RopeResult(result);
	}

	/// <summary>
	/// 继续游戏举牌
	/// </summary>
	public void ShowChoicePanel()
	{
		UIControl.GetInstance().ShowChoicePanel();
	}

	public void SendGoOnGame(bool goon)
	{
		CMD.CMD_C_GoOn goonInfo;
		goonInfo.goon = goon;
		if (test)
		{
			SimulativeServer.GetInstance().SendGoOn(goonInfo);
		}
		else
		{
			OpenInterface.SendGoOn(goonInfo);
		}
	}

	/// <summary>
	/// 继续游戏：下一关
	/// </summary>
	public void GoOnGame()
	{
		RopeControl.GetInstance().Reset();
		RopeControl.GetInstance().RemoveCow();
		CowControl.GetInstance().ResetCowPos();
		BgControl.GetInstance().ChangeToNextGround();
	}

	/// <summary>
	/// 支付继续游戏举牌，先显示重试面板（它保存支付面板要读的信息）
	/// </summary>
	public void ShowPayPanel(CMD.CMD_S_PayToGoOn info)
	{
		UIControl.GetInstance().ShowRetryBtnsPanel(info);
	}

	public void SendPayToGoOnGame(bool goon)
	{
		CMD.CMD_C_PayToGoOn goonInfo;
		goonInfo.goon = goon;
		if (test)
		{
			SimulativeServer.GetInstance().SendPayToGoOn(goonInfo);
		}
		else
		{
			OpenInterface.SendPayToGoOn(goonInfo);
		}
	}

	/// <summary>
	/// 支付继续游戏返回
	/// </summary>
	public void PayGoOnGame(CMD.CMD_S_PayGoOn info)
	{
		UIControl.GetInstance().UpdateRopeNum(info.ropeCount);
		// The cost is taken off the locally held user before the refresh, so UpdateGold shows the
		// new amount.
		currentUser.lGameGold -= info.goldCount;
		UIControl.GetInstance().UpdateGold();
	}

	/// <summary>
	/// 游戏结束
	/// </summary>
	public void ShowEndReward(CMD.CMD_S_GameEnd endInfo)
	{
		canRope = false;
		RopeControl.GetInstance().SetCannotRope();
		UIControl.GetInstance().StopRopeCowClock();
		UIControl.GetInstance().ClosePanel();
		score = endInfo.lscore;
		gameStart = false;
		UIControl.GetInstance().ShowEndPanel(30, endInfo);
	}

	/// <summary>
	/// 断线重回：按场景消息恢复这一局
	/// </summary>
	public void ResumeGame(CMD.CMD_S_StatusPlay playInfo)
	{
		score = playInfo.lscore;
		UIControl.GetInstance().UpdateRopeNum(playInfo.leftRopeCount);
		UIControl.GetInstance().SetCowList(playInfo.cowAl);
		gameStart = true;
		AudioControl.GetInstance().PlayGameBGM(-2);

		// The plain state and its waiting variant reopen the same panel.
		switch ((CMD.enGameOnState)playInfo.gameOnState)
		{
			case CMD.enGameOnState.enGameOnState_Goon:
			case CMD.enGameOnState.enGameOnState_Goon_Wait:
				UIControl.GetInstance().ShowChoicePanel();
				break;
			case CMD.enGameOnState.enGameOnState_PayToGoon:
			case CMD.enGameOnState.enGameOnState_PayToGoon_Wait:
				// The scene message carries no pay details, so the retry panel gets an empty info.
				UIControl.GetInstance().ShowRetryBtnsPanel(new CMD.CMD_S_PayToGoOn());
				break;
			case CMD.enGameOnState.enGameOnState_None:
			case CMD.enGameOnState.enGameOnState_Ready_Wait:
				UIControl.GetInstance().DelayShowStartPanel(0);
				UIControl.GetInstance().StartStartPanelClock(45);
				break;
			default:
				// 套牛环节：等服务端下一次溜牛
				break;
		}
	}

	/// <summary>
	/// 清掉这一局，不停计时器（结束面板的确定按钮先开了开始面板的倒计时）
	/// </summary>
	public void Reset()
	{
		score = 0;
		canRope = false;

		// Unlike GoOnGame, this also clears the cow id, stops both cow modes, and moves the ground
		// back to position 0.
		RopeControl.GetInstance().Reset();
		RopeControl.GetInstance().RemoveCow();
		RopeControl.GetInstance().SetCurrentCowId(-1);

		CowControl.GetInstance().StopAll();
		CowControl.GetInstance().ResetCowPos();

		BgControl.GetInstance().MoveGround(0);
		BgControl.GetInstance().SetDefultGround(0);

		UIControl.GetInstance().ResetCowList();
	}

	/// <summary>
	/// 退出游戏
	/// </summary>
	public void ExitGame()
	{
		if (test)
		{
			// In test mode the simulated kernel is destroyed before the application quits.
			SimulativeServer.GetInstance().DestroyClientKernel();
			Application.Quit();
		}
		else
		{
			// 1.5秒后注销内核再退出
			OpenInterface.CBCloseClientDo();
		}
	}
}
