/*
 * Bridges the Unity scene to a native client kernel in ClientKernel3D and to a few user32 window
 * functions. Awake records the instance and the game window handle. Start then runs ClientInitKX
 * once, which initializes the kernel with a key, registers managed callbacks and always reports
 * start-up to the server. The kernel calls back into the static CB...Do methods, which unmarshal
 * native buffers into CMD structures and pass them to GameLogic, UIControl and RopeControl.
 * Outgoing messages go through ClientSendDataDo, which either copies a structure into unmanaged
 * memory for SendData or sends an empty message.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using UnityEngine;
using System.Collections;

/// <summary>
/// Callback delegates and the window handle live in static fields, so the static callbacks can
/// reach them without an instance; only CBCloseClientDo uses _instance, because starting a
/// coroutine needs a MonoBehaviour.
/// </summary>
public class OpenInterface : MonoBehaviour {

    /// <summary>
    /// These delegate types fix the managed signatures the native kernel calls; each registered
    /// instance must stay reachable for as long as the kernel may call it, which the static deg_
    /// fields below provide.
    /// </summary>
    public delegate bool DegCallTimer(UInt16 wChairID, UInt32 nElapse, UInt32 nTimerID);

    public delegate void DegCloseGameFrame();

    public delegate bool DegGameMessage(CMD.CMD_Command cmd, IntPtr point, UInt16 wDataSize);

    public delegate void DegOnGameScene(Byte cbGameStatus, IntPtr point, UInt16 wDatasize, Byte bLookonOther);

    public delegate bool DegOnGameSceneNew(Byte cbGameStatus, IntPtr pBuffer, UInt16 wDataSize);

    public delegate void DegSetEventUserEnter(IntPtr point, UInt16 wChairID, Boolean bLookonUser);

    public delegate void DegSetEventUserLeave(IntPtr point, UInt16 wChairID, Boolean bLookonUser);

    public delegate void DegSetEventUserMemberOrder(IntPtr point, UInt16 wChairID, Boolean bLookonUser);

    public delegate void DegSetEventUserScore(IntPtr point, UInt16 wChairID, Boolean bLookonUser);

    public delegate void DegSetEventUserStatus(IntPtr point, UInt16 wChairID, Boolean bLookonUser);

    //游戏状态
    private const Byte GS_FREE = 0;
    /// <summary>
    /// GS_FREE and GS_PLAYING are the only scene statuses CBGameSceneNewDo handles; any other
    /// status makes it return false without touching the UI.
    /// </summary>
    private const Byte GS_PLAYING = 101;

    //服务端消息
    private const UInt16 SUB_S_GAME_START = 100;
    /// <summary>
    /// These server sub-command IDs are the cases of CBGameMessageDo; an ID not listed here falls
    /// through its switch and the handler returns false.
    /// </summary>
    private const UInt16 SUB_S_ROPE_COW = 101;
    private const UInt16 SUB_S_ROPECOW_ROPE_RESULT = 102;
    private const UInt16 SUB_S_ROPECOW_NOTROPE = 103;
    private const UInt16 SUB_S_ROPECOW_CAN_GOON = 104;
    /// <summary>
    /// The only server message CBGameMessageDo processes before a game scene has been received.
    /// </summary>
    private const UInt16 SUB_S_GAME_END = 105;
    private const UInt16 SUB_S_GOON = 106;
    private const UInt16 SUB_S_PAY_GOON = 107;
    private const UInt16 SUB_S_REPAYGOON = 108;

    //客户端消息
    private const UInt16 CMD_C_USER_START_GAME = 1;
    /// <summary>
    /// Client sub-command IDs passed to ClientSendDataDo; CMD_C_USER_START_GAME goes out with no
    /// payload from ClientReportStartOK, while the others carry a CMD structure.
    /// </summary>
    private const UInt16 CMD_C_ROPECOW = 3;
    private const UInt16 CMD_C_GOON = 4;
    private const UInt16 CMD_C_PAYGOON = 5;

    /// <summary>
    /// Compared with _GameHandlePtr in CheckFlashWindow to tell whether the game window is the
    /// active one.
    /// </summary>
    [DllImport("user32")]
    protected static extern IntPtr GetActiveWindow();

    [DllImport("user32")]
    public static extern Boolean FlashWindow(IntPtr hWnd, Boolean bInvert);

    [DllImport("user32")]
    public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

    /// <summary>
    /// Called with true when the game is idle or a round has ended, and with false while a round is
    /// being played.
    /// </summary>
    [DllImport("ClientKernel3D", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern void SetWindowsHTCaption(Boolean bMove);

    /// <summary>
    /// ClientInitKX calls this with IntPtr.Zero before InitClientKernel.
    /// </summary>
    [DllImport("ClientKernel3D", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern void GameKernInit(IntPtr winID);

    //初始化客户端内核
    [DllImport("ClientKernel3D", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern Boolean InitClientKernel(IntPtr lpszComLine);

    //注销客户端内核
    [DllImport("ClientKernel3D", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern Boolean DestroyClientKernel();

    //发送确认消息
    [DllImport("ClientKernel3D", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern void SendReady();

    //发送空消息
    [DllImport("ClientKernel3D", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern Boolean SendNullData(UInt16 wSubCmdID);

    //发送数据
    [DllImport("ClientKernel3D", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern Boolean SendData(UInt16 wSubCmdID, IntPtr point, UInt16 wDataSize);

    //是否旁观模式
    [DllImport("ClientKernel3D", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern Boolean IsLookonMode();

    //获取异常场景退出房间字段,默认0
    [DllImport("ClientKernel3D", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern Boolean GetExitFlags();

    //是否允许旁观
    [DllImport("ClientKernel3D", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern Boolean IsAllowLookon();

    //获取类型
    [DllImport("ClientKernel3D", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr GetServerAttribute();

    //设置回调
    [DllImport("ClientKernel3D", EntryPoint = "SetCallCloseGameFrame", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern void CallSetCloseGameFrame(DegCloseGameFrame closeClient);

    //场景消息回调-临时回调
    [DllImport("ClientKernel3D", EntryPoint = "SetCallScenebackTemp", CharSet = CharSet.Ansi)]
    public static extern void CallGameSceneNew(DegOnGameSceneNew callBack);

    //游戏场景回调
    [DllImport("ClientKernel3D", EntryPoint = "SetCallSceneback", CharSet = CharSet.Ansi)]
    public static extern void CallGameScene(DegOnGameScene callBack);

    //消息回调
    [DllImport("ClientKernel3D", EntryPoint = "SetCallMessageback", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern void CallMessageback(DegGameMessage callBack);

    //定时器消息回调
    [DllImport("ClientKernel3D", EntryPoint = "SetCallTimerback", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern void CallTimerback(DegCallTimer callBack);

    /// <summary>
    /// Each SetEvent... entry point takes a delegate that the native side calls with a pointer to a
    /// user record; CBUserEnterDo and CBUserScoreDo read that record as CMD.TagUserData.
    /// </summary>
    [DllImport("ClientKernel3D", EntryPoint = "SetEventUserEnter", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern void CallSetEventUserEnter(DegSetEventUserEnter callBack);

    [DllImport("ClientKernel3D", EntryPoint = "SetEventUserLeave", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern void CallSetEventUserLeave(DegSetEventUserLeave callBack);

    [DllImport("ClientKernel3D", EntryPoint = "SetEventUserScore", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern void CallSetEventUserScore(DegSetEventUserScore callBack);

    [DllImport("ClientKernel3D", EntryPoint = "SetEventUserStatus", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern void CallSetEventUserStatus(DegSetEventUserStatus callBack);

    [DllImport("ClientKernel3D", EntryPoint = "SetEventUserMemberOrder", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern void CallSetEventUserMemberOrder(DegSetEventUserMemberOrder callBack);

    //用户信息
    [DllImport("ClientKernel3D", EntryPoint = "GetUserInfo", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr GetUserInfoDo(UInt16 wChairID);

    [DllImport("ClientKernel3D", EntryPoint = "GetMeUserInfo", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr GetMeUserInfoDo(UInt16 wChairID);

    //自己椅子号
    [DllImport("ClientKernel3D", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern UInt16 GetMeChairID();

    /// <summary>
    /// CBUserEnterDo passes the user-record pointer here and decodes the returned pointer as a
    /// UTF-16 string.
    /// </summary>
    [DllImport("ClientKernel3D", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr GetNickName(IntPtr dataPoint);

    [DllImport("ClientKernel3D", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern IntPtr GetLevelDescribe(UInt32 dwScore);

    //通过积分数额获取级数Index，根据参数值找出对应值
    [DllImport("ClientKernel3D", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern UInt16 GetLevelIndex(UInt32 dwScore);

    // 是否隐藏用户信息
    [DllImport("ClientKernel3D", EntryPoint = "IsHideUserInfo", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern Boolean GetIsCheatDesk();

    //是否允许用户旁观
    [DllImport("ClientKernel3D", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern Boolean IsAllowUserLookon();

    //设置允许用户旁观
    [DllImport("ClientKernel3D", EntryPoint = "AllowUserLookon", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern Boolean AllowUserLookon(UInt32 dwUserID, Boolean bAllowLookon);

    //视图位置
    [DllImport("ClientKernel3D", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern UInt16 SwitchViewChairID(UInt16 wChairID);

    [DllImport("ClientKernel3D", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern byte GetGameStatus();

    [DllImport("ClientKernel3D", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern void SetGameStatus(byte bGameStatus);

    //一次性回调
    public static DegOnGameSceneNew deg_GameSceneNew;

    //游戏场景回调
    public static DegOnGameScene deg_GameScene;

    //消息回调
    public static DegGameMessage deg_GameMsg;

    //关闭回调
    public static DegCloseGameFrame deg_CloseClient;

    //用户进入游戏
    public static DegSetEventUserEnter deg_UserEnter;

    //用户退出游戏
    public static DegSetEventUserLeave deg_UserLeave;

    //用户得分改变
    public static DegSetEventUserScore deg_UserScore;

    //用户状态改变
    public static DegSetEventUserStatus deg_UserStatus;

    //用户级别改变
    public static DegSetEventUserMemberOrder deg_MemberOrder;

    //定时回调
    public static DegCallTimer deg_CallTimer;

    //Unity程序物体
    public static GameObject UIRoot2D;
    //Unity程序脚本
    public static OpenInterface _instance;

    /// <summary>
    /// Found once in Awake by window title; FindWindow yields IntPtr.Zero when no window has that
    /// title.
    /// </summary>
    public static IntPtr _GameHandlePtr;

    public static GameObject selfGo;

    public List<CMD.ServerSendCMD> cmds;

    void Awake()
    {
        // GetComponent returns the first OpenInterface on this GameObject, which is this component
        // when only one is attached.
        _instance = this.gameObject.GetComponent<OpenInterface>();
        // A null class name makes FindWindow match on the window title alone.
        _GameHandlePtr = FindWindow(null, "TaoNiu");
        Application.targetFrameRate = 40;
        cmds = new List<CMD.ServerSendCMD>();
        
    }

    /// <summary>
    /// Guards Start so that ClientInitKX, which registers callbacks and sends the start report,
    /// runs at most once per component.
    /// </summary>
    bool isInitKX = false;


   

    void Start()
    {
        if (!isInitKX)
        {
            // The flag is set before initializing, so it stays set even when ClientInitKX logs an
            // exception.
            isInitKX = true;
            ClientInitKX();
        }
    }

    // Update is called once per frame
    void Update()
    {
    }

   
    /// <summary>
    /// 初始化内核，设置回调等
    /// </summary>
    public void ClientInitKX()
    {
        // Any exception here, such as too few command-line arguments, is logged and the remaining
        // registrations are skipped, but the finally block still reports start-up.
        try
        {

            GameKernInit(IntPtr.Zero);

            // A key saved under KeyValue in PlayerPrefs takes precedence over the command line.
            // Either way the key is trimmed, copied as a zero-terminated ASCII string and freed as
            // soon as InitClientKernel returns.
            if (PlayerPrefs.HasKey("KeyValue"))
            {
                IntPtr kv = mallocIntptrByStr(PlayerPrefs.GetString("KeyValue").Trim());
                InitClientKernel(kv);
                Marshal.FreeHGlobal(kv);
            }
            else
            {
                // In .NET element 0 is the program itself, so index 2 is the second argument after
                // it; with fewer elements the indexing throws and control lands in the catch.
                String[] strlist = System.Environment.GetCommandLineArgs();
                IntPtr kv = mallocIntptrByStr(strlist[2].Trim());
                InitClientKernel(kv);
                Marshal.FreeHGlobal(kv);
            }

            // Each delegate is stored in a static field before its function pointer is handed to
            // the kernel, which keeps it alive for the life of the process.
            deg_GameSceneNew = new DegOnGameSceneNew(CBGameSceneNewDo);
            deg_GameMsg = new DegGameMessage(CBGameMessageDo);
            deg_UserEnter = new DegSetEventUserEnter(CBUserEnterDo);
            deg_UserLeave = new DegSetEventUserLeave(CBUserLeaveDo);
            deg_UserStatus = new DegSetEventUserStatus(CBUserStatuDo);
            deg_UserScore = new DegSetEventUserScore(CBUserScoreDo);
            deg_CloseClient = new DegCloseGameFrame(CBCloseClientDo);

            CallGameSceneNew(deg_GameSceneNew);
            CallMessageback(deg_GameMsg);
            CallSetEventUserEnter(deg_UserEnter);
            CallSetEventUserLeave(deg_UserLeave);
            CallSetEventUserStatus(deg_UserStatus);
            CallSetEventUserScore(deg_UserScore);
            CallSetCloseGameFrame(deg_CloseClient);
            
        }
        catch (Exception ex)
        {
            Debug.LogError("InitKX>>>" + ex);
        }
        finally
        {
            // Runs whether or not initialization succeeded, sending CMD_C_USER_START_GAME with no
            // payload.
            ClientReportStartOK();

        }
        
    }

    /// <summary>
    /// 收到用户积分信息改变
    /// </summary>
    /// <param name="point"></param>
    /// <param name="wChairID"></param>
    /// <param name="bLookonUser"></param>
    public static void CBUserScoreDo(IntPtr point,UInt16 wChairID,Boolean bLookonUser)
    {
        // Copies the native user record into a managed struct; only its gold value is used here.
        CMD.TagUserData data = (CMD.TagUserData)Marshal.PtrToStructure(point, typeof(CMD.TagUserData));
        GameLogic.currentUser.lGameGold = data.lGameGold;
        // The shown gold is the record's value plus GameLogic.score. For example, 1000 from the
        // kernel and a score of 50 show as 1050. Because the record's value is assigned first on
        // every call, the sum is recomputed each time rather than accumulated.
        GameLogic.currentUser.lGameGold = GameLogic.currentUser.lGameGold + GameLogic.score;
        UIControl.GetInstance().UpdateGold();
    }

    /// <summary>
    /// 收到用户状态改变
    /// </summary>
    /// <param name="point"></param>
    /// <param name="wChairID"></param>
    /// <param name="bLookonUser"></param>
    public static void CBUserStatuDo(IntPtr point, UInt16 wChairID, Boolean bLookonUser)
    {
       
    }
    /// <summary>
    /// Registered as the leave callback, but like CBUserStatuDo above it does nothing with the
    /// event.
    /// </summary>
    public static void CBUserLeaveDo(IntPtr point, UInt16 wChairID, Boolean bLookonUser)
    {
       
    }

    /// <summary>
    /// 收到用户进入
    /// </summary>
    /// <param name="point"></param>
    /// <param name="wChairID"></param>
    /// <param name="bLookonUser"></param>
    public static void CBUserEnterDo(IntPtr point, UInt16 wChairID, Boolean bLookonUser)
    {
        // Replaces GameLogic.currentUser with the entering user's record, then derives name and
        // level from it. Marshalling or UI exceptions are logged and swallowed here, so they do
        // not propagate back into the native caller.
        try
        {
            GameLogic.currentUser = (CMD.TagUserData)Marshal.PtrToStructure(point, typeof(CMD.TagUserData));
            // Decodes the pointer returned for this record as a UTF-16 string.
            GameLogic.username = Marshal.PtrToStringUni(OpenInterface.GetNickName(point));

            // The level index comes from the kernel's lookup on dwLevelScore and is computed only
            // after currentUser has been replaced.
            GameLogic.levelID = GetLevelIndex(GameLogic.currentUser.dwLevelScore);
            UIControl.GetInstance().SetUserInfo();
        }
        catch (Exception ex)
        {
            Debug.LogError("UserEnterError>>>:" + ex);
        }
    }

    /// <summary>
    /// 收到场景信息
    /// </summary>
    /// <param name="cbGameStatus"></param>
    /// <param name="point"></param>
    /// <param name="wDatasize"></param>
    /// <returns></returns>
    public static Boolean CBGameSceneNewDo(Byte cbGameStatus, IntPtr point, UInt16 wDatasize)
    {
        // Returns true only for GS_FREE and GS_PLAYING; other statuses and any exception fall
        // through to the final return false.
        try
        {
            // Runs before the status check, so GameLogic is told a scene arrived even when the
            // status is not handled.
            GameLogic.GetInstance().SetGetScene();
            switch (cbGameStatus)
            {
                case GS_FREE:
                    {
                        // In the free state the caption flag is set to true, the start panel
                        // appears after 1.2 seconds and its clock starts at 45. The buffer is then
                        // read as CMD_S_StatusFree for the two reward amounts.
                        SetWindowsHTCaption(true);
                        UIControl.GetInstance().DelayShowStartPanel(1.2f);  //延迟显示
                        UIControl.GetInstance().StartStartPanelClock(45);   //延迟计时显示
                        CMD.CMD_S_StatusFree freeInfo = (CMD.CMD_S_StatusFree)Marshal.PtrToStructure(point, typeof(CMD.CMD_S_StatusFree));
                        UIControl.GetInstance().SetTipMsgGoldText(freeInfo.lRewardGold4, freeInfo.lRewardGold6);
                        return true;
                    }
                case GS_PLAYING:
                    {
                        // While playing, the caption flag is false. The buffer is read as
                        // CMD_S_StatusPlay, the reward amounts are shown, and then ResumeGame
                        // restores the running round.
                        SetWindowsHTCaption(false);

                        CMD.CMD_S_StatusPlay playInfo = (CMD.CMD_S_StatusPlay)Marshal.PtrToStructure(point, typeof(CMD.CMD_S_StatusPlay));
                        UIControl.GetInstance().SetTipMsgGoldText(playInfo.lRewardGold4, playInfo.lRewardGold6);
                        GameLogic.GetInstance().ResumeGame(playInfo);
                        return true;
                    }
            }
        }
        catch (Exception ex)
        {
            Debug.LogError("SceneMsgError>>>" + ex);
        }
        return false;
    }

    /// <summary>
    /// 收到消息
    /// </summary>
    /// <param name="cmd"></param>
    /// <param name="point"></param>
    /// <param name="wDataSize"></param>
    /// <returns></returns>
    public static Boolean CBGameMessageDo(CMD.CMD_Command cmd, IntPtr point, UInt16 wDataSize)
    {
        
        // Until GameLogic.getScene is set, every message except SUB_S_GAME_END is acknowledged
        // with true and dropped without being applied.
        if (!GameLogic.GetInstance().getScene)
        {
            if (cmd.wSubCmdID != SUB_S_GAME_END)
            {
                return true;
            }
            
        }

        try
        {
            // Each case reads the buffer as its own CMD structure, if it has one, and returns
            // true; unlisted IDs and exceptions reach the final return false.
            switch (cmd.wSubCmdID)
            {
                case SUB_S_GAME_START:
                    { 
                        CMD.CMD_S_GameStart gameStart = (CMD.CMD_S_GameStart)Marshal.PtrToStructure(point, typeof(CMD.CMD_S_GameStart));
                        GameLogic.GetInstance().GameStart(gameStart);
                        // A new round turns the caption flag off, and CheckFlashWindow flashes the
                        // window if it is not the active one.
                        SetWindowsHTCaption(false);
                        CheckFlashWindow();
                        return true;
                    }
                case SUB_S_ROPE_COW:
                    { 
                        CMD.CMD_S_COW ropeCow = (CMD.CMD_S_COW)Marshal.PtrToStructure(point, typeof(CMD.CMD_S_COW));
                        GameLogic.GetInstance().RunCow(ropeCow);
                        return true;
                    }
                case SUB_S_ROPECOW_ROPE_RESULT:
                    { 
                        CMD.CMD_S_RopeCowResult ropeCowResult = (CMD.CMD_S_RopeCowResult)Marshal.PtrToStructure(point, typeof(CMD.CMD_S_RopeCowResult));
                        GameLogic.GetInstance().RopeCowResult(ropeCowResult);
                        return true;
                    }
                case SUB_S_ROPECOW_NOTROPE:
                    { 
                        // No payload is read for this message; it maps to RopeCow(false).
                        GameLogic.GetInstance().RopeCow(false);
                        return true;
                    }
                case SUB_S_ROPECOW_CAN_GOON:
                    { 
                        GameLogic.GetInstance().ShowChoicePanel();
                        return true;
                    }
                case SUB_S_GOON:
                    { 
                        GameLogic.GetInstance().GoOnGame();
                        return true;
                    }
                case SUB_S_GAME_END:
                    { 
                        CMD.CMD_S_GameEnd gameEnd = (CMD.CMD_S_GameEnd)Marshal.PtrToStructure(point, typeof(CMD.CMD_S_GameEnd));
                        GameLogic.GetInstance().ShowEndReward(gameEnd);
                        // The caption flag is turned back on after the end reward is shown; this
                        // is also the one message handled before a scene arrives.
                        SetWindowsHTCaption(true);
                        return true;
                    }
                case SUB_S_PAY_GOON:
                    { 
                        CMD.CMD_S_PayToGoOn payGoOn = (CMD.CMD_S_PayToGoOn)Marshal.PtrToStructure(point, typeof(CMD.CMD_S_PayToGoOn));
                        // Roping is disabled before the pay panel is shown.
                        RopeControl.GetInstance().SetCannotRope();
                        GameLogic.GetInstance().ShowPayPanel(payGoOn);
                        return true;
                    }

                case SUB_S_REPAYGOON:
                    { 
                        CMD.CMD_S_PayGoOn payResult = (CMD.CMD_S_PayGoOn)Marshal.PtrToStructure(point, typeof(CMD.CMD_S_PayGoOn));
                        GameLogic.GetInstance().PayGoOnGame(payResult);
                        return true;
                    }
            }
        }
        catch (Exception ex)
        {
            Debug.LogError("GameMsgError>>>:" + ex);
        }
        return false;
    }
//申请数据返回地址指针
private static IntPtr mallocIntptrByStr(String strData)
{
    // Encoding.ASCII turns each character outside ASCII into '?'. The block is one byte longer
    // than the text and is zero-filled first, so the last byte stays zero as the terminator; for
    // example, "ab" gives the bytes 'a', 'b', 0. The caller owns the memory and must release it
    // with Marshal.FreeHGlobal.
    byte[] strbytes = System.Text.Encoding.ASCII.GetBytes(strData);
    IntPtr pnt = Marshal.AllocHGlobal(strbytes.Length + 1);
    byte[] b = new byte[strbytes.Length + 1];
    Marshal.Copy(b,0,pnt,b.Length);
    Marshal.Copy(strbytes, 0, pnt, strbytes.Length);
    return pnt;
}

//申请数据返回地址指针
private static IntPtr mallocIntptrBySize(int length)
{
    // Returns length + 1 zeroed bytes of unmanaged memory, filled by copying a zeroed managed
    // array; the caller frees it with Marshal.FreeHGlobal.
    IntPtr pnt = Marshal.AllocHGlobal(length + 1);
    byte[] b = new byte[length + 1];
    Marshal.Copy(b, 0, pnt, b.Length);
    Marshal.Copy(b, 0, pnt, length);
    return pnt;
}



    #region Call Function
    //关闭
    public static void CBCloseClientDo()
    {
        // A static callback cannot start a coroutine itself, so it runs on the instance recorded
        // in Awake; Awake must therefore have run before the kernel calls this.
        _instance.StartCoroutine(CloseClient());
    }

    public void ClientReportStartOK()
    {
        // A null object makes ClientSendDataDo use SendNullData, so this report has no payload.
        ClientSendDataDo(CMD_C_USER_START_GAME, null);
    }

    public static Boolean ClientSendDataDo(UInt16 wSubCmdID,System.Object obj)
    {
        // A null object means an empty message. Otherwise obj must be a structure that
        // Marshal.SizeOf and StructureToPtr accept.
        if (obj != null)
        {
            // The size is cast to UInt16 for SendData, so payloads must stay below 65536 bytes.
            // The buffer is freed right after SendData returns, so the kernel has to finish with
            // it during the call.
            int iSize = Marshal.SizeOf(obj);
            IntPtr pointer = Marshal.AllocHGlobal(iSize);
            Marshal.StructureToPtr(obj, pointer, true);
            Boolean isSend = SendData(wSubCmdID, pointer, (UInt16)iSize);
            Marshal.FreeHGlobal(pointer);
            return isSend;
        }
        else
        {
            return SendNullData(wSubCmdID);
        }
    }

    public static void CheckFlashWindow()
    {
        // Flashes only when the active window differs from the handle found in Awake; a single
        // call with bInvert true toggles the flash state once.
        if (GetActiveWindow() != _GameHandlePtr)
        {
            FlashWindow(_GameHandlePtr, true);
        }
    }

    public static IEnumerator CloseClient()
    {
        // Waits 1.5 seconds before tearing the kernel down.
        yield return new WaitForSeconds(1.5f);
        try { 
            DestroyClientKernel();
        }
        catch (Exception ex)
        {
            Debug.LogError("ExitApp>>>:" + ex);
        }
        finally
        {
            
            // Quit runs in finally, so the application exits even if DestroyClientKernel throws.
            Application.Quit();
        }
        
    }

    //绳牛动作
    public static void SendRopeCow(CMD.CMD_C_RopeCow ropecowInfo)
    {
        // Sends the rope action structure under CMD_C_ROPECOW; the result of the send is
        // discarded, as it is in the two senders below.
        ClientSendDataDo(CMD_C_ROPECOW, ropecowInfo);

    }

    //我要继续
    public static void SendGoOn(CMD.CMD_C_GoOn goonInfo)
    {
        ClientSendDataDo(CMD_C_GOON, goonInfo);
    }

    //我愿意再绑
    public static void SendPayToGoOn(CMD.CMD_C_PayToGoOn goonInfo)
    {
        ClientSendDataDo(CMD_C_PAYGOON, goonInfo);
    }
    #endregion
}
