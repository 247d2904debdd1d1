/*
 * Defines the protocol shared by this game's client and its server: user state codes, table state
 * codes, message IDs and the message bodies they carry. Every message starts with a CMD_Command
 * header, a main ID and a sub ID. The sub IDs from 100 to 108 come from the server and those from
 * 1 to 5 come from the client. Each body is a struct whose fields, order and fixed array sizes
 * give its byte layout. The class holds only data and does no work of its own.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;


/// <summary>
/// Inherits MonoBehaviour but declares no Unity callbacks, so other code uses it only through its
/// constants, statics and nested types.
/// </summary>
public class CMD : MonoBehaviour
{
    /* 用户状态定义*/
    public const byte US_NULL = 0x00;       /* 没有状态*/
    public const byte US_FREE = 0x01;       /* 站立状态*/
    public const byte US_SIT = 0x02;        /* 坐下状态*/
    public const byte US_READY = 0x03;      /* 同意状态*/
    public const byte US_LOOKON = 0x04;     /* 旁观状态*/
    public const byte US_PLAY = 0x05;       /* 游戏状态*/
    public const byte US_OFFLINE = 0x06;    /* 断线状态*/
    public const byte US_LEFT = 0x07;        /*用户离开*/
    public const byte US_SIGN = 0x08;       /*用户报名*/
    public const byte US_REST = 0x09;       /*比赛开始但未进入开始时间*/
    /// <summary>
    /// Written in decimal, but it follows the hex sequence: 10 is 0x0A, one past US_REST.
    /// </summary>
    public const byte US_TUOGUAN = 10;    /*用户托管*/
    public const int KIND_ID = 556;   /*游戏I D   END*/
    public const int GAME_PLAYER = 1;    /*游戏人数*/
    /// <summary>
    /// GS_PLAYING (100), GS_MJ_FREE (0) and GS_MJ_PLAY (101) all differ, so any of them can be
    /// stored in the same state byte without ambiguity.
    /// </summary>
    public const byte GS_PLAYING = 100;    /*比赛状态*/


    public const byte GS_MJ_FREE = 0;   /* 空闲状态 */
    public const byte GS_MJ_PLAY = 101;   /* 游戏状态 */


    /// <summary>
    /// These lengths are used as SizeConst in TagUserData, so changing one changes the marshaled
    /// size of the user record and every offset after it.
    /// </summary>
    public const ushort NAME_LEN = 32;   /* 名字长度*/
    public const ushort GROUP_LEN = 32;   /* 社团长度*/
    public const ushort UNDER_WRITE_LEN = 64; /* 个性签名*/
    public const ushort PROPERTY_COUNT = 15; /* 道具个数*/

    //用户属性
    public const byte GENDER_NULL = 0x00;     /*性别未知*/
    public const byte GENDER_BOY = 0x01;     /*用户性别*/
    public const byte GENDER_GIRL = 0x02;     /*用户性别*/
    /**************** 游戏定义 * ***************/
    public const int MAX_COW_REST_COUNT = 1;
    public const int MAX_COWRUN_COUNT = 4;
    public const int MAX_LEVELS_COUNT = 6;
    public const float ROPE_SHOW_TIME = 0.5f;

    /// <summary>
    /// A mutable static, shared by all CMD instances and by any code that reads it; it defaults to
    /// false.
    /// </summary>
    public static bool HAVE_ROPE_SHOW;

    public static string GAME_NAME = "TaoNiu";   /*游戏名字*/
    public static string PUB_NAME = "游戏玩家";  /*玩家名字*/
    public static string PUB_GOLD = "********"; /*平台币名字*/

    // 服务端消息
    public const ushort SUB_S_GAME_START = 100;  //刷新倍率显示
    /// <summary>
    /// Server sub IDs run from 100 to 108, and client sub IDs below run from 1 to 5, so the two
    /// directions never share a value.
    /// </summary>
    public const ushort SUB_S_RUN_COW = 101;  // 溜牛  
    public const ushort SUB_S_ROPECOW_RESULT = 102;  //  见牛成功与失败
    public const ushort SUB_S_ROPECOW_TIMEOUT = 103;  // 见牛倒计时结束
    public const ushort SUB_S_SHOW_GOON = 104; //继续游戏举牌
    public const ushort SUB_S_GAME_END = 105; //游戏结束展示
    public const ushort SUB_S_GOON_GAME = 106; // 继续游戏返回
    public const ushort SUB_S_SHOW_PAYTOGOON = 107; // 支付游戏举牌
    public const ushort SUB_S_PAYGOON_GAME = 108; // 支付游戏返回

    // 客户端消息
    public const ushort SUB_C_START_OK = 1; // 开始
    public const ushort SUB_C_READY = 2; // 准备
    public const ushort SUB_C_ROPECOW = 3;//拴牛
    public const ushort SUB_C_GOON = 4; // 继续游戏/不游戏
    public const ushort SUB_C_PAYTOGOON = 5; // 支付继续游戏

    // 命令包头
    [StructLayout(LayoutKind.Sequential)]
    public struct CMD_Command
    {
        /// <summary>
        /// Both fields are ushort in sequential order, so the header is 4 bytes: main ID at offset
        /// 0, sub ID at offset 2.
        /// </summary>
        public ushort wMainCmdID; // 主命令
        public ushort wSubCmdID; // 子命令
    }

    /// <summary>
    /// Members take implicit values 0 to 7 in declaration order; inserting or reordering one
    /// renumbers every member after it.
    /// </summary>
    public enum enGameOnState
    {
        enGameOnState_None,     // 游戏未开始
        enGameOnState_RopeCow,    //拉牛环节
        enGameOnState_RopeCow_Wait,   //见牛倒计时
        enGameOnState_Goon,     //继续游戏环节
        enGameOnState_Goon_Wait,    //继续游戏倒计时
        enGameOnState_PayToGoon,    // 支付开始游戏
        enGameOnState_PayToGoon_Wait, //支付开始游戏倒计时
        enGameOnState_Ready_Wait,     // 配置准备倒计时
    }

    /// <summary>
    /// The values are 0, 1 and 2, not 0, 4 and 6; for example, enRewardKind_6 casts to 2.
    /// CMD_S_GameEnd.rewardKind stores these as an int.
    /// </summary>
    public enum enRewardKind
    {
        enRewardKind_0,         // 未中奖
        enRewardKind_4,         // 中奖4只牛
        enRewardKind_6,         // 中奖6只牛
    }

    public struct CMD_S_StatusFree
    {
        public int lRewardGold4;
        public int lRewardGold6;
    };

    public struct CMD_S_StatusPlay
    {
        public int lscore;
        public int gameOnState;
        public int leftRopeCount;
        public int lRewardGold4;
        public int lRewardGold6;
        /// <summary>
        /// With ByValArray the marshaled form always has 6 ints, 24 bytes, whatever length the
        /// managed array has.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_LEVELS_COUNT)]
        public int[] cowAl;
    };

    public struct CMD_S_GameStart
    {
        public int lGameTaxBase;    // 游戏税收基数
        public int lBaseScores; // 当前降注
        public int ropeNum;     //见牛次数
    };

    public struct CMD_S_COW
    {
        public int cowId;
        public int ropeMove;
        public float cowRunInterval;
        public float cowReRunInterval;
        public float ropeMoveTime;
        public float ropeMoveDis;
        public float cowRunTime;
        public float groundMoveSpeed;
        public int ropeTimeOut;
        public float offset;
        public float sucRate;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = MAX_COWRUN_COUNT)]
        public int[] cowType;
        /// <summary>
        /// The cowType array is sized by MAX_COWRUN_COUNT (4), but legLifts uses a literal 6 that
        /// is not tied to any constant.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public bool[] legLifts;
    };

    /// <summary>
    /// Under default struct marshaling, a lone bool field is a 4-byte value, so this body marshals
    /// as 4 bytes rather than 1.
    /// </summary>
    public struct CMD_C_GoOn // 继续游戏(1:继续|0:不继续)
    {
        public bool goon;

    };

    public struct CMD_C_PayToGoOn // 支付继续游戏(1:继续|0:不继续)
    {
        public bool goon;

    };

    public struct CMD_S_PayToGoOn // 支付继续游戏操作反馈
    {
        public int payCount;    // 支付场次
        public int goldCount;       // 需支付金币数目
        public int ropeCount;   // 需支付见牛机会数目
    };


    public struct CMD_S_PayGoOn // 金币和见牛数量不足,连续支付4次以上，就只能支付金币
    {
        public int goldCount;       // 需支付的金币数目
        public int ropeCount;   // 需支付见牛机会数目
    };


    /// <summary>
    /// All six fields are 4 bytes wide, so Pack = 4 adds no padding and the struct is 24 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct CMD_S_GameEnd
    {
        public int lBaseScores; //当前降注：降注倍率*积分
        public int lGameTax; //游戏税收
        public int rewardKind; //奖励类型 enRewardKind
        public float rewardRatio; //奖励赔率 (奖励类型对应赔率)
        public int rewardGold; //奖励金额
        public int lscore; //输赢积分
    };

    /// <summary>
    /// The 0 to 3 range covers exactly the four entries of CMD_S_COW.cowType (MAX_COWRUN_COUNT =
    /// 4).
    /// </summary>
    public struct CMD_C_RopeCow // 拴牛
    {
        public int id;       // 编号 (0-3)
    };

    public struct CMD_S_RopeCowResult // 见牛(结果)
    {
        public int cowid;
        public bool suc;

    };

    public struct CMD_C_Trustee
    {
        public bool bTrustee;  //是否托管
    };

    public struct CMD_S_Trustee
    {
        public bool bTrustee;  //是否托管
        public ushort wChairID; //托管椅子
    };

    /// <summary>
    /// Pack = 4 sets the padding. For example, cbGender sits at offset 0, one pad byte follows,
    /// wFaceID sits at 2 and dwCustomFaceVer at 4. The long fields align to 4 rather than 8, so
    /// this record must match a peer that uses the same packing.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct TagUserData
    {
        public byte cbGender;                //用户性别
        public ushort wFaceID;                //头像索引
        public uint dwCustomFaceVer;        //自定头像
        public uint dwUserID;                //用户 I D
        public uint dwGroupID;                //社团 I D
        public uint dwGameID;                //游戏 I D
        public uint dwUserRight;                //用户等级	(如管理员等)(0xff为社团房车)
        public byte cbMemberOrder;            //会员等级
        public int lLoveliness;            //用户魅力
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = NAME_LEN)]
        public byte[] szName;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = NAME_LEN)]
        public byte[] szNickName; //昵称
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = GROUP_LEN)]
        public byte[] szGroupName;            //社团名字
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = UNDER_WRITE_LEN)]
        public byte[] szUnderWrite;            //个性签名
        public long lInsureScore;        //用户银行金币
        public long lGameGold;        //游戏金币
        public long lScore;                //用户积分
        public long lScoreCatchFish;        //用户捕鱼积分
        public int lWinCount;                //胜利盘数
        public int lLostCount;                //失败盘数
        public int lDrawCount;                //和局盘数
        public int lFleeCount;                //断线数目
        public int lExperience;            //用户经验
        public int lEverydayTask;            //每日任务
        public uint dwLevelScore;            //升级金币
        public int lGoldEgg;            //捕鱼金币
        public int lMatchProve;            // 比赛赛票
        public ushort wTeamID;            //小队 I D
        public ushort wSortID;                //玩家排名
        public ushort wTableID;            //桌子编号
        public ushort wChairID;            //椅子编号
        public byte cbUserStatus;            //用户状态
        public byte cbUserStatusEx;        //用户状态扩展
        public byte cbMasterOrder;            //管理员等级
        public uint dwMasterRight;            //管理员权限（三国使用)
        public byte cbCompanion;            //是否启用亲密度(yes、NO
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = PROPERTY_COUNT)]
        public UInt32[] dwPropResidualTime; //道具剩余时间数量 参考UsingProp
        public int lToDayWinCount;
        public int lToDayLostCount;
        public int lToDayDrawCount;
        public int lToDayFleeCount;
    };

    /// <summary>
    /// Holds a managed string and a nested TagUserData. It has no layout attribute and is not one
    /// of the fixed-size message bodies above.
    /// </summary>
    public struct UpdateUserState
    {
        public bool isEnter;
        public int index;
        public int viewID;
        public ushort wChairID;
        public string name;
        public ushort level;
        public TagUserData userEnter;
    };

    /// <summary>
    /// Pack = 4 with one uint and four bytes gives an 8-byte record with no padding.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct tagSpecialUser
    {
        public UInt32 dwGameID;
        public byte cbGender;
        public byte cbRingStyle; //大力金刚圈透明表示（替代道具）
        public byte cbWenShenStyle; //大力金刚圈文身拳，闷棍翘起状态表示（替代道具）
        public byte cbZhiJiaStyle; //大力金刚圈指甲纹身状态（替代道具）
    };

    /// <summary>
    /// Pairs a message header with an unmanaged pointer and a byte count. The struct holds only the
    /// IntPtr, so whoever allocated that memory must keep it valid while this value is read.
    /// </summary>
    public struct ServerSendCMD
    {
        public CMD_Command cm;
        public IntPtr point;
        public ushort wDataSize;
    }
}
